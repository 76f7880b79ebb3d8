#if SUPPORT_ADMOB && SUPPORT_ADSYSEM
using System;
using System.Collections.Generic;
using AppsFlyerSDK;
using UnityEngine;

namespace Belravio
{
    public class AppsFlyerModule : TrackingModule, AnalyticsModule
    {
        const string TrackingGameObjectName = "AppsFlyerTrackerCallbacks";

        GameObject gameObject;
        AppsFlyerTrackerCallbacks callbacks;

        public void OnInitialize()
        {
            AppsFlyer.setAppsFlyerKey(AppConfig.Instance.AppsFlyer.DevKey);
            AppsFlyer.setAppID(Application.identifier);
            AppsFlyer.init(AppConfig.Instance.AppsFlyer.DevKey, TrackingGameObjectName);

            gameObject = new GameObject(TrackingGameObjectName);
            GameObject.DontDestroyOnLoad(gameObject);

            callbacks = gameObject.AddComponent<AppsFlyerTrackerCallbacks>();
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

        public void LogEvent(string name)
        {
            AppsFlyer.trackEvent(name, string.Empty);
        }

        public void LogEvent(string name, params AnalyticsParameter[] parameters)
        {
            var eventValues = new Dictionary<string, string>();
            foreach (var parameter in parameters)
            {
                eventValues.Add(parameter.Name, parameter.Value.ToString());
            }

            AppsFlyer.trackRichEvent(name, eventValues);
        }

        public void LogScreen(string screen)
        {
            AppsFlyer.trackEvent("Screen", screen);
        }

        public void LogError(string name, string error)
        {
            AppsFlyer.trackEvent("Error", error);
        }

        public void LogError(string name, Exception exception)
        {
            AppsFlyer.trackEvent("Error", exception.Message + " : " + exception.StackTrace);
        }

        public void SetUserProperty(string name, string property)
        {
        }

        public void SetUserId(string userId)
        {
            AppsFlyer.setCustomerUserID(userId);
        }

        public void SetAppsFlyerAdEvents(AdManager adManager)
        {
            foreach (AdCategory category in Enum.GetValues(typeof(AdCategory)))
            {
                var type = adManager.GetAdType(category);
                
                Debug.Log($"##### {type} # {category}");
                
                switch (type)
                {
                    case AdType.BannerView:
                        adManager.GetBannerAdListener(category).OnAdOpening += (cat) =>
                        {
                            AppsFlyer.trackRichEvent("AdImpression", new Dictionary<string, string>()
                            {
                                {"ad_type", "banner"}
                            });
                        };
                        
                        adManager.GetBannerAdListener(category).OnAdLeavingApplication += (cat) =>
                        {
                            AppsFlyer.trackRichEvent("AdClick", new Dictionary<string, string>()
                            {
                                {"ad_type", "banner"}
                            });
                        };
                        break;
                    
                    case AdType.Interstitial:
                        adManager.GetInterstitialAdListener(category).OnAdOpening += (cat) =>
                        {
                            AppsFlyer.trackRichEvent("AdImpression", new Dictionary<string, string>()
                            {
                                {"ad_type", "interstitial"}
                            });
                        };

                        adManager.GetInterstitialAdListener(category).OnAdLeavingApplication += (cat) =>
                        {
                            AppsFlyer.trackRichEvent("AdClick", new Dictionary<string, string>()
                            {
                                {"ad_type", "interstitial"}
                            });
                        };
                        break;
                    
                    case AdType.RewardBasedVideo:
                        adManager.GetRewardBasedVideoAdListener(category).OnAdOpening += (cat) =>
                        {
                            AppsFlyer.trackRichEvent("AdImpression", new Dictionary<string, string>()
                            {
                                {"ad_type", "rewarded_vide"}
                            });
                        };

                        adManager.GetRewardBasedVideoAdListener(category).OnAdLeavingApplication += (cat) =>
                        {
                            AppsFlyer.trackRichEvent("AdClick", new Dictionary<string, string>()
                            {
                                {"ad_type", "rewarded_vide"}
                            });
                        };
                        break;
                }
            }
        }

        public class AppsFlyerTrackerCallbacks : MonoBehaviour
        {

            public void didReceiveConversionData(string conversionData)
            {
                if (AppConfig.Instance.AppsFlyer.SendConversionToAnalytics && AnalyticsManager.Instance != null)
                    AnalyticsManager.Instance.SetUserProperty("conversion", conversionData);
                    
            }

            public void didReceiveConversionDataWithError(string error)
            {
            }

            public void didFinishValidateReceipt(string validateResult)
            {
            }

            public void didFinishValidateReceiptWithError(string error)
            {
            }

            public void onAppOpenAttribution(string validateResult)
            {
            }

            public void onAppOpenAttributionFailure(string error)
            {
            }

            #region Gameplay Events

            public void onInAppBillingSuccess()
            {
            }

            public void onInAppBillingFailure(string error)
            {
            }

            #endregion
        }
    }
}
#endif
