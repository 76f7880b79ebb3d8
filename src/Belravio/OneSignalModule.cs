/*
 * Starts the OneSignal SDK during initialization using the Android app ID and Google project
 * number from AppConfig; the pause, resume and quit hooks do nothing.
 */
using UnityEngine;

namespace Belravio 
{
    public class OneSignalModule: NotificationModule, ManagerModule, CallbackObject 
    {        
        public void OnInitialize()
        {
            OneSignal.StartInit(AppConfig.Instance.OneSignal.Android.AppID, AppConfig.Instance.OneSignal.Android.GoogleProjectNumber)
                .EndInit();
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
