/*
 * Holds sprite sets for up to three themes and maps each unit type to its sprite per theme. Other
 * scripts use the Instance set in Awake and call GetSprite with CurrentTheme. NextTheme cycles
 * CurrentTheme through the themes counted in ThemeCount.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThemeManager : MonoBehaviour
{
    public int ThemeCount { get; private set; }

    [Header("Theme 1")]
    public Sprite Left1;
    public Sprite Bottom1;
    public Sprite Right1;
    public Sprite Empty1;

    [Header("Theme 2")]
    public Sprite Left2;
    public Sprite Bottom2;
    public Sprite Right2;
    public Sprite Empty2;

    [Header("Theme 3")]
    public Sprite Left3;
    public Sprite Bottom3;
    public Sprite Right3;
    public Sprite Empty3;

    public static ThemeManager Instance;
    public int CurrentTheme = 0;

    private Dictionary<UnitType, Sprite>[] ThemeDictionaries;
    private Dictionary<UnitType, Sprite> ThemeDictionary1;
    private Dictionary<UnitType, Sprite> ThemeDictionary2;
    private Dictionary<UnitType, Sprite> ThemeDictionary3;

    // Use this for initialization
    void Awake ()
    {
        Instance = this;

        // ThemeCount depends only on whether Left2 and Left3 are assigned. With Left3 set, the
        // count is 3 even when Left2 is empty.
        ThemeCount = 1;
        if (Left2 != null)
        {
            ThemeCount = 2;
        }
        if (Left3 != null)
        {
            ThemeCount = 3;
        }

        // All three dictionaries are always built, so asking an unused theme for a sprite returns
        // null instead of throwing.
        ThemeDictionaries = new Dictionary<UnitType, Sprite>[3];
        ThemeDictionary1 = new Dictionary<UnitType, Sprite>();
        ThemeDictionary2 = new Dictionary<UnitType, Sprite>();
        ThemeDictionary3 = new Dictionary<UnitType, Sprite>();

        ThemeDictionary1.Add(UnitType.LeftWall, Left1);
        ThemeDictionary1.Add(UnitType.Base, Bottom1);
        ThemeDictionary1.Add(UnitType.RightWall, Right1);
        ThemeDictionary1.Add(UnitType.Empty, Empty1);

        ThemeDictionary2.Add(UnitType.LeftWall, Left2);
        ThemeDictionary2.Add(UnitType.Base, Bottom2);
        ThemeDictionary2.Add(UnitType.RightWall, Right2);
        ThemeDictionary2.Add(UnitType.Empty, Empty2);

        ThemeDictionary3.Add(UnitType.LeftWall, Left3);
        ThemeDictionary3.Add(UnitType.Base, Bottom3);
        ThemeDictionary3.Add(UnitType.RightWall, Right3);
        ThemeDictionary3.Add(UnitType.Empty, Empty3);

        ThemeDictionaries[0] = ThemeDictionary1;
        ThemeDictionaries[1] = ThemeDictionary2;
        ThemeDictionaries[2] = ThemeDictionary3;
    }

    public Sprite GetSprite(int theme, UnitType unitType)
    {
        // A theme outside 0 to 2 throws IndexOutOfRangeException.
        return ThemeDictionaries[theme][unitType];
    }

    public void NextTheme()
    {
        // Wraps to 0 after the last counted theme: with ThemeCount 2, the sequence is 0, 1, 0.
        CurrentTheme = (CurrentTheme + 1) % ThemeCount;
    }

}
