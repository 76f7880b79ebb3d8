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

    /// <summary>
    /// Unity calls this only for objects with a collider. Clicks that land on UI are ignored.
    /// </summary>
    private void OnMouseDown()
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            LevelEditorController.Instance.UnitClicked(this);
        }
    }

    /// <summary>
    /// Index order matches the editor's selection buttons. Any other index keeps the current name
    /// but shows the Empty sprite.
    /// </summary>
    public void SetUnit(int index)
    {
        UnitType unitType = UnitType.Empty;

        switch (index)
        {
            case 0:
                {
                    this.gameObject.name = "UnitLeftWall";
                    unitType = UnitType.LeftWall;
                    break;
                }
            case 1:
                {
                    this.gameObject.name = "UnitBase";
                    unitType = UnitType.Base;
                    break;
                }
            case 2:
                {
                    this.gameObject.name = "UnitRightWall";
                    unitType = UnitType.RightWall;
                    break;
                }
            case 3:
                {
                    this.gameObject.name = "UnitEmpty";
                    unitType = UnitType.Empty;
                    break;
                }
        }

        this.GetComponent<SpriteRenderer>().sprite = ThemeManager.Instance.GetSprite(ThemeManager.Instance.CurrentTheme, unitType);
    }
}
