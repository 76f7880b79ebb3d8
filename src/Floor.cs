/*
 * Holds one floor's layout as a list of UnitType with its camera mode and placement values, and
 * builds independent copies of it: plain, mirrored, or mirrored and joined to itself. Every copy
 * goes through CopyFloor, which carries the placement values over and duplicates the gondola
 * lists. Mirroring reverses the unit order and swaps left and right unit types, and the X offset
 * comes from how far the floor is wider than COLUMN_COUNT, not counting jump powerups.
 */
using System.Collections.Generic;
using UnityEngine;

public class Floor
{
    public Floor(List<UnitType> units, CameraMovement cameraMovement)
    {
        Units = units;
        this.cameraMovement = cameraMovement;
    }

    public float XOffset { get; set; }
    public float LastFloorOffset { get; set; }
    public float PanOffset { get; set; }
    public float PanLeftRightOffset { get; set; }
    public int FloorNumber { get; set; }
    public List<int> GondolaLeftData { get; set; }
    public List<int> GondolaRightData { get; set; }
    public List<UnitType> Units { get; private set; }
    public CameraMovement cameraMovement { get; private set; }
    public bool DualFloor { get; set; }
    public int ResizableSize { get; set; }
    public int LevelResizableSize { get; set; }
    public int MinimumResizableSize { get; set; }
    public float DualFloorOffset { get; set; }

    public Floor DeepCopy()
    {
        List<UnitType> copiedUnits = new List<UnitType>();
        foreach (UnitType unit in Units)
        {
            copiedUnits.Add(unit);
        }

        return CopyFloor(copiedUnits);
    }

    /// <summary>
    /// The mirrored remainder ends up in front of the unmirrored remainder; a remainder of
    /// [LeftWall, Base, RightWall] becomes [LeftWall, Base, RightWall, LeftWall, Base, RightWall],
    /// because each mirrored unit is inserted at index 0 and the order reverses back.
    /// </summary>
    public Floor DeepCopyMirrorCopy()
    {
        float xOffset = getXOffset(Units);

        List<UnitType> copiedUnits = new List<UnitType>();
        foreach (UnitType unit in Units)
        {
            copiedUnits.Add(unit);
        }

        // Drop the first row, then put the mirrored rest in front in reverse order.
        copiedUnits.RemoveRange(0, 10);

        List<UnitType> mirroredUnits = new List<UnitType>();
        foreach (UnitType unit in copiedUnits)
        {
            mirroredUnits.Add(GetMirrorType(unit));
        }

        foreach (UnitType unit in mirroredUnits)
        {
            copiedUnits.Insert(0, unit);
        }

        Floor floor = CopyFloor(copiedUnits);
        floor.XOffset = xOffset;
        return floor;
    }

    public Floor DeepCopyMirror()
    {
        // Floors with a left-right pan offset are copied without mirroring.
        if (PanLeftRightOffset != 0f)
        {
            return DeepCopy();
        }

        // getXOffset pads the list it is given, so it gets a copy and this floor stays as it is.
        List<UnitType> units = new List<UnitType>(Units);
        float xOffset = getXOffset(units);

        List<UnitType> mirroredUnits = new List<UnitType>();
        // Reversing and swapping types together turns [LeftWall, Base, GondolaLeft] into
        // [GondolaRight, Base, RightWall].
        for (int i = units.Count - 1; i >= 0; i--)
        {
            mirroredUnits.Add(GetMirrorType(units[i]));
        }

        Floor floor = CopyFloor(mirroredUnits);
        floor.XOffset = xOffset;
        return floor;
    }

    /// <summary>
    /// Short lists are padded with Empty up to COLUMN_COUNT; each column beyond that, not counting
    /// JumpPowerup units, moves the floor one column width left. A list two longer than
    /// COLUMN_COUNT that holds one JumpPowerup gives −1 × COLUMN_WIDTH.
    /// </summary>
    private float getXOffset(List<UnitType> units)
    {
        float xOffset = 0f;

        // Pad the floor up to the minimum width.
        if (units.Count < Constants.COLUMN_COUNT)
        {
            for (int i = units.Count; i < Constants.COLUMN_COUNT; i++)
            {
                units.Add(UnitType.Empty);
            }
        }

        int jumpPowerupCount = 0;
        foreach (UnitType unit in units)
        {
            if (unit == UnitType.JumpPowerup)
            {
                jumpPowerupCount++;
            }
        }

        if (units.Count - jumpPowerupCount > Constants.COLUMN_COUNT)
        {
            xOffset = (units.Count - jumpPowerupCount - Constants.COLUMN_COUNT) * -MyScreen.COLUMN_WIDTH;
        }

        return xOffset;
    }

    /// <summary>
    /// Left and right walls and gondolas swap; all other types, including corners and gondola
    /// platforms, come back unchanged.
    /// </summary>
    private UnitType GetMirrorType(UnitType type)
    {
        switch (type)
        {
            case UnitType.LeftWall:
                return UnitType.RightWall;
            case UnitType.LeftWallBase:
                return UnitType.RightWallBase;
            case UnitType.LeftWallBreakable:
                return UnitType.RightWallBreakable;
            case UnitType.LeftWallBaseBreakable:
                return UnitType.RightWallBaseBreakable;
            case UnitType.LeftWallBreakableBase:
                return UnitType.RightWallBreakableBase;
            case UnitType.LeftWallBreakableBaseBreakable:
                return UnitType.RightWallBreakableBaseBreakable;
            case UnitType.RightWall:
                return UnitType.LeftWall;
            case UnitType.RightWallBase:
                return UnitType.LeftWallBase;
            case UnitType.RightWallBreakable:
                return UnitType.LeftWallBreakable;
            case UnitType.RightWallBaseBreakable:
                return UnitType.LeftWallBaseBreakable;
            case UnitType.RightWallBreakableBase:
                return UnitType.LeftWallBreakableBase;
            case UnitType.RightWallBreakableBaseBreakable:
                return UnitType.LeftWallBreakableBaseBreakable;
            case UnitType.GondolaLeft:
                return UnitType.GondolaRight;
            case UnitType.GondolaRight:
                return UnitType.GondolaLeft;
            default:
                return type;
        }
    }

    /// <summary>
    /// newUnits is stored as given, so callers pass a list no other floor holds.
    /// </summary>
    public Floor CopyFloor(List<UnitType> newUnits)
    {
        return new Floor(newUnits, cameraMovement)
        {
            XOffset = XOffset,
            LastFloorOffset = LastFloorOffset,
            PanOffset = PanOffset,
            PanLeftRightOffset = PanLeftRightOffset,
            FloorNumber = FloorNumber,
            GondolaLeftData = GondolaLeftData == null ? null : new List<int>(GondolaLeftData),
            GondolaRightData = GondolaRightData == null ? null : new List<int>(GondolaRightData),
            DualFloor = DualFloor,
            ResizableSize = ResizableSize,
            LevelResizableSize = LevelResizableSize,
            DualFloorOffset = DualFloorOffset
        };
    }
}
