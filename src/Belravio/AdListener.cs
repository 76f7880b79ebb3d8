/*
 * Holds ad lifecycle callbacks keyed by ad category. Ad code raises each event through its
 * matching Invoke method, and subscribers receive the category, plus a message on load failure.
 * VideoAdListener adds a reward event built the same way.
 */
using System;

namespace Belravio
{
    public class AdListener
    {
        public event Action<AdCategory> OnAdLoaded;
        public event Action<AdCategory, string> OnAdFailedToLoad;
        public event Action<AdCategory> OnAdOpening;
        public event Action<AdCategory> OnAdClosed;
        public event Action<AdCategory> OnAdLeavingApplication;
        
        public void InvokeAdLoaded(AdCategory category)
        {
            // Copying the delegate to a local before the null check means a subscriber leaving
            // between the check and the call cannot cause a null reference.
            var handler = this.OnAdLoaded;
            if (handler != null)
                handler(category);
        }
        
        public void InvokeAdFailedToLoad(AdCategory category, string message)
        {
            // The failure message is handed to subscribers unchanged, whatever the caller
            // supplied.
            var handler = this.OnAdFailedToLoad;
            if (handler != null)
                handler(category, message);
        }
        
        public void InvokeAdOpening(AdCategory category)
        {
            var handler = this.OnAdOpening;
            if (handler != null)
                handler(category);
        }
        
        public void InvokeAdClosed(AdCategory category)
        {
            var handler = this.OnAdClosed;
            if (handler != null)
                handler(category);
        }
        
        public void InvokeAdLeavingApplication(AdCategory category)
        {
            var handler = this.OnAdLeavingApplication;
            if (handler != null)
                handler(category);
        }
    }

    public class VideoAdListener : AdListener
    {
        /// <summary>
        /// Like the base events, this can be raised from outside only through its Invoke method.
        /// </summary>
        public event Action<AdCategory> OnAdRewarded;
        
        public void InvokeAdRewarded(AdCategory category)
        {
            var handler = this.OnAdRewarded;
            if (handler != null)
                handler(category);
        }
    }
}
