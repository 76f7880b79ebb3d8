// Stand-in for the ironSource ad SDK (com.ironsource.mediationsdk.IronSource), reached through the
// Java bridge. No ad network is contacted. init records the ad units; a banner loads on the next
// frame and shows or hides with its visibility; an interstitial is ready a frame after it is asked
// for, and a rewarded video a frame after init or after the last one closed (the SDK fetches those
// by itself). A shown ad is an activity over the game: from the next frame the app is paused while
// the ad plays for 3 s, calling the game's listener as it opens and closes; it resumes after the
// closing calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AndroidStandIns
{
    [JavaClass("com.ironsource.mediationsdk.IronSource$AD_UNIT")]
    public class IronSourceAdUnit
    {
        public static IronSourceAdUnit BANNER = new IronSourceAdUnit("BANNER");
        public static IronSourceAdUnit INTERSTITIAL = new IronSourceAdUnit("INTERSTITIAL");
        public static IronSourceAdUnit REWARDED_VIDEO = new IronSourceAdUnit("REWARDED_VIDEO");

        IronSourceAdUnit(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    [JavaClass("com.ironsource.mediationsdk.EBannerSize")]
    public class EBannerSize
    {
        public static EBannerSize BANNER = new EBannerSize("BANNER");
        public static EBannerSize LARGE = new EBannerSize("LARGE");
        public static EBannerSize RECTANGLE = new EBannerSize("RECTANGLE");
        public static EBannerSize SMART = new EBannerSize("SMART");

        EBannerSize(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class IronSourceError
    {
        /// <summary>
        /// Carries only a message, whereas the SDK's error also carries a code (getErrorCode).
        /// </summary>
        readonly string message;

        public IronSourceError(string message)
        {
            this.message = message;
        }

        public string getErrorMessage()
        {
            return message;
        }
    }

    public class Placement
    {
        /// <summary>
        /// The name is dropped, so listeners get a placement with no name or reward, unlike the
        /// SDK's placement, which reports both.
        /// </summary>
        public Placement(string name)
        {
        }
    }

    public class IronSourceBannerLayout : FrameLayout
    {
        public bool Loaded { get; internal set; }
        internal AndroidJavaProxy Listener { get; private set; }

        public void setBannerListener(AndroidJavaProxy listener)
        {
            Listener = listener;
        }
    }

    [JavaClass("com.ironsource.mediationsdk.IronSource")]
    public static class IronSource
    {
        const float PlayTime = 3f;

        static readonly HashSet<IronSourceAdUnit> units = new HashSet<IronSourceAdUnit>();
        static AndroidJavaProxy interstitialListener;
        static AndroidJavaProxy rewardedVideoListener;
        static bool interstitialReady;
        static bool rewardedVideoAvailable;

        /// <summary>
        /// The full-screen ad on screen ("interstitial" or "rewarded video"), or null.
        /// </summary>
        public static string ShowingAd { get; private set; }

        public static float ShowingUntil { get; private set; }

        public static void init(Activity activity, string appKey, object[] adUnits)
        {
            foreach (IronSourceAdUnit unit in adUnits.Cast<IronSourceAdUnit>())
            {
                units.Add(unit);
            }
            Debug.Log("IronSource: init " + appKey + " with " + string.Join(", ", units.Select(u => u.Name)));
            if (units.Contains(IronSourceAdUnit.REWARDED_VIDEO))
            {
                fetchRewardedVideo();
            }
        }

        /// <summary>
        /// This and onResume do nothing here, whereas the SDK needs both calls to follow the game
        /// activity's lifecycle.
        /// </summary>
        public static void onPause(Activity activity)
        {
        }

        public static void onResume(Activity activity)
        {
        }

        static void call(AndroidJavaProxy listener, string method, params object[] args)
        {
            if (listener != null)
            {
                listener.Invoke(method, args);
            }
        }

        // Banner

        public static IronSourceBannerLayout createBanner(Activity activity, EBannerSize size)
        {
            // The size and activity are ignored, so every banner is the same empty layout, unlike
            // the SDK, which builds a banner of the asked size.
            return new IronSourceBannerLayout();
        }

        public static void loadBanner(IronSourceBannerLayout banner)
        {
            loadBanner(banner, null);
        }

        public static void loadBanner(IronSourceBannerLayout banner, string placement)
        {
            EngineLoop.Schedule(() =>
            {
                if (!units.Contains(IronSourceAdUnit.BANNER))
                {
                    call(banner.Listener, "onBannerAdLoadFailed", new IronSourceError("Banner was not initialized"));
                    return;
                }
                banner.Loaded = true;
                call(banner.Listener, "onBannerAdLoaded");
            });
        }

        public static void destroyBanner(IronSourceBannerLayout banner)
        {
            UnityPlayer.currentActivity.ContentViews.Remove(banner);
        }

        // Interstitial

        public static void setInterstitialListener(AndroidJavaProxy listener)
        {
            interstitialListener = listener;
        }

        public static void loadInterstitial()
        {
            EngineLoop.Schedule(() =>
            {
                if (!units.Contains(IronSourceAdUnit.INTERSTITIAL))
                {
                    call(interstitialListener, "onInterstitialAdLoadFailed", new IronSourceError("Interstitial was not initialized"));
                    return;
                }
                interstitialReady = true;
                call(interstitialListener, "onInterstitialAdReady");
            });
        }

        public static bool isInterstitialReady()
        {
            return interstitialReady;
        }

        /// <summary>
        /// This and isRewardedVideoPlacementCapped always answer false here, whereas the SDK
        /// answers whether the placement has reached its configured cap or pacing.
        /// </summary>
        public static bool isInterstitialPlacementCapped(string placement)
        {
            return false;
        }

        public static void showInterstitial()
        {
            showInterstitial(null);
        }

        public static void showInterstitial(string placement)
        {
            if (!interstitialReady || ShowingAd != null)
            {
                call(interstitialListener, "onInterstitialAdShowFailed", new IronSourceError("No interstitial to show"));
                return;
            }
            interstitialReady = false;
            play("interstitial");
            call(interstitialListener, "onInterstitialAdOpened");
            call(interstitialListener, "onInterstitialAdShowSucceeded");
            EngineLoop.Schedule(() =>
            {
                ShowingAd = null;
                call(interstitialListener, "onInterstitialAdClosed");
                EngineLoop.Cover(false);
            }, PlayTime);
        }

        // Rewarded video

        public static void setRewardedVideoListener(AndroidJavaProxy listener)
        {
            rewardedVideoListener = listener;
        }

        static void fetchRewardedVideo()
        {
            EngineLoop.Schedule(() =>
            {
                rewardedVideoAvailable = true;
                call(rewardedVideoListener, "onRewardedVideoAvailabilityChanged", true);
            });
        }

        public static bool isRewardedVideoAvailable()
        {
            return rewardedVideoAvailable;
        }

        public static bool isRewardedVideoPlacementCapped(string placement)
        {
            return false;
        }

        public static void showRewardedVideo()
        {
            showRewardedVideo(null);
        }

        public static void showRewardedVideo(string placement)
        {
            if (!rewardedVideoAvailable || ShowingAd != null)
            {
                call(rewardedVideoListener, "onRewardedVideoAdShowFailed", new IronSourceError("No rewarded video to show"));
                return;
            }
            rewardedVideoAvailable = false;
            call(rewardedVideoListener, "onRewardedVideoAvailabilityChanged", false);
            play("rewarded video");
            call(rewardedVideoListener, "onRewardedVideoAdOpened");
            call(rewardedVideoListener, "onRewardedVideoAdStarted");
            EngineLoop.Schedule(() =>
            {
                ShowingAd = null;
                call(rewardedVideoListener, "onRewardedVideoAdEnded");
                call(rewardedVideoListener, "onRewardedVideoAdRewarded", new Placement(placement ?? "DefaultRewardedVideo"));
                call(rewardedVideoListener, "onRewardedVideoAdClosed");
                fetchRewardedVideo();
                EngineLoop.Cover(false);
            }, PlayTime);
        }

        static void play(string ad)
        {
            ShowingAd = ad;
            ShowingUntil = Time.realtimeSinceStartup + PlayTime;
            Debug.Log("IronSource: showing " + ad);
            EngineLoop.Schedule(() => EngineLoop.Cover(true));
        }
    }
}
