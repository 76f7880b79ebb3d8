/*
 * Singleton dialog that shows an IUnlockable's sprite, colors and unlock text, either as lock
 * conditions or as an unlock celebration. ShowCongratulations stores a callback and starts a
 * scale-up of Contents that Update runs. OK or the back key runs the callback, stops the confetti
 * and hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Belravio;

public class UnlockCanvasController : MonoBehaviour
{
	public static UnlockCanvasController Instance; 

	public GameObject Contents;
	public Image BallImage;
	public Text TitleText;
	public Text TitleSubText;
	public Text UnlockConditionText;
	public Button OkButton;
	public Image BackgroundImage;

	private enum STATE
	{
		Opening,
		Idle
	}

	private float transformSize;
	private STATE currentState;
	private System.Action okButtonCallback;

	/// <summary>
	/// Instance is assigned at construction, which Unity performs even while the object is
	/// inactive, unlike Awake.
	/// </summary>
	private UnlockCanvasController()
	{
		Instance = this;
	}

	private void Start()
	{
		OkButton.onClick.AddListener (OkButtonClicked);	
	}

	void Update()
	{
		if (currentState == STATE.Opening) {
			// The scale grows by 4 per second and is clamped at 1, so opening takes 0.25 s; for
			// example, 0.2 s in gives 0.8.
			transformSize += Time.deltaTime * 4;
			if (transformSize >= 1) {
				transformSize = 1;
				currentState = STATE.Idle;
			}
			Contents.transform.localScale = new Vector3 (transformSize, transformSize, transformSize);
		}
	}

	public void ShowLockConditions(IUnlockable unlockable)
	{
		TitleText.text = LocalizedText.SingletonTextSet.Instance.Text ("unlock_condition");
		TitleSubText.text = string.Empty;
		currentState = STATE.Idle;

		setImages(unlockable);
	}

	public void ShowCongratulations(IUnlockable unlockable, System.Action callback)
	{
		currentState = STATE.Opening;
		transformSize = 0;
		ManagerBase<AudioManager>.Instance.PlaySE(Belravio.Audio.SE.se_game_gotskin);

		okButtonCallback = callback;

		TitleText.text = LocalizedText.SingletonTextSet.Instance.Text ("congratulations");

		// This compares exact runtime types, so only Background and Ball themselves set a
		// subtitle.
		if (unlockable.GetType().Equals(typeof(Background)))
			TitleSubText.text = LocalizedText.SingletonTextSet.Instance.Text ("new_background");
		else if (unlockable.GetType().Equals(typeof(Ball)))
			TitleSubText.text = LocalizedText.SingletonTextSet.Instance.Text ("new_ball");

		Contents.transform.localScale = Vector3.zero;

		setImages(unlockable);

		UnlockCanvasConfettiController.Instance.InitParticleSystems ();
	}

	private void setImages(IUnlockable unlockable)
	{
		BallImage.sprite = unlockable.GetSprite ();
		BallImage.color = unlockable.GetSpriteColor ();
		BackgroundImage.color = unlockable.GetBackgroundColor ();
		// Ball background colors are forced to full alpha, while Background assets keep their own
		// alpha.
		if (unlockable.GetType ().Equals (typeof(Ball))) {
			var alphaColor = BackgroundImage.color;
			alphaColor.a = 1;
			BackgroundImage.color = alphaColor;
		}

		UnlockConditionText.text = unlockable.GetUnlockText ();

		gameObject.SetActive (true);

		// Each showing pushes another back-key handler onto TouchManager.
		TouchManager.Instance.RegisterCallback (OnAndroidBackButton);
	}

	public void OkButtonClicked()
	{
		if (okButtonCallback != null)
			okButtonCallback ();

		UnlockCanvasConfettiController.Instance.StopParticleSystems ();
		gameObject.SetActive (false);
	}

	private bool OnAndroidBackButton()
	{
		OkButtonClicked ();	
		return true;
	}
}
