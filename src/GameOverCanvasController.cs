/*
 * Runs the game-over panel. Init fills in the score and high score, decides whether a continue is
 * offered, and shows the panel; its OnEnable then starts a five-second radial countdown. Update
 * drains the timer while COUNTING_DOWN. Restart runs when the timer runs out, when the background
 * blocker is tapped, or when the continue button is tapped outside the countdown. It logs
 * analytics, updates the stored average score and restarts the game through GameController,
 * showing an interstitial first when ads are on and one is loaded. A continue tap during the
 * countdown instead plays a reward video, whose callback either continues the game or falls back
 * to Restart.
 */
using Belravio;
using UnityEngine;
using UnityEngine.UI;

public class GameOverCanvasController : MonoBehaviour
{
    /// <summary>
    /// Filled image whose fillAmount shows the remaining share of the countdown.
    /// </summary>
    public Image CountdownImage;
    public Image CountdownImageBackground;
    public Text ScoreText;
    public GameObject StaticHighscoreObject;
    public GameObject ContinueButtonGroup;
    public Text HighscoreText;
    public Text TapToRestartText;
    public Text ContinueText;
    public Button ContinueButton;
    public Button RaycastBlocker;
    public Sprite StartSprite;
    public Sprite BackgroundSprite;

    /// <summary>
    /// Length of the continue countdown in seconds; also the divisor that turns the remaining time
    /// into a fill fraction.
    /// </summary>
    private const float CONTINUE_TIMER = 5f;
    /// <summary>
    /// Seconds left. Every Init refills it to CONTINUE_TIMER, and it is set to 0 when the countdown
    /// ends or a reward video starts.
    /// </summary>
    private float continueTimer;
    /// <summary>
    /// Only COUNTING_DOWN makes Update do anything; IDLE freezes the timer where it is.
    /// </summary>
    private STATE currentState;
    private enum STATE
    {
        COUNTING_DOWN, IDLE
    };

    /// <summary>
    /// Recorded by Init; Restart reads it to choose which analytics label to log.
    /// </summary>
    private bool continueWasAvailable;
    /// <summary>
    /// Cleared by Init, so Restart can run at most once per Init.
    /// </summary>
    private bool restarting;
    /// <summary>
    /// Score passed to Init, used by the analytics events and the running average.
    /// </summary>
    private int currentScore;

    // Use this for initialization
    void Start()
    {
        // A click on the raycast blocker restarts, the same path the countdown's end takes.
        RaycastBlocker.onClick.AddListener(RaycastBlockerClicked);
        ContinueButton.onClick.AddListener(ContinueButtonClicked);
        TapToRestartText.text = LocalizedText.SingletonTextSet.Instance.Text("tap_to_restart");
    }

    void OnEnable()
    {
        // Each activation restarts the countdown from whatever continueTimer holds, which Init
        // refills before showing the panel.
        StartCountingDown();
    }

    /// <summary>
    /// Must run before the panel is shown for a game over, because it resets the restart guard and
    /// the timer that Restart and the countdown depend on.
    /// </summary>
    public void Init(int score)
    {
        currentScore = score;
        restarting = false;
        // Undoes any pause so the countdown, which reads the scaled smoothDeltaTime, can drain.
        Time.timeScale = 1;

        // A continue is offered only when GameController still allows one and a reward video is
        // already loaded, or when the debug flag grants free continues.
        if ((GameController.Instance.ContinueAvailable &&
             ManagerBase<AdManager>.Instance.IsRewardBasedVideoAdLoaded(AdCategory.reward_video))
            || Constants.DEBUG_UNLIMITED_FREE_CONTINUES)
        {
            ContinueButtonGroup.SetActive(true);
            // Both branches start IDLE; the state becomes COUNTING_DOWN only through OnEnable or
            // StartCountingDown.
            currentState = STATE.IDLE;
            continueTimer = CONTINUE_TIMER;
            continueWasAvailable = true;
        }
        else
        {
            continueWasAvailable = false;
            ContinueButtonGroup.SetActive(false);
            currentState = STATE.IDLE;
            continueTimer = CONTINUE_TIMER;
        }

        ScoreText.text = score.ToString();

        // The test is strict, so tying the stored high score shows no banner and logs nothing. The
        // old value is read before it is overwritten so the event carries the previous record.
        if (score > SettingsModel.Instance.HighScore.Value)
        {
            int oldHighScore = SettingsModel.Instance.HighScore.Value;
            StaticHighscoreObject.SetActive(true);
            StaticHighscoreObject.GetComponent<Text>().text =
                LocalizedText.SingletonTextSet.Instance.Text("high_score");

            SettingsModel.Instance.HighScore.Value = score;

            ManagerBase<AnalyticsManager>.Instance.LogEvent(
                UnlockManager.Instance.GetPlayDayAsString(),
                new AnalyticsParameter("action", "update_record"),
                new AnalyticsParameter("label", "null"),
                new AnalyticsParameter("value", oldHighScore));
        }
        else
        {
            StaticHighscoreObject.SetActive(false);
        }

        // Reads back the stored value, which already holds the new score when a record was just
        // set.
        HighscoreText.text = SettingsModel.Instance.HighScore.Value.ToString();
        CountdownImageBackground.sprite = BackgroundSprite;
        ContinueText.text = LocalizedText.SingletonTextSet.Instance.Text("continue_text");
        // Kept last. If the panel was inactive, this runs OnEnable, which starts the countdown.
        // With no continue left the panel stays IDLE until GameController starts the countdown
        // after the achievement check.
        gameObject.SetActive(true);
        if (!GameController.Instance.ContinueAvailable && !Constants.DEBUG_UNLIMITED_FREE_CONTINUES)
        {
            currentState = STATE.IDLE;
        }
    }

