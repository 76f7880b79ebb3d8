/*
 * Turns the configured IronSource ad units into plugin calls, keyed by ad category. OnInitialize
 * fills two dictionaries from the current ad unit list: one maps each category to its config, the
 * other to a listener. It creates one banner, one interstitial and one rewarded video object, each
 * shared by every category of that type, and initializes the plugin with the combined type flags.
 * It then starts one load per configured type. Each load or show call binds that category's
 * listener, callback and placement to the shared object, so the other public methods depend on
 * OnInitialize having run first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Belravio
{
	public class IronSourceModule : AdModule
	{
		/// <summary>
		/// Bit flags combined with OR; a config list with banners and rewarded videos yields 1 | 4
		/// = 5.
		/// </summary>
		public const int AdTypeFlagBanner = 1;
		public const int AdTypeFlagInterstitial = 2;
		public const int AdTypeFlagRewardedVideo = 4;

		Dictionary<AdType, int> adTypeFlagDict = new Dictionary<AdType, int>
		{
			{ AdType.BannerView, AdTypeFlagBanner },
			{ AdType.Interstitial, AdTypeFlagInterstitial },
			{ AdType.RewardBasedVideo, AdTypeFlagRewardedVideo }
		};

		/// <summary>
		/// Each stays null until a config of its type appears; a null object makes the load and
		/// show methods report failure or return early.
		/// </summary>
		IronSourcePlugin.BannerView bannerView = null;
		IronSourcePlugin.Interstitial interstitial = null;
		IronSourcePlugin.RewardedVideo rewardedVideo = null;

		/// <summary>
		/// Keyed by category, so a later config with the same category replaces the earlier entry
		/// and its listener.
		/// </summary>
		Dictionary<AdCategory, AdListener> adListenerDict = new Dictionary<AdCategory, AdListener>();
		Dictionary<AdCategory, AppConfig.IronSourceAdUnitConfig> adUnitConfigDict = new Dictionary<AdCategory, AppConfig.IronSourceAdUnitConfig>();

		public void OnInitialize()
		{
			int adUnitTypeFlag = 0;
			AppConfig.IronSourceAdUnitConfig autoLoadBannerUnitConfig = null;
			AppConfig.IronSourceAdUnitConfig autoLoadInterstitialUnitConfig = null;
			AppConfig.IronSourceAdUnitConfig autoLoadRewardVideoUnitConfig = null;
			for(int i=0; i<AppConfig.Instance.IronSource.Current.AdUnitList.Count; i++)
			{
				AppConfig.IronSourceAdUnitConfig adUnitConfig = AppConfig.Instance.IronSource.Current.AdUnitList[i];
				// Enum.Parse throws if Category is not an AdCategory name, which stops
				// initialization before the plugin is initialized.
				AdCategory adCategory = (AdCategory)Enum.Parse(typeof(AdCategory), adUnitConfig.Category);
				
				adUnitConfigDict[adCategory] = adUnitConfig;

				switch(adUnitConfig.AdType)
				{
					case AdType.BannerView:
						adUnitTypeFlag |= AdTypeFlagBanner;
						adListenerDict[adCategory] = createBannerAdListener(adCategory);
						if(bannerView == null)
						{
							bannerView = new IronSourcePlugin.BannerView();
						}
						// The first banner config is kept unless a later one has AutoLoad set, so
						// the last AutoLoad unit wins. For units A (off), B (on) and C (on), C is
						// loaded, and with no AutoLoad unit A is still loaded.
						if(autoLoadBannerUnitConfig == null || adUnitConfig.AutoLoad)
						{
							autoLoadBannerUnitConfig = adUnitConfig;
						}
						break;
					case AdType.Interstitial:
						adUnitTypeFlag |= AdTypeFlagInterstitial;
						adListenerDict[adCategory] = createInterstitialAdListener(adCategory);
						if(interstitial == null)
						{
							// Only the first interstitial config's AutoLoad reaches the
							// constructor; later configs do not change it.
							interstitial = new IronSourcePlugin.Interstitial(adUnitConfig.AutoLoad);
						}
						if(autoLoadInterstitialUnitConfig == null || adUnitConfig.AutoLoad)
						{
							autoLoadInterstitialUnitConfig = adUnitConfig;
						}
						break;
					case AdType.RewardBasedVideo:
						adUnitTypeFlag |= AdTypeFlagRewardedVideo;
						adListenerDict[adCategory] = createRewardedVideoAdListener(adCategory);
						if(rewardedVideo == null)
						{
							rewardedVideo = new IronSourcePlugin.RewardedVideo(adUnitConfig.AutoLoad);
						}
						if(autoLoadRewardVideoUnitConfig == null || adUnitConfig.AutoLoad)
						{
							autoLoadRewardVideoUnitConfig = adUnitConfig;
						}
						break;
				}
			}
			// Called after the loop so the flag covers every type in the list, and before the
			// loads below.
			IronSourcePlugin.Initialize(AppConfig.Instance.IronSource.Current.AppKey, adUnitTypeFlag);

			if(autoLoadBannerUnitConfig != null)
			{
				AdCategory adCategory = (AdCategory)Enum.Parse(typeof(AdCategory), autoLoadBannerUnitConfig.Category);
				LoadBannerAd(adCategory);
			}
			if(autoLoadInterstitialUnitConfig != null)
			{
				AdCategory adCategory = (AdCategory)Enum.Parse(typeof(AdCategory), autoLoadInterstitialUnitConfig.Category);
				LoadInterstitialAd(adCategory);
			}
			if (autoLoadRewardVideoUnitConfig != null)
			{
				AdCategory adCategory = (AdCategory)Enum.Parse(typeof(AdCategory), autoLoadRewardVideoUnitConfig.Category);
				LoadRewardBasedVideoAd(adCategory);
			}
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


		/// <summary>
		/// Gives each category its own listener with empty handlers; other code adds handlers
		/// through the Get methods.
		/// </summary>
		AdListener createBannerAdListener(AdCategory category)
		{
			AdListener adListener = new AdListener();
			adListener.OnAdLoaded += (adCategory) =>
			{
			};
			adListener.OnAdFailedToLoad += (adCategory, error) =>
			{
			};
			adListener.OnAdOpening += (adCategory) =>
			{
			};
			adListener.OnAdClosed += (adCategory) =>
			{
			};
			adListener.OnAdLeavingApplication += (adCategory) =>
			{
			};
			return adListener;
		}
		
		AdListener createInterstitialAdListener(AdCategory category)
		{
			AdListener adListener = new AdListener();
			adListener.OnAdLoaded += (adCategory) =>
			{
			};
			adListener.OnAdFailedToLoad += (adCategory, error) =>
			{
			};
			adListener.OnAdOpening += (adCategory) =>
			{
			};
			adListener.OnAdClosed += (adCategory) =>
			{
			};
			adListener.OnAdLeavingApplication += (adCategory) =>
			{
			};
			return adListener;
		}

		/// <summary>
		/// It is stored in a dictionary of AdListener, and the rewarded video methods cast it back,
		/// so this entry must be the one created here.
		/// </summary>
		VideoAdListener createRewardedVideoAdListener(AdCategory category)
		{
			VideoAdListener adListener = new VideoAdListener();
			adListener.OnAdLoaded += (adCategory) =>
			{
			};
			adListener.OnAdFailedToLoad += (adCategory, error) =>
			{
			};
			adListener.OnAdOpening += (adCategory) =>
			{
			};
			adListener.OnAdClosed += (adCategory) =>
			{
			};
			adListener.OnAdLeavingApplication += (adCategory) =>
			{
			};
			adListener.OnAdRewarded += (adCategory) =>
			{
			};
			return adListener;
		}

		/// <summary>
		/// Reports false through the callback when no banner is configured or a load is in
		/// progress. An unknown category throws KeyNotFoundException at the dictionary lookups.
		/// </summary>
		public void LoadBannerAd(AdCategory category, Action<AdCategory, bool> callback = null)
		{
			if(bannerView == null || bannerView.IsLoading)
			{
				if(callback != null)
				{
					callback(category, false);
				}
				return;
			}
			// The banner object is shared, so this rebinding sends later events to this category's
			// listener and callback.
			bannerView.Listener = adListenerDict[category];
			bannerView.LoadListener = callback;
			bannerView.LoadAd(category, adUnitConfigDict[category].AdSize, adUnitConfigDict[category].Placement);
		}

		/// <summary>
		/// The category is ignored; show and hide act on the one shared banner.
		/// </summary>
		public void ShowBannerAd(AdCategory category)
		{
			if(bannerView == null)
			{
				return;
			}
			bannerView.Show();
		}

		public void HideBannerAd(AdCategory category)
		{
			if(bannerView == null)
			{
				return;
			}
			bannerView.Hide();
		}

		public AdListener GetBannerAdListener(AdCategory category)
		{
			return this.adListenerDict[category];
		}

		/// <summary>
		/// No null check, so this throws if no banner unit was configured.
		/// </summary>
		public void SetBannerAdPosition(AdCategory category, BannerAdPosition position)
		{
			bannerView.SetPosition(position);
		}

		public void SetBannerAdPosition(AdCategory category, int x, int y)
		{
			bannerView.SetPosition(x, y);
		}

		public void LoadInterstitialAd(AdCategory category, Action<AdCategory, bool> callback = null)
		{
			if(interstitial == null || interstitial.IsLoading)
			{
				if(callback != null)
				{
					callback(category, false);
				}
				return;
			}
			interstitial.Listener = adListenerDict[category];
			interstitial.LoadListener = callback;
			interstitial.LoadAd(category);
		}
		
		public void ShowInterstitialAd(AdCategory category, Action<AdCategory, bool> callback = null)
		{
			// The || short-circuits, so the placement lookup runs only when an interstitial
			// exists.
			if(interstitial == null || !interstitial.IsLoaded(adUnitConfigDict[category].Placement))
			{
				if(callback != null)
				{
					callback(category, false);
				}
				return;
			}
			interstitial.ShowListener = callback;
			interstitial.Show(adUnitConfigDict[category].Placement);
		}
		
		public AdListener GetInterstitialAdListener(AdCategory category)
		{
			return this.adListenerDict[category];
		}

		/// <summary>
		/// Unlike ShowInterstitialAd, there is no null check on interstitial here.
		/// </summary>
		public bool IsInterstitialAdLoaded(AdCategory category)
		{
			return interstitial.IsLoaded(adUnitConfigDict[category].Placement);
		}

		public void LoadRewardBasedVideoAd(AdCategory category, Action<AdCategory, bool> callback = null)
		{
			if(rewardedVideo == null || rewardedVideo.IsLoading)
			{
				if(callback != null)
				{
					callback(category, false);
				}
				return;
			}
			// The cast throws InvalidCastException if the category maps to a banner or
			// interstitial listener.
			rewardedVideo.Listener = (VideoAdListener)adListenerDict[category];
			rewardedVideo.LoadListener = callback;
			rewardedVideo.LoadAd(category, adUnitConfigDict[category].Placement);
		}
		
		/// <summary>
		/// On the early-return path both flags are false.
		/// </summary>
		public void ShowRewardBasedVideoAd(AdCategory category, Action<AdCategory, bool, bool> callback = null)
		{
			if(rewardedVideo == null || !rewardedVideo.IsLoaded(adUnitConfigDict[category].Placement))
			{
				if(callback != null)
				{
					callback(category, false, false);
				}
				return;
			}
			rewardedVideo.ShowListener = callback;
			rewardedVideo.Show(adUnitConfigDict[category].Placement);
		}
		
		public VideoAdListener GetRewardBasedVideoAdListener(AdCategory category)
		{
			return (VideoAdListener)this.adListenerDict[category];
		}

		/// <summary>
		/// Throws when no rewarded video unit was configured, since rewardedVideo is not checked
		/// for null.
		/// </summary>
		public bool IsRewardBasedVideoAdLoaded(AdCategory category)
		{
			return rewardedVideo.IsLoaded(adUnitConfigDict[category].Placement);
		}

		public AdType GetAdType(AdCategory adCategory)
		{
			return adUnitConfigDict[adCategory].AdType;
		}

		/// <summary>
		/// Returns an empty array when no category has this type; the order follows dictionary
		/// enumeration.
		/// </summary>
		public AdCategory[] GetAdCategories(AdType adType)
		{
			return adUnitConfigDict.Where(pair => pair.Value.AdType == adType).Select(pair => pair.Key).ToArray();
		}

	}
}
