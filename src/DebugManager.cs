/*
 * Debug panel that steps through level text assets with previous and next buttons. It saves the
 * chosen index in PlayerPrefs, restarts the debug game through GameController, and returns the
 * selected level parsed through GetCurrentLevel.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour
{

    public static DebugManager Instance;

    public Button DebugModeButton;
    public Button PreviousButton;
    public Button NextButton;

    public Text LevelText;

    public TextAsset[] DebugTextAssets;

    /// <summary>
    /// Index into DebugTextAssets, saved under DEBUG_INDEX.
    /// </summary>
    int currentIndex;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;

        DebugModeButton.onClick.AddListener (DebugModeButtonClicked);
        PreviousButton.onClick.AddListener (PreviousButtonClicked);
        NextButton.onClick.AddListener (NextButtonClicked);

        // The saved index is capped at the last asset, so a shorter asset list is not indexed past
        // its end.
        currentIndex = Mathf.Min(DebugTextAssets.Length - 1, PlayerPrefs.GetInt("DEBUG_INDEX", 0));
    }

    void DebugModeButtonClicked ()
    {
        PreviousButton.gameObject.SetActive (true);
        NextButton.gameObject.SetActive (true);
        LevelText.gameObject.SetActive (true);
        LevelText.text = DebugTextAssets [currentIndex].name;
        GameController.Instance.DebugModeButtonClicked ();
    }

    void PreviousButtonClicked ()
    {
        // Wraps around: going back from 0 selects the last asset, and NextButtonClicked wraps from
        // the last asset to 0.
        currentIndex--;
        if (currentIndex < 0) {
            currentIndex = DebugTextAssets.Length - 1;
        }
        // Saving here makes the next launch start at this level.
        PlayerPrefs.SetInt("DEBUG_INDEX", currentIndex);
        GameController.Instance.DebugStart ();
        LevelText.text = DebugTextAssets [currentIndex].name;
    }

    void NextButtonClicked ()
    {
        currentIndex++;
        if (currentIndex >= DebugTextAssets.Length) {
            currentIndex = 0;
        }
        PlayerPrefs.SetInt("DEBUG_INDEX", currentIndex);
        GameController.Instance.DebugStart ();
        LevelText.text = DebugTextAssets [currentIndex].name;
    }

    void initLevel (TextAsset levelText)
    {
        GameController.Instance.InitDebugGameWithLevel (levelText.text);
    }

    /// <summary>
    /// Parses the current asset's text on every call; nothing is cached.
    /// </summary>
    public Level GetCurrentLevel ()
    {
        return LoadFloorsScript.ParseFloors (DebugTextAssets [currentIndex].text);
    }
}