    public void StartCountingDown()
    {
        currentState = STATE.COUNTING_DOWN;
    }

    // Update is called once per frame
    void Update()
    {
        switch (currentState)
        {
            case STATE.COUNTING_DOWN:
                updateCountingDown();
                break;
        }
    }

    /// <summary>
    /// Worked example: 2 s into the countdown continueTimer is 3, so the ring is 3/5 = 0.6 full. On
    /// the frame the timer reaches or passes zero, it is clamped to 0, the continue offer is hidden
    /// and Restart runs.
    /// </summary>
    private void updateCountingDown()
    {
        continueTimer -= Time.smoothDeltaTime;
        CountdownImage.fillAmount = continueTimer / CONTINUE_TIMER;

        if (continueTimer <= 0f)
        {
            ContinueButtonGroup.SetActive(false);
            continueTimer = 0f;
            currentState = STATE.IDLE;
            Restart();
        }
    }

    void RaycastBlockerClicked()
    {
        Restart();
    }

    /// <summary>
    /// Deactivating means the next SetActive(true) in Init runs OnEnable again.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void Restart()
    {
        // One restart for each game over: a tap and the countdown's end can both ask for it
        // while the interstitial is on its way.
        if (restarting)
        {
            return;
        }
        restarting = true;

        // The label comes only from continueWasAvailable: true logs not_continued and false logs
        // continued. Score and play time, the latter cut to a whole number, go out under the same
        // label.
        if (continueWasAvailable)
        {
            ManagerBase<AnalyticsManager>.Instance.LogEvent(
                UnlockManager.Instance.GetPlayDayAsString(),
                new AnalyticsParameter("action", "score"),
                new AnalyticsParameter("label", "not_continued"),
                new AnalyticsParameter("value", currentScore));
            ManagerBase<AnalyticsManager>.Instance.LogEvent(
                UnlockManager.Instance.GetPlayDayAsString(),
                new AnalyticsParameter("action", "play_time"),
                new AnalyticsParameter("label", "not_continued"),
                new AnalyticsParameter("value", (int) GameController.GamePlayTime));
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.LogEvent(
                UnlockManager.Instance.GetPlayDayAsString(),
                new AnalyticsParameter("action", "score"),
                new AnalyticsParameter("label", "continued"),
                new AnalyticsParameter("value", currentScore));
            ManagerBase<AnalyticsManager>.Instance.LogEvent(
                UnlockManager.Instance.GetPlayDayAsString(),
                new AnalyticsParameter("action", "play_time"),
                new AnalyticsParameter("label", "continued"),
                new AnalyticsParameter("value", (int) GameController.GamePlayTime));
        }

        // The milestone event fires only at exactly 10, 20, 30, 40 or 50 plays; the count is read
        // here, not changed.
        int playCount = UnlockManager.Instance.gameData.PlayCount;
        Debug.Log("Playcount: " + UnlockManager.Instance.gameData.PlayCount);
        if (playCount == 10 || playCount == 20 || playCount == 30 || playCount == 40 || playCount == 50)
        {
            ManagerBase<AnalyticsManager>.Instance.LogEvent("total_game_play_" + playCount + "times");
        }
        

        // Running mean kept without storing every score. Example: an average of 20 over 4 games
        // plus a score of 30 gives (20*4+30)/5 = 22, and the count becomes 5. The arithmetic is
        // float because previousAverage is float.
        float previousAverage = UnlockManager.Instance.gameData.AverageScore;
        int count = UnlockManager.Instance.gameData.AverageScoreCount;
        float newAverage = ((previousAverage * count) + currentScore) / (count + 1);
        Debug.Log("currentScore: " + currentScore + ", average: " + previousAverage + ", new average: " + newAverage);
        UnlockManager.Instance.gameData.AverageScore = newAverage;
        UnlockManager.Instance.gameData.AverageScoreCount = count + 1;
        
        Debug.Log("AdsOn: " + UnlockManager.Instance.gameData.AdsOn + ", interstitialCounter: " +
                  UnlockManager.Instance.gameData.ShowInterstitialCounter + ", showinterstitialinterval: " +
                  RemoteSettingsManager.Instance.ShowIntroInterstitialInterval + "Ad loaded: " +
                  ManagerBase<AdManager>.Instance.IsInterstitialAdLoaded(AdCategory.interstitial));

        // With ads on and an interstitial loaded, hiding and restarting wait for
        // restartGameCallback; in every other case they happen at once.
        if (UnlockManager.Instance.gameData.AdsOn)
        {           
            if (ManagerBase<AdManager>.Instance.IsInterstitialAdLoaded(AdCategory.interstitial))
            {
                ManagerBase<AdManager>.Instance.ShowInterstitial(AdCategory.interstitial, restartGameCallback);
            }
            else
            {
                Hide();
                GameController.Instance.RestartGameClicked();
            }
        }
        else
        {
            Hide();
            GameController.Instance.RestartGameClicked();
        }
    }

