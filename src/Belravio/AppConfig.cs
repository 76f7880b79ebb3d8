/*
 * Gathers settings for ads, AppsFlyer, Google Analytics, OneSignal, IronSource and Unity IAP into
 * one ScriptableObject asset that is loaded lazily from Resources. Each nested class is a
 * serializable settings group shown in the Unity inspector. The class-level fields each hold one
 * instance of a group. Code reads the values through AppConfig.Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belravio
{
    public class AppConfig : ScriptableObject
    {
        static AppConfig _instance;
        public static AppConfig Instance
        {
            get
            {
                // Resources.Load runs only while the cached reference is null, so a found asset is
                // read once. If no asset named AppConfig exists under a Resources folder, Load
                // returns null and every later access tries again.
                if (_instance == null)
                {
                    _instance = Resources.Load<AppConfig>("AppConfig");
                }
                return _instance;
            }
        }

        // Ad
        [Serializable] public class AdManagerConfig
        {
            public InterstitialAdOnResumeConfig InterstitialAdOnResume;
            public bool AudioMute = true;
        }

        [Serializable] public class InterstitialAdOnResumeConfig
        {
            /// <summary>
            /// Resume interstitials start disabled until the asset enables them.
            /// </summary>
            public bool Enable = false;
            public string Category;
            // Ensure a minimumInterval Time from last Ad Display
            public float MinIntervalTimeSec = 30;
            // Cover the flickering of the screen after an Interstitial Ad closes
            public float LoadingTimeSec = 0.7f;
        }

        [SerializeField] public AdManagerConfig AdManager;
        
        // AppsFlyer
        [Serializable] public class AppsFlyerConfig
        {
            public string DevKey;
            public string IOSAppID;
            public bool SendConversionToAnalytics = false;
        }
        [SerializeField] public AppsFlyerConfig AppsFlyer;
        
        // Google Analytics
        [Serializable] public class GoogleAnalyticsConfig
        {
            public GoogleAnalyticsConfigPlatform IOS;
            public GoogleAnalyticsConfigPlatform Android;
        }
        
        [Serializable] public class GoogleAnalyticsConfigPlatform
        {
            public string TrackingCode;
        }
        
        /// <summary>
        /// Google Analytics keeps a separate tracking code for each platform.
        /// </summary>
        [SerializeField] public GoogleAnalyticsConfig GoogleAnalytics;
        
        // OneSignal
        [Serializable] public class OneSignalConfig
        {
            public OneSignalConfigiOS IOS;
            public OneSignalConfigAndroid Android;
        }
        
        [Serializable] public class OneSignalConfigiOS
        {
            public string AppID;
        }
        
        [Serializable] public class OneSignalConfigAndroid
        {
            public string AppID;
            public string GoogleProjectNumber;
        }
        
        [SerializeField] public OneSignalConfig OneSignal;
        
        // AdNetwork
        
        [Serializable]
        public class IronSourceConfig
        {
            public IronSourceConfigPlatform IOS;
            public IronSourceConfigPlatform Android;

            /// <summary>
            /// Current always returns the Android settings, whatever platform is running. The IOS
            /// settings are reached only through their own field.
            /// </summary>
            public IronSourceConfigPlatform Current
            {
                get
                {
                    return Android;
                }
            }
        }

        [Serializable]
        public class IronSourceConfigPlatform
        {
            public string AppKey;
            /// <summary>
            /// Each entry describes one ad unit: its category, placement, ad type, whether it
            /// auto-loads, and a banner size. AutoLoad defaults to true on new entries.
            /// </summary>
            public List<IronSourceAdUnitConfig> AdUnitList;
        }

        [Serializable]
        public class IronSourceAdUnitConfig
        {
            
            public string Category;
            public string Placement;
            public AdType AdType;
            // To avoid the situation where some AdUnit does not equal AutoLoad
            public bool AutoLoad = true;
            // Banner
            public BannerAdSize AdSize;
        }
        
        [SerializeField] public IronSourceConfig IronSource;
        
        // Unity IAP
        
        [Serializable] public class UnityIAPConfig
        {
            /// <summary>
            /// HideInInspector keeps this field serialized but out of the inspector view.
            /// </summary>
            [HideInInspector]   public string CallbackClassName;
                                public List<IAPProductConfig> Products;
        }
        
        [Serializable] public class IAPProductConfig
        {
            public string Name;
            public string ProductId;
            public IAPProductType ProductType;
        }
        
        [SerializeField] public UnityIAPConfig UnityIAP;
    }
}
