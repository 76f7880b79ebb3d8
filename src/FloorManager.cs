/*
 * Builds and tracks the vertical stack of floors for a run. Each level is deep-copied, given a
 * size from its floor number, numbered in sequence and turned into pooled FloorController objects
 * held in one list. InitFloors resets state and lays the first level at offset zero, and the
 * Append methods pick the next level from LevelsManager and align it with the current top floor.
 * dualFloorStart, DualFloorSide and ContinueSide record when floors split into two platforms and
 * which side later levels and powerup jumps follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FloorManager : MonoBehaviour
{
    public GameObject FloorPrefab;

    public static FloorManager Instance;

    /// <summary>
    /// Live floors in the order they were added; every lookup below scans this list.
    /// </summary>
    private List<FloorController> allFloorControllers = new List<FloorController>();

    /// <summary>
    /// Next floor number to hand out; it also decides the size of newly added levels.
    /// </summary>
    private int floorCounter;
    /// <summary>
    /// -1 means no dual section is pending; otherwise it holds the number of the first dual floor
    /// added.
    /// </summary>
    private int dualFloorStart = -1;

    //0 for no change, any number otherwise.
    public float DualFloorSide { get; private set; }
    /// <summary>
    /// Sides are float.MinValue for left and float.MaxValue for right, and are passed straight to
    /// GetCenterOfPlatform.
    /// </summary>
    public float ContinueSide { get; private set; }


    void Awake()
    {
        Instance = this;
    }

    public void InitFloors(Level levels, int startingFloor)
    {
        allFloorControllers = new List<FloorController>();
        dualFloorStart = -1;
        DualFloorSide = ContinueSide = 0;

        // Later steps write Size, FloorNumber and LastFloorOffset onto the level, so they work on
        // the DeepCopy result rather than on the passed object.
        levels = levels.DeepCopy(CopyType.DEFAULT);

        if (SROptions.Current.DebugStartingLevel > 0)
        {
            floorCounter = SROptions.Current.DebugStartingLevel;
        }
        else
        {
            floorCounter = startingFloor;
        }

        // Size comes from the first floor number, e.g. starting at 45 gives 16.
        levels.Size = GetResizableSize(floorCounter);
        AddFloors(levels, 0);
    }

    public void AutoAppendFloors()
    {
        int currentSize = GetResizableSize(floorCounter);
        Level newLevel = null;
        // The two sizes differ only when max+11 reaches a size threshold, e.g. a max of 29
        // compares 39 (18) with 40 (16), so a transition level is chosen.
        if(GetResizableSize(GetMaxFloorNumber()+10) != GetResizableSize(GetMaxFloorNumber() + 11))
        {
            newLevel = LevelsManager.Instance.GetNextTransitionLevel(currentSize);
        }
        else
        {
            newLevel = LevelsManager.Instance.GetNextAutoLevel(currentSize, GetMaxFloorNumber());
        }
        // Roughly half of auto levels are mirrored copies.
        if (UnityEngine.Random.value > .5f)
        {
            newLevel = newLevel.DeepCopy(CopyType.MIRROR);
        }
        else
        {
            newLevel = newLevel.DeepCopy(CopyType.DEFAULT);
        }
        newLevel.Size = currentSize;
        AppendFloors(newLevel);
    }

    public void AppendNonOffscreenFloors()
    {
        int currentSize = GetResizableSize(floorCounter);
        Level newLevel = LevelsManager.Instance.GetNextNonOffscreenLevel(currentSize, GetMaxFloorNumber());
        newLevel.Size = currentSize;

        FloorController lastFloor = GetFloor(GetMaxFloorNumber());
        newLevel = newLevel.DeepCopy(CopyType.DEFAULT);
        AppendFloors(newLevel);
    }
    public void AppendStraightFloors()
    {
        int currentSize = GetResizableSize(floorCounter);
        Level newLevel = LevelsManager.Instance.GetNextStraightLevel(currentSize, GetMaxFloorNumber());
        newLevel.Size = currentSize;

        FloorController lastFloor = GetFloor(GetMaxFloorNumber());
        newLevel = newLevel.DeepCopy(CopyType.DEFAULT);
        AppendFloors(newLevel);
    }

    public void AppendFloors(Level newLevel)
    {
        // Fewer than two floors throws, so InitFloors must have run first.
        if(allFloorControllers.Count < 2)
        {
            throw new System.Exception("Cannot append to empty floors!");
        }

        FloorController lastFloor = GetFloor(GetMaxFloorNumber());
        // By default the new level lines up with the top floor's camera center, shifted by 540.
        float newFloorOffset = lastFloor.GetCameraCenterX(float.MinValue) - 540f;

        if (lastFloor.DualFloor)
        {
            //get offset at the left or right side, so the level lines up with this floor and not it's parent
            if (this.DualFloorSide != 0)
            {
                //we're in a dual floor split
                newFloorOffset = lastFloor.GetCenterOfPlatform(DualFloorSide) - 540f;
                // Cleared so that only the first level appended after a side choice aligns to that
                // side.
                DualFloorSide = 0;
            }
            else
            {
                // With no side chosen, every floor of the new level is marked dual and given the
                // distance between the two platform centers.
                float rightOffset = lastFloor.GetCenterOfPlatform(float.MaxValue);
                float leftOffset = lastFloor.GetCenterOfPlatform(float.MinValue);
                foreach (Floor f in newLevel.AllFloors)
                {
                    f.DualFloor = true;
                    f.DualFloorOffset = rightOffset - leftOffset;
                }
            }
        }
        AddFloors(newLevel, newFloorOffset);
    }

    private void AddFloors(Level level, float lastFloorOffset)
    {
        for (int i = 0; i < level.AllFloors.Count; i++)
        {

            // Only the first dual floor is recorded; later ones leave the pending start unchanged.
            if (level.AllFloors[i].DualFloor && dualFloorStart == -1)
            {
                dualFloorStart = floorCounter;
            }

            // Numbering continues from the counter, e.g. a counter of 20 and three floors gives
            // 20, 21, 22 and leaves the counter at 23.
            level.AllFloors[i].FloorNumber = floorCounter++;
            level.AllFloors[i].LastFloorOffset = lastFloorOffset;
        }

        foreach (Floor floor in level.AllFloors)
        {
            // Controllers come from the pool and are named after their floor number.
            FloorController floorState = PoolManager.Instance.Get<FloorController>();
            floorState.name = "FloorPrefab" + floor.FloorNumber;
			allFloorControllers.Add(floorState.GetComponent<FloorController>());
            floorState.InitializeFloor(floor, level.Size);
        }
    }

    /// <summary>
    /// Levels shrink as floors rise: 18 below 40, then 16, 14, 12, 10, and 8 from 300 on.
    /// </summary>
    public static int GetResizableSize(int floorNumber)
    {
        if (floorNumber < 40)
            return 18;
        if (floorNumber < 90)
            return 16;
        if (floorNumber < 150)
            return 14;
        if (floorNumber < 220)
            return 12;
        if (floorNumber < 300)
            return 10;
        return 8;
    }

    public static bool IsNextTransitionLevel(int currentMax)
    {
        // True only when currentMax % 30 is 29, e.g. 59; a remainder of 0 gives 30.
        return (30 - (currentMax % 30)) <= 1;
    }

    public void SetArrivedAtSafetyZone(FloorController floor, float xPos)
    {
        Debug.Log("arrived at safety floor, floor: " + floor.FloorNumber + ", xPos: " + xPos + ", dualFloorStart: "  + dualFloorStart);
        // Acts only on a dual floor above the recorded dual start.
        if (floor.DualFloor && dualFloorStart != -1 && floor.FloorNumber > dualFloorStart)
        {
            Debug.Log("dual floor position: " + dualFloorStart + ", xPos: " + xPos);
            float leftSideCenter = floor.GetCenterOfPlatform(float.MinValue);
            float rightSideCenter = floor.GetCenterOfPlatform(float.MaxValue);

            // Clearing the start lets SafeToContinue pass again.
            dualFloorStart = -1;
            // A side is set only when the left center lies more than 0.5 left of the right one,
            // and it is whichever center is closer to xPos.
            if (leftSideCenter + .5f < rightSideCenter)
            {
                if (Mathf.Abs(xPos - leftSideCenter) < Mathf.Abs(xPos - rightSideCenter))
                {
                    float side = float.MinValue;
                    ContinueSide = side;
                    DualFloorSide = side;
                    Debug.Log("setting dual floor side to left side");
                }
                else
                {
                    float side = float.MaxValue;
                    ContinueSide = side;
                    DualFloorSide = side;
                    Debug.Log("setting dual floor side to right side");
                }
            }
        }
    }

    public FloorController GetFloor(int floorNumber)
    {
        foreach(FloorController floor in allFloorControllers)
        {
            if (floor.FloorNumber == floorNumber) return floor;
        }

        // A missing number returns the first entry rather than null; an empty list throws.
        return allFloorControllers[0];
    }

    public FloorController GetNextFloor(FloorController controller)
    {
        return GetFloor(controller.FloorNumber + 1);
    }

    public FloorController GetPreviousFloor(FloorController controller)
    {
        // Floor 0 has no predecessor.
        if (controller.FloorNumber == 0)
            return null;
        return GetFloor(controller.FloorNumber - 1);
    }

    public float GetPowerupJumpSide(int floorNumber)
    {
        // On a dual floor with no side chosen yet, the jump picks a random side and stores it.
        if (DualFloorSide == 0 && GetFloor(floorNumber).DualFloor)
        {
            float side = UnityEngine.Random.value > .5f ? float.MinValue : float.MaxValue;
            ContinueSide = side;
            DualFloorSide = side;
        }

        return DualFloorSide;
    }

    public void FinishedPowerupJump()
    {
        // Clears both sides, so the next dual floor jump chooses again.
        DualFloorSide = ContinueSide = 0;
    }

    public int GetFloorNumberByPosition(float yPosition)
    {
        // Scans from the newest floor and returns the first one whose bottom wall is at or below
        // yPosition; -1 if none.
        for (int i = allFloorControllers.Count - 1; i >= 0; i--)
        {
            FloorController floor = allFloorControllers[i];
            if (yPosition >= floor.GetBottomWallPos())
            {
                return floor.FloorNumber;
            }
        }
        return -1;
    }

    public int GetMaxFloorNumber()
    {
        // Enumerable.Max throws on an empty list, as does Min below.
        return allFloorControllers.Max(x => x.FloorNumber);
    }

    public int GetMinFloorNumber()
    {
        return allFloorControllers.Min(x => x.FloorNumber);
    }

    public void ReturnFloor(FloorController controller)
    {
        // Untracked controllers are ignored, so Remove runs at most once per tracked controller.
        if (allFloorControllers.Contains(controller))
        {
            allFloorControllers.Remove(controller);
            controller.Remove();
        }
    }

    public static bool IsNextFloorSafetyZone(FloorController floor)
    {
        // True when the remainder by SAFETY_INCREMENT is 9.
        return floor.FloorNumber % Constants.SAFETY_INCREMENT == 9;
    }

    public static bool IsFloorSafeyZone(FloorController floor)
    {
        if (floor.FloorNumber == 0)
            return true;
        // Floor 0 always counts as a safety zone.
        return floor.FloorNumber % Constants.SAFETY_INCREMENT == 0;
    }

    public static bool IsFloorAverageScore(FloorController floor)
    {
        int averageCount = UnlockManager.Instance.gameData.AverageScoreCount;
        float avgScore = UnlockManager.Instance.gameData.AverageScore;
        // Needs at least three recorded scores; the rounded average must equal the floor number.
        if (averageCount >= 3)
            return Mathf.RoundToInt(avgScore) == floor.FloorNumber;
        return false;
    }

    public void MoveGondola(UnitGondola gondola, int from, int to)
    {
        GetFloor(from).RemoveGondola(gondola);
        GetFloor(to).AddGondola(gondola);
    }

    public bool SafeToContinue(int floorNumber)
    {
        // Safe when no dual start is pending, or when the floor is more than 10 past it, e.g. a
        // start of 30 allows 41 onward.
        return (dualFloorStart < 0 || floorNumber - 10 > dualFloorStart);
    }

    public FloorController GetBaseFloor(FloorController currentFloor)
    {
        if (currentFloor.FloorNumber == 0)
        {
            return GetFloor(0);
        }
        // Rounds the floor number down to a multiple of SAFETY_INCREMENT.
        int currentRemainder = currentFloor.FloorNumber % Constants.SAFETY_INCREMENT;
        int otherFloor = currentFloor.FloorNumber - currentRemainder;
        return GetFloor(otherFloor);
    }

    public void PrintAll()
    {
        foreach(FloorController floor in allFloorControllers)
        {
            Debug.Log("Floor #: " + floor.FloorNumber + ", bottom: " + floor.GetBottomWallPos());
        }

    }
}