    /// <summary>
    /// Outside the countdown the button acts as restart.
    /// </summary>
    public void ContinueButtonClicked()
    {
        if (currentState == STATE.COUNTING_DOWN)
        {
            // The debug path skips the ad: it clears the interstitial counter and feeds
            // rewardVideoCallback a shown-and-rewarded result.
            if (Constants.DEBUG_UNLIMITED_FREE_CONTINUES)
            {
                UnlockManager.Instance.gameData.ShowInterstitialCounter = 0;
                rewardVideoCallback(AdCategory.reward_video, true, true);
            }
            else if (ManagerBase<AdManager>.Instance.IsRewardBasedVideoAdLoaded(AdCategory.reward_video))
            {
                // The offer and the countdown are stopped while the video plays, so the timer
                // cannot fire Restart underneath it; the outcome arrives in rewardVideoCallback.
                ManagerBase<AdManager>.Instance.ShowRewardBasedVideoAd(AdCategory.reward_video, rewardVideoCallback);
                ContinueButtonGroup.SetActive(false);
                continueTimer = 0f;
                currentState = STATE.IDLE;
            }
            else
            {
                // With no video loaded, only an alert is shown and the countdown keeps running.
                NativeUtilsPlugin.Alert(LocalizedText.SingletonTextSet.Instance.Text("reward_video_failed_to_load_title"),
                    LocalizedText.SingletonTextSet.Instance.Text("reward_video_failed_to_load_message"));
            }
        }
        else
        {
            Restart();
        }
    }

    /// <summary>
    /// Runs whether or not the interstitial was shown, so the game restarts either way.
    /// </summary>
    private void restartGameCallback(AdCategory category, bool shown)
    {
        Debug.Log("interstitial callback category: " + category + ", shown: " + shown);
        
        Hide();
        GameController.Instance.RestartGameClicked();
    }

    /// <summary>
    /// Continues only when the video both succeeded and granted the reward; any other outcome
    /// restarts. A new reward video is requested afterwards in every case, the debug path included.
    /// </summary>
    private void rewardVideoCallback(AdCategory category, bool result, bool rewarded)
    {
        if (result && rewarded)
        {
            GameController.Instance.ContinueGameClicked();
            ManagerBase<AnalyticsManager>.Instance.LogEvent(
                UnlockManager.Instance.GetPlayDayAsString(),
                new AnalyticsParameter("action", "continue"),
                new AnalyticsParameter("label", "null"),
                new AnalyticsParameter("value", currentScore));
        }
        else
        {
            Restart();
        }

        ManagerBase<AdManager>.Instance.LoadRewardBasedVideoAd(AdCategory.reward_video);
    }
}
