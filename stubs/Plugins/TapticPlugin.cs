// Stand-in for the Taptic haptics plugin: the phone's vibration motor is not here, so each
// feedback is logged.
using UnityEngine;

namespace TapticPlugin
{
    public enum ImpactFeedback
    {
        Light,
        Medium,
        Heavy
    }

    public enum NotificationFeedback
    {
        Success,
        Warning,
        Error
    }

    public static class TapticManager
    {
        public static void Impact(ImpactFeedback feedback)
        {
            Debug.Log("Taptic: impact " + feedback);
        }

        public static void Notification(NotificationFeedback feedback)
        {
            Debug.Log("Taptic: notification " + feedback);
        }
    }
}
