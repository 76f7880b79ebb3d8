/*
 * Builds one floor of the level from a Floor description and answers position and collision
 * queries about it. InitializeFloor copies the Floor's settings and may trim its unit list to a
 * target size. It then places the units left to right, or as a mirrored pair around a pan offset,
 * and adds markers, confetti and corner pieces that join this floor to the previous floor's walls.
 * Each unit is placed through initUnit, which takes a pooled unit, positions it and keeps
 * unitControllers sorted by x. Every query reads that sorted list, so the queries only give
 * results after InitializeFloor has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FloorController : Poolable
{
  [Header("Wall Units")]
  public GameObject WallPrefab;
  public GameObject BreakablePrefab;
  public GameObject ComplexPrefab;
  public GameObject GondolaLeftPrefab;
  public GameObject GondolaRightPrefab;
  /// <summary>
  /// initUnit instantiates this prefab directly for JumpPowerup units; it fetches every other unit
  /// kind from PoolManager.
  /// </summary>
  public GameObject PowerupJumpPrefab;

  [Space(10)]
  [Header("Prefabs")]
  public GameObject SafetyZoneMarker;
  public GameObject AverageScorePrefab;
  public GameObject HighscoreConfettiPerpetual;
  public GameObject HighscoreConfettiExplosion;
  /// <summary>
  /// InitializeFloor overwrites this from the Floor. When true, the standard layout is placed
  /// twice, dualFloorOffset apart, and the center queries work per platform instead of per floor.
  /// </summary>
  public bool DualFloor;

  /// <summary>
  /// Working copy of the Floor's unit sequence. It is trimmed and padded here, and in pan
  /// left-right mode it is also reversed and mirrored in place. It is not cleared in
  /// InitializeFloor, so a second call appends to the units already held.
  /// </summary>
  private List<UnitType> myUnits = new List<UnitType>();

  private CameraMovement cameraMovement;
  private int resizableFloorCount;
  private int levelResizableSize;
  private float dualFloorOffset;
  private float panLeftRightOffset;
  private float yPos;
  private float xStartPos;

  public int FloorNumber { get; private set; }

  /// <summary>
  /// Holds the placed wall, base, breakable, complex and corner units, plus any gondolas passed to
  /// AddGondola. The list is kept sorted by world x so that the queries can scan it from left to
  /// right.
  /// </summary>
  private List<UnitController> unitControllers;

  public void InitializeFloor(Floor floor, int setToSize)
  {
    unitControllers = new List<UnitController>();
    cameraMovement = floor.cameraMovement;
    FloorNumber = floor.FloorNumber;
    DualFloor = floor.DualFloor;
    dualFloorOffset = floor.DualFloorOffset;
    resizableFloorCount = floor.ResizableSize;
    levelResizableSize = floor.LevelResizableSize;
    panLeftRightOffset = floor.PanLeftRightOffset;

    // Both values are the same sum. xStartPos is kept for GetCameraCenterX, and floorStartPos is
    // used locally for unit and marker placement.
    xStartPos = floor.XOffset + floor.LastFloorOffset + floor.PanOffset;
    var floorStartPos = floor.XOffset + floor.PanOffset + floor.LastFloorOffset;
    // Only floors whose number ends in 2 or 3, such as 12 or 23, keep the pan left-right camera;
    // floor 14 drops to PAN. This changes only the camera mode, because the layout choice below
    // depends on panLeftRightOffset.
    if (cameraMovement == CameraMovement.PAN_LEFT_RIGHT && 
      FloorNumber % 10 != 2 && FloorNumber % 10 != 3)
    
    {
      cameraMovement = CameraMovement.PAN;
    }

    foreach (var u in floor.Units)
    {
      myUnits.Add(u);
    }
    // Example: with levelResizableSize 12 and setToSize 10, missingUnitCount is 4. A floor with
    // resizableFloorCount 12 loses 4 units, since 12 - 4 = 8 is above 6. With resizableFloorCount
    // 9, 9 - 4 = 5 is at most 6, so only 3 are removed.
    if (resizableFloorCount > 0)
    {
      var missingUnitCount = levelResizableSize - setToSize + 2;
      var toRemoveFromPlatform = missingUnitCount;
      if (resizableFloorCount - missingUnitCount <= 6)
      {
        toRemoveFromPlatform = resizableFloorCount - 6;
      }
      var emptyCount = 0;
      var breakableCount = 0;
      // Counted once before any removal, so the unit kind chosen below stays the same for the
      // whole removal loop.
      foreach (var u in myUnits)
      {
        if (u == UnitType.Empty)
        {
          emptyCount++;
        }
        else if(u == UnitType.BaseBreakable)
        {
          breakableCount++;
        }
      }
      var removedCount = 0;
      // Stops once the list is down to 4 units. A Remove that finds no match still uses up one
      // iteration, so removedCount can end up below toRemoveFromPlatform.
      for (var i = 0; i < toRemoveFromPlatform && myUnits.Count > 4; i++)
      {
        // Removes the first occurrence of whichever kind was more common. A tie picks
        // BaseBreakable.
        if (myUnits.Remove(emptyCount > breakableCount ? UnitType.Empty : UnitType.BaseBreakable))
        {
          removedCount++;
        }
      }
      // Half of the removed units, rounded down, come back as leading Empty columns. With 3
      // removed, 1 is inserted, which shifts the layout right by one column.
      for (var i = 0; i < removedCount/2; i++)
      {
        myUnits.Insert(0, UnitType.Empty);
      }
    }
      
    // Floor 0 sits at 6 * ROW_HEIGHT, and each later floor is one row higher.
    yPos = (floor.FloorNumber + 6) * MyScreen.ROW_HEIGHT;
    // Moves from the floor's left edge to the center of the first column.
    var xPos = floorStartPos + MyScreen.COLUMN_WIDTH / 2f;
    gameObject.tag = "FloorPrefab";
    // A non-zero pan offset takes the mirrored layout, which is never duplicated for DualFloor.
    if (panLeftRightOffset != 0)
    {
      initEachUnitPanLeftRight(floor, xPos);
    }
    else
    {
      initEachUnitStandard(floor, xPos);
      if (DualFloor)
      {
        initEachUnitStandard(floor, xPos + dualFloorOffset);
      }
    }

    // Passing 0 to GetCameraCenterX centers the average-score marker on the left platform of a
    // dual floor, because 0 is left of a platform that starts at a positive x.
    if (FloorManager.IsFloorAverageScore(this))
    {
      var platformData = GetPlatformData();
      initAverageScoreMarker(new Vector2(GetCameraCenterX(0), yPos));
    }
    else if (FloorManager.IsFloorSafeyZone(this) && FloorNumber != 0)
    {
      initSafetyZoneMarker(floor.FloorNumber, new Vector2(floorStartPos + 540, yPos));
      if (DualFloor)
      {
        initSafetyZoneMarker(floor.FloorNumber, new Vector2(floorStartPos + dualFloorOffset + 540, yPos));
      }
    }
    // && binds tighter than ||. With HighScore 30, floor 31 gets confetti. With HighScore 10,
    // floor 11 fails the first test, but floor 20 passes the second.
    if ((FloorNumber == UnlockManager.Instance.gameData.HighScore + 1 && FloorNumber >= 20) || 
      FloorNumber == 20 && UnlockManager.Instance.gameData.HighScore < 20)
    {
      var platformData = GetPlatformData();
      // Each platform span gets one perpetual and one explosion effect. A span 400 wide gives a
      // radius argument of (400 - 80) / 2 = 160.
      foreach (var dat in platformData)
      {
        GameObject obj = Instantiate(HighscoreConfettiPerpetual);
        obj.GetComponent<HighscoreConfettiPerpetualController>().Init(new Vector2(dat.CenterX, yPos), (dat.Width - 80)/2);
        obj = Instantiate(HighscoreConfettiExplosion);
        obj.GetComponent<HighscoreConfettiExplosionController>().Init(new Vector2(dat.CenterX, yPos), (dat.Width - 80)/2);
      }
    }
    // Must run after the units are placed, because it reads this floor's edges through GetMinX and
    // GetMaxX.
    addCornerConnectors(floor);

    var data = GetPlatformData();
  }

  /// <summary>
  /// Walks the units from left to right, passing Empty as the neighbor past either end so that
  /// initUnit can shape Base units. A JumpPowerup does not advance x, so it shares a column with
  /// the unit after it.
  /// </summary>
  private void initEachUnitStandard(Floor floor, float xPos)
  {
    for (int i = 0; i < myUnits.Count; i++)
    {
      UnitType type = myUnits[i];
      UnitType previousUnit = (i == 0) ? UnitType.Empty : myUnits[i - 1];
      UnitType nextUnit = (i == myUnits.Count - 1) ? UnitType.Empty : myUnits[i + 1];
      initUnit(type, xPos, floor, previousUnit, nextUnit);
      if (type != UnitType.JumpPowerup)
      {
        xPos += MyScreen.COLUMN_WIDTH;
      }
    }
  }

  /// <summary>
  /// The first pass places the units in their original order to the left of center, walking from
  /// the last unit leftwards. The second pass reverses and mirrors the list and places it to the
  /// right. With COLUMN_WIDTH 100 and PanLeftRightOffset 50, the two innermost units sit at xPos -
  /// 100 and xPos + 100. myUnits is left reversed and mirrored afterwards.
  /// </summary>
  private void initEachUnitPanLeftRight(Floor floor, float startingXPos)
  {
    float xPos = startingXPos + 540f - MyScreen.COLUMN_WIDTH / 2;
    float xPosCopy = xPos;

    for (int i = myUnits.Count - 1; i >= 0; i--)
    {
      UnitType type = myUnits[i];
      // Neighbors come from the original order, so Base shaping in the left half matches the
      // standard layout.
      UnitType previousUnit = (i == 0) ? UnitType.Empty : myUnits[i - 1];
      UnitType nextUnit = (i == myUnits.Count - 1) ? UnitType.Empty : myUnits[i + 1];
      initUnit(type, xPosCopy - floor.PanLeftRightOffset - MyScreen.COLUMN_WIDTH / 2, 
        floor, previousUnit, nextUnit);
      if (type != UnitType.JumpPowerup)
      {
        xPosCopy -= MyScreen.COLUMN_WIDTH;
      }
    }

    xPosCopy = xPos;
    myUnits.Reverse();

    for (int i = 0; i < myUnits.Count; i++)
    {
      myUnits[i] = getMirrorType(myUnits[i]);
    }
    for (int i = 0; i < myUnits.Count; i++)
    {
      UnitType type = myUnits[i];
      UnitType previousUnit = (i == 0) ? UnitType.Empty : myUnits[i - 1];
      UnitType nextUnit = (i == myUnits.Count - 1) ? UnitType.Empty: myUnits[i + 1];
      initUnit(type, xPosCopy + floor.PanLeftRightOffset + MyScreen.COLUMN_WIDTH / 2, floor, previousUnit, nextUnit);
      if (type != UnitType.JumpPowerup)
      {
        xPosCopy += MyScreen.COLUMN_WIDTH;
      }
    }
  }

  /// <summary>
  /// Builds one unit from its type and places it. A JumpPowerup is registered with GameController
  /// and returns early, so it never enters unitControllers. Gondolas are initialised with their
  /// floor data but are not added to the list here.
  /// </summary>
  private void initUnit(UnitType unit, float xPos, Floor floor, UnitType previousUnit, UnitType nextUnit)
  {
    UnitController unitController = null;
    switch (unit)
    {
      case UnitType.JumpPowerup:
        GameObject o = Instantiate(PowerupJumpPrefab);
        o.name = Constants.UNIT_JUMP_POWERUP;
        o.GetComponent<PowerupJump>().Init(new Vector3(xPos, yPos, 0));
        GameController.Instance.AddPowerup(o.GetComponent<PowerupJump>());
        return;
      case UnitType.CornerLeft:
        unitController = PoolManager.Instance.Get<UnitWall>();
        unitController.name = "CornerLeft";
        unitController.GetComponent<UnitWall>().SetType(UnitType.CornerLeft);
        unitControllers.Add(unitController.GetComponent<UnitWall>());
        break;
      case UnitType.CornerRight:
        unitController = PoolManager.Instance.Get<UnitWall>();
        unitController.name = "CornerRight";
        unitController.GetComponent<UnitWall>().SetType(UnitType.CornerRight);
        unitControllers.Add(unitController.GetComponent<UnitWall>());
        break;
      case UnitType.Base:
        unitController = PoolManager.Instance.Get<UnitWall>();
        unitController.name = Constants.UNIT_BASE;
        // The previous neighbor takes priority. A Base after a BaseBreakable becomes BaseLeft. A
        // Base after Empty with a Base next becomes BaseRight. With both neighbors Empty, or of
        // the listed wall and powerup kinds, it stays Base.
        if (previousUnit != UnitType.Empty && 
            previousUnit != UnitType.LeftWallBase && 
            previousUnit != UnitType.LeftWallBreakableBase &&
            previousUnit != UnitType.JumpPowerup)
        {
          unitController.GetComponent<UnitWall>().SetType(UnitType.BaseLeft);
        }
        else if (nextUnit != UnitType.Empty && 
          nextUnit != UnitType.RightWallBase && 
          nextUnit != UnitType.RightWallBreakableBase &&
            nextUnit != UnitType.JumpPowerup)
        {
          unitController.GetComponent<UnitWall>().SetType(UnitType.BaseRight);
        }
        else
        {
          unitController.GetComponent<UnitWall>().SetType(UnitType.Base);
        }
        unitControllers.Add(unitController.GetComponent<UnitWall>());
        break;
      case UnitType.LeftWall:
        unitController = PoolManager.Instance.Get<UnitWall>();
        unitController.name = Constants.UNIT_LEFT_WALL;
        unitController.GetComponent<UnitWall>().SetType(UnitType.LeftWall);
        unitControllers.Add(unitController.GetComponent<UnitWall>());
        break;
      case UnitType.RightWall:
        unitController = PoolManager.Instance.Get<UnitWall>();
        unitController.name = Constants.UNIT_RIGHT_WALL;
        unitController.GetComponent<UnitWall>().SetType(UnitType.RightWall);
        unitControllers.Add(unitController.GetComponent<UnitWall>());
        break;
      case UnitType.GondolaLeft:
        unitController = PoolManager.Instance.Get<UnitGondola>();
        ((UnitGondola)unitController).Left = true;
        unitController.name = Constants.UNIT_GONDOLA_LEFT;
        unitController.GetComponent<UnitGondola>().init(FloorNumber, floor.GondolaLeftData);
        break;
      case UnitType.GondolaRight:
        unitController = PoolManager.Instance.Get<UnitGondola>();
        ((UnitGondola)unitController).Left = false;
        unitController.name = Constants.UNIT_GONDOLA_RIGHT;
        unitController.GetComponent<UnitGondola>().init(FloorNumber, floor.GondolaRightData);
        break;
      case UnitType.LeftWallBreakable:
        unitController = PoolManager.Instance.Get<UnitBreakable>();
        unitController.GetComponent<UnitBreakable>().SetType(UnitType.LeftWallBreakable);
        unitController.name = Constants.UNIT_LEFT_WALL_BREAKABLE;
        unitControllers.Add(unitController.GetComponent<UnitBreakable>());
        break;
      case UnitType.RightWallBreakable:
        unitController = PoolManager.Instance.Get<UnitBreakable>();
        unitController.GetComponent<UnitBreakable>().SetType(UnitType.RightWallBreakable);
        unitController.name = Constants.UNIT_RIGHT_WALL_BREAKABLE;
        unitControllers.Add(unitController.GetComponent<UnitBreakable>());
        break;
      case UnitType.BaseBreakable:
        unitController = PoolManager.Instance.Get<UnitBreakable>();
        unitController.GetComponent<UnitBreakable>().SetType(UnitType.BaseBreakable);
        unitController.name = Constants.UNIT_BASE_BREAKABLE;
        unitControllers.Add(unitController.GetComponent<UnitBreakable>());
        break;
      case UnitType.LeftWallBase:
      case UnitType.LeftWallBaseBreakable:
      case UnitType.LeftWallBreakableBase:
      case UnitType.LeftWallBreakableBaseBreakable:
      case UnitType.RightWallBase:
      case UnitType.RightWallBaseBreakable:
      case UnitType.RightWallBreakableBase:
      case UnitType.RightWallBreakableBaseBreakable:
        unitController = PoolManager.Instance.Get<UnitComplexWall>();
        unitController.GetComponent<UnitComplexWall>().SetType(unit);
        unitControllers.Add(unitController.GetComponent<UnitComplexWall>());
        break;
    }
    // unitController stays null for types no case handles, such as Empty. Nothing is created, but
    // the caller still advances x, which leaves a gap.
    if (unitController != null)
    {
      // Parenting to this floor lets ParseToText read the placed units back as children.
      unitController.transform.SetParent(gameObject.transform);
      unitController.GetComponent<UnitController>().SetPosition(new Vector3(xPos, yPos, 0f));
      unitController.gameObject.SetActive(true);
    }
    // Re-sorts after every placement, including corners, so the list stays in x order for the
    // scans in getMinOrMax and the other queries. OrderBy is stable for equal x.
    unitControllers = unitControllers.OrderBy(x=>x.gameObject.transform.position.x).ToList();
  }

  /// <summary>
  /// Swaps each left wall variant for its right counterpart and back. Base, breakable base, corner,
  /// gondola and powerup types come back unchanged.
  /// </summary>
  private UnitType getMirrorType(UnitType type)
  {
    UnitType toReturn = type;
    if (type == UnitType.LeftWall)
    {
      toReturn = UnitType.RightWall;
    }
    else if (type == UnitType.LeftWallBase)
    {
      toReturn = UnitType.RightWallBase;
    }
    else if (type == UnitType.LeftWallBreakable)
    {
      toReturn = UnitType.RightWallBreakable;
    }
    else if (type == UnitType.LeftWallBaseBreakable)
    {
      toReturn = UnitType.RightWallBaseBreakable;
    }
    else if (type == UnitType.LeftWallBreakableBase)
    {
      toReturn = UnitType.RightWallBreakableBase;
    }
    else if (type == UnitType.LeftWallBreakableBaseBreakable)
    {
      toReturn = UnitType.RightWallBreakableBaseBreakable;
    }
    else if (type == UnitType.RightWall)
    {
      toReturn = UnitType.LeftWall;
    }
    else if (type == UnitType.RightWallBase)
    {
      toReturn = UnitType.LeftWallBase;
    }
    else if (type == UnitType.RightWallBreakable)
    {
      toReturn = UnitType.LeftWallBreakable;
    }
    else if (type == UnitType.RightWallBaseBreakable)
    {
      toReturn = UnitType.LeftWallBaseBreakable;
    }
    else if (type == UnitType.RightWallBreakableBase)
    {
      toReturn = UnitType.LeftWallBreakableBase;
    }
    else if (type == UnitType.RightWallBreakableBaseBreakable)
    {
      toReturn = UnitType.LeftWallBreakableBaseBreakable;
    }
    return toReturn;
  }

  /// <summary>
  /// Pass 0 measures the leftmost platform, because float.MinValue selects the left scan. Pass 1
  /// measures the rightmost platform. Each edge is compared against every left or right wall on the
  /// floor below. Floor 0 and any floor whose predecessor GetFloor returns as null get no
  /// connectors.
  /// </summary>
  private void addCornerConnectors(Floor floor)
  {
    var prevFloor = FloorManager.Instance.GetFloor(FloorNumber - 1);
    if (prevFloor == null)
      return;

    var leftWalls = prevFloor.GetLeftWalls();
    var rightWalls = prevFloor.GetRightWalls();

    for (int i = 0; i < 2; i++)
    {
      var currentLeft = i == 0 ? GetMinX(float.MinValue) : GetMinX(float.MaxValue);
      // Moves from the platform's outer left edge to the center of its edge column, which is the
      // same reference as the wall's transform x.
      currentLeft += MyScreen.COLUMN_WIDTH / 2f;
      foreach (var unit in leftWalls)
      {
        var lastFloorLeft = unit.gameObject.transform.position.x;
        initLeftCorner(currentLeft, lastFloorLeft, floor);
      }

      var currentRight = i == 0 ? GetMaxX(float.MinValue) : GetMaxX(float.MaxValue);
      currentRight -= MyScreen.COLUMN_WIDTH / 2f;
      foreach (var unit in rightWalls)
      {
        var lastFloorRight = unit.gameObject.transform.position.x;
        initRightCorner(currentRight, lastFloorRight, floor);
      }
    }
  }

  private void initLeftCorner(float currentLeft, float lastFloorLeft, Floor floor)
  {
    // A corner is added only when the previous floor's wall is strictly left of this floor's edge
    // column and less than one column away. With COLUMN_WIDTH 100, an edge at 250 and a wall at
    // 200 gives a corner at 200. A wall at 250 gives none.
    if (currentLeft > lastFloorLeft && currentLeft - lastFloorLeft < MyScreen.COLUMN_WIDTH)
    {
      initUnit(UnitType.CornerLeft, lastFloorLeft, floor, UnitType.Empty, UnitType.Empty);
    }
  }

  private void initRightCorner(float currentRight, float lastFloorRight, Floor floor)
  {
    if (currentRight < lastFloorRight && lastFloorRight - currentRight < MyScreen.COLUMN_WIDTH)
    {
      initUnit(UnitType.CornerRight, lastFloorRight, floor, UnitType.Empty, UnitType.Empty);
    }
  }

  private void initSafetyZoneMarker(int floorNumber, Vector2 position)
  {
    var o = GameObject.Instantiate(SafetyZoneMarker);
    o.GetComponent<SafetyZoneMarkerController>().Initialize(floorNumber, position, gameObject.transform);
  }

  private void initAverageScoreMarker(Vector2 position)
  {
    var o = GameObject.Instantiate(AverageScorePrefab);
    o.GetComponent<AverageMarkerController>().Initialize(position, gameObject.transform);
  }
  
  /// <summary>
  /// Left edge of the first non-Empty unit in x order, corners included. A floor with none returns
  /// float.MinValue.
  /// </summary>
  private float getAbsoluteMin()
  {
    foreach (var unit in unitControllers)
    {
      if (unit.GetCollisionType() != UnitType.Empty)
      {
        return unit.GetLeft();
      }
    }
    return float.MinValue;
  }

  /// <summary>
  /// Mirror of getAbsoluteMin. It returns float.MaxValue when no unit has a non-Empty collision
  /// type.
  /// </summary>
  private float getAbsoluteMax()
  {
    for (int i = unitControllers.Count - 1; i >= 0; i--)
    {
      var unit = unitControllers[i];
      if (unit.GetCollisionType() != UnitType.Empty)
      {
        return unit.GetRight();
      }
    }
    return float.MaxValue;
  }

  /// <summary>
  /// Left edge of the contiguous platform nearest xPosition, found by getMinOrMax.
  /// </summary>
  public float GetMinX(float xPosition)
  {
    return getMinOrMax(true, xPosition);
  }

  public float GetMaxX(float xPosition)
  {
    return getMinOrMax(false, xPosition);
  }

  // might not work with somewhat not symmetrical platforms
  private float getMinOrMax(bool getMinValue, float xPosition)
  {
    var foundFirst = false;
    var currentMinValue = float.MinValue;
    var currentMaxValue = float.MaxValue;
    // Parsed as A || (B && C). With floor edges 0 and 1000, x = 300 scans from the left and x =
    // 800 scans from the right. float.MaxValue scans from the right, because both distances round
    // to the same float.
    if (xPosition < getAbsoluteMin() || (Mathf.Abs(xPosition - getAbsoluteMin()) <
        Mathf.Abs(xPosition - getAbsoluteMax())) && xPosition < getAbsoluteMax())
    {
      for (var i = 0; i < unitControllers.Count; i++)
      {
        var unit = unitControllers[i];

        // The span starts at the first solid unit that is not a corner.
        if (!foundFirst && unit.GetCollisionType() != UnitType.Empty && unit.GetUnitType() != UnitType.CornerLeft && 
          unit.GetUnitType() != UnitType.CornerRight)
        {
          foundFirst = true;
          currentMinValue = unit.GetLeft();
          currentMaxValue = unit.GetRight();
        }
        if (foundFirst)
        {
          // The span ends at an Empty unit or at a gap wider than one column plus one unit of
          // tolerance. A RightWall is included and then closes the span.
          if (unit.GetCollisionType() == UnitType.Empty || (unit.GetRight() - currentMaxValue > MyScreen.COLUMN_WIDTH + 1))
          {
            break;
          }
          currentMaxValue = unit.GetRight();
          if (unit.GetCollisionType() == UnitType.RightWall)
          {
            break;
          }
        }
      }
      return getMinValue ? currentMinValue : currentMaxValue;
    }

    // The right-to-left scan uses a looser 1.1-column gap tolerance. It closes the span after
    // including a LeftWall and, unlike the left scan, does not stop at Empty units.
    for (var i = unitControllers.Count - 1; i >= 0; i--)
    {
      var unit = unitControllers[i];

      if (!foundFirst && unit.GetCollisionType() != UnitType.Empty && 
        unit.GetUnitType() != UnitType.CornerLeft && unit.GetUnitType() != UnitType.CornerRight)
      {
        foundFirst = true;
        currentMaxValue = unit.GetRight();
        currentMinValue = unit.GetLeft();
      }
      else if (foundFirst)
      {
        if (currentMinValue - unit.GetLeft() > MyScreen.COLUMN_WIDTH * 1.1f)
        {
          break;
        }
        currentMinValue = unit.GetLeft();
        if (unit.GetCollisionType() == UnitType.LeftWall)
        {
          break;
        }
      }
    }
    return getMinValue ? currentMinValue : currentMaxValue;
  }

  /// <summary>
  /// A single floor uses the midpoint of its whole solid extent. A dual floor uses the midpoint of
  /// the platform nearest xPosition.
  /// </summary>
  public float GetCenterOfPlatform(float xPosition)
  {
    if (!DualFloor)
    {
      return (getAbsoluteMin() + getAbsoluteMax()) / 2f;
    }
    return (GetMinX(xPosition) + GetMaxX(xPosition)) / 2f;
  }

  /// <summary>
  /// The float.MinValue and float.MaxValue arguments select the left and right platforms through
  /// the scan direction in getMinOrMax.
  /// </summary>
  public bool IsCloserToLeftDualPlatform(float xPosition)
  {
    var leftPos = GetCenterOfPlatform(float.MinValue);
    var rightPos = GetCenterOfPlatform(float.MaxValue);
    return Mathf.Abs(xPosition - leftPos) < Mathf.Abs(xPosition - rightPos);
  }

  /// <summary>
  /// A non-dual floor with a panning camera, including one demoted to PAN in InitializeFloor,
  /// always returns xStartPos + 540 and ignores xPosition.
  /// </summary>
  public float GetCameraCenterX(float xPosition)
  {
    if (!DualFloor)
    {
      if (cameraMovement == CameraMovement.PAN_LEFT_RIGHT ||
        cameraMovement == CameraMovement.PAN)
      {
        return xStartPos + 540f;
      }
      return GetCenterOfPlatform(xPosition);
    }
    return GetCenterOfPlatform(xPosition);
  }

  public CameraMovement GetCameraMovement()
  {
    return cameraMovement;
  }

  /// <summary>
  /// Counts units whose collision type is not Empty. Corners and any added gondolas count too.
  /// </summary>
  public int GetUnitCount()
  {
    var toReturn = 0;
    foreach (var u in unitControllers)
    {
      if (u.GetCollisionType() != UnitType.Empty)
      {
        toReturn++;
      }
    }
    return toReturn;
  }

  /// <summary>
  /// Selects units by collision type, so any unit reporting LeftWall is included, whatever its
  /// UnitType. addCornerConnectors also calls this on the previous floor.
  /// </summary>
  private List<UnitController> GetLeftWalls()
  {
    List<UnitController> toReturn = new List<UnitController>();
    foreach (var unit in unitControllers)
    {
      if (unit.GetCollisionType() == UnitType.LeftWall)
      {
        toReturn.Add(unit);
      }
    }
    toReturn = toReturn.OrderBy(x => gameObject.transform.position.x).ToList();
    return toReturn;
  }

  private List<UnitController> GetRightWalls()
  {
    List<UnitController> toReturn = new List<UnitController>();
    foreach (var unit in unitControllers)
    {
      if (unit.GetCollisionType() == UnitType.RightWall)
      {
        toReturn.Add(unit);
      }
    }
    toReturn = toReturn.OrderBy(x => gameObject.transform.position.x).ToList();
    return toReturn;
  }

  public float GetBottomWallPos()
  {
    return yPos;
  }

  /// <summary>
  /// Returns the bottom of the first unit in x order whose bounds contain xPos. If none does, it
  /// falls back to the floor's row y.
  /// </summary>
  public float GetBottomWallPos(float xPos)
  {
    foreach (var unit in unitControllers)
    {
      if (unit.WithinBounds(xPos))
      {
        return unit.GetBottom(xPos);
      }
    }
    return yPos;
  }

  /// <summary>
  /// For movement to the right, both wall lists are tested with IsCollisionFromLeft, left walls
  /// first. Only the first hit runs its Collision, so the callback fires at most once.
  /// </summary>
  public bool GetRightCollision(float xPosition, Action<CollisionType> collisionCallback)
  {
    List<UnitController> leftWalls = GetLeftWalls();
    foreach (var unit in leftWalls)
    {
      if (unit.IsCollisionFromLeft(xPosition))
      {
        unit.Collision(collisionCallback);
        return true;
      }
    }

    List<UnitController> rightWalls = GetRightWalls();
    foreach (var unit in rightWalls)
    {
      if (unit.IsCollisionFromLeft(xPosition))
      {
        unit.Collision(collisionCallback);
        return true;
      }
    }

    return false;
  }

  public bool GetLeftCollision(float xPosition, Action<CollisionType> collisionCallback)
  {
    List<UnitController> leftWalls = GetLeftWalls();
    foreach (var unit in leftWalls)
    {
      if (unit.IsCollisionFromRight(xPosition))
      {
        unit.Collision(collisionCallback);
        return true;
      }
    }

    List<UnitController> rightWalls = GetRightWalls();
    foreach (var unit in rightWalls)
    {
      if (unit.IsCollisionFromRight(xPosition))
      {
        unit.Collision(collisionCallback);
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Only surfaces that can be stood on count. Plain left and right walls are excluded even when
  /// xPosition lies within their bounds.
  /// </summary>
  public bool IsUnitBelow(float xPosition)
  {
    foreach (var unit in unitControllers)
    {
      if (unit.WithinBounds(xPosition) && 
        unit.GetCollisionType() != UnitType.Empty && 
        unit.GetCollisionType() != UnitType.RightWall && 
        unit.GetCollisionType() != UnitType.LeftWall)
      {
        return true;
      }
    }
    return false;
  }

  public bool IsCollisionFromTop(Vector3 position, Action<CollisionType> collisionCallback)
  {
    foreach (var unit in unitControllers)
    {
      if (unit.WithinBounds(position.x) && unit.IsCollisionFromTop(position))
      {
        unit.Collision(collisionCallback);
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Unlike the other collision queries, every unit whose bounds contain xPosition gets Collision,
  /// so the callback may run several times or not at all.
  /// </summary>
  public void CollisionWithBottom(float xPosition, Action<CollisionType> collisionCallback)
  {
    foreach (var unit in unitControllers)
    {
      if (unit.WithinBounds(xPosition))
      {
        unit.Collision(collisionCallback);
      }
    }
  }

  public void RemoveGondola(UnitGondola gondola)
  {
    unitControllers.Remove(gondola);
  }

  /// <summary>
  /// Appends without re-sorting. GetPlatformData and the next initUnit call restore the x order.
  /// </summary>
  public void AddGondola(UnitGondola gondola)
  {
    unitControllers.Add(gondola);
  }

  public bool IsOnThisFloor(float yPosition)
  {
    // Half-open range: with yPos 600 and ROW_HEIGHT 100, y = 600 is on this floor and y = 700 is
    // not.
    return yPosition >= yPos && yPosition < yPos + MyScreen.ROW_HEIGHT;
  }

  public List<PlatformData> GetPlatformData()
  {
    // The comparison truncates the x difference to int, so units less than 1 apart compare as
    // equal.
    unitControllers.Sort((x, y) => (int)(x.gameObject.transform.position.x - y.gameObject.transform.position.x));
    List<PlatformData> toReturn = new List<PlatformData>();
    var index = 0;
    var unitType = unitControllers.Count > 0 ? unitControllers[index].GetUnitType() : UnitType.Empty;
    // Skips leading walls and gondolas so that the first span starts on a base-like unit.
    while (index < unitControllers.Count && 
      (unitType == UnitType.LeftWall || 
        unitType == UnitType.RightWall || 
        unitType == UnitType.LeftWallBreakable || 
        unitType == UnitType.RightWallBreakable ||
        unitType == UnitType.GondolaLeft ||
        unitType == UnitType.GondolaRight))
    {
      index ++;
      unitType = index < unitControllers.Count ? unitControllers[index].GetUnitType() : UnitType.Empty;
    }
    // A floor with no units, or only walls and gondolas, has no platform.
    if (index == unitControllers.Count)
    {
      return toReturn;
    }

    var left = unitControllers[index].gameObject.transform.position.x;
    var right = unitControllers[index].gameObject.transform.position.x;
    for (var i = index; i < unitControllers.Count; i++)
    {
      var uc = unitControllers[i];
      var xPos = uc.gameObject.transform.position.x;
      // Walls and gondolas are skipped inside a span unless they are the last unit, which always
      // closes the final span.
      if ((uc.GetUnitType() == UnitType.LeftWall || 
        uc.GetUnitType() == UnitType.RightWall || 
        uc.GetUnitType() == UnitType.LeftWallBreakable || 
        uc.GetUnitType() == UnitType.RightWallBreakable ||
        uc.GetUnitType() == UnitType.GondolaLeft ||
        uc.GetUnitType() == UnitType.GondolaRight) && i != unitControllers.Count - 1)
      {
        continue;
      }
      // With COLUMN_WIDTH 100, bases at 100, 200, 300 and 600 give one platform with center 200
      // and width 300, and another with center 600 and width 100.
      if (xPos > right + MyScreen.COLUMN_WIDTH + 1)
      {
        toReturn.Add(new PlatformData((left + right) / 2f, right - left + MyScreen.COLUMN_WIDTH));
        left = xPos;
        right = xPos;
      }
      else
      {
        right = xPos;
      }
      if (i == unitControllers.Count - 1)
      {
        toReturn.Add(new PlatformData((left + right) / 2f, right - left + MyScreen.COLUMN_WIDTH));
      }
    }
    return toReturn;
  }

  /// <summary>
  /// Walks backwards so that RemoveAt never shifts an entry not yet visited. DetachChildren runs
  /// before Destroy so that the units, which initUnit parented here, are not destroyed along with
  /// this object.
  /// </summary>
  public override void Remove()
  {
    for (var i = unitControllers.Count - 1; i >= 0; i--)
    {
      var unitController = unitControllers[i];
      unitController.Remove();
      unitControllers.RemoveAt(i);
    }
    unitControllers = new List<UnitController>();
    gameObject.transform.DetachChildren();
    Destroy(gameObject);
  }

  /// <summary>
  /// Floors are equal when their exact runtime type and FloorNumber match, so two controllers for
  /// the same floor number compare equal.
  /// </summary>
  public override bool Equals(System.Object other)
  {
    if (other == null || GetType() != other.GetType())
    {
      return false;
    }
    return this.FloorNumber == ((FloorController)other).FloorNumber;
  }

  public void PrintFloors()
  {
    string print = string.Empty;
    foreach (var unit in unitControllers)
    {
      print += unit.GetCollisionType() + ", ";
    }
  }

  /// <summary>
  /// Encodes the child units, in child order, as comma-separated codes by GameObject name. Before
  /// the first child it writes one "x," per whole column left of it; a child at x 250 with
  /// COLUMN_WIDTH 100 gives 2. Names outside the switch still add a comma but no code. The final
  /// trailing comma is removed.
  /// </summary>
  public string ParseToText()
  {
    var toReturn = string.Empty;
    var emptyUnits = 0;
    for (var i = 0; i < gameObject.transform.childCount; i++)
    {
      Transform unit = gameObject.transform.GetChild(i);

      if (i == 0)
      {
        emptyUnits = (int)(unit.position.x / MyScreen.COLUMN_WIDTH);
        for (var j = 0; j < emptyUnits; j++)
        {
          toReturn += "x,";
        }
      }

      switch (unit.name)
      {
        case Constants.UNIT_BASE:
          toReturn += Constants.BASE_ENCODING;
          break;
        case Constants.UNIT_LEFT_WALL:
          toReturn += Constants.LEFT_WALL_ENCODING;
          break;
        case Constants.UNIT_RIGHT_WALL:
          toReturn += Constants.RIGHT_WALL_ENCODING;
          break;
        case Constants.UNIT_EMPTY:
          toReturn += Constants.EMPTY_ENCODING;
          break;
      }

      toReturn += ",";
    }
    if (toReturn.Length > 1)
    {
      toReturn = toReturn.Substring(0, toReturn.Length - 1);
    }
    return toReturn;
  }

  /// <summary>
  /// CenterX is the world x midpoint of a platform's end columns. Width runs from the outer edge of
  /// its first column to the outer edge of its last column.
  /// </summary>
  public struct PlatformData
  {
    public float CenterX;
    public float Width;

    public PlatformData(float centerX, float width)
    {
      CenterX = centerX;
      Width = width;
    }
  }
}
