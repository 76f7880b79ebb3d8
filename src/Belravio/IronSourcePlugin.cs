/*
 * Connects a Unity game to the IronSource Android SDK through raw JNI calls,
 * AndroidJavaClass/AndroidJavaObject and AndroidJavaProxy listeners. Initialize turns the ad-type
 * bit flags into a Java AD_UNIT array, attaches a helper behaviour to the ad manager's GameObject
 * and calls IronSource.init with the current activity and app key. BannerView, Interstitial and
 * RewardedVideo each wrap one ad format: they post SDK calls to the Android UI thread, take SDK
 * callbacks through a proxy, and pass them through an internal listener to the public Listener and
 * the load and show callbacks. The static behaviour field is null until Initialize runs, and the
 * interstitial and rewarded paths use it to get back onto the Unity thread and to start
 * coroutines. The behaviour also forwards app pause and resume to the SDK.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;

namespace Belravio
{
	public class IronSourcePlugin: MonoBehaviour
	{
        /// <summary>
        /// Each Initialize call adds a fresh component and replaces this reference; Interstitial
        /// and RewardedVideo reach the Unity thread only through it.
        /// </summary>
        private static IronSourceBehaviour behaviour;

        /// <summary>
        /// Builds the AD_UNIT array in the fixed order banner, interstitial, rewarded video. For
        /// example, with the banner and rewarded bits set, n is 2 and the array is [BANNER,
        /// REWARDED_VIDEO]; with no bits set, init receives an empty array.
        /// </summary>
        public static void Initialize(string appKey, int adTypeFlag)
        {
            behaviour = ManagerBase<AdManager>.Instance.GameObject.AddComponent<IronSourceBehaviour>();

            // The first pass only counts, because a Java array is created with a fixed length. The
            // second pass must test the same flags in the same order so that idx ends equal to n.
            int n = 0;
            // The masked value must equal the whole constant, so a constant with several bits
            // counts only when all of them are set.
            if ((adTypeFlag & IronSourceModule.AdTypeFlagBanner) == IronSourceModule.AdTypeFlagBanner)
            {
                n++;
            }
            if ((adTypeFlag & IronSourceModule.AdTypeFlagInterstitial) == IronSourceModule.AdTypeFlagInterstitial)
            {
                n++;
            }
            if ((adTypeFlag & IronSourceModule.AdTypeFlagRewardedVideo) == IronSourceModule.AdTypeFlagRewardedVideo)
            {
                n++;
            }

            // "$AD_UNIT" is the JNI binary name of the nested Java enum, which is used as the
            // array's element type.
            var adUnitClass = AndroidJNI.FindClass("com/ironsource/mediationsdk/IronSource$AD_UNIT");
            var adUnits = AndroidJNI.NewObjectArray(n, adUnitClass, IntPtr.Zero);

            int idx = 0;
            if ((adTypeFlag & IronSourceModule.AdTypeFlagBanner) == IronSourceModule.AdTypeFlagBanner)
            {
                // Enum constants are read as static fields whose type signature is the enum
                // itself.
                var bannerFieldId = AndroidJNI.GetStaticFieldID(adUnitClass, "BANNER", "Lcom/ironsource/mediationsdk/IronSource$AD_UNIT;");
                var bannerField = AndroidJNI.GetStaticObjectField(adUnitClass, bannerFieldId);
                AndroidJNI.SetObjectArrayElement(adUnits, idx++, bannerField);
            }
            if ((adTypeFlag & IronSourceModule.AdTypeFlagInterstitial) == IronSourceModule.AdTypeFlagInterstitial)
            {
                var interstitialFieldId = AndroidJNI.GetStaticFieldID(adUnitClass, "INTERSTITIAL", "Lcom/ironsource/mediationsdk/IronSource$AD_UNIT;");
                var interstitialField = AndroidJNI.GetStaticObjectField(adUnitClass, interstitialFieldId);
                AndroidJNI.SetObjectArrayElement(adUnits, idx++, interstitialField);
            }
            if ((adTypeFlag & IronSourceModule.AdTypeFlagRewardedVideo) == IronSourceModule.AdTypeFlagRewardedVideo)
            {
                var rewardedAdFieldId = AndroidJNI.GetStaticFieldID(adUnitClass, "REWARDED_VIDEO", "Lcom/ironsource/mediationsdk/IronSource$AD_UNIT;");
                var rewardedAdField = AndroidJNI.GetStaticObjectField(adUnitClass, rewardedAdFieldId);
                AndroidJNI.SetObjectArrayElement(adUnits, idx++, rewardedAdField);
            }

            // UnityPlayer.currentActivity is the activity hosting the Unity view; init takes it as
            // its first argument.
            var playerClass = AndroidJNI.FindClass("com/unity3d/player/UnityPlayer");
            var activityFieldId = AndroidJNI.GetStaticFieldID(playerClass, "currentActivity", "Landroid/app/Activity;");
            var activity = AndroidJNI.GetStaticObjectField(playerClass, activityFieldId);

            var jAppKey = AndroidJNI.NewStringUTF(appKey);

            var ironSourceClass = AndroidJNI.FindClass("com/ironsource/mediationsdk/IronSource");
            // The signature must match init(Activity, String, AD_UNIT[]) returning void exactly,
            // or the method lookup does not find it.
            var initMethodId = AndroidJNI.GetStaticMethodID(ironSourceClass, "init", "(Landroid/app/Activity;Ljava/lang/String;[Lcom/ironsource/mediationsdk/IronSource$AD_UNIT;)V");
            // Arguments go in parameter order, and object references use the jvalue's l member.
            jvalue[] args = new jvalue[3];
            args[0].l = activity;
            args[1].l = jAppKey;
            args[2].l = adUnits;
            AndroidJNI.CallStaticVoidMethod(ironSourceClass, initMethodId, args);
        }

        /// <summary>
        /// Resolved once when the type's statics are initialized and shared by every wrapper and by
        /// the pause and resume forwarding.
        /// </summary>
        private static readonly AndroidJavaObject jActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        private static readonly AndroidJavaClass jIronSource = new AndroidJavaClass("com.ironsource.mediationsdk.IronSource");

        /// <summary>
        /// Lets code that may run off the Unity thread, such as SDK callbacks, queue work that
        /// Update then runs on the Unity thread.
        /// </summary>
        private class IronSourceBehaviour : MonoBehaviour
        {
            /// <summary>
            /// Captured in Awake, which AddComponent runs on the Unity thread.
            /// </summary>
            private int unityThreadId;
            private List<Action> actionList = new List<Action>();

            /// <summary>
            /// On the Unity thread the action runs at once, before this returns. From any other
            /// thread it is queued under the lock and runs at the next Update.
            /// </summary>
            public void RunOnUnityThread(Action action)
            {
                if (unityThreadId == Thread.CurrentThread.ManagedThreadId)
                {
                    action();
                    return;
                }
                lock (actionList)
                {
                    actionList.Add(action);
                }
            }

            /// <summary>
            /// StartCoroutine has to be called on the Unity thread, so the start itself is routed
            /// through RunOnUnityThread.
            /// </summary>
            public void StartCoroutineOnUnityThread(IEnumerator coroutine)
            {
                RunOnUnityThread(() =>
                {
                    StartCoroutine(coroutine);
                });
            }

            void Awake()
            {
                unityThreadId = Thread.CurrentThread.ManagedThreadId;
            }

            void Update()
            {
                // This Count check takes no lock. It only skips empty frames, and an action added
                // during the check is still run on a later frame.
                if (actionList.Count == 0)
                {
                    return;
                }

                // The queued actions are taken out under the lock, so an action queued while they
                // run waits for the next frame.
                List<Action> actions;
                lock (actionList)
                {
                    // The actions run from a copy, outside the lock, so threads queueing work are
                    // not held up while they execute.
                    actions = new List<Action>(actionList);
                    actionList.Clear();
                }
                actions.ForEach(a =>
                {
                    a();
                });
            }

            /// <summary>
            /// Unity passes true when the app pauses and false when it resumes; each case calls the
            /// matching IronSource method with the cached activity.
            /// </summary>
            void OnApplicationPause(bool pauseStatus)
            {
                if (pauseStatus)
                {
                    jIronSource.CallStatic("onPause", jActivity);
                }
                else
                {
                    jIronSource.CallStatic("onResume", jActivity);
                }
            }
        }

		/// <summary>
		/// Holds at most one Java banner view at a time. Each LoadAd destroys the previous view and
		/// creates a new one that starts hidden. The last requested position is stored and applied
		/// again once the new banner loads.
		/// </summary>
		public class BannerView
		{
			public AdListener Listener;
			/// <summary>
			/// Called with (category, success) on every load outcome. Unlike in Interstitial, it is
			/// not cleared after a success.
			/// </summary>
			public Action<AdCategory, bool> LoadListener;
			public bool IsLoading;

			/// <summary>
			/// Assigned inside LoadAd's UI-thread runnable. Show, Hide and SetPosition post to the
			/// same thread, so when they are called after LoadAd their runnables run after it.
			/// </summary>
			private UnityEngine.AndroidJavaObject jBannerView;
			/// <summary>
			/// GONE also removes the view from layout, unlike INVISIBLE.
			/// </summary>
			private static int jViewVisible = (new AndroidJavaClass("android.view.View")).GetStatic<int>("VISIBLE");
			private static int jViewGone = (new AndroidJavaClass("android.view.View")).GetStatic<int>("GONE");

			AdCategory adCategory;
			AdListener parentListener;

			/// <summary>
			/// Built once, so every Java banner this wrapper creates reports through the same
			/// internal listener.
			/// </summary>
			public BannerView() {
				parentListener = createAdListener();
			}

			/// <summary>
			/// On load, the stored position is applied again because each new view is added with
			/// Top params; with status None the banner stays at top centre.
			/// </summary>
			private AdListener createAdListener () {
				AdListener listener = new AdListener();
				listener.OnAdLoaded += c => {
					if (Listener != null) {
						Listener.InvokeAdLoaded(c);
					}
					if (LoadListener != null) {
						LoadListener(c, true);
					}

					// For example, after SetPosition(10, 20) and then LoadAd, the new view starts
					// at top centre and is moved back to the margins for (10, 20) dp.
					if (positionStatus == BannerAdPositionStatus.Absolute) {
						SetPosition(positionXY.x, positionXY.y);
					}
					else if (positionStatus == BannerAdPositionStatus.Alignment) {
						SetPosition(position);
					}

					IsLoading = false;
				};
				listener.OnAdFailedToLoad += (c, err) => {
					if (Listener != null) {
						Listener.InvokeAdFailedToLoad(c, err);
					}
					if (LoadListener != null) {
						LoadListener(c, false);
					}
					IsLoading = false;
				};
				listener.OnAdOpening += c => {
					if (Listener != null) {
						Listener.InvokeAdOpening(c);
					}
				};
				listener.OnAdClosed += c => {
					if (Listener != null) {
						Listener.InvokeAdClosed(c);
					}
				};
				listener.OnAdLeavingApplication += c => {
					if (Listener != null) {
						Listener.InvokeAdLeavingApplication(c);
					}
				};
				return listener;
			}

			/// <summary>
			/// Runs on the finalizer thread and destroys only the latest Java view.
			/// </summary>
			~BannerView() {
				if (jBannerView != null) {
					jIronSource.CallStatic("destroyBanner", jBannerView);
				}
			}

			/// <summary>
			/// Destroying the old view first keeps only one banner attached per wrapper. An empty
			/// or null placement selects the loadBanner overload that takes no placement.
			/// </summary>
			public void LoadAd (AdCategory adCategory, BannerAdSize adSize, string placement) {
				if (jBannerView != null) {
					jIronSource.CallStatic("destroyBanner", jBannerView);
					jBannerView = null;
				}

				this.adCategory = adCategory;
				jActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
				{
					var size = toIronSourceAdSize(adSize);
					jBannerView = jIronSource.CallStatic<AndroidJavaObject>("createBanner", jActivity, size);
					// The proxy is given the category once, when it is created, so each Java view
					// reports under the category of its own load.
					jBannerView.Call("setBannerListener", new IronSourceBannerListener(this.adCategory, parentListener));
					if (string.IsNullOrEmpty(placement))
					{
						jIronSource.CallStatic("loadBanner", jBannerView);
					}
					else
					{
						jIronSource.CallStatic("loadBanner", jBannerView, placement);
					}

					// Added with top-centre params and hidden; the loaded callback repositions it,
					// and Show makes it visible.
					var layoutParams = createLayoutParams(BannerAdPosition.Top);
					jActivity.Call("addContentView", jBannerView, layoutParams);

					jBannerView.Call("setVisibility", jViewGone);
				}));
			}

			public void Show () {
				jActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
				{
					jBannerView.Call("setVisibility", jViewVisible);
				}));
			}

			public void Hide () {
				jActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
				{
					jBannerView.Call("setVisibility", jViewGone);
				}));
			}

			/// <summary>
			/// Records the alignment mode and value so the loaded callback can apply them to a
			/// reloaded view, then updates the live view on the UI thread.
			/// </summary>
			public void SetPosition (BannerAdPosition position)
			{
				positionStatus = BannerAdPositionStatus.Alignment;
				this.position = position;
				jActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
				{
					var layoutParams = createLayoutParams(position);
					jBannerView.Call("setLayoutParams", layoutParams);
				}));
			}

			/// <summary>
			/// x and y are in density-independent units; createLayoutParams converts them to
			/// pixels.
			/// </summary>
			public void SetPosition (int x, int y)
			{
				positionStatus = BannerAdPositionStatus.Absolute;
				positionXY = new Vector2Int(x, y);
				jActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
				{
					var layoutParams = createLayoutParams(x, y);
					jBannerView.Call("setLayoutParams", layoutParams);
				}));
			}

			/// <summary>
			/// Both dimensions are WRAP_CONTENT. Gravity stays 0 for any position value not listed
			/// in the switch.
			/// </summary>
			private AndroidJavaObject createLayoutParams (BannerAdPosition position)
			{
				int width = new AndroidJavaClass("android.view.ViewGroup$LayoutParams").GetStatic<int>("WRAP_CONTENT");
				var gravityClass = new AndroidJavaClass("android.view.Gravity");
				int gravity = 0;
				switch (position)
				{
					case BannerAdPosition.Top:
						gravity = gravityClass.GetStatic<int>("TOP") | gravityClass.GetStatic<int>("CENTER_HORIZONTAL");
						break;
					case BannerAdPosition.TopLeft:
						gravity = gravityClass.GetStatic<int>("TOP") | gravityClass.GetStatic<int>("LEFT");
						break;
					case BannerAdPosition.TopRight:
						gravity = gravityClass.GetStatic<int>("TOP") | gravityClass.GetStatic<int>("RIGHT");
						break;
					case BannerAdPosition.Center:
						gravity = gravityClass.GetStatic<int>("CENTER");
						break;
					case BannerAdPosition.Bottom:
						gravity = gravityClass.GetStatic<int>("BOTTOM") | gravityClass.GetStatic<int>("CENTER_HORIZONTAL");
						break;
					case BannerAdPosition.BottomLeft:
						gravity = gravityClass.GetStatic<int>("BOTTOM") | gravityClass.GetStatic<int>("LEFT");
						break;
					case BannerAdPosition.BottomRight:
						gravity = gravityClass.GetStatic<int>("BOTTOM") | gravityClass.GetStatic<int>("RIGHT");
						break;
				}

				var layoutParams = new AndroidJavaObject ("android.widget.FrameLayout$LayoutParams", width, width, gravity);

				return layoutParams;
			}

			/// <summary>
			/// Anchors the banner top-left and offsets it with margins. Pixels are (int)(dp *
			/// density + 0.5), which rounds to the nearest pixel; for example, x = 10 at density
			/// 2.75 gives (int)28.0 = 28.
			/// </summary>
			private AndroidJavaObject createLayoutParams (int x, int y)
			{
				int width = new AndroidJavaClass("android.view.ViewGroup$LayoutParams").GetStatic<int>("WRAP_CONTENT");
				var gravityClass = new AndroidJavaClass("android.view.Gravity");
				int gravity = gravityClass.GetStatic<int>("TOP") | gravityClass.GetStatic<int>("LEFT");
				var layoutParams = new AndroidJavaObject ("android.widget.FrameLayout$LayoutParams", width, width, gravity);

				float density = jActivity.Call<AndroidJavaObject>("getResources", new object[0]).Call<AndroidJavaObject>("getDisplayMetrics", new object[0]).Get<float>("density");
				int xInPixels = (int)(x * density + 0.5);
				int yInPixels = (int)(y * density + 0.5);

				layoutParams.Call("setMargins", xInPixels, yInPixels, 0, 0);

				return layoutParams;
			}

			/// <summary>
			/// Maps each size to an EBannerSize constant; any unmatched value falls back to BANNER.
			/// </summary>
			private AndroidJavaObject toIronSourceAdSize (BannerAdSize adSize) {
				var intenalAdSizeClass = new AndroidJavaClass("com.ironsource.mediationsdk.EBannerSize");

				switch (adSize)
				{
					case BannerAdSize.Size_Banner:
						return intenalAdSizeClass.GetStatic<AndroidJavaObject>("BANNER");
					case BannerAdSize.Size_LargeBanner:
						return intenalAdSizeClass.GetStatic<AndroidJavaObject>("LARGE");
					case BannerAdSize.Size_Rectangle:
						return intenalAdSizeClass.GetStatic<AndroidJavaObject>("RECTANGLE");
					case BannerAdSize.Size_SmartBanner:
						return intenalAdSizeClass.GetStatic<AndroidJavaObject>("SMART");
				}
				return intenalAdSizeClass.GetStatic<AndroidJavaObject>("BANNER");
			}

			/// <summary>
			/// Starts at None, so no repositioning happens after a load until SetPosition has been
			/// called.
			/// </summary>
			private BannerAdPositionStatus positionStatus;
			private BannerAdPosition position;
			private Vector2Int positionXY;

			/// <summary>
			/// AndroidJavaProxy dispatches by method name, so these names must match the Java
			/// BannerListener interface. Clicks are reported as leaving the application, and
			/// onBannerAdLeftApplication forwards nothing.
			/// </summary>
			private class IronSourceBannerListener : AndroidJavaProxy
			{
				private AdCategory adCategory;
				private AdListener listener;

				public IronSourceBannerListener(AdCategory adCategory, AdListener listener)
				:base("com.ironsource.mediationsdk.sdk.BannerListener")
				{
					this.adCategory = adCategory;
					this.listener = listener;
				}

				public void onBannerAdLoaded()
				{
					listener.InvokeAdLoaded(adCategory);
				}

				public void onBannerAdLoadFailed(AndroidJavaObject error)
				{
					string errorMessage = error.Call<string>("getErrorMessage");
					listener.InvokeAdFailedToLoad(adCategory, errorMessage);
				}

				public void onBannerAdClicked()
				{
					listener.InvokeAdLeavingApplication(adCategory);
				}

				public void onBannerAdScreenPresented()
				{
					listener.InvokeAdOpening(adCategory);
				}

				public void onBannerAdScreenDismissed()
				{
					listener.InvokeAdClosed(adCategory);
				}

				public void onBannerAdLeftApplication()
				{
				}
			}

			private class AdSize
			{
				public static AndroidJavaObject BANNER = new AndroidJavaClass("com.ironsource.mediationsdk").GetStatic<AndroidJavaObject>("com.ironsource.mediationsdk.EBannerSize.BANNER");
				public static AndroidJavaObject LARGE = new AndroidJavaClass("com.ironsource.mediationsdk").GetStatic<AndroidJavaObject>("com.ironsource.mediationsdk.EBannerSize.LARGE");
				public static AndroidJavaObject RECTANGLE = new AndroidJavaClass("com.ironsource.mediationsdk").GetStatic<AndroidJavaObject>("com.ironsource.mediationsdk.EBannerSize.RECTANGLE");
				public static AndroidJavaObject SMART = new AndroidJavaClass("com.ironsource.mediationsdk").GetStatic<AndroidJavaObject>("com.ironsource.mediationsdk.EBannerSize.SMART");
			}

			/// <summary>
			/// Records which SetPosition overload was called last, which decides how the loaded
			/// callback repositions the banner.
			/// </summary>
			private enum BannerAdPositionStatus {
				None,
				Alignment,
				Absolute,
			}
		}

		/// <summary>
		/// Wraps the SDK's interstitial. setInterstitialListener is a static SDK call, so the proxy
		/// is registered SDK-wide rather than per view.
		/// </summary>
		public class Interstitial
		{
			public AdListener Listener;
			public Action<AdCategory, bool> LoadListener;
			public Action<AdCategory, bool> ShowListener;
			public bool IsLoading;

			private AdCategory adCategory;
			private AdListener parentListener;

			~Interstitial () {
			}

			/// <summary>
			/// Tags the proxy with the category before loading so that later callbacks carry it;
			/// the load itself runs on the UI thread.
			/// </summary>
			public void LoadAd (AdCategory adCategory) {
				IsLoading = true;
				this.adCategory = adCategory;
				ironSourceListener.AdCategory = adCategory;
				jActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
				{
					jIronSource.CallStatic("loadInterstitial");
				}));
			}

			/// <summary>
			/// Reports true only when the SDK is ready and, if a placement is given, that placement
			/// is not capped.
			/// </summary>
			public bool IsLoaded (string placement) {
				bool isReady = false;
				isReady = jIronSource.CallStatic<bool>("isInterstitialReady");
				if (!isReady)
				{
					return false;
				}

				if (!string.IsNullOrEmpty(placement) && jIronSource.CallStatic<bool>("isInterstitialPlacementCapped", placement))
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// The outcome comes back through the proxy: a close and a show failure both arrive as
			/// AdClosed.
			/// </summary>
			public void Show (string placement) {
				jActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
				{
					if (string.IsNullOrEmpty(placement))
					{
						jIronSource.CallStatic("showInterstitial");
					}
					else
					{
						jIronSource.CallStatic("showInterstitial", placement);
					}
				}));
			}

			private IronSourceInterstitialListener ironSourceListener;
			private bool autoLoad;

			public Interstitial (bool autoLoad)
			{
				this.autoLoad = autoLoad;
				parentListener = createAdListener();
				ironSourceListener = new IronSourceInterstitialListener(parentListener);
				jIronSource.CallStatic("setInterstitialListener", ironSourceListener);
			}

			private AdListener createAdListener ()
			{
				AdListener listener = new AdListener();
				listener.OnAdLoaded += (AdCategory c) =>
				{
					if (Listener != null)
					{
						Listener.InvokeAdLoaded(c);
					}
					if (LoadListener != null)
					{
						LoadListener(c, true);
						// Cleared after success so it fires once per assignment. The failure path
						// leaves it set, so it also hears the next outcome.
						LoadListener = null;
					}
					IsLoading = false;
				};

				listener.OnAdFailedToLoad += (AdCategory c, string err) =>
				{
					if (Listener != null)
					{
						Listener.InvokeAdFailedToLoad(c, err);
					}
					if (LoadListener != null)
					{
						LoadListener(c, false);
					}

					IsLoading = false;

					// The retry goes through the Unity thread because this callback may arrive on
					// another thread. It reuses the stored category and starts with no delay.
					if (autoLoad)
					{
						behaviour.RunOnUnityThread(() =>
						{
							LoadAd(adCategory);
						});
					}
				};
				listener.OnAdOpening += (AdCategory c) =>
				{
					if (Listener != null)
					{
						Listener.InvokeAdOpening(c);
					}
				};
				listener.OnAdClosed += (AdCategory c) =>
				{
					// All close handling runs on the Unity thread. ShowListener always receives
					// true here, including when the proxy turned a show failure into a close.
					behaviour.RunOnUnityThread(() =>
					{
						if (Listener != null)
						{
							Listener.InvokeAdClosed(c);
						}
						if (ShowListener != null)
						{
							ShowListener(c, true);
							ShowListener = null;
						}
						if (autoLoad)
						{
							LoadAd(adCategory);
						}
					});
				};
				listener.OnAdLeavingApplication += (AdCategory c) =>
				{
					if (Listener != null)
					{
						Listener.InvokeAdLeavingApplication(c);
					}
				};
				return listener;
			}

			/// <summary>
			/// AdCategory is public so LoadAd can retag the proxy before each load.
			/// </summary>
			private class IronSourceInterstitialListener: AndroidJavaProxy
			{
				private AdListener listener;
				public AdCategory AdCategory;

				public IronSourceInterstitialListener(AdListener listener)
				:base("com.ironsource.mediationsdk.sdk.InterstitialListener")
				{
					this.listener = listener;
				}

				public void onInterstitialAdReady()
				{
					listener.InvokeAdLoaded(AdCategory);
				}

				public void onInterstitialAdLoadFailed(AndroidJavaObject error)
				{
					string errorMessage = error.Call<string>("getErrorMessage");
					listener.InvokeAdFailedToLoad(AdCategory, errorMessage);
				}

				public void onInterstitialAdOpened()
				{
					listener.InvokeAdOpening(AdCategory);
				}

				public void onInterstitialAdClosed()
				{
					listener.InvokeAdClosed(AdCategory);
				}

				public void onInterstitialAdShowSucceeded()
				{
				}

				/// <summary>
				/// A show failure is reported as a close, so the wrapper's close path, with its
				/// ShowListener call and auto-reload, still runs.
				/// </summary>
				public void onInterstitialAdShowFailed(AndroidJavaObject error)
				{
					string errorMessage = error.Call<string>("getErrorMessage");
					listener.InvokeAdClosed(AdCategory);
				}

				public void onInterstitialAdClicked()
				{
					listener.InvokeAdLeavingApplication(AdCategory);
				}
			}
		}

		/// <summary>
		/// Decides the load outcome by polling isRewardedVideoAvailable rather than from an SDK
		/// load callback; the proxy ignores availability changes.
		/// </summary>
		public class RewardedVideo
		{
			public VideoAdListener Listener;
			private IronSourceRewardedVideoListener ironSourceListener;

			public Action<AdCategory, bool> LoadListener;
			public Action<AdCategory, bool, bool> ShowListener;
			public bool IsLoading;

			private AdCategory adCategory;
			private string placement;
			private VideoAdListener parentListener;
			private bool autoLoad;
			/// <summary>
			/// Volatile because the reward callback sets it directly from the proxy's calling
			/// thread, while waitForReward reads it in a coroutine on the Unity thread.
			/// </summary>
			private volatile bool rewarded;

			public RewardedVideo(bool autoLoad) {
				this.autoLoad = autoLoad;
				parentListener = createAdListener();
				ironSourceListener = new IronSourceRewardedVideoListener(parentListener);
				jIronSource.CallStatic("setRewardedVideoListener", ironSourceListener);
			}

			~RewardedVideo () {
			}

			/// <summary>
			/// Makes no SDK load call. It starts a new polling coroutine each time, so overlapping
			/// calls poll side by side.
			/// </summary>
			public void LoadAd(AdCategory adCategory, string placement)
			{
				IsLoading = true;
				this.adCategory = adCategory;
				this.placement = placement;
				ironSourceListener.AdCategory = adCategory;
				behaviour.StartCoroutineOnUnityThread(loadCoroutine(placement: placement));
			}

			/// <summary>
			/// Checks up to 10 times, waiting one real-time second after each miss, so a timeout
			/// arrives after about 10 seconds regardless of Time.timeScale. For example, if the
			/// video is available at the third check, it reports loaded after about 2 seconds.
			/// </summary>
			private IEnumerator loadCoroutine(string placement)
			{
				bool isLoaded = false;
				for (int i = 0; i < 10; ++i)
				{
					if (IsLoaded(placement))
					{
						isLoaded = true;
						break;
					}

					yield return new WaitForSecondsRealtime(1f);
				}
				
				if (isLoaded)
				{
					parentListener.InvokeAdLoaded(adCategory);
				}
				else
				{
					// With autoLoad on, this failure starts another LoadAd, so polling repeats
					// until a video becomes available.
					parentListener.InvokeAdFailedToLoad(adCategory, "Timeout");
				}
			}

			public bool IsLoaded(string placement)
			{
				bool isAvailable = jIronSource.CallStatic<bool>("isRewardedVideoAvailable");
				if (!isAvailable)
				{
					return false;
				}

				if (!string.IsNullOrEmpty(placement) && jIronSource.CallStatic<bool>("isRewardedVideoPlacementCapped", placement))
				{
					return false;
				}

				return true;
			}

			/// <summary>
			/// Resetting the flag first keeps a reward from an earlier show from counting toward
			/// this one.
			/// </summary>
			public void Show(string placement)
			{
				rewarded = false;
				jActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
				{
					if (string.IsNullOrEmpty(placement))
					{
						jIronSource.CallStatic("showRewardedVideo");
					}
					else
					{
						jIronSource.CallStatic("showRewardedVideo", placement);
					}
				}));
			}

			/// <summary>
			/// The SDK may send the reward after the close, so the close waits up to a second of
			/// real time for it before it reports.
			/// </summary>
			private IEnumerator waitForReward(Action closed)
			{
				// Up to ten checks 0.1 s apart; if the reward has already arrived, closed runs on
				// the first pass without waiting.
				for (int i = 0; i < 10 && !rewarded; ++i)
				{
					yield return new WaitForSecondsRealtime(0.1f);
				}
				closed();
			}

			private VideoAdListener createAdListener ()
			{
				VideoAdListener listener = new VideoAdListener();
				listener.OnAdLoaded += (AdCategory c) =>
				{
					if (Listener != null)
					{
						Listener.InvokeAdLoaded(c);
					}
					if (LoadListener != null)
					{
						LoadListener(c, true);
						LoadListener = null;
					}
					IsLoading = false;
				};
				listener.OnAdFailedToLoad += (AdCategory c, string err) =>
				{
					if (Listener != null)
					{
						Listener.InvokeAdFailedToLoad(c, err);
					}
					if (LoadListener != null)
					{
						LoadListener(c, false);
					}
					// Retries on the Unity thread with the stored category and placement.
					if (autoLoad)
					{
						behaviour.RunOnUnityThread(() =>
						{
							LoadAd(adCategory, placement);
						});
					}
					IsLoading = false;
				};
				listener.OnAdOpening += (AdCategory c) =>
				{
					if (Listener != null)
					{
						Listener.InvokeAdOpening(c);
					}
				};
				listener.OnAdClosed += (AdCategory c) =>
				{
					// The close handling first moves to the Unity thread, then waits for the
					// reward before it reports.
					behaviour.StartCoroutineOnUnityThread(waitForReward(() =>
					{					
						if (Listener != null)
						{
							Listener.InvokeAdClosed(c);
						}
						if (ShowListener != null)
						{
							// rewarded is still false only when no reward came within the wait.
							ShowListener(c, true, rewarded);
							ShowListener = null;
						}
						if (autoLoad)
						{
							LoadAd(adCategory, placement);
						}
					}));
				};
				listener.OnAdLeavingApplication += (AdCategory c) =>
				{
					if (Listener != null)
					{
						Listener.InvokeAdLeavingApplication(c);
					}
				};
				listener.OnAdRewarded += (AdCategory c) =>
				{
					// Set before forwarding, so a waiting close sees the reward on its next check.
					rewarded = true;
					if (Listener != null)
					{
						Listener.InvokeAdRewarded(c);
					}
				};
				return listener;
			}

			/// <summary>
			/// Availability, started and ended callbacks are ignored. A show failure is reported as
			/// a close, so ShowListener then receives (category, true, false) unless a reward
			/// arrived.
			/// </summary>
			private class IronSourceRewardedVideoListener : AndroidJavaProxy
			{
				private VideoAdListener listener;
				public AdCategory AdCategory;

				public IronSourceRewardedVideoListener(VideoAdListener listener)
				:base("com.ironsource.mediationsdk.sdk.RewardedVideoListener")
				{
					this.listener = listener;
				}

				public void onRewardedVideoAdOpened()
				{
					listener.InvokeAdOpening(AdCategory);
				}

				public void onRewardedVideoAdClosed()
				{
					listener.InvokeAdClosed(AdCategory);
				}

				public void onRewardedVideoAvailabilityChanged(bool available)
				{
				}

				public void onRewardedVideoAdStarted()
				{
				}

				public void onRewardedVideoAdEnded()
				{
				}

				public void onRewardedVideoAdRewarded(AndroidJavaObject placement)
				{
					// The placement argument is not used; the reward carries the category from the
					// last LoadAd.
					listener.InvokeAdRewarded(AdCategory);
				}

				public void onRewardedVideoAdShowFailed(AndroidJavaObject error)
				{
					string errorMessage = error.Call<string>("getErrorMessage");
					listener.InvokeAdClosed(AdCategory);
				}

				public void onRewardedVideoAdClicked(AndroidJavaObject placement)
				{
					listener.InvokeAdLeavingApplication(AdCategory);
				}
			}
		}

		private enum CallbackType
		{
			AdLoaded,
			AdFailedToLoad,
			AdOpening,
			AdClosed,
			AdLeavingApplication,
			AdRewarded,
		}
    }
}
