/*
 * Declares the notification manager on the generic single-module base, and a notification module
 * whose lifecycle methods do nothing.
 */
namespace Belravio
{
    public class NotificationManager : ModuleManagerBase<NotificationManager, NotificationModule>
    {

    }

    public class DummyNotificationModule : NotificationModule
    {
        public void OnInitialize()
        {
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        public void OnQuit()
        {
        }
    }
}
