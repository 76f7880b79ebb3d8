/*
 * Each test runs inside Fresh.Run and starts the game with Play.Start. It then drives the game
 * with scripted commands through Play.Do and Play.Until: clicks, taps, keys, frames, seconds, and
 * going to the background and back. It checks the screen summary from Play.Show, single texts, the
 * log lines, and shared singletons such as GameController.CurrentState and UnlockManager's
 * gameData. Some tests go past the screen: they call AdManager and UnityIAPModule directly, change
 * AppConfig values while running, or build store objects through non-public constructors by
 * reflection. Each test ends with Play.NoErrors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AndroidStandIns;
using Belravio;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Continue, boost start, remove ads and restore, banner, interstitials
/// and analytics; AdManager's rules and UnityIAPModule's results.
/// </summary>
public class AdsAndPurchaseTests
{
    [Fact]
    public void ContinueAfterARewardedVideoResumesTenFloorsAboveTheBaseFloorOncePerRun() => Fresh.Run(() =>
    {
        Play.Start();
        Play.FallingTower(20, 12);
        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER, 10, "game over");
        Assert.Contains("button ContinueButton", Play.Show());

        Play.Do("click ContinueButton", "frames 2");
        Assert.Contains("ad: rewarded video playing", Play.Show());
        Play.Until(() => GameController.CurrentState == GameState.RUNNING, 4, "the continue");
        // The continue event is logged with value 20, the floor of the fall, and play resumes ten
        // floors higher: 20 + 10 gives both the score 30 and the ball's floor 30.
        Assert.Equal("30", Play.Text("CurrentScoreText"));
        Assert.Equal(30, FloorManager.Instance.GetFloorNumberByPosition(Play.Get<PlayerController>("Ball").transform.position.y));
        // ContinueCount is the per-run counter that lets the second game over of this run offer no
        // ContinueButton.
        Assert.Equal(1, UnlockManager.Instance.gameData.ContinueCount);
        Assert.Contains(Play.Log, l => l.Contains("event day_000 / continue / null / 20"));

        // The floor 30 walls break too: the second fall of the run offers no continue, and the
        // panel waits for the unlocks it brings; then the game restarts once.
        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER_ACHIEVEMENTS, 10, "the second game over");
        Assert.DoesNotContain("ContinueButton", Play.Show());
        Play.Do("seconds 3");
        Assert.Contains("UnlockTitle", Play.Show());
        Assert.DoesNotContain(Play.Log, l => l.StartsWith("currentScore: "));
        // Clicks OK once a second until the state leaves GAME_OVER_ACHIEVEMENTS. The limit of ten
        // stops the test from hanging if more unlock panels come than expected.
        for (int i = 0; i < 10 && GameController.CurrentState == GameState.GAME_OVER_ACHIEVEMENTS; i++)
        {
            Play.Do("click OkButton", "seconds 1");
        }
        // Then the panel counts down from 5 s, though the first game over's countdown was stopped.
        Play.Do("seconds 3");
        // Three seconds into the new 5 s countdown the state is still GAME_OVER and no restart is
        // logged. The 6 s wait below covers what is left of the countdown.
        Assert.Equal(GameState.GAME_OVER, GameController.CurrentState);
        Assert.DoesNotContain(Play.Log, l => l.StartsWith("currentScore: "));
        Play.Until(() => GameController.CurrentState == GameState.RUNNING, 6, "the restart");
        // Across the whole run there is exactly one restart and exactly one interstitial, so
        // neither the stopped first countdown nor the second game over adds another.
        Assert.Single(Play.Log, l => l.StartsWith("currentScore: "));
        Assert.Single(Play.Log, l => l == "IronSource: showing interstitial");
        // Comparing the list with its Distinct form checks that no unlock id was recorded twice.
        Assert.Equal(UnlockManager.Instance.gameData.UnlockedIds.Distinct(), UnlockManager.Instance.gameData.UnlockedIds);
        Play.NoErrors();
    });

    [Fact]
    public void BoostStartFliesToTheBoostFloorAndNewGamesStartThereForTenMinutes() => Fresh.Run(() =>
    {
        Play.Start();
        Play.Do("click ButtonBoostStart", "frames 2");
        Assert.Contains("ad: rewarded video playing", Play.Show());
        Assert.Equal(GameState.WATCHING_ADS, GameController.CurrentState);

        // The boost flight takes some seconds, so the wait allows up to 15 s before the score text
        // must read 100.
        Play.Until(() => Play.Text("CurrentScoreText") == "100", 15, "the boost floor");
        // BoostStartFinishTime holds a DateTime in its binary form. Right after arrival, between
        // 9.9 and 10 minutes must be left.
        double minutes = (System.DateTime.FromBinary(UnlockManager.Instance.gameData.BoostStartFinishTime) - System.DateTime.Now).TotalMinutes;
        Assert.InRange(minutes, 9.9, 10);
        Assert.Contains(Play.Log, l => l.Contains("event day_000 / boost_start / null / 0"));

        Play.Do("key R", "frames 2");
        Assert.Equal("100", Play.Text("CurrentScoreText"));
        // A countdown beginning "9:5" means 9 minutes and fifty-odd seconds remain, so the restart
        // came less than a minute after the boost began.
        Assert.StartsWith("9:5", Play.Text("BoostCountdown"));
        Assert.Contains("button ButtonBoostStart [boost_start_timer] (disabled)", Play.Show());
        Play.NoErrors();
    });

    [Fact]
    public void RemoveAdsIsUnpaidUntilATestPaysAndRestoreAsksTheStore() => Fresh.Run(() =>
    {
        Play.Start();
        Play.Do("click SettingsButton", "click ButtonNoAds", "frames 2");
        // Before AcceptPaymentsForTest, the purchase does not complete, so ads stay on and the
        // banner stays shown.
        Assert.True(UnlockManager.Instance.gameData.AdsOn);
        Assert.Contains("banner ad: bottom", Play.Show());
        Assert.Contains("button ButtonNoAds [ads_on]", Play.Show());

        StandInStore.AcceptPaymentsForTest();
        Play.Do("click ButtonNoAds", "frames 2");
        Assert.False(UnlockManager.Instance.gameData.AdsOn);
        Assert.DoesNotContain("banner ad", Play.Show());
        Assert.Contains("button ButtonNoAds [ads_off]", Play.Show());
        // Paying also turns off the interstitial on resume in AppConfig, not only the banner.
        Assert.False(AppConfig.Instance.AdManager.InterstitialAdOnResume.Enable);

        Play.Do("click ButtonSkins", "click RestoreButton", "frames 2");
        Assert.Contains(Play.Log, l => l == "Store: restore asked, nothing to restore");
        Play.NoErrors();
    });

    [Fact]
    public void BannerOnTheTopMenuAndInterstitialOnReturnFromBackground() => Fresh.Run(() =>
    {
        Play.Start();
        Assert.DoesNotContain("banner ad", Play.Show());
        Play.Do("frames 2");
        Assert.Contains("banner ad: bottom", Play.Show());
        Assert.Contains(Play.Log, l => l.StartsWith("OneSignal: started"));
        Play.Do("tap", "frames 2");
        Assert.DoesNotContain("banner ad", Play.Show());
        Play.Do("key R", "frames 2");
        Assert.Contains("banner ad: bottom", Play.Show());

        // An interval of 0 lets the resume interstitial come however recently the last one played.
        // The 20 ms sleep lets real time pass between background and foreground.
        AppConfig.Instance.AdManager.InterstitialAdOnResume.MinIntervalTimeSec = 0;
        Play.Do("seconds 5", "background");
        System.Threading.Thread.Sleep(20);
        Play.Do("foreground", "frames 2");
        Assert.Contains("overlay: Loading ..", Play.Show());
        // While the loading overlay is up, a tap is taken by the overlay and the top screen stays;
        // the interstitial follows about a second later.
        Assert.Contains("a view over the game takes the touch", Play.Do("tap"));
        Assert.True(GameController.Instance.TopScreenVisible());
        Play.Do("seconds 1");
        Assert.Contains("ad: interstitial playing", Play.Show());
        Play.Do("seconds 3");
        Assert.DoesNotContain("overlay", Play.Show());
        Assert.DoesNotContain("ad: interstitial", Play.Show());
        Assert.Single(Play.Log, l => l == "IronSource: showing interstitial");
        Play.NoErrors();
    });

    [Fact]
    public void GameOverEventsReachAnalyticsAndTracking() => Fresh.Run(() =>
    {
        Play.Start();
        UnlockManager.Instance.RemoveAds();
        Play.FallingTower(20, 2);
        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER, 10, "game over");
        Play.Do("tap");

        // Exact log lines check that the score event reaches both the analytics and the tracking
        // service with the same category, label and value.
        Assert.Contains(Play.Log, l => l == "Analytics[YOUR_ANDROID_TRACKING_CODE]: event day_000 / score / not_continued / 20");
        Assert.Contains(Play.Log, l => l == "AppsFlyer: day_000 action=score, label=not_continued, value=20");
        Assert.Contains(Play.Log, l => l.Contains("event day_000 / play_time / not_continued /"));
        Play.NoErrors();
    });

    [Fact]
    public void AdManagerFiltersDisabledAdsAndShowsOneFullScreenAdAtATime() => Fresh.Run(() =>
    {
        Play.Start();
        AdManager ads = AdManager.Instance;
        List<string> answers = new List<string>();

        ads.DisableAds(AdType.Interstitial);
        ads.ShowInterstitial(AdCategory.interstitial, (c, shown) => answers.Add("interstitial " + shown));
        ads.LoadInterstitialAd(AdCategory.interstitial, (c, loaded) => answers.Add("load " + loaded));
        // With interstitials disabled, both showing and loading answer false at once, before any
        // frame runs.
        Assert.Equal(new[] { "interstitial False", "load False" }, answers);
        ads.EnableAds(AdType.Interstitial);

        ads.DisableAds(AdCategory.banner);
        Play.Do("frames 2");
        // A disabled banner category hides the banner and keeps ShowBannerAd from bringing it back
        // until EnableAds.
        Assert.DoesNotContain("banner ad", Play.Show());
        ads.ShowBannerAd(AdCategory.banner);
        Play.Do("frames 2");
        Assert.DoesNotContain("banner ad", Play.Show());
        ads.EnableAds(AdCategory.banner);
        ads.ShowBannerAd(AdCategory.banner);
        Play.Do("frames 2");
        Assert.Contains("banner ad: bottom", Play.Show());

        answers.Clear();
        ads.ShowRewardBasedVideoAd(AdCategory.reward_video, (c, shown, rewarded) => answers.Add("video " + shown + " " + rewarded));
        ads.ShowInterstitial(AdCategory.interstitial, (c, shown) => answers.Add("interstitial " + shown));
        // While the rewarded video plays, the interstitial is refused at once, because only one
        // full-screen ad may show at a time.
        Assert.Equal(new[] { "interstitial False" }, answers);
        Play.Do("seconds 3.2");
        // After about 3 s the video reports both shown and rewarded; only then can the next
        // interstitial play and answer true.
        Assert.Equal(new[] { "interstitial False", "video True True" }, answers);
        ads.ShowInterstitial(AdCategory.interstitial, (c, shown) => answers.Add("interstitial " + shown));
        Play.Do("seconds 3.2");
        Assert.Equal("interstitial True", answers.Last());
        Play.NoErrors();
    });

    [Fact]
    public void StoreAnswersMapToPurchaseResults() => Fresh.Run(() =>
    {
        Play.Start();
        UnityIAPModule module = IAPManager.Instance.GetModule<UnityIAPModule>();
        List<IAPResult> results = new List<IAPResult>();
        module.GetListener().OnPurchased += (product, result) => results.Add(result);
        BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        // Product and PurchaseEventArgs have non-public constructors, so the test builds them by
        // reflection with BindingFlags.NonPublic.
        Product removeAds = (Product)System.Activator.CreateInstance(typeof(Product), hidden, null, new object[] { new ProductDefinition("remove_ads", ProductType.NonConsumable) }, null);

        module.OnPurchaseFailed(removeAds, PurchaseFailureReason.UserCancelled);
        module.OnPurchaseFailed(removeAds, PurchaseFailureReason.PaymentDeclined);
        // A receipt from another store makes ProcessPurchase still return Complete, but it reports
        // Failed and leaves ads on.
        typeof(Product).GetProperty("receipt").SetValue(removeAds, "{\"Store\":\"elsewhere\"}");
        PurchaseEventArgs forged = (PurchaseEventArgs)System.Activator.CreateInstance(typeof(PurchaseEventArgs), hidden, null, new object[] { removeAds }, null);
        Assert.Equal(PurchaseProcessingResult.Complete, module.ProcessPurchase(forged));
        // UserCancelled maps to Canceled, while PaymentDeclined and the foreign receipt both map
        // to Failed.
        Assert.Equal(new[] { IAPResult.Canceled, IAPResult.Failed, IAPResult.Failed }, results);
        Assert.True(UnlockManager.Instance.gameData.AdsOn);
        Play.NoErrors();
    });
}
