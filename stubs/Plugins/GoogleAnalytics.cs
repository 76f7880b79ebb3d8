// Stand-in for the Google Analytics service: hits are not sent anywhere; the tracker logs each one
// with its tracking code.
using UnityEngine;

namespace GoogleAnalytics
{
    public class Tracker
    {
        readonly string trackingCode;

        public Tracker(string trackingCode)
        {
            this.trackingCode = trackingCode;
        }

        public void SendEvent(string category, string action, string label, long value)
        {
            Debug.Log("Analytics[" + trackingCode + "]: event " + category + " / " + action + " / " + label + " / " + value);
        }

        public void SendScreen(string screen)
        {
            Debug.Log("Analytics[" + trackingCode + "]: screen " + screen);
        }

        public void SendException(string description)
        {
            Debug.Log("Analytics[" + trackingCode + "]: exception " + description);
        }

        public void SetUserProperty(string name, string value)
        {
            Debug.Log("Analytics[" + trackingCode + "]: user property " + name + " = " + value);
        }

        /// <summary>
        /// The ID is only logged, not kept, so later hits carry no user, whereas the service ties
        /// hits sent after an ID is set to that user.
        /// </summary>
        public void SetUserId(string userId)
        {
            Debug.Log("Analytics[" + trackingCode + "]: user " + userId);
        }
    }
}
