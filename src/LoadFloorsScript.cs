/*
 * Turns a plain-text level description into a Level made of Floor rows. Text comes from a
 * Resources path or a TextAsset and goes through ParseFloors, which normalizes it, drops comment
 * and filler lines, reads an optional comma-separated header of config tokens, then parses each
 * remaining line into unit types, expanding numeric repeat counts. Unit encodings and camera names
 * are looked up in two static dictionaries that ParseFloors fills on first use and every later
 * call shares. GetMirrorType swaps left and right wall encodings, which MirrorAndCopyUnits uses to
 * build a mirrored row from a list of unit tokens.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class LoadFloorsScript
{
    /// <summary>
    /// Maps each unit encoding token to its UnitType; null until InitDictionary runs, which
    /// ParseFloors triggers on first use, after which every parse shares it.
    /// </summary>
    public static Dictionary<string, UnitType> PairDictionary;
    /// <summary>
    /// Maps lowercase camera header tokens to CameraMovement values; filled lazily the same way as
    /// PairDictionary.
    /// </summary>
    public static Dictionary<string, CameraMovement> CameraDictionary;

    /// <summary>
    /// The name is a Resources path; if nothing loads or the asset is not a TextAsset, the as-cast
    /// yields null and reading text throws a NullReferenceException.
    /// </summary>
    public static Level LoadLevelFromFile(string fileName)
    {
        var textAsset = Resources.Load(fileName) as TextAsset;
        var level = textAsset.text;

        return ParseFloors(level);
    }

    public static Level LoadLevelFromTextAsset(TextAsset asset)
    {
        return ParseFloors(asset.text);
    }

    /// <summary>
    /// Returns a Level whose floors[0] comes from the last kept line of the text, because the line
    /// list is reversed before the floors are built.
    /// </summary>
    public static Level ParseFloors(string level)
    {
        if (PairDictionary == null)
        {
            InitDictionary();
        }
        if (CameraDictionary == null)
        {
            InitCameraDictionary();
        }

        // Removing every space means spaces inside tokens vanish too, so "x, y" and "x,y" parse
        // alike; after lowercasing, only lowercase dictionary keys and config constants can match.
        level = level.Replace(" ", string.Empty);
        level = level.ToLower();
        // Windows endings are converted before lone carriage returns so a \r\n pair becomes one
        // break rather than two.
        level = level.Replace("\r\n", "\n");
        level = level.Replace("\r", "\n");
        var floors = new List<Floor>();

        var floorList = level.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

        // Walks backwards so RemoveAt does not shift entries that are still to be checked.
        for (int i = floorList.Count - 1; i >= 0; i--)
        {
            var floor = floorList[i];
            // Drops comment lines starting with '#' and lines made of one repeated character, such
            // as a divider of dashes; a one-character line is dropped by the same test.
            if (string.IsNullOrEmpty(floor) || floor[0] == '#' || floor.Distinct().Count() == 1)
            {
                floorList.RemoveAt(i);
            }
        }

        // Header settings start from these defaults; the -1 and int.MaxValue values stay in place
        // when no header token or repeat count changes them.
        var camera = CameraMovement.DEFAULT;

        int panAmount = 0;
        int panLeftRightData = 0;
        bool mirror = false;
        bool mirrorCopy = false;
        bool dualFloor = false;
        bool transition = false;
        bool regularTransition = false;
        bool afterDual = false;
        bool starter = false;
        bool gondolaLevel = false;
        bool jumpPowerup = false;
        int resizableSize = -1;
        int levelResizableSize = -1;
        int minimumResizableSize = int.MaxValue;
        int maxFloor = int.MaxValue;
        List<int> gondolaLeftData = null;
        List<int> gondolaRightData = null;

        // If no lines survive the filter, indexing the empty list throws here. Split always
        // returns at least one element, so the count test passes; the line is a header only when
        // its first token is not a unit encoding, and the empty string is one, so a line starting
        // with a comma stays a floor.
        var header = floorList[0];
        var headerData = header.Split(',').ToList();
        if (headerData.Count > 0 && !PairDictionary.ContainsKey(headerData[0]))
        {
            floorList.RemoveAt(0);
            // Tokens are applied in order, so a later pan token overwrites panAmount from an
            // earlier one; a branch that tests with Contains is reached only if no earlier branch
            // matched, so reordering them can change which setting a token sets.
            foreach (var data in headerData)
            {
                if (CameraDictionary.ContainsKey(data))
                {
                    camera = CameraDictionary[data];
                }
                else if (data.Equals(Constants.CONFIG_PAN_RANDOM))
                {
                    // Unity's integer Random.Range excludes the upper bound, so this yields 2 and
                    // the coin flip makes the result 2 or -2.
                    panAmount = UnityEngine.Random.Range(2, 3);
                    if (UnityEngine.Random.value >= .5)
                    {
                        panAmount *= -1;
                    }
                }
                else if (data.Contains(Constants.CONFIG_MINIMUM_RESIZABLE_SIZE))
                {
                    // Reads exactly two characters after the prefix; a token with fewer throws
                    // from Substring, and a non-numeric pair makes TryParse store 0, replacing the
                    // int.MaxValue default.
                    int.TryParse(data.Substring(Constants.CONFIG_MINIMUM_RESIZABLE_SIZE.Length, 2), out minimumResizableSize);
                }
                else if (data.Equals(Constants.CONFIG_PAN_LEFT_RANDOM))
                {
                    // Range(6, 9) gives 6 to 8, so the pan is -8 to -6.
                    panAmount = UnityEngine.Random.Range(6, 9) * -1;
                }
                else if (data.Equals(Constants.CONFIG_PAN_RIGHT_RANDOM))
                {
                    // Gives 4 to 6.
                    panAmount = UnityEngine.Random.Range(4, 7);
                }
                else if (data.Equals(Constants.CONFIG_PAN_LEFT_RANDOM_WIDE))
                {
                    // Gives -8 to -4.
                    panAmount = UnityEngine.Random.Range(4, 9) * -1;
                }
                else if (data.Contains(Constants.CONFIG_PAN_LEFT_RIGHT))
                {
                    // Takes one digit after the prefix, so the value is 0 to 9; setting dualFloor
                    // also makes the level Offscreen below.
                    int.TryParse(data.Substring(Constants.CONFIG_PAN_LEFT_RIGHT.Length, 1), out panLeftRightData);
                    dualFloor = true;
                }
                else if (data.Contains(Constants.CONFIG_PAN_LEFT))
                {
                    // One digit, negated: a trailing 3 gives -3.
                    int.TryParse(data.Substring(Constants.CONFIG_PAN_LEFT.Length, 1), out panAmount);
                    panAmount *= -1;
                }
                else if (data.Contains(Constants.CONFIG_PAN_RIGHT))
                {
                    int.TryParse(data.Substring(Constants.CONFIG_PAN_RIGHT.Length, 1), out panAmount);
                }
                else if (data == Constants.CONFIG_MIRROR)
                {
                    mirror = true;
                }
                else if (data == Constants.CONFIG_TRANSITION)
                {
                    transition = true;
                }
                else if (data == Constants.CONFIG_REGULAR_TRANSITION)
                {
                    regularTransition = true;
                }
                else if (data.Contains(Constants.CONFIG_GONDOLA_LEFT))
                {
                    // Length of everything after the prefix, so the Substring below passes the
                    // whole remainder to ParseConfigInts.
                    var gondolaIndex = data.Count() - Constants.CONFIG_GONDOLA_LEFT.Count();
                    gondolaLeftData = Helper.ParseConfigInts(data.Substring(Constants.CONFIG_GONDOLA_LEFT.Count(), gondolaIndex));
                }
                else if (data.Contains(Constants.CONFIG_GONDOLA_RIGHT))
                {
                    var gondolaIndex = data.Count() - Constants.CONFIG_GONDOLA_RIGHT.Count();
                    gondolaRightData = Helper.ParseConfigInts(data.Substring(Constants.CONFIG_GONDOLA_RIGHT.Count(), gondolaIndex));
                }
                else if (data == Constants.CONFIG_MIRROR_COPY)
                {
                    mirrorCopy = true;
                    dualFloor = true;
                }
                else if (data == Constants.CONFIG_STARTER)
                {
                    starter = true;
                }
                else if (data == Constants.CONFIG_AFTER_DUAL_FLOOR)
                {
                    afterDual = true;
                }
                else if (data.Contains(Constants.CONFIG_MAX_FLOOR))
                {
                    // Reads exactly four characters, so a trailing 0012 gives 12; fewer characters
                    // make Substring throw.
                    int.TryParse(data.Substring(Constants.CONFIG_MAX_FLOOR.Length, 4), out maxFloor);
                }
            }
        }

        // Reversal puts the bottom line of the text at index 0, which the resizable and Size logic
        // below treat specially.
        floorList.Reverse();

        for (int floorIndex = 0; floorIndex < floorList.Count; floorIndex++)
        {
            var floorText = floorList[floorIndex];
            var unitsText = floorText.Split(',').ToList();
            var units = new List<UnitType>();

            // Trailing empty-encoding tokens are removed so the row ends at its last non-empty
            // cell.
            trimEnding(ref unitsText);

            // Declared per floor, so a number before any known unit in a row adds Empty cells, and
            // elsewhere repeats the most recent known unit in that row.
            var unitType = UnitType.Empty;
            for (int i = 0; i < unitsText.Count; i++)
            {
                var unitText = unitsText[i];
                if (PairDictionary.ContainsKey(unitText))
                {
                    unitType = PairDictionary[unitText];
                    units.Add(unitType);
                    if (unitText == Constants.POWERUP_JUMP_ENCODING)
                    {
                        jumpPowerup = true;
                    }
                    else if (unitText == Constants.GONDOLA_LEFT_ENCODING)
                    {
                        gondolaLevel = true;
                    }
                }
                else
                {
                    // A token that is neither an encoding nor a number leaves repeatCount at 0,
                    // and 0 or 1 adds nothing, so such tokens are skipped.
                    int repeatCount = 0;
                    int.TryParse(unitText, out repeatCount);
                    if (repeatCount > 1)
                    {
                        // The number is a total including the unit already added: "x,3" with x an
                        // encoding adds x once above and twice here, three in all. The last repeat
                        // on a floor becomes its ResizableSize.
                        resizableSize = repeatCount;
                        if (floorIndex == 0)
                        {
                            // Only floor 0 sets this and it is never reset, so every floor and the
                            // Level carry floor 0's last repeat count, or -1 if it had none.
                            levelResizableSize = repeatCount;
                        }
                        for (int j = 0; j < repeatCount - 1; j++)
                        {
                            units.Add(unitType);
                        }
                    }
                }
            }

            // Every floor gets the same header camera and minimum resizable size.
            var floor = new Floor(units, camera);
            floor.MinimumResizableSize = minimumResizableSize;
            floor.ResizableSize = resizableSize;
            floor.LevelResizableSize = levelResizableSize;
            floors.Add(floor);
            // Reset so a floor without a repeat reports -1 instead of the previous floor's value.
            resizableSize = -1;
        }

        Level parsedLevel = new Level(floors);
        parsedLevel.DualFloor = dualFloor;
        parsedLevel.Transition = transition;
        parsedLevel.RegularTransition = regularTransition;
        // The follow camera, or a dual floor from the pan left-right or mirror copy tokens, marks
        // the level Offscreen.
        parsedLevel.Offscreen = camera == CameraMovement.FOLLOW || parsedLevel.DualFloor;
        parsedLevel.ResizableCount = levelResizableSize;
        parsedLevel.MinimumResizableSize = minimumResizableSize;
        parsedLevel.PanAmount = panAmount;
        parsedLevel.PanLeftRightAmount = panLeftRightData;
        parsedLevel.GondolaLeftData = gondolaLeftData;
        parsedLevel.GondolaRightData = gondolaRightData;
        parsedLevel.Mirror = mirror;
        parsedLevel.MirrorCopy = mirrorCopy;
        parsedLevel.Starter = starter;
        parsedLevel.GondolaLevel = gondolaLevel;
        parsedLevel.AfterDualFloor = afterDual;
        parsedLevel.JumpPowerup = jumpPowerup;
        parsedLevel.MaxFloor = maxFloor;

        // Counts floor 0's units other than Empty and JumpPowerup, so Base, Empty, LeftWall gives
        // 2; a text holding only a header line leaves floors empty and floors[0] throws.
        int size = 0;
        foreach (var u in floors[0].Units)
        {
            switch (u)
            {
                case UnitType.Empty:
                case UnitType.JumpPowerup:
                    break;
                default:
                    size++;
                    break;
            }
        }
        parsedLevel.Size = size;

        return parsedLevel;
    }

    /// <summary>
    /// Needs more than ten tokens and throws otherwise. It drops the first ten, then inserts the
    /// mirror of each remaining token at index 0 in turn, so the mirrors land in reverse order
    /// ahead of the originals: [a, b, c] becomes [c', b', a', a, b, c].
    /// </summary>
    public static void MirrorAndCopyUnits(ref List<string> unitsText)
    {
        if (unitsText.Count <= 10)
        {
            throw new Exception("Must have over" + 10 + " to use mirror_copy!");
        }

        unitsText.RemoveRange(0, 10);
        var mirrorStrings = new List<string>();
        for (int i = 0; i < unitsText.Count; i++)
        {
            mirrorStrings.Add(GetMirrorType(unitsText[i]));
        }
        foreach (var mirror in mirrorStrings)
        {
            unitsText.Insert(0, mirror);
        }
    }

    /// <summary>
    /// Swaps each left wall variant with its right counterpart and back; any other token is
    /// returned unchanged.
    /// </summary>
    public static string GetMirrorType(string type)
    {
        var mirror = type;
        if (type == Constants.LEFT_WALL_ENCODING)
        {
            mirror = Constants.RIGHT_WALL_ENCODING;
        }
        else if (type == Constants.LEFT_WALL_BASE_ENCODING)
        {
            mirror = Constants.RIGHT_WALL_BASE_ENCODING;
        }
        else if (type == Constants.LEFT_WALL_BREAKABLE_ENCODING)
        {
            mirror = Constants.RIGHT_WALL_BREAKABLE_ENCODING;
        }
        else if (type == Constants.LEFT_WALL_BASE_BREAKABLE_ENCODING)
        {
            mirror = Constants.RIGHT_WALL_BASE_BREAKABLE_ENCODING;
        }
        else if (type == Constants.LEFT_WALL_BREAKABLE_BASE_ENCODING)
        {
            mirror = Constants.RIGHT_WALL_BREAKABLE_BASE_ENCODING;
        }
        else if (type == Constants.LEFT_WALL_BREAKABLE_BASE_BREAKABLE_ENCODING)
        {
            mirror = Constants.RIGHT_WALL_BREAKABLE_BASE_BREAKABLE_ENCODING;
        }
        else if (type == Constants.RIGHT_WALL_ENCODING)
        {
            mirror = Constants.LEFT_WALL_ENCODING;
        }
        else if (type == Constants.RIGHT_WALL_BASE_ENCODING)
        {
            mirror = Constants.LEFT_WALL_BASE_ENCODING;
        }
        else if (type == Constants.RIGHT_WALL_BREAKABLE_ENCODING)
        {
            mirror = Constants.LEFT_WALL_BREAKABLE_ENCODING;
        }
        else if (type == Constants.RIGHT_WALL_BASE_BREAKABLE_ENCODING)
        {
            mirror = Constants.LEFT_WALL_BASE_BREAKABLE_ENCODING;
        }
        else if (type == Constants.RIGHT_WALL_BREAKABLE_BASE_ENCODING)
        {
            mirror = Constants.LEFT_WALL_BREAKABLE_BASE_ENCODING;
        }
        else if (type == Constants.RIGHT_WALL_BREAKABLE_BASE_BREAKABLE_ENCODING)
        {
            mirror = Constants.LEFT_WALL_BREAKABLE_BASE_BREAKABLE_ENCODING;
        }
        return mirror;
    }

    /// <summary>
    /// Appends gapCount empty tokens, then copies of the original entries; count is read first so
    /// the gap is not copied. [a, b] with gapCount 2 becomes [a, b, e, e, a, b], where e is the
    /// empty encoding.
    /// </summary>
    private static void addDualFloor(ref List<string> unitsText, int gapCount)
    {
        int count = unitsText.Count;
        for (int i = 0; i < gapCount; i++)
        {
            unitsText.Add(Constants.EMPTY_ENCODING);
        }
        for (int i = 0; i < count; i++)
        {
            unitsText.Add(string.Copy(unitsText[i]));
        }
    }

    /// <summary>
    /// Stops at the first token from the end that is not the empty encoding, so empties inside the
    /// row stay.
    /// </summary>
    private static void trimEnding(ref List<string> unitsText)
    {
        for (int i = unitsText.Count - 1; i >= 0; i--)
        {
            if (unitsText[i] == Constants.EMPTY_ENCODING)
            {
                unitsText.RemoveAt(i);
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the map from scratch on each call. Dictionary.Add throws on a repeated key, so
    /// every encoding constant here must differ from the others and from the empty string.
    /// </summary>
    public static void InitDictionary()
    {
        PairDictionary = new Dictionary<string, UnitType>();
        // Two spellings both decode to Base.
        PairDictionary.Add(Constants.BASE_ENCODING, UnitType.Base);
        PairDictionary.Add(Constants.BASE_ENCODING2, UnitType.Base);
        PairDictionary.Add(Constants.LEFT_WALL_ENCODING, UnitType.LeftWall);
        PairDictionary.Add(Constants.RIGHT_WALL_ENCODING, UnitType.RightWall);
        PairDictionary.Add(Constants.GONDOLA_LEFT_ENCODING, UnitType.GondolaLeft);
        PairDictionary.Add(Constants.GONDOLA_RIGHT_ENCODING, UnitType.GondolaRight);
        PairDictionary.Add(Constants.LEFT_WALL_BREAKABLE_ENCODING, UnitType.LeftWallBreakable);
        PairDictionary.Add(Constants.RIGHT_WALL_BREAKABLE_ENCODING, UnitType.RightWallBreakable);
        PairDictionary.Add(Constants.BASE_BREAKABLE_ENCODING, UnitType.BaseBreakable);
        PairDictionary.Add(Constants.EMPTY_ENCODING, UnitType.Empty);
        PairDictionary.Add(Constants.POWERUP_JUMP_ENCODING, UnitType.JumpPowerup);

        PairDictionary.Add(Constants.LEFT_WALL_BASE_ENCODING, UnitType.LeftWallBase);
        PairDictionary.Add(Constants.LEFT_WALL_BASE_BREAKABLE_ENCODING, UnitType.LeftWallBaseBreakable);
        PairDictionary.Add(Constants.LEFT_WALL_BREAKABLE_BASE_ENCODING, UnitType.LeftWallBreakableBase);
        PairDictionary.Add(Constants.LEFT_WALL_BREAKABLE_BASE_BREAKABLE_ENCODING, UnitType.LeftWallBreakableBaseBreakable);
        PairDictionary.Add(Constants.RIGHT_WALL_BASE_ENCODING, UnitType.RightWallBase);
        PairDictionary.Add(Constants.RIGHT_WALL_BASE_BREAKABLE_ENCODING, UnitType.RightWallBaseBreakable);
        PairDictionary.Add(Constants.RIGHT_WALL_BREAKABLE_BASE_ENCODING, UnitType.RightWallBreakableBase);
        PairDictionary.Add(Constants.RIGHT_WALL_BREAKABLE_BASE_BREAKABLE_ENCODING, UnitType.RightWallBreakableBaseBreakable);
        // An empty token, as between two adjacent commas, decodes to Empty.
        PairDictionary.Add(string.Empty, UnitType.Empty);
    }

    /// <summary>
    /// Keys are lowercase because ParseFloors lowercases the text and strips spaces before lookup.
    /// </summary>
    public static void InitCameraDictionary()
    {
        CameraDictionary = new Dictionary<string, CameraMovement>();
        CameraDictionary.Add("camera_pan", CameraMovement.PAN);
        CameraDictionary.Add("camera_follow", CameraMovement.FOLLOW);
        CameraDictionary.Add("camera_default", CameraMovement.DEFAULT);
        CameraDictionary.Add("camera_pan_left_right", CameraMovement.PAN_LEFT_RIGHT);
    }
}
