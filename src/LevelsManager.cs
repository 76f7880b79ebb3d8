/*
 * Keeps the loaded level catalogue and chooses the next level. Init must run first: it parses
 * every text asset under Resources/Levels and Resources/StartingLevels, seeds LevelsPool as a copy
 * of AllLevels and resets the spacing counters. The regular auto path and GetNextTransitionLevel
 * draw from LevelsPool without repeats, refilling it from AllLevels when no entry fits. Meanwhile
 * four counters keep split, offscreen, gondola and powerup levels spaced apart. The other getters
 * draw straight from AllLevels or AllStartingLevels and leave the pool alone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelsManager
{
    private static LevelsManager _instance;

    /// <summary>
    /// Each counter holds the number of picks since the last level of its kind and resets to 0 when
    /// such a level is chosen. Offscreen, gondola and jump levels stay excluded while their counter
    /// is at or below the matching Constants gap.
    /// </summary>
    private int gondolaCounter;
    private int splitCounter;
    private int offscreenCounter;
    private int jumpCounter;

    /// <summary>
    /// Every parsed level. The shown code never removes from it, and refills are taken from it.
    /// </summary>
    public List<Level> AllLevels = new List<Level>();
    public List<Level> AllStartingLevels = new List<Level>();
    /// <summary>
    /// Levels not yet drawn: a draw removes a level, and a refill adds back the matching ones from
    /// AllLevels.
    /// </summary>
    public List<Level> LevelsPool = new List<Level>();
    public List<Level> SplitLevels = new List<Level>();
    public List<Level> TransitionLevels = new List<Level>();


    /// <summary>
    /// Created lazily on first access; Init is separate and must be called before any getter.
    /// </summary>
    public static LevelsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelsManager();
            }

            return _instance;
        }
    }

    private LevelsManager()
    {
    }

    /// <summary>
    /// Appends to the lists, so each call adds the levels again; LevelsPool is rebuilt from
    /// AllLevels.
    /// </summary>
    public void Init()
    {
        UnityEngine.Object[] textAssetObjects = Resources.LoadAll("Levels", typeof(TextAsset));
        foreach (Object o in textAssetObjects)
        {
            AllLevels.Add(LoadFloorsScript.LoadLevelFromTextAsset((TextAsset) o));
        }

        LevelsPool = new List<Level>(AllLevels);

        UnityEngine.Object[] startTextAssetObjects = Resources.LoadAll("StartingLevels", typeof(TextAsset));
        foreach (Object o in startTextAssetObjects)
        {
            AllStartingLevels.Add(LoadFloorsScript.LoadLevelFromTextAsset((TextAsset) o));
        }

        Reset();
    }

    public void Reset()
    {
        // All counters are zeroed first. Then offscreen starts at 3 and jump at its minimum, which
        // makes a jump powerup eligible from the first auto pick.
        gondolaCounter = splitCounter = offscreenCounter = jumpCounter = 0;
        offscreenCounter = 3;
        jumpCounter = Constants.MINIMUM_JUMP_POWERUP;
    }


    public Level GetNextStarterLevel()
    {
		// Uniform pick; an empty list throws because Random.Range(0, 0) returns 0.
		var starterLevel = AllStartingLevels[UnityEngine.Random.Range(0, AllStartingLevels.Count)];
	    if (starterLevel.JumpPowerup)
	    {
		    jumpCounter = 0;
	    }
        return starterLevel;
    }

	public Level GetNextStarterLevelWithoutPowerups()
	{
		var levels = AllStartingLevels.Where(lvl => !lvl.JumpPowerup).ToList();
		var starterLevel = levels[UnityEngine.Random.Range(0, levels.Count)];
		if (starterLevel.JumpPowerup)
		{
			jumpCounter = 0;
		}
		return starterLevel;
	}

    public Level GetNextStraightLevel(int size, int floorNumber)
    {
        Level chosenLevel = null;
        // A level fits when its Size matches exactly or its ResizableCount is at least size - 2;
        // for size 5 that means Size 5 or ResizableCount of 3 or more. This getter also needs
        // AfterDualFloor and no forward pan, and it touches neither the pool nor the counters.
        var levelsToChooseFrom = AllLevels.Where(level =>
            (level.Size == size || level.ResizableCount >= size - 2)
            && floorNumber <= level.MaxFloor
            && level.AfterDualFloor
            && level.PanAmount == 0).ToList();
        chosenLevel = levelsToChooseFrom[Random.Range(0, levelsToChooseFrom.Count)];

        return chosenLevel;
    }

    public Level GetNextNonOffscreenLevel(int size, int floorNumber)
    {
        Level chosenLevel = null;
        // Same size rule, limited to levels that are neither dual-floor nor offscreen.
        var levelsToChooseFrom =
            AllLevels.Where(level =>
                (level.Size == size || level.ResizableCount >= size - 2)
                && floorNumber <= level.MaxFloor
                && level.DualFloor == false
                && level.Offscreen == false).ToList();
        chosenLevel = levelsToChooseFrom[Random.Range(0, levelsToChooseFrom.Count)];

        return chosenLevel;
    }

    public Level GetNextSplitLevel(int size, int floorNumber)
    {
        Level chosenLevel = null;
        // Same size rule, limited to levels that are both dual-floor and offscreen.
        var levelsToChooseFrom =
            AllLevels.Where(level =>
                (level.Size == size || level.ResizableCount >= size - 2)
                && floorNumber <= level.MaxFloor
                && level.DualFloor == true
                && level.Offscreen == true)
                .ToList();
        chosenLevel = levelsToChooseFrom[Random.Range(0, levelsToChooseFrom.Count)];

        return chosenLevel;
    }

    public Level GetNextAutoLevel(int size, int floorNumber)
    {
        Level chosenLevel = null;

		// Powerup attempt: only below floor 100, once jumpCounter has reached its minimum, and
		// with about a 15% chance since Random.value must be at least 0.85. It yields null when no
		// powerup level fits the size and floor.
		if (floorNumber < 100 && jumpCounter >= Constants.MINIMUM_JUMP_POWERUP && Random.value >= .85f)
		{
			chosenLevel = GetNextPowerupLevel(size, floorNumber);
		}

		if (chosenLevel == null)
	    {
		    // Arguments run left to right, so each counter is incremented just before its test,
		    // and only when the powerup attempt gave nothing. Splits are allowed only when the
		    // incremented splitCounter exceeds MINIMUM_GAP_SPLIT and jumpCounter, read before its
		    // own increment, is above 9. AfterDualFloor is required while splitCounter is at most
		    // MINIMUM_AFTER_DUAL.
		    chosenLevel = GetNextLevelExcluding(size, floorNumber, ++splitCounter <= Constants.MINIMUM_GAP_SPLIT || !(jumpCounter > 9), splitCounter <= Constants.MINIMUM_AFTER_DUAL,
			    ++offscreenCounter <= Constants.MINIMUM_GAP_OFFSCREEN, ++gondolaCounter <= Constants.MINIMUM_GAP_GONDOLAS, ++jumpCounter <= Constants.MINIMUM_JUMP_POWERUP);
	    }

	    // A dual-floor pick resets both the split and offscreen gaps; here gondola is detected by
	    // GondolaLeftData rather than the GondolaLevel flag.
	    if (chosenLevel.DualFloor)
        {
            splitCounter = 0;
            offscreenCounter = 0;
        }

        if (chosenLevel.GondolaLeftData != null)
        {
            gondolaCounter = 0;
        }

	    if (chosenLevel.JumpPowerup)
	    {
		    jumpCounter = 0;
	    }
        return chosenLevel;
    }

	private Level GetNextPowerupLevel(int size, int floorNumber)
	{
        // Draws from AllLevels, so this path never removes powerup levels from the pool; returns
        // null when none fits.
        if (AllLevels.Where(level =>
				(level.Size == size || level.ResizableCount >= size - 2) && floorNumber <= level.MaxFloor
				&& level.JumpPowerup).ToList().Count == 0)
        {
            return null;
        }

		Level chosenLevel = null;
		var levelsToChooseFrom = AllLevels.Where(level => (level.Size == size || level.ResizableCount >= size - 2) && floorNumber <= level.MaxFloor
				&& level.JumpPowerup).ToList();
		chosenLevel = levelsToChooseFrom[Random.Range(0, levelsToChooseFrom.Count)];
		return chosenLevel;
	}


	private Level GetNextLevelExcluding(int size, int floorNumber, bool noSplit, bool afterDualFloor, bool noOffscreen, bool noGondola, bool noJump)
    {
        // If nothing in the pool passes the filters, every matching level from AllLevels is added
        // back; none of those were in the pool, so no duplicates arise. If AllLevels has none
        // either, the draw below throws on the empty list.
        if (LevelsPool.Where(level =>
                (level.Size == size || level.ResizableCount >= size - 2)
                && floorNumber <= level.MaxFloor
                && level.Transition == false
                && (!noSplit || level.DualFloor == false)
                && (!afterDualFloor || level.AfterDualFloor == true)
                && (!noOffscreen || level.Offscreen == false)
                && (!noGondola || level.GondolaLevel == false)
                && (!noJump || level.JumpPowerup == false)).ToList().Count == 0)
        {
            var levelsToRemove = AllLevels.Where(level =>
                    (level.Size == size || level.ResizableCount >= size - 2)
                    && floorNumber <= level.MaxFloor
                    && level.Transition == false
                    && (!noSplit || level.DualFloor == false)
                    && (!afterDualFloor || level.AfterDualFloor == true)
                    && (!noOffscreen || level.Offscreen == false)
                    && (!noGondola || level.GondolaLevel == false)
                    && (!noJump || level.JumpPowerup == false)).ToList();
            foreach (var levelToRemove in levelsToRemove)
            {
                LevelsPool.Add(levelToRemove);
            }
        }

        Level chosenLevel = null;
        var levelsToChooseFrom =
            LevelsPool.Where(level =>
                (level.Size == size || level.ResizableCount >= size - 2)
                && floorNumber <= level.MaxFloor
                && level.Transition == false
                && (!noSplit || level.DualFloor == false)
                && (!afterDualFloor || level.AfterDualFloor == true)
                && (!noOffscreen || level.Offscreen == false)
                && (!noGondola || level.GondolaLevel == false)
                && (!noJump || level.JumpPowerup == false)).ToList();

        chosenLevel = levelsToChooseFrom[Random.Range(0, levelsToChooseFrom.Count)];
        // Removal keeps the level from being drawn again until a refill adds it back.
        LevelsPool.Remove(chosenLevel);

        // Resets the gap counter for each kind just drawn; GetNextAutoLevel applies its own resets
        // on top.
        if (chosenLevel.Offscreen)
        {
            offscreenCounter = 0;
        }

        if (chosenLevel.DualFloor)
        {
            splitCounter = 0;
        }

        if (chosenLevel.GondolaLevel)
        {
            gondolaCounter = 0;
        }

        if (chosenLevel.JumpPowerup)
        {
            jumpCounter = 0;
        }

        return chosenLevel;
    }

    /// <summary>
    /// Draws a Transition or RegularTransition level of fitting size from the pool, with the same
    /// refill, removal and counter resets as GetNextLevelExcluding. Offscreen transitions are
    /// allowed only once splitCounter has reached MINIMUM_GAP_SPLIT, and no counter is incremented
    /// here. Levels with only RegularTransition also pass GetNextLevelExcluding's filter, so they
    /// can be drawn on either path.
    /// </summary>
    public Level GetNextTransitionLevel(int size)
    {
        if (LevelsPool.Where(level =>
                (level.Size == size || level.ResizableCount >= size - 2)
                && (splitCounter >= Constants.MINIMUM_GAP_SPLIT || !level.Offscreen)
                && (level.Transition || level.RegularTransition)).ToList().Count == 0)
        {
            var levelsToRemove = AllLevels.Where(level =>
                    (level.Size == size || level.ResizableCount >= size - 2)
                    && (splitCounter >= Constants.MINIMUM_GAP_SPLIT || !level.Offscreen)
                    && (level.Transition || level.RegularTransition)).ToList();
            foreach (var levelToRemove in levelsToRemove)
            {
                LevelsPool.Add(levelToRemove);
            }
        }

        var levelsToChooseFrom =
            LevelsPool.Where(level =>
                (level.Size == size || level.ResizableCount >= size - 2)
                && (splitCounter >= Constants.MINIMUM_GAP_SPLIT || !level.Offscreen)
                && (level.Transition || level.RegularTransition)).ToList();
        Level chosenLevel = levelsToChooseFrom[Random.Range(0, levelsToChooseFrom.Count)];
        LevelsPool.Remove(chosenLevel);

        if (chosenLevel.Offscreen)
        {
            offscreenCounter = 0;
        }

        if (chosenLevel.DualFloor)
        {
            splitCounter = 0;
        }

        if (chosenLevel.GondolaLevel)
        {
            gondolaCounter = 0;
        }

        if (chosenLevel.JumpPowerup)
        {
            jumpCounter = 0;
        }

        return chosenLevel;
    }
}
