/*
 * Declares the tracking manager on the multi-module base, and a tracking module whose initialize,
 * pause, resume and quit calls do nothing.
 */
using Belravio;
using UnityEngine;

namespace Belravio
{
    public class TrackingManager : MultiModuleManagerBase<TrackingManager, TrackingModule>
    {
    }

    public class DummyTrackingModule : TrackingModule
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
