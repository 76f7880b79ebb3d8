/*
 * An AdModule that does nothing. Load and Show calls do nothing and never invoke the callbacks
 * they receive. Listeners are null and both loaded checks return false, so AdManager never pauses
 * music for it. Every category reports BannerView, and no category is listed for any type.
 */
using UnityEngine;
using System;
using Belravio;

namespace Belravio {
	public class DummyAdModule : AdModule {
		public void LoadBannerAd(AdCategory category, Action<AdCategory, bool> callback = null) {
			// none
		}
		
		public void ShowBannerAd(AdCategory category) {
			// none
		}
		
		public void HideBannerAd(AdCategory category) {
			// none
		}
		
		public AdListener GetBannerAdListener(AdCategory category) {
			return null;
		}
		
		public void SetBannerAdPosition(AdCategory category, BannerAdPosition position) {
			// none
		}
		
		public void SetBannerAdPosition(AdCategory category, int x, int y) {
			// none
		}
		
		public void LoadInterstitialAd(AdCategory category, Action<AdCategory, bool> callback = null) {
			// none
		}
		
		public void ShowInterstitialAd(AdCategory category, Action<AdCategory, bool> callback = null) {
			// none
		}
		
		public AdListener GetInterstitialAdListener(AdCategory category) {
			return null;
		}
		
		public bool IsInterstitialAdLoaded(AdCategory category) {
			return false;
		}
		
		public void LoadRewardBasedVideoAd(AdCategory category, Action<AdCategory, bool> callback = null) {
			// none
		}
		
		public void ShowRewardBasedVideoAd(AdCategory category, Action<AdCategory, bool, bool> callback = null) {
			// none
		}
		
		public VideoAdListener GetRewardBasedVideoAdListener(AdCategory category) {
			return null;
		}
		
		public bool IsRewardBasedVideoAdLoaded(AdCategory category) {
			return false;
		}
		
		public AdType GetAdType(AdCategory adCategory) {
			return AdType.BannerView;
		}

		/// <summary>
		/// Because this is empty, AdManager.DisableAds(AdType.BannerView) finds no banners to hide.
		/// </summary>
		public AdCategory[] GetAdCategories(AdType adType) {
			return new AdCategory[] {};
		}
		
		// Interfaces
		public void OnInitialize() {
			// none
		}
		
		public void OnPause() {
			// none
		}
		
		public void OnResume() {
			// none
		}
		
		public void OnQuit() {
			// none
		}
	}
}
