/*
 * Pause panel shown and hidden by toggling its GameObject; Resume hides the panel first, then
 * tells the game controller to resume.
 */
using UnityEngine;
using UnityEngine.UI;
public class PauseController : MonoBehaviour {
    public Button ResumeButton;
    public Text TitleText;

	// Use this for initialization
	void Start () {
        ResumeButton.onClick.AddListener(ResumeButtonClicked);
        // The title is read from the localized text set under the key "pause".
        TitleText.text = LocalizedText.SingletonTextSet.Instance.Text("pause");
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void ResumeButtonClicked()
    {
        Hide();
        GameController.Instance.ResumeGameClicked();
    }
}
