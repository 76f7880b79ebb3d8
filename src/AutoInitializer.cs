/*
 * Runs once before the first scene loads and starts each service manager with the module type it
 * uses: the debug panel in debug builds only, then audio, tracking, analytics, notifications, ads
 * and purchases.
 */
using UnityEngine;

using Belravio;

public class AutoInitializer
{
    /// <summary>
    /// BeforeSceneLoad makes Unity call this static method with no object placed in any scene.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	public static void Initialize()
	{
	    if (UnityEngine.Debug.isDebugBuild) {
	        SRDebug.Init();
	    }

	    AudioManager.Initialize();

        TrackingManager.Initialize<AppsFlyerModule>();
        AnalyticsManager.Initialize<GoogleAnalyticsModule>();
        AnalyticsManager.AddModule<AppsFlyerModule>();

        NotificationManager.Initialize<OneSignalModule>();

        AdManager.Initialize<IronSourceModule>();

        IAPManager.Initialize<UnityIAPModule>();

        // 広告効果測定
        TrackingManager.Instance.GetModule<AppsFlyerModule>().SetAppsFlyerAdEvents(AdManager.Instance);
    }
}
