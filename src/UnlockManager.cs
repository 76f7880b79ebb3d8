/*
 * Holds the saved player progress record. Awake loads it encrypted through DataSerializer, Start
 * updates the login streak, and the record is saved on pause and on quit. Gameplay code raises the
 * counters, and CheckAchievements compares them with each ball's and background's thresholds. A
 * coroutine shows newly met items one at a time, waiting for each dialog to close before reporting
 * the count to the caller. The class also finds the active ball and background and applies the
 * background colors to the scene.
 */
using UnityEngine;
using Belravio;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public class UnlockManager : MonoBehaviour
{
	public static UnlockManager Instance;

	public UnlockableBallList BallList;
	public UnlockableBackgroundList BackgroundList;
	public GameData gameData;

	private const string GAME_DATA_NAME = "game_data";
	private int showReviewCounter;
	private bool dialogClosed;
	private Action<int> achievementsFinishedCallback;

	void Awake()
	{
		Debug.Log ("UnlockManager.Awake()");
		// The first instance survives scene loads. A later duplicate removes only this component,
		// not its game object, so the first instance keeps the data.
		if (Instance == null) {
			Instance = this;

			DontDestroyOnLoad (gameObject);

			DataSerializer.EnableEncryption ("YOUR_32_CHARACTER_ENCRYPTION_KEY", "YOUR_IV_16_CHARS");

			gameData = DataSerializer.GetData<GameData> (GAME_DATA_NAME);
			if (gameData == null) {
				gameData = new GameData ();
			}
		} else {
			Destroy (this);
		}
	}

	void Start()
	{
		SettingsModel.Instance.LoadGameSettings (gameData);
		if (!gameData.AdsOn)
			RemoveAds ();

		// playday
		DateTime now = DateTime.Now.Date;
		// Both dates are cut to midnight, so the checks below compare calendar days, not hours.
		DateTime lastLoginDate = DateTime.FromBinary (gameData.LastLoginDateTime).Date;

		// record previous day result (only if >0)
		if (lastLoginDate.AddDays (1) <= now && gameData.TodaysHighScore > 0) {
			AnalyticsManager.Instance.LogEvent (Instance.GetPlayDayAsString (), new AnalyticsParameter("action", "record_of_previousday"), new AnalyticsParameter("label", "null"), new AnalyticsParameter("value", gameData.TodaysHighScore));
			gameData.TodaysHighScore = 0;
		}

		// continuous login count
		if (lastLoginDate.AddDays (1) == now) {
			gameData.ContinuousLoginCount++;
		} else if (now > lastLoginDate && now != lastLoginDate) {
			gameData.ContinuousLoginCount = 0;
		}

		// mark as logged in today
		// This has to come after both checks above, because they compare against the previous
		// login.
		gameData.LastLoginDateTime = DateTime.Now.ToBinary ();
	}

	public void CheckAchievements(Action<int> callback)
	{
		// Stored for showAchievements, which calls it at the end. A call made while an earlier run
		// is still showing dialogs replaces it.
		achievementsFinishedCallback = callback;
	
		Queue<IUnlockable> q = new Queue<IUnlockable> ();

		// check balls
		foreach (Ball b in BallList.Balls) {
			if (!gameData.UnlockedIds.Contains (b.Id)) {
				if (isBallUnlocked (b)) {
					q.Enqueue (b);
				}
			}
		}

		// check backgrounds
		foreach (Background bg in BackgroundList.Backgrounds) {
			if (!gameData.UnlockedIds.Contains (bg.Id)) {
				if (isBackgroundUnlocked (bg)) {
					q.Enqueue (bg);
				}
			}
		}

		// show the achievements in order
		if (q.Count > 0) {
			SettingsModel.Instance.NewSkins.Value = true;
			StartCoroutine (showAchievements (q));
		} else {
			if (achievementsFinishedCallback != null) {
				achievementsFinishedCallback (0);
			}
		}
	}

	public string GetPlayDayAsString()
	{
	
		DateTime init = DateTime.FromBinary (gameData.FirstLoginDateTime);
		// Counts whole days since first login, rounded down and padded to three digits, so 9.6
		// days gives day_009.
		int day = (int)DateTime.Now.Subtract (init).TotalDays;
		return "day_" + day.ToString ("D3");
	}

	private void dialogClosedCallback()
	{
		dialogClosed = true;
	}

	private System.Collections.IEnumerator showAchievements(Queue<IUnlockable> achievements)
	{
		int totalAchievements = achievements.Count;
		while (achievements.Count > 0) {
			IUnlockable current = achievements.Dequeue ();
			// Each id is recorded when its dialog is shown, so items still waiting in the queue
			// stay locked.
			gameData.UnlockedIds.Add (current.GetId ());

			dialogClosed = false;
			UnlockCanvasController.Instance.ShowCongratulations (current, dialogClosedCallback);
			// Waits one frame at a time until dialogClosedCallback sets the flag, so dialogs never
			// overlap.
			while (!dialogClosed)
				yield return null;
		}

		if (achievementsFinishedCallback != null) {
			achievementsFinishedCallback (totalAchievements);
		}
	}

	private bool isBallUnlocked(Ball ball)
	{
		// Every threshold must be met. A ball whose minimums are all zero unlocks on the first
		// check.
		return  gameData.PlayCount >= ball.MinimumPlayCount &&
				gameData.HighScore >= ball.MinimumScoreCount &&
				gameData.ContinueCount >= ball.MinimumContinueCount &&
				gameData.ContinuousLoginCount >= ball.MinimumContinuousLoginCount &&
				gameData.GameOverBefore20Count >= ball.MinimumGameOverBefore20Count;
	}

	private bool isBackgroundUnlocked(Background background)
	{
		return  gameData.SmallJumpCount >= background.MinimumSmallJumpCount &&
				gameData.PlayCount >= background.MinimumPlayCount &&
				gameData.BigFallCount >= background.MinimumBigFallCount &&
				gameData.PowerupJumpCount >= background.MinimumPowerupJumpCount;
	}

	public void SetHighScore(int highscore)
	{
		// Both values only ever rise. With a stored best of 50, today's best of 30 and a new score
		// of 40, the best stays 50 and today's becomes 40.
		gameData.HighScore = Mathf.Max (highscore, gameData.HighScore);

		// if this score is higher than today's high score
		gameData.TodaysHighScore = Mathf.Max(highscore, gameData.TodaysHighScore);
	}

	public void IncrementPlayCount()
	{
		gameData.PlayCount++;
	}

	public void IncrementContinueCount()
	{
		gameData.ContinueCount++;
	}

	public void IncrementContinuousLoginCount()
	{
		gameData.ContinuousLoginCount++;
	}

	public void IncrementGameOverBefore20Count()
	{
		gameData.GameOverBefore20Count++;
	}

	public void IncrementSmallJumpCount()
	{
		gameData.SmallJumpCount++;
	}

	public void IncrementBigFallCount()
	{
		gameData.BigFallCount++;
	}

	public void IncrementPowerupJumpCount()
	{
		gameData.PowerupJumpCount++;
	}

	public bool IsUnlocked(IUnlockable unlockable)
	{
		return gameData.UnlockedIds.Contains (unlockable.GetId ());
	}

	public void SetActiveUnlockable(IUnlockable unlockable)
	{
		// Uses exact type checks, so a subclass of Ball or Background matches neither branch and
		// is ignored.
		if (unlockable.GetType ().Equals (typeof (Background))) 
			SetActiveBackground (unlockable as Background);
		else if (unlockable.GetType ().Equals (typeof (Ball))) 
			SetActiveBall (unlockable as Ball); 
	}

	public void SetActiveBall(Ball newBall)
	{
		gameData.ActiveBall = newBall.Id;
	}

	public void SetActiveBackground(Background newBackground)
	{
		gameData.ActiveBackground = newBackground.Id;
	}

	public Background GetActiveBackground()
	{
		foreach (Background bg in BackgroundList.Backgrounds) {
			if (bg.Id == gameData.ActiveBackground) {
				return bg;
			}
		}

		// An id that matches no entry falls back to the first background. GetActiveBall does the
		// same for balls.
		return BackgroundList.Backgrounds [0];
	}

	public Ball GetActiveBall()
	{
		foreach (Ball ball in BallList.Balls) {
			if (ball.Id == gameData.ActiveBall) {
				return ball;
			}
		}

		return BallList.Balls [0];
	}

	public void SetBackgroundSkinColor()
	{
		GameObject[] units = GameObject.FindGameObjectsWithTag ("Unit");
		foreach (GameObject u in units) {
			// Gives every object tagged Unit, the collision particles and the listed texts the
			// background's sprite color, and sets the camera clear color to its background color.
			u.GetComponent<SpriteRenderer> ().color = GetActiveBackground ().SpriteColor;
		}

		ParticleSystem.MainModule p = DataManager.Instance.ParticleSystemCollision.main;
		p.startColor = GetActiveBackground ().SpriteColor;
		foreach (TextMesh t in DataManager.Instance.ColorChangingText) {
			t.color = GetActiveBackground ().SpriteColor;
		}

		Camera.main.backgroundColor = GetActiveBackground ().BackgroundColor;
	}

	public bool IsActiveBall(Ball b)
	{
		return b.Id == GetActiveBall ().Id;
	}

	public bool IsActiveBackground(Background bg)
	{
		return bg.Id == GetActiveBackground ().Id;
	}

	void OnApplicationPause(bool pause)
	{
		// save when app is paused.
		if (pause) {
			// Settings are copied into gameData before it is written, and Apply follows SetData.
			SettingsModel.Instance.SaveGameSettings (gameData);
			DataSerializer.SetData (GAME_DATA_NAME, gameData, false);
			DataSerializer.Apply ();
		}
	}

	void OnApplicationQuit()
	{
		SettingsModel.Instance.SaveGameSettings (gameData);
		DataSerializer.SetData (GAME_DATA_NAME, gameData, false);
		DataSerializer.Apply ();
	}

	public void RemoveAds()
	{
		AdManager.Instance.HideBannerAd (AdCategory.banner);
		SettingsModel.Instance.AdsOn.Value = false;
		Instance.gameData.AdsOn = false;
		// Also stops interstitial ads on app resume.
		AppConfig.Instance.AdManager.InterstitialAdOnResume.Enable = false;
	}

	public void ShowAds()
	{
		AdManager.Instance.ShowBannerAd (AdCategory.banner);
		SettingsModel.Instance.AdsOn.Value = true;
		Instance.gameData.AdsOn = true;

	}
}
