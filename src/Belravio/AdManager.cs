/*
 * Puts one ad module behind switches for ad type and category, allows only one full-screen ad at a
 * time, and pauses game music while those ads play. A hidden behaviour object created in
 * OnInitialize holds the busy flags, runs the delayed-show coroutine and receives app pause and
 * resume events. When the resume ad is enabled in config, going to the background puts up a native
 * Android loading overlay. On return, the configured interstitial either plays behind that overlay
 * or the overlay is simply hidden, depending on how long the app was away.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Belravio;

namespace Belravio {
	public class AdManager : ModuleManagerBase<AdManager, AdModule> {
		public GameObject GameObject;
		private AdManagerBehaviour behaviour;
		
		/// <summary>
		/// Every Load and Show call checks these sets. A call is refused if either the ad type that
		/// method handles or the requested category is listed.
		/// </summary>
		private HashSet<AdType> disableAdTypes = new HashSet<AdType>();
		private HashSet<AdCategory> disableAdCategories = new HashSet<AdCategory>();
		
		/// <summary>
		/// Set to true as soon as the overlay is requested, before the UI thread has run the
		/// runnable, and set back to false by hideLoadingView.
		/// </summary>
		private static bool isLoadingViewShowing = false;
		/// <summary>
		/// Android view constants, read once through JNI when the class is first used.
		/// </summary>
		private static int viewVisible = new AndroidJavaClass("android.view.View").GetStatic<int>("VISIBLE");
		private static int viewGone = new AndroidJavaClass("android.view.View").GetStatic<int>("GONE");
		/// <summary>
		/// The current Unity activity. All overlay work is posted to its UI thread with
		/// runOnUiThread, because Android views may only be changed on that thread.
		/// </summary>
		private static AndroidJavaObject jActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		/// <summary>
		/// Created the first time the overlay is shown and reused after that; later calls only
		/// switch it between VISIBLE and GONE.
		/// </summary>
		private static AndroidJavaObject jFrameLayout;
		
		/// <summary>
		/// AndroidJavaProxy routes the Java onTouch call to the method with the same name.
		/// Returning true marks each touch as consumed, so taps do not reach the game under the
		/// overlay.
		/// </summary>
		private class AndroidOnTouchListener : AndroidJavaProxy {
			public AndroidOnTouchListener() : base("android.view.View$OnTouchListener") {}
			
			private bool onTouch(AndroidJavaObject v, AndroidJavaObject ev) {
				return true;
			}
		}
		
		/// <summary>
		/// Builds the overlay once: a full-screen FrameLayout holding a centred white label on
		/// black at alpha 204 of 255. The text size scales with NativeUtilsPlugin.GetWidth; for
		/// example, 1080 gives 72.
		/// </summary>
		private static AndroidJavaRunnable createLoadingViewRunnable = new AndroidJavaRunnable(() => {
			float textSize = NativeUtilsPlugin.GetWidth() / 15f;
			jFrameLayout = new AndroidJavaObject("android.widget.FrameLayout", jActivity);
			AndroidJavaObject jTextView = new AndroidJavaObject("android.widget.TextView", jActivity);
			int color = (new AndroidJavaClass("android.graphics.Color")).CallStatic<int>("argb", 204, 0, 0, 0);
			jTextView.Call("setBackgroundColor", color);
			jTextView.Call("setText", "Loading ..");
			jTextView.Call("setTextSize", textSize);
			jTextView.Call("setTextColor", (new AndroidJavaClass("android.graphics.Color")).GetStatic<int>("WHITE"));
			jTextView.Call("setGravity", (new AndroidJavaClass("android.view.Gravity")).GetStatic<int>("CENTER"));
			jFrameLayout.Call("addView", jTextView);
			jFrameLayout.Call("setOnTouchListener", new AndroidOnTouchListener());
			
			int matchParent = (new AndroidJavaClass("android.view.ViewGroup$LayoutParams")).GetStatic<int>("MATCH_PARENT");
			AndroidJavaObject jLayoutParams = new AndroidJavaObject("android.widget.FrameLayout$LayoutParams", matchParent, matchParent);
			jActivity.Call("addContentView", jFrameLayout, jLayoutParams);
		});
		
		private static AndroidJavaRunnable showLoadingViewRunnable;
		
		/// <summary>
		/// Does nothing when the resume ad is disabled. The first call creates the overlay, and
		/// later calls only make the existing one visible again.
		/// </summary>
		private static void showLoadingView() {
			if (!AppConfig.Instance.AdManager.InterstitialAdOnResume.Enable) {
				return;
			}
			
			if (jFrameLayout == null) {
				jActivity.Call("runOnUiThread", createLoadingViewRunnable);
			} else {
				showLoadingViewRunnable = new AndroidJavaRunnable(() => {
					jFrameLayout.Call("setVisibility", viewVisible);
				});
				jActivity.Call("runOnUiThread", showLoadingViewRunnable);
			}
			
			isLoadingViewShowing = true;
		}
		
		/// <summary>
		/// The null check covers a hide that is posted before the overlay was ever created.
		/// </summary>
		private static AndroidJavaRunnable hideLoadingViewRunnable = new AndroidJavaRunnable(() => {
			if (jFrameLayout != null) {
				jFrameLayout.Call("setVisibility", viewGone);
			}
		});
		
		private static void hideLoadingView() {
			jActivity.Call("runOnUiThread", hideLoadingViewRunnable);
			
			isLoadingViewShowing = false;
		}
		
		private static void BringToFrontLoadingView() {
			if (!AppConfig.Instance.AdManager.InterstitialAdOnResume.Enable) {
				return;
			}
		}
		
		/// <summary>
		/// The host GameObject survives scene loads, so the behaviour's coroutines and pause events
		/// keep working across scenes.
		/// </summary>
		public override void OnInitialize() {
			GameObject = new GameObject("~" + GetType().Name);
			GameObject.DontDestroyOnLoad(GameObject);
			behaviour = GameObject.AddComponent<AdManagerBehaviour>();
		}
		
		public AdType GetAdType(AdCategory adCategory) {
			return Module.GetAdType(adCategory);
		}
		
		// BannerView
		public void LoadBannerAd(AdCategory category, Action<AdCategory, bool> callback = null) {
			// Unlike the interstitial and video loaders, a refused banner load returns without
			// invoking the callback.
			if (disableAdTypes.Contains(AdType.BannerView) || disableAdCategories.Contains(category)) {
				return;
			}
			
			Module.LoadBannerAd(category, callback);
		}
		
		public void ShowBannerAd(AdCategory category) {
			if (disableAdTypes.Contains(AdType.BannerView) || disableAdCategories.Contains(category)) {
				return;
			}
			
			Module.ShowBannerAd(category);
			
			BringToFrontLoadingView();
		}
		
		public void HideBannerAd(AdCategory category) {
			Module.HideBannerAd(category);
		}
		
		public AdListener GetBannerAdListener(AdCategory category) {
			return Module.GetBannerAdListener(category);
		}
		
		public void SetBannerAdPosition(AdCategory category, BannerAdPosition position) {
			Module.SetBannerAdPosition(category, position);
		}
		
		public void SetBannerAdPosition(AdCategory category, int x, int y) {
			Module.SetBannerAdPosition(category, x, y);
		}
		
		// INTERSTITIAL
		public void LoadInterstitialAd(AdCategory category, Action<AdCategory, bool> callback = null) {
			// A refused load still reports (category, false) through the callback.
			if (disableAdTypes.Contains(AdType.Interstitial) || disableAdCategories.Contains(category)) {
				if (callback != null) {
					callback(category, false);
				}
				return;
			}
			
			Module.LoadInterstitialAd(category, callback);
		}
		
		public void ShowInterstitial(AdCategory category, Action<AdCategory, bool> callback = null) {
			if (disableAdTypes.Contains(AdType.Interstitial) || disableAdCategories.Contains(category)) {
				if (callback != null) {
					callback(category, false);
				}
				return;
			}
			
			// The two busy flags are shared by interstitials and rewarded videos, so a second
			// full-screen ad of either kind is refused with false.
			if (behaviour.IsInterstitialShowing || behaviour.IsRewardedVideoAdShowing) {
				if (callback != null) {
					callback(category, false);
				}
				return;
			}
			// Set before the module is asked, so a call that arrives before the ad finishes is
			// refused.
			behaviour.IsInterstitialShowing = true;
			
			// Music is paused only when an ad is loaded and AudioMute is on. The completion
			// handler below resumes it with only the AudioMute check.
			if (Module.IsInterstitialAdLoaded(category) && AppConfig.Instance.AdManager.AudioMute && AudioManager.Instance != null) {
				AudioManager.Instance.PauseBGM();
			}
			Module.ShowInterstitialAd(category, (cat, result) => {
				if (AppConfig.Instance.AdManager.AudioMute && AudioManager.Instance != null) {
					AudioManager.Instance.ResumeBGM();
				}
				if (callback != null) {
					callback(cat, result);
				}
				
				// Cleared only after the caller's callback returns, so calling Show from inside
				// that callback is refused with false.
				behaviour.IsInterstitialShowing = false;
			});
		}
		
		public AdListener GetInterstitialAdListener(AdCategory category) {
			return Module.GetInterstitialAdListener(category);
		}
		
		public bool IsInterstitialAdLoaded(AdCategory category) {
			return Module.IsInterstitialAdLoaded(category);
		}
		
		// REWARD_BASED_VIDEO
		public void LoadRewardBasedVideoAd(AdCategory category, Action<AdCategory, bool> callback = null) {
			if (disableAdTypes.Contains(AdType.RewardBasedVideo) || disableAdCategories.Contains(category)) {
				if (callback != null) {
					callback(category, false);
				}
				return;
			}
			
			Module.LoadRewardBasedVideoAd(category, callback);
		}
		
		public void ShowRewardBasedVideoAd(AdCategory category, Action<AdCategory, bool, bool> callback = null) {
			if (disableAdTypes.Contains(AdType.RewardBasedVideo) || disableAdCategories.Contains(category)) {
				if (callback != null) {
					callback(category, false, false);
				}
				return;
			}
			
			// Same single-ad guard as ShowInterstitial; refusals report (category, false, false).
			if (behaviour.IsInterstitialShowing || behaviour.IsRewardedVideoAdShowing) {
				if (callback != null) {
					callback(category, false, false);
				}
				return;
			}
			behaviour.IsRewardedVideoAdShowing = true;
			
			if (Module.IsRewardBasedVideoAdLoaded(category) && AppConfig.Instance.AdManager.AudioMute && AudioManager.Instance != null) {
				AudioManager.Instance.PauseBGM();
			}
			// The third value is passed through from the module unchanged, and the busy flag
			// clears only after the caller's callback has run.
			Module.ShowRewardBasedVideoAd(category, (cat, result, rewarded) => {
				if (AppConfig.Instance.AdManager.AudioMute && AudioManager.Instance != null) {
					AudioManager.Instance.ResumeBGM();
				}
				if (callback != null) {
					callback(cat, result, rewarded);
				}
				
				behaviour.IsRewardedVideoAdShowing = false;
			});
		}
		
		public VideoAdListener GetRewardBasedVideoAdListener(AdCategory category) {
			return Module.GetRewardBasedVideoAdListener(category);
		}
		
		public bool IsRewardBasedVideoAdLoaded(AdCategory category) {
			return Module.IsRewardBasedVideoAdLoaded(category);
		}
		
		// unique
		public void ShowInterstitialWithLoading(AdCategory category, Action<AdCategory, bool> callback = null, float loadingTimeSec = -1f) {
			// Any negative value, including the default -1, means the configured LoadingTimeSec is
			// used.
			if (loadingTimeSec < 0f) {
				loadingTimeSec = AppConfig.Instance.AdManager.InterstitialAdOnResume.LoadingTimeSec;
			}
			behaviour.StartCoroutine(loadingCoroutine(loadingTimeSec, category, callback));
		}
		
		public void DisableAds(params AdType[] adTypes) {
			foreach (AdType a in adTypes) {
				disableAdTypes.Add(a);
				
				// Disabling banners also hides every banner category the module reports.
				// Interstitials and videos are only blocked for future calls.
				if (a == AdType.BannerView) {
					AdCategory[] categories = Module.GetAdCategories(a);
					foreach (AdCategory c in categories) {
						Module.HideBannerAd(c);
					}
				}
			}
		}
		
		public void DisableAds(params AdCategory[] adCategories) {
			foreach (AdCategory c in adCategories) {
				disableAdCategories.Add(c);
				
				AdType from = Module.GetAdType(c);
				if (from == AdType.BannerView) {
					Module.HideBannerAd(c);
				}
			}
		}
		
		/// <summary>
		/// Re-enabling only lifts the block; banners hidden by DisableAds stay hidden until
		/// ShowBannerAd is called again.
		/// </summary>
		public void EnableAds(params AdType[] adTypes) {
			foreach (AdType a in adTypes) {
				if (disableAdTypes.Contains(a)) {
					disableAdTypes.Remove(a);
				}
			}
		}
		
		public void EnableAds(params AdCategory[] adCategories) {
			foreach (AdCategory c in adCategories) {
				if (disableAdCategories.Contains(c)) {
					disableAdCategories.Remove(c);
				}
			}
		}
		
		public void UpdateIntervalStartTime() {
			behaviour.UpdateIntervalStartTime();
		}
		
		/// <summary>
		/// Waits until the end of the frame, then waitTime in real seconds, which ignore
		/// Time.timeScale. The wrapped callback hides the overlay whether the ad played or was
		/// refused, because refusals also go through the callback.
		/// </summary>
		IEnumerator loadingCoroutine(float waitTime, AdCategory category, Action<AdCategory, bool> callback) {
			yield return new WaitForEndOfFrame();
			yield return new WaitForSecondsRealtime(waitTime);
			ShowInterstitial(category, (cat, ret) => {
				hideLoadingView();
				if (callback != null) {
					callback(cat, ret);
				}
			});
		}
		
		/// <summary>
		/// Holds the busy flags and the resume-interval timestamp, and receives Unity's pause
		/// events for the whole manager.
		/// </summary>
		private class AdManagerBehaviour : MonoBehaviour {
			public bool IsInterstitialShowing = false;
			public bool IsRewardedVideoAdShowing = false;
			private long intervalStartTime;
			
			void OnApplicationPause(bool pauseStatus) {
				if (pauseStatus) {
					if (AppConfig.Instance.AdManager.InterstitialAdOnResume.Enable && !IsInterstitialShowing && !IsRewardedVideoAdShowing && !AdManager.isLoadingViewShowing) {
						// The overlay goes up only if more than 5 s of game time has passed, a
						// category is configured, and the last reset was more than 10,000,000
						// ticks (1 s) ago.
						bool isInterval = Time.time > 5f;
						isInterval &= !String.IsNullOrEmpty(AppConfig.Instance.AdManager.InterstitialAdOnResume.Category);
						isInterval &= DateTime.UtcNow.Ticks - intervalStartTime > 10000000L;
						// Reset on every qualifying pause, even when the overlay is not shown, so
						// the resume check measures time spent in the background.
						UpdateIntervalStartTime();
						if (isInterval) {
							AdManager.showLoadingView();
						}
					}
				} else {
					if (AdManager.isLoadingViewShowing) {
						// With MinIntervalTimeSec set to 30, the limit is 300,000,000 ticks. A 10
						// s absence just hides the overlay, while a 40 s absence plays the
						// configured interstitial behind it.
						if (DateTime.UtcNow.Ticks - intervalStartTime > (long)(AppConfig.Instance.AdManager.InterstitialAdOnResume.MinIntervalTimeSec * 1e+7f)) {
							try {
								// Enum.Parse throws for a name that is not an AdCategory member,
								// and the catch then removes the overlay instead of leaving it up.
								AdCategory category = (AdCategory)Enum.Parse(typeof(AdCategory), AppConfig.Instance.AdManager.InterstitialAdOnResume.Category);
								AdManager.Instance.ShowInterstitialWithLoading(category);
							} catch {
								AdManager.hideLoadingView();
							}
						} else {
							AdManager.hideLoadingView();
						}
					}
				}
			}
			
			public void UpdateIntervalStartTime() {
				intervalStartTime = DateTime.UtcNow.Ticks;
			}
		}
	}
}
