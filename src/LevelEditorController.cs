/*
 * Drives the level editor scene. On start it themes the unit picker buttons and creates one load
 * button per premade level text asset. Loading clears every floor-tagged object and passes the
 * parsed text to FloorManager. Clicking a unit stores it and swaps the load panel for the unit
 * picker. Picking a new unit applies it, swaps the panels back and logs the level text that
 * parseLevel rebuilds from all floor objects; the same text can be copied to the clipboard.
 * Instance is set in Awake for the other editor scripts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

public class LevelEditorController : MonoBehaviour
{
    public TextAsset[] PremadeLevels;

    public Button[] UnitSelectButtons;
    public SelectUnitController selectUnitController;
    public Button LoadPremadeButtonPrefab;
    public static LevelEditorController Instance;

    private UnitPrefabController currentController;
    public FloorManager floorManager;
    public LoadLevelController loadLevelController;

    // Use this for initialization
    void Awake ()
    {
        Instance = this;
    }

    void Start()
    {
        // Button order maps to unit types: 0 left wall, 1 base, 2 right wall, 3 empty. This is the
        // same index mapping UnitPrefabController.SetUnit uses, and any further button shows the
        // empty sprite.
        for (int i = 0;i < UnitSelectButtons.Length; i++)
        {
            UnitType unitType = UnitType.Empty;

            switch(i)
            {
                case 0:
                    {
                        unitType = UnitType.LeftWall;
                        break;
                    }
                case 1:
                    {
                        unitType = UnitType.Base;
                        break;
                    }
                case 2:
                    {
                        unitType = UnitType.RightWall;
                        break;
                    }
                case 3:
                    {
                        unitType = UnitType.Empty;
                        break;
                    }
            }
            UnitSelectButtons[i].GetComponent<Image>().sprite = ThemeManager.Instance.GetSprite(ThemeManager.Instance.CurrentTheme, unitType);
        }

        for (int i = 0; i< PremadeLevels.Length;i++)
        {
            Button newButton = Instantiate<Button>(LoadPremadeButtonPrefab);
            newButton.name = PremadeLevels[i].name;
            newButton.GetComponentInChildren<Text>().text = PremadeLevels[i].name;
            // Each clone is placed under the prefab's parent, so the prefab serves as a template
            // and its parent holds the list.
            newButton.gameObject.transform.SetParent(LoadPremadeButtonPrefab.transform.parent);
            newButton.gameObject.SetActive(true);
            // The button name is set to the level asset name, which is how the click handler finds
            // the level to load.
            newButton.GetComponent<Button>().onClick.AddListener(() => loadPremadeButtonClicked(newButton.GetComponent<Button>()));
        }
    }

    void LoadLevelFromText (string text)
    {
        GameObject[] foundFloors = GameObject.FindGameObjectsWithTag("FloorPrefab");
        foreach (GameObject floor in foundFloors)
        {
            // Existing floors are removed before the new level is built, so the two do not mix.
            Destroy(floor);
        }

        Level level = LoadFloorsScript.ParseFloors(text);

        floorManager.InitFloors(level, 0);
    }

    public void UnitClicked(UnitPrefabController controller)
    {
        this.currentController = controller;
        selectUnitController.Show();
        loadLevelController.Hide();
    }

    public void NewUnitClicked(int index)
    {
        // UnitClicked must have run first, otherwise currentController is null.
        currentController.SetUnit(index);
        selectUnitController.Hide();
        loadLevelController.Show();

        Debug.Log("==============\nCurrent floor output\n==============\n" + parseLevel());
    }

    private string parseLevel()
    {
        GameObject[] foundFloors = GameObject.FindGameObjectsWithTag("FloorPrefab");       
        // Each floor contributes one line from ParseToText, in the reverse of the order
        // FindGameObjectsWithTag returned.
        foundFloors = foundFloors.Reverse().ToArray();

        string returnString = string.Empty;

        foreach(GameObject floorObject in foundFloors)
        {
            returnString = returnString + floorObject.GetComponent<FloorController>().ParseToText();
            returnString = returnString + "\n";
        }

        return returnString;
    }

    public void CancelUnitSelection()
    {
        selectUnitController.Hide();
        loadLevelController.Show();

    }


    public void LoadFromTextClicked(string text)
    {
        LoadLevelFromText(text);
    }


    private void loadPremadeButtonClicked(Button clickedButton)
    {
        foreach(TextAsset level in PremadeLevels)
        {
            if(level.name == clickedButton.name)
            {
                LoadLevelFromText(level.text);
                // Every asset whose name matches the button is loaded in turn.
                loadLevelController.HideExtraOverlays();
            }
        }
    }

    public void CopyToClipboardButtonClicked()
    {
        GUIUtility.systemCopyBuffer = parseLevel();
        Debug.Log("Level copied to clipboard");
    }

}
