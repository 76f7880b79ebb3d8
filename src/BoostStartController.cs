/*
 * Shows the boost-start button in one of three looks, based on a saved finish time and whether a
 * reward video is ready. init reads the finish time kept by UnlockManager. If that time is still
 * ahead, it shows the timer sprite with a countdown and a disabled button. Otherwise it enables
 * the button only when an ad is loaded or the debug flag is set, and hides the image if neither
 * holds. Update then ticks the countdown down while the state is CountingDown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Belravio;
using UnityEngine.Purchasing;

public class BoostStartController : MonoBehaviour
{
	public static BoostStartController Instance;


	public Image MainImage;
	public Sprite BoostStartBase;
	public Sprite BoostStartTimer;

	public Text CountdownText;

	public Button BoostStartButton;

	private State currentState;
	private TimeSpan remainingTime = TimeSpan.Zero;
	/// <summary>
	/// Lets Start run init the first time and stops OnEnable from running it again on the first
	/// enable, because Unity calls OnEnable before Start.
	/// </summary>
	private bool firstTime = true;

	private enum State
	{
		Idle,
		CountingDown
	}

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start()
	{
		Debug.Log ("BoostStartController.Start");
		init ();
		firstTime = false;
	}

	void Reset()
	{
		Debug.Log ("BoostStartController.Reset");
	}

	void OnEnable()
	{
		Debug.Log ("boostStart.OnEnable()");
		if (!firstTime) {
			init ();
		}
	}

	void init()
	{
		Debug.Log("UnlockManager.Instance.gameData: " + UnlockManager.Instance.gameData);

		// The finish time is a DateTime saved with ToBinary. A finish at 12:05 read at 12:00 gives
		// 00:05:00, and a finish time already passed gives a negative span.
		remainingTime = DateTime.FromBinary (UnlockManager.Instance.gameData.BoostStartFinishTime) - DateTime.Now;
		MainImage.enabled = true;
		if (remainingTime.TotalSeconds > 0d) {
			currentState = State.CountingDown;
			CountdownText.gameObject.SetActive (true);
			MainImage.sprite = BoostStartTimer;
			BoostStartButton.interactable = false;
		} else {
			if (AdManager.Instance.IsRewardBasedVideoAdLoaded (AdCategory.reward_video) || Constants.DEBUG_FREE_BOOST_START) {
				currentState = State.Idle;
				MainImage.sprite = BoostStartBase;
				CountdownText.gameObject.SetActive (false);
				BoostStartButton.interactable = true;
			} else {
				MainImage.enabled = false;
				CountdownText.gameObject.SetActive (false);
				BoostStartButton.interactable = false;
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		switch (currentState) {
		case State.Idle:
			break;
		case State.CountingDown:
			updateCountingDown ();
			break;
		}
	}

	private void updateCountingDown()
	{
		if (remainingTime.TotalSeconds > 0d) {
			// Unscaled time keeps the countdown in step with the clock even when Time.timeScale
			// changes. The text shows minutes plus zero-padded seconds, so 125 seconds reads 2:05.
			remainingTime -= TimeSpan.FromSeconds (Time.unscaledDeltaTime);
			CountdownText.text = remainingTime.Minutes + ":" + remainingTime.Seconds.ToString ("00");
		} else {
			MainImage.enabled = false;
			CountdownText.gameObject.SetActive (false);
			BoostStartButton.interactable = false;
		}
	}
}
