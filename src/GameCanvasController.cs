/*
 * Connects the main canvas buttons to SettingsModel reactive values and keeps the UI in step with
 * them. init registers click handlers, most of which only flip a SettingsModel flag. It also adds
 * subscriptions that react to each change by swapping sprites, setting audio volume, toggling
 * objects and passing the high score to UnlockManager. All subscriptions go into one
 * CompositeDisposable that OnDestroy clears. SetUiState drives a reactive state that closes the
 * settings submenu and switches between the top-menu and game-menu groups, while boost start and
 * ad removal complete through AdManager and IAPManager callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Belravio;
using LocalizedText;
using UnityEngine.SceneManagement;
using UniRx;

public class GameCanvasController : MonoBehaviour
{
	public static GameCanvasController Instance;

	public enum UI_STATE
	{
		TOP_MENU,
		GAME_MENU
	}

	public GameObject GameMenuObjects;
	public GameObject TopMenuObjects;
	public GameObject NewSkinsObject;
	public Button SettingsButton;
	public Button ButtonSkins;
	public Button ButtonBoostStart;
	public Button ButtonBGM;
	public Button ButtonSE;
	public Button ButtonNoAds;
	public Button ButtonRestorePurchases;
	public Button ButtonVibration;
	public Sprite SeOn;
	public Sprite SeOff;
	public Sprite BgmOn;
	public Sprite BgmOff;
	public Sprite AdsOn;
	public Sprite AdsOff;
	public Sprite VibrationOn;
	public Sprite VibrationOff;
	public Text HighscoreText;
	public SettingsButtonController settingsButtonController;

	/// <summary>
	/// Holds every subscription made in init so OnDestroy can dispose of them together. Without
	/// that, SettingsModel changes could keep calling into this canvas after it is destroyed.
	/// </summary>
	private CompositeDisposable disposables = new CompositeDisposable ();

	/// <summary>
	/// Starts at TOP_MENU. A ReactiveProperty sends its current value on Subscribe, so the
	/// subscription in init applies the top-menu layout right away.
	/// </summary>
	private ReactiveProperty<UI_STATE> currentState = new ReactiveProperty<UI_STATE>( UI_STATE.TOP_MENU );

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start()
	{
		init ();
	}

	void init()
	{
		SettingsButton.onClick.AddListener (ButtonSettingsClicked);
		ButtonSkins.onClick.AddListener (ButtonSkinsClicked);
		ButtonBGM.onClick.AddListener (ButtonBgmClicked);
		ButtonSE.onClick.AddListener (ButtonSeClicked);
		ButtonNoAds.onClick.AddListener (ButtonNoAdsClicked);
		ButtonVibration.onClick.AddListener (ButtonVibrationClicked);
		ButtonBoostStart.onClick.AddListener (ButtonBoostStartClicked);
		// revisit when restore purchases is available
		ButtonRestorePurchases.gameObject.SetActive (false);

		// disable vibration for now. need the personal license before we can use it. the code works though.
		ButtonVibration.gameObject.SetActive (false);

		// Each state change closes the settings submenu and resets the button positions before
		// swapping groups, so a submenu left open does not carry into the other menu.
		disposables.Add (currentState.Subscribe (state =>
		{
			SettingsModel.Instance.ShowSettingsSubMenu.Value = false;
			settingsButtonController.ResetPositions();
			GameMenuObjects.SetActive(state == UI_STATE.GAME_MENU);
			TopMenuObjects.SetActive(state == UI_STATE.TOP_MENU);
		}));

		disposables.Add(SettingsModel.Instance.BgmOn.Subscribe(bgmOn => {
			ButtonBGM.GetComponent<Image>().sprite = bgmOn ? BgmOn : BgmOff;
			// Music plays at full volume when on, effects play at 0.7, and turning either off sets
			// it to 0.
			float bgmVolume = bgmOn ? 1f : 0f;
				ManagerBase<AudioManager>.Instance.SetVolume(bgmVolume, AudioManager.Type.BGM);
		}));

		disposables.Add(SettingsModel.Instance.SeOn.Subscribe(seOn => {
			ButtonSE.GetComponent<Image>().sprite = seOn ? SeOn : SeOff;
			float seVolume = seOn ? 0.7f : 0f;
				ManagerBase<AudioManager>.Instance.SetVolume(seVolume, AudioManager.Type.SE);
		}));

		disposables.Add(SettingsModel.Instance.AdsOn.Subscribe(adsOn => {
			ButtonNoAds.GetComponent<Image>().sprite = adsOn ? AdsOn : AdsOff;
		}));

		disposables.Add(SettingsModel.Instance.NewSkins.Subscribe(newSkins => {
			NewSkinsObject.SetActive( newSkins );
		}));

		disposables.Add(SettingsModel.Instance.VibrationOn.Subscribe(vibration => {
			ButtonVibration.GetComponent<Image>().sprite = vibration ? VibrationOn : VibrationOff;
		}));

		disposables.Add(SettingsModel.Instance.HighScore.Subscribe(score => {
			HighscoreText.text = score.ToString();
			// Each HighScore value is also passed to UnlockManager, which keeps the larger of the
			// stored and new values for both the all-time and today's best.
			UnlockManager.Instance.SetHighScore(score);
		}));
	}

	void OnDestroy()
	{
		disposables.Clear ();
	}

	public void SetUiState(UI_STATE state)
	{
		currentState.Value = state;
	}

	void ButtonVibrationClicked()
	{
		SettingsModel.Instance.VibrationOn.Value = !SettingsModel.Instance.VibrationOn.Value;
	}

	private void ButtonSettingsClicked()
	{
		SettingsModel.Instance.ShowSettingsSubMenu.Value = !SettingsModel.Instance.ShowSettingsSubMenu.Value;
	}

	void ButtonSkinsClicked()
	{
		SceneManager.LoadScene ("SkinsScene");
	}

	void ButtonSeClicked()
	{
		SettingsModel.Instance.SeOn.Value = !SettingsModel.Instance.SeOn.Value;
	}

	void ButtonBgmClicked()
	{
		SettingsModel.Instance.BgmOn.Value = !SettingsModel.Instance.BgmOn.Value;
	}

	void ButtonBoostStartClicked()
	{
		// With the debug flag set, the callback runs straight away as if a video had been watched
		// and rewarded, and no ad is shown.
		if (Constants.DEBUG_FREE_BOOST_START) {
			boostRewardVideoCallback (AdCategory.reward_video, true, true);
		} else {
			if (AdManager.Instance.IsRewardBasedVideoAdLoaded (AdCategory.reward_video)) {
				AnalyticsManager.Instance.LogEvent(UnlockManager.Instance.GetPlayDayAsString(), new AnalyticsParameter("action", "boost_start"), new AnalyticsParameter("label", "null"), new AnalyticsParameter("value", UnlockManager.Instance.gameData.HighScore));
				AdManager.Instance.ShowRewardBasedVideoAd (AdCategory.reward_video, boostRewardVideoCallback);
				// Marks the game as watching an ad until boostRewardVideoCallback clears the flag.
				GameController.Instance.SetWatchingAds (true);
			} else {
				NativeUtilsPlugin.Alert (SingletonTextSet.Instance.Text ("reward_video_failed_to_load_title"), SingletonTextSet.Instance.Text ("reward_video_failed_to_load_message"));
			}
		}
	}

	void ButtonNoAdsClicked()
	{
		// The purchase is offered only while ads are still on. After ads are removed, a click does
		// nothing.
		if (UnlockManager.Instance.gameData.AdsOn) {
			IAPManager.Instance.Purchase (IAPProduct.remove_ads, noAdsIapCallback);
		}
	}

	void ButtonRestorePurchasesClicked()
	{
	}

	void interstitialAdLoaded(AdCategory category, bool loaded)
	{

	}

	void noAdsIapCallback(IAPProduct product, IAPResult result)
	{
		if (product == IAPProduct.remove_ads && result == IAPResult.Success) {
			// hide ads
			UnlockManager.Instance.RemoveAds ();
		}
	}

	void boostRewardVideoCallback(AdCategory category, bool result, bool rewarded)
	{
		Debug.Log ("boost reward video callback. Category: " + category + ", result: " + result + ", rewarded: " + rewarded);
		GameController.Instance.SetWatchingAds (false);

		// Boost starts only when the video both played and gave its reward. In every case the next
		// video is loaded, so the button can be offered again.
		if (result && rewarded) {
			// start boost
			GameController.Instance.InitBoostStart ();
		}

		// load the next one
		AdManager.Instance.LoadRewardBasedVideoAd (AdCategory.reward_video);
	}
}
