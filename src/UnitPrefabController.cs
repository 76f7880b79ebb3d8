/*
 * Makes each placed level unit clickable in the editor. A press not over UI reports the unit to
 * LevelEditorController, and SetUnit later renames the object and changes its sprite to the picked
 * type.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UnitPrefabController : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    private void OnMouseDown()
    {
        // This check keeps a click on UI from also selecting the unit behind it.
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            LevelEditorController.Instance.UnitClicked(this);
        }
    }

    public void SetUnit(int index)
    {
        UnitType unitType = UnitType.Empty;

        // Indices 0 to 3 select left wall, base, right wall or empty, and the name comes from
        // Constants. Any other index leaves the name unchanged and shows the empty sprite.
        switch (index)
        {
            case 0:
                {
                    this.gameObject.name = Constants.UNIT_LEFT_WALL;
                    unitType = UnitType.LeftWall;
                    break;
                }
            case 1:
                {
                    this.gameObject.name = Constants.UNIT_BASE;
                    unitType = UnitType.Base;
                    break;
                }
            case 2:
                {
                    this.gameObject.name = Constants.UNIT_RIGHT_WALL;
                    unitType = UnitType.RightWall;
                    break;
                }
            case 3:
                {
                    this.gameObject.name = Constants.UNIT_EMPTY;
                    unitType = UnitType.Empty;
                    break;
                }
        }

        this.GetComponent<SpriteRenderer>().sprite = ThemeManager.Instance.GetSprite(ThemeManager.Instance.CurrentTheme, unitType);
    }
}
