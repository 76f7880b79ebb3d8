/*
 * Runs the skins screen. Start wires up the buttons, localizes the titles, builds one tile per
 * ball and background asset, registers a back-key handler, clears the new-skins flag and records
 * the active ids. Hide reloads GameScene and logs an analytics event for each skin type whose
 * active id differs from the one recorded in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Belravio;

public class SkinsCanvasController : MonoBehaviour 
{
	public Button BackButton;
	public Button RestoreButton;
	public Button BallTabButton;
	public Button BackgroundTabButton;
	public Text TitleText;
	public Text BallTabText;
	public Text BackgroundTabText;

	public GameObject BallSkinPrefab;
	public GameObject BackgroundSkinPrefab;
	public RectTransform BallScrollviewContent;
	public RectTransform BackgroundScrollviewContent;
	public ScrollRect MyScrollRect;
	public UnlockableBallList BallList;
	public UnlockableBackgroundList BackgroundList;

	private bool backgroundChanged;
	private bool ballChanged;
	/// <summary>
	/// These hold the active ids captured at the end of Start, which Hide compares against to
	/// detect a change made on this screen.
	/// </summary>
	private string ballId;
	private string backgroundId;

	private SkinsCanvasController()
	{
	}

	void Start () 
	{
		BackButton.onClick.AddListener (BackButtonClicked);
		RestoreButton.onClick.AddListener (RestoreButtonClicked);
		BallTabButton.onClick.AddListener (BallTabButtonClicked);
		BackgroundTabButton.onClick.AddListener (BackgroundTabButtonClicked);

		TitleText.text = LocalizedText.SingletonTextSet.Instance.Text ("skins");
		BallTabText.text = LocalizedText.SingletonTextSet.Instance.Text ("ball");
		BackgroundTabText.text = LocalizedText.SingletonTextSet.Instance.Text ("background");

		backgroundChanged = ballChanged = false;

		InitItems ();

		// The handler is pushed onto TouchManager's stack, so the back key leaves this screen
		// unless a later handler sits above it.
		TouchManager.Instance.RegisterCallback (OnAndroidBackButton);

		SettingsModel.Instance.NewSkins.Value = false;

		ballId = UnlockManager.Instance.GetActiveBall ().GetId ();
		backgroundId = UnlockManager.Instance.GetActiveBackground ().GetId ();
	}

	public void InitItems()
	{
		// Each tile is cloned from the template object and parented under the template's own
		// parent, so the template stays there as a sibling.
		foreach (var ball in BallList.Balls) {
			GameObject go = Instantiate (BallSkinPrefab);
			go.transform.SetParent (BallSkinPrefab.transform.parent);
			go.GetComponent<BallSkinController> ().Init (ball);
		}

		foreach (var background in BackgroundList.Backgrounds) {
			GameObject go = Instantiate (BackgroundSkinPrefab);
			go.transform.SetParent (BackgroundSkinPrefab.transform.parent);
			go.GetComponent<BackgroundSkinController> ().Init (background);
		}
	}

	public void Show()
	{
		gameObject.SetActive (true);
	}

	public void Hide()
	{
		// LoadScene takes effect after this frame, so the analytics checks below still run against
		// the current UnlockManager.
		SceneManager.LoadScene ("GameScene");

		//Balls
		if (!UnlockManager.Instance.GetActiveBall().GetId().Equals(ballId))
		{
			// The event name is UnlockManager's play day string, and the label is the new active
			// ball id.
			ManagerBase<AnalyticsManager>.Instance.LogEvent (
				UnlockManager.Instance.GetPlayDayAsString(), 
				new AnalyticsParameter ("action", "change_ball_skin"),
				new AnalyticsParameter ("label", UnlockManager.Instance.GetActiveBall().GetId()));
		}

		//Backgrounds
		if (!UnlockManager.Instance.GetActiveBackground().GetId().Equals(backgroundId))
		{
			ManagerBase<AnalyticsManager>.Instance.LogEvent (
				UnlockManager.Instance.GetPlayDayAsString(), 
				new AnalyticsParameter ("action", "change_wall_skin"),
				new AnalyticsParameter ("label", UnlockManager.Instance.GetActiveBackground().GetId()));
		}
	}

	void BackButtonClicked()
	{
		Hide ();
	}

	/// <summary>
	/// Asks the store to restore earlier purchases.
	/// </summary>
	void RestoreButtonClicked()
	{
		IAPManager.Instance.Restore ();
	}

	void BallTabButtonClicked()
	{
		// The selected tab shows an opaque image while the other tab's image is fully transparent,
		// and only the matching scroll content stays active.
		BallTabButton.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
		BackgroundTabButton.GetComponent<Image> ().color = new Color (1, 1, 1, 0);
		BallScrollviewContent.gameObject.SetActive (true);
		BackgroundScrollviewContent.gameObject.SetActive (false);
	}

	void BackgroundTabButtonClicked()
	{
		BallTabButton.GetComponent<Image> ().color = new Color (1, 1, 1, 0);
		BackgroundTabButton.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
		BallScrollviewContent.gameObject.SetActive (false);
		BackgroundScrollviewContent.gameObject.SetActive (true);
	}

	/// <summary>
	/// Returning true pops this handler off TouchManager's stack after Hide runs.
	/// </summary>
	private bool OnAndroidBackButton()
	{
		Hide ();	
		return true;
	}
}
