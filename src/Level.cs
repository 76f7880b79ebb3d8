/*
 * Describes one level chunk as a list of floors plus the flags that level selection filters on,
 * and produces fresh copies for each use. DeepCopy picks one of three routines: standard, mirrored
 * or mirror-copy. Each routine copies every floor through the matching Floor method and stamps it
 * with pan offsets, gondola data, the dual-floor flag and the minimum resizable size. DeepCopy
 * then builds a new Level from those floors.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Level
{
    /// <summary>
    /// Starts with size 0 and cleared flags; Transition, MaxFloor and the other properties keep
    /// their default values until set.
    /// </summary>
    public Level(List<Floor> allFloors)
    {
        this.AllFloors = allFloors;
        this.Size = 0;
        this.DualFloor = false;
        this.Offscreen = false;
        this.ResizableCount = 0;
    }


    public List<Floor> AllFloors { get; private set; }
    public int Size { get; set; }
    public bool DualFloor { get; set; }
    public bool Offscreen { get; set; }
    public int ResizableCount { get; set; }
    public bool Transition { get; set; }
    public bool RegularTransition { get; set; }
    public int MinimumResizableSize { get; set; }

    public int PanAmount { get; set; }

    public int PanLeftRightAmount { get; set; }
    public int MaxFloor { get; set; }
    public bool JumpPowerup { get; set; }

    public bool Mirror { get; set; }
    public bool MirrorCopy { get; set; }
    public bool Starter { get; set; }
    public bool GondolaLevel { get; set; }
    public bool AfterDualFloor { get; set; }
    public CameraMovement cameraMovement { get; set; }
    public List<int> GondolaLeftData { get; set; }
    public List<int> GondolaRightData { get; set; }
    public bool Used { get; set; }


    /// <summary>
    /// Mirror-copy wins over mirror. A requested MIRROR is ignored for levels with a jump powerup
    /// unless the level's own Mirror flag is set. Only Size, DualFloor, Offscreen, ResizableCount
    /// and Transition carry over to the new Level; properties such as MaxFloor, PanAmount and
    /// JumpPowerup stay at their defaults on it.
    /// </summary>
    public Level DeepCopy(CopyType copyType)
    {
        List<Floor> newFloors = null;
        bool mirrored = false;
        if (MirrorCopy || copyType == CopyType.MIRROR_COPY)
        {
            newFloors = deepCopyMirrorCopy(AllFloors);
        }
        else if (Mirror || (copyType == CopyType.MIRROR && JumpPowerup == false))
        {
            newFloors = deepCopyMirror(AllFloors);
            // deepCopyMirror copies levels with left-right panning unmirrored.
            mirrored = PanLeftRightAmount == 0;
        }
        else
        {
            newFloors = deepCopyStandard(AllFloors);
        }

        Level level = new Level(newFloors);
        level.Size = Size;
        level.DualFloor = DualFloor;
        level.Offscreen = Offscreen;
        level.ResizableCount = ResizableCount;
        level.Transition = Transition;
        // When the floors were mirrored, gondola data is swapped on each floor and left unset on the
        // new Level. Otherwise the Level keeps it.
        if (mirrored)
        {
            foreach (Floor floor in newFloors)
            {
                floor.GondolaLeftData = GondolaRightData;
                floor.GondolaRightData = GondolaLeftData;
            }
        }
        else
        {
            level.GondolaLeftData = GondolaLeftData;
            level.GondolaRightData = GondolaRightData;
        }

        return level;
    }

    /// <summary>
    /// Floor i gets a forward pan of i*PanAmount*COLUMN_WIDTH divided by the floor count, so the
    /// offset grows steadily along the list; with 4 floors and PanAmount 2, floor 3 gets
    /// 3*2*COLUMN_WIDTH/4.
    /// </summary>
    private List<Floor> deepCopyStandard(List<Floor> allFloors)
    {
        List<Floor> newFloors = new List<Floor>();
        for (var i = 0; i < allFloors.Count; i++)
        {
            var floor = allFloors[i];
            var newFloor = floor.DeepCopy();
            newFloor.PanOffset = i * PanAmount * MyScreen.COLUMN_WIDTH / allFloors.Count;
            // Left-right pan builds only after floor 2: floors 0 to 2 clamp to 0, floor 3 gets one
            // step and floor 4 two. While left-right panning is on, floor 2 is set to 0.001, which
            // makes its offset nonzero.
            newFloor.PanLeftRightOffset = Mathf.Max(0f, (i - 2) * PanLeftRightAmount * MyScreen.COLUMN_WIDTH / allFloors.Count);
            if (PanLeftRightAmount != 0 && i == 2)
            {
                newFloor.PanLeftRightOffset = 0.001f;
            }
            newFloor.GondolaLeftData = GondolaLeftData;
            newFloor.GondolaRightData = GondolaRightData;
            newFloor.DualFloor = DualFloor;
            newFloor.MinimumResizableSize = MinimumResizableSize;
            newFloors.Add(newFloor);
        }

        return newFloors;
    }

    /// <summary>
    /// Levels with left-right panning are copied unmirrored; otherwise each floor is mirrored and
    /// the forward pan is negated so it runs the other way.
    /// </summary>
    private List<Floor> deepCopyMirror(List<Floor> allFloors)
    {
        if (PanLeftRightAmount != 0)
        {
            return deepCopyStandard(allFloors);
        }

        List<Floor> newFloors = new List<Floor>();
        for (var i = 0; i < allFloors.Count; i++)
        {
            var floor = allFloors[i];
            var newFloor = floor.DeepCopyMirror();
            newFloor.PanOffset = i * -PanAmount * MyScreen.COLUMN_WIDTH / allFloors.Count;
            newFloor.PanLeftRightOffset = Mathf.Max(0f, (i - 2) * PanLeftRightAmount * MyScreen.COLUMN_WIDTH / allFloors.Count);
            if (PanLeftRightAmount != 0 && i == 2)
            {
                newFloor.PanLeftRightOffset = 0.001f;
            }
            newFloor.GondolaLeftData = GondolaLeftData;
            newFloor.GondolaRightData = GondolaRightData;
            newFloor.DualFloor = DualFloor;
            newFloor.MinimumResizableSize = MinimumResizableSize;
            newFloors.Add(newFloor);
        }

        return newFloors;
    }

    private List<Floor> deepCopyMirrorCopy(List<Floor> allFloors)
    {
        // Marks this source level as dual-floor, and the flag stays set on it afterwards; both the
        // floor copies and the new Level built by DeepCopy take it from here.
        DualFloor = true;
        List<Floor> newFloors = new List<Floor>();
        for (var i = 0; i < allFloors.Count; i++)
        {
            var floor = allFloors[i];
            var newFloor = floor.DeepCopyMirrorCopy();
            newFloor.PanOffset = i * PanAmount * MyScreen.COLUMN_WIDTH / allFloors.Count;
            newFloor.PanLeftRightOffset = Mathf.Max(0f, (i - 2) * PanLeftRightAmount * MyScreen.COLUMN_WIDTH / allFloors.Count);
            if (PanLeftRightAmount != 0 && i == 2)
            {
                newFloor.PanLeftRightOffset = 0.001f;
            }
            newFloor.GondolaLeftData = GondolaLeftData;
            newFloor.GondolaRightData = GondolaRightData;
            newFloor.DualFloor = DualFloor;
            newFloor.MinimumResizableSize = MinimumResizableSize;
            newFloors.Add(newFloor);
        }

        return newFloors;
    }

    /// <summary>
    /// One header line of counts and flags, then each floor's units separated by commas, one line
    /// per floor.
    /// </summary>
    public override string ToString()
    {
        var s = "size: " + this.Size + ", Dual: " + this.DualFloor + ", offscreen: " + this.Offscreen +
                ", resizableCount: " + this.ResizableCount;
        foreach (var floor in AllFloors)
        {
            foreach (var unitType in floor.Units)
            {
                s += unitType.ToString() + ", ";
            }
            s += "\n";
        }

        return s;
    }
}
