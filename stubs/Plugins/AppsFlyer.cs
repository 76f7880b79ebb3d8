// Stand-in for the AppsFlyer attribution SDK (AppsFlyerSDK): the tracking service is not reached;
// it logs what it is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AppsFlyerSDK
{
    public static class AppsFlyer
    {
        /// <summary>
        /// This and setAppID drop their value, whereas the SDK stores it for its later calls.
        /// </summary>
        public static void setAppsFlyerKey(string key)
        {
        }

        public static void setAppID(string appId)
        {
        }

        public static void init(string devKey, string gameObjectName)
        {
            Debug.Log("AppsFlyer: init, callbacks to " + gameObjectName);
        }

        public static void trackEvent(string eventName, string eventValue)
        {
            Debug.Log("AppsFlyer: " + eventName + " " + eventValue);
        }

        public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
        {
            Debug.Log("AppsFlyer: " + eventName + " " + string.Join(", ", eventValues.Select(v => v.Key + "=" + v.Value)));
        }

        public static void setCustomerUserID(string id)
        {
            Debug.Log("AppsFlyer: user " + id);
        }
    }
}
