/*
 * Declares the names an ad back end works with and the AdModule contract behind it. Every load,
 * show and listener call is keyed by an AdCategory rather than an AdType, and GetAdType and
 * GetAdCategories translate between the two. Load and show calls may take a callback that receives
 * the category and a bool, and the reward video show callback gets a second bool.
 */
using System;

namespace Belravio {
	/// <summary>
	/// Category names are parsed from the AppConfig ad unit strings, so they keep these spellings.
	/// </summary>
	public enum AdCategory {
		banner,
		interstitial,
		reward_video,
		return_interstitial,
	}

	public enum AdType {
		BannerView,
		Interstitial,
		RewardBasedVideo,
	}

	public enum BannerAdPosition {
		Top,
		TopLeft,
		TopRight,
		Center,
		Bottom,
		BottomLeft,
		BottomRight,
	}

	public enum BannerAdSize {
		Size_Banner,
		Size_LargeBanner,
		Size_Rectangle,
		Size_SmartBanner,
	}

	/// <summary>
	/// An ad network back end for AdManager.
	/// </summary>
	public interface AdModule : ManagerModule {
		void LoadBannerAd(AdCategory category, Action<AdCategory, bool> callback = null);
		void ShowBannerAd(AdCategory category);
		void HideBannerAd(AdCategory category);
		AdListener GetBannerAdListener(AdCategory category);
		void SetBannerAdPosition(AdCategory category, BannerAdPosition position);
		/// <summary>
		/// Places the banner at an x, y offset rather than at one of the BannerAdPosition anchors.
		/// </summary>
		void SetBannerAdPosition(AdCategory category, int x, int y);

		void LoadInterstitialAd(AdCategory category, Action<AdCategory, bool> callback = null);
		void ShowInterstitialAd(AdCategory category, Action<AdCategory, bool> callback = null);
		AdListener GetInterstitialAdListener(AdCategory category);
		bool IsInterstitialAdLoaded(AdCategory category);

		void LoadRewardBasedVideoAd(AdCategory category, Action<AdCategory, bool> callback = null);
		void ShowRewardBasedVideoAd(AdCategory category, Action<AdCategory, bool, bool> callback = null);
		VideoAdListener GetRewardBasedVideoAdListener(AdCategory category);
		bool IsRewardBasedVideoAdLoaded(AdCategory category);

		AdType GetAdType(AdCategory adCategory);
		AdCategory[] GetAdCategories(AdType adType);
	}
}
