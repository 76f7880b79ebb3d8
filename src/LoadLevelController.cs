/*
 * Switches the editor's load UI between the main buttons, a text-entry overlay and a premade-level
 * overlay, and sends typed level text to LevelEditorController. Hide turns all three off while a
 * unit is being picked, and Show brings back only the main buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadLevelController : MonoBehaviour
{
    public TextAsset[] PremadeLevels;

    public GameObject LoadTextOverlayObject;
    public GameObject LoadPremadeOverlayObject;
    public InputField LevelInputField;
    public GameObject MainButtons;

    public void ShowLoadLevelOverlay()
    {
        LoadTextOverlayObject.SetActive(true);
        LoadPremadeOverlayObject.SetActive(false);
        // The field is emptied each time the text overlay opens, so earlier input does not carry
        // over.
        LevelInputField.text = string.Empty;
        MainButtons.SetActive(false);
    }

    public void ShowLoadPremadeOverlay()
    {
        LoadPremadeOverlayObject.SetActive(true);
        MainButtons.SetActive(false);
    }

    public void CancelButtonClicked()
    {
        HideExtraOverlays();
    }

    public void HideExtraOverlays()
    {
        LoadPremadeOverlayObject.SetActive(false);
        LoadTextOverlayObject.SetActive(false);
        MainButtons.SetActive(true);
    }

    public void Hide()
    {
        LoadPremadeOverlayObject.SetActive(false);
        LoadTextOverlayObject.SetActive(false);
        MainButtons.SetActive(false);
    }

    public void Show()
    {
        MainButtons.SetActive(true);
    }

    public void LoadTextButtonClicked()
    {
        // Closing the overlays leaves the field's text intact, so it can still be read for the
        // load.
        HideExtraOverlays();
        LevelEditorController.Instance.LoadFromTextClicked(LevelInputField.text);
    }

}
