/*
 * Checks LoadFloorsScript.ParseFloors on level text and Level.DeepCopy in its default and mirror
 * modes, then a few Helper calculations. The text's optional first line holds comma-separated
 * flags, and the lines after it are floors, with the last line as floor 0. Mirroring pads each
 * floor to 20 units, reverses it and swaps left and right walls and gondolas.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class LevelParsingTests
{
    static List<UnitType> units(params UnitType[] types)
    {
        return types.ToList();
    }

    [Fact]
    public void HeaderFlagsAreReadAndTheHeaderIsNoFloor()
    {
        Level level = LoadFloorsScript.ParseFloors(
            "Camera_Follow, transition, gondola_left2_3, gondola_right4, max_floor0040, after_dual_floor\n" +
            "l,b,r\n" +
            "l,b,b,r");

        // Three lines give two floors, because the flag line is read and then dropped.
        Assert.Equal(2, level.AllFloors.Count);
        Assert.Equal(CameraMovement.FOLLOW, level.AllFloors[0].cameraMovement);
        Assert.True(level.Offscreen);
        Assert.True(level.Transition);
        Assert.True(level.AfterDualFloor);
        // Numbers after a flag are split on underscores, so gondola_left2_3 gives 2 and 3.
        // max_floor0040 reads as 40 despite its zeros.
        Assert.Equal(new List<int> { 2, 3 }, level.GondolaLeftData);
        Assert.Equal(new List<int> { 4 }, level.GondolaRightData);
        Assert.Equal(40, level.MaxFloor);
    }

    [Fact]
    public void FloorsRunBottomUpWithRepeatCountsCommentsAndSeparatorsDropped()
    {
        Level level = LoadFloorsScript.ParseFloors(
            "# a comment row\r\n" +
            "x,l,…,3,:r,x,x\r\n" +
            "----------\r\n" +
            "\r\n" +
            "l,b,4,r,j\r\n");

        // The comment, separator and blank lines are skipped and the CRLF line ends are handled,
        // which leaves two floors.
        Assert.Equal(2, level.AllFloors.Count);
        // A number repeats the token before it, so b,4 gives four bases.
        Assert.Equal(units(UnitType.LeftWall, UnitType.Base, UnitType.Base, UnitType.Base, UnitType.Base, UnitType.RightWall, UnitType.JumpPowerup),
            level.AllFloors[0].Units);
        // The trailing x,x after the breakable right wall leave no units behind.
        Assert.Equal(units(UnitType.Empty, UnitType.LeftWall, UnitType.BaseBreakable, UnitType.BaseBreakable, UnitType.BaseBreakable, UnitType.RightWallBreakable),
            level.AllFloors[1].Units);
        // Size counts the bottom floor's solid units; the bottom floor's repeat count is the
        // level's resizable count.
        Assert.Equal(6, level.Size);
        // In the bottom floor, l, four bases and r make a Size of 6, with j left out. Its repeat
        // of 4 becomes the ResizableCount, while floor 1 keeps its own 3.
        Assert.Equal(4, level.ResizableCount);
        Assert.Equal(3, level.AllFloors[1].ResizableSize);
        Assert.True(level.JumpPowerup);
        Assert.False(level.Offscreen);
    }

    [Fact]
    public void MirroredCopySwapsSidesAndLeavesTheSourceLevelAlone()
    {
        Level level = LoadFloorsScript.ParseFloors("gondola_left2\nl,b,:r,gl");
        Level mirrored = level.DeepCopy(CopyType.MIRROR);

        List<UnitType> copied = mirrored.AllFloors[0].Units;
        Assert.Equal(20, copied.Count);
        // Mirroring puts the four units in slots 19 down to 16 and swaps their sides: l becomes a
        // right wall, :r a breakable left wall and gl a right gondola.
        Assert.Equal(units(UnitType.GondolaRight, UnitType.LeftWallBreakable, UnitType.Base, UnitType.RightWall), copied.Skip(16).ToList());
        Assert.Null(mirrored.AllFloors[0].GondolaLeftData);
        // The floor's left gondola data moves to the right gondola list.
        Assert.Equal(new List<int> { 2 }, mirrored.AllFloors[0].GondolaRightData);

        Level standard = level.DeepCopy(CopyType.DEFAULT);
        Assert.Equal(units(UnitType.LeftWall, UnitType.Base, UnitType.RightWallBreakable, UnitType.GondolaLeft), standard.AllFloors[0].Units.Take(4).ToList());
        // The default copy keeps the order and gets its own unit list.
        Assert.NotSame(level.AllFloors[0].Units, standard.AllFloors[0].Units);
    }

    [Fact]
    public void PowerupLevelsAreNotMirroredUnlessMarkedMirror()
    {
        Level powerup = LoadFloorsScript.ParseFloors("gondola_left2\nl,j,b,r,gl");
        Level copy = powerup.DeepCopy(CopyType.MIRROR);
        // A mirror copy leaves a level that holds a jump powerup j unmirrored.
        Assert.Equal(UnitType.LeftWall, copy.AllFloors[0].Units[0]);
        // The floors are not mirrored, so their gondolas keep their own side's data.
        Assert.Equal(new List<int> { 2 }, copy.AllFloors[0].GondolaLeftData);
        Assert.Equal(new List<int> { 2 }, copy.GondolaLeftData);

        Level marked = LoadFloorsScript.ParseFloors("mirror\nl,j,b,r");
        // The mirror flag allows mirroring, so the leading l ends up last as a right wall.
        Assert.Equal(UnitType.RightWall, marked.DeepCopy(CopyType.MIRROR).AllFloors[0].Units.Last());
    }

    [Fact]
    public void MirrorCopyMakesASymmetricDualFloor()
    {
        Level level = LoadFloorsScript.ParseFloors("mirror_copy\nx,x,x,x,x,x,x,x,x,x,x,l,b,b,r");
        Level copy = level.DeepCopy(CopyType.DEFAULT);

        // mirror_copy turns the floor into a dual floor of 20 units when it is copied.
        Assert.True(copy.DualFloor);
        Assert.True(copy.AllFloors[0].DualFloor);
        List<UnitType> floor = copy.AllFloors[0].Units;
        Assert.Equal(20, floor.Count);
        // Each left cell 9 - i must equal right cell 10 + i with the walls swapped, so the two
        // halves mirror round the centre.
        for (int i = 0; i < 10; i++)
        {
            UnitType right = floor[10 + i];
            UnitType left = floor[9 - i];
            UnitType expected = right == UnitType.LeftWall ? UnitType.RightWall : right == UnitType.RightWall ? UnitType.LeftWall : right;
            Assert.Equal(expected, left);
        }
    }
}

public class HelperTests
{
    [Theory]
    [InlineData(30, 40)]
    public void NextSafetyFloorIsTheNextMultipleOfTenAbove(int floor, int safety)
    {
        // A floor already on a multiple of ten, 30, gives the next one, 40, not itself.
        Assert.Equal(safety, Helper.GetNextSafetyFloorNumber(floor));
    }

    [Theory]
    [InlineData(200, 100)]
    [InlineData(600, 370)]
    [InlineData(1000, 750)]
    [InlineData(3000, 1500)]
    public void BoostFloorGrowsWithTheHighscoreAndIsCapped(int highscore, int floor)
    {
        // The boost floor is not a fixed share of the high score: 100 of 200, 370 of 600, 750 of
        // 1000 and 1500 of 3000.
        Assert.Equal(floor, Helper.GetBoostStartFloorNumber(highscore));
    }

    [Fact]
    public void ConfigIntsKeepOneEntryPerPiece()
    {
        // The empty piece between the two underscores becomes 0, so the values after it keep their
        // places.
        Assert.Equal(new List<int> { 3, 0, 5 }, Helper.ParseConfigInts("3__5"));
    }
}
