/*
 * Builds small levels from text with InitDebugGameWithLevel, runs frames with Play.Until and timed
 * commands, and checks how units and effects behave: pickups, gondolas, breakable walls, split
 * towers, markers, corner pieces, the game over panel and collision bands. The level strings here
 * are written bottom floor first through floors(). Heights are checked in rows of
 * MyScreen.ROW_HEIGHT, with floor n at (n + 6) rows. Each test runs in its own Fresh launch, and
 * all but the collision band test end by asserting that nothing was logged as an error.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The units and floor effects, and the rules they rest on.
/// </summary>
public class GameplayUnitTests
{
    const string Plain = "x,l,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,r";

    /// <summary>
    /// Takes floors bottom floor first and reverses them, because level text holds floor 0 on its
    /// last line. For example, floors(a, b) gives b, a newline, then a, so a becomes floor 0.
    /// </summary>
    static string floors(params string[] bottomUp)
    {
        return string.Join("\n", bottomUp.Reverse());
    }

    static T unit<T>() where T : Component
    {
        // Picks the first Unit-tagged object that has a parent and the wanted component. Units
        // with no parent are skipped, and First throws when nothing matches.
        return GameObject.FindGameObjectsWithTag("Unit").Where(u => u.transform.parent != null).Select(u => u.GetComponent<T>()).First(u => u != null);
    }

    [Fact]
    public void APowerupFliesPastTheNextSafetyFloorAndLandsOnIt() => Fresh.Run(() =>
    {
        Play.Start();
        GameController.Instance.InitDebugGameWithLevel(floors("x,l,b,b,b,b,b,b,b,b,b,b,b,j,b,b,b,b,b,r", Plain));
        // Inactive pickups are passed over. The one at y = 6 rows is on floor 0 by the (n + 6)
        // rule.
        PowerupJump pickup = EngineLoop.Objects.Select(o => o.GetComponent<PowerupJump>())
            .First(j => j != null && j.gameObject.activeInHierarchy && j.transform.position.y == 6 * MyScreen.ROW_HEIGHT);

        // Play.Until fails after the given seconds at 60 frames each, so here 180 frames are
        // allowed for the ball to start its sideways jump.
        Play.Until(() => Play.Get<PlayerController>("Ball").PowerupJumpingSideways(), 3, "the pickup");
        // Taking the pickup clears its sprite and starts the ball's particles.
        Assert.Null(pickup.GetComponent<SpriteRenderer>().sprite);
        Assert.Contains("effect Ball/PowerupParticles playing", Play.Show());
        Play.Until(() => !Play.Get<PlayerController>("Ball").PowerupJumpingSideways(), 10, "the landing");
        Play.Do("seconds 1");

        int score = int.Parse(Play.Text("CurrentScoreText"));
        // The landing floor may be 50 or 60, and the score must match the number of the floor the
        // ball stands on.
        Assert.Contains(score, new[] { 50, 60 });
        Assert.Equal(score, FloorManager.Instance.GetFloorNumberByPosition(Play.Get<PlayerController>("Ball").transform.position.y));
        // The pickup is counted once in the saved game data.
        Assert.Equal(1, UnlockManager.Instance.gameData.PowerupJumpCount);

        // A wall hit gives a short burst that removes itself when it ends.
        Play.Until(() => Play.Show().Contains("effect CollisionParticles(Clone) playing"), 5, "a wall's collision burst");
        // The burst object is kept so that, 0.5 seconds later, the test can check it has left the
        // engine's object list.
        GameObject burst = Program.Find("CollisionParticles(Clone)");
        Play.Do("seconds 0.5");
        Assert.DoesNotContain(burst, EngineLoop.Objects);
        Play.NoErrors();
    });

    [Fact]
    public void AGondolaLiftsByItsDataAtTheEndOfItsClipAndPlaysBack() => Fresh.Run(() =>
    {
        Play.Start();
        // The header gondola_left3 gives left gondolas a lift of 3 rows, and the bottom floor
        // holds the one gl gondola.
        GameController.Instance.InitDebugGameWithLevel("gondola_left3\n" + floors("x,l,b,b,b,b,b,b,b,b,b,b,b,gl,b,b,b,b,r", Plain));
        UnitGondola gondola = unit<UnitGondola>();
        Animation clip = gondola.GetComponent<Animation>();
        float y = gondola.transform.position.y;

        // The clip starts when the ball rides the gondola, but the gondola's position does not
        // change until the clip ends.
        Play.Until(() => clip["GondolaAnimation"].enabled, 2, "the ball on the gondola");
        Assert.Equal(y, gondola.transform.position.y);
        Play.Until(() => gondola.transform.position.y != y, 1, "the lift");
        // At the clip's end the gondola jumps up by its data, 3 rows above where it started, and
        // the clip then runs backwards.
        Assert.Equal(y + 3 * MyScreen.ROW_HEIGHT, gondola.transform.position.y);
        Assert.True(clip["GondolaAnimation"].enabled);
        Assert.True(clip["GondolaAnimation"].speed < 0);
        Play.NoErrors();
    });

    [Fact]
    public void AGondolaStopsAtTheTopOfItsBlockOfTen() => Fresh.Run(() =>
    {
        Play.Start();
        string[] tower = Enumerable.Repeat(Plain, 10).ToArray();
        // tower[8] becomes floor 8, since floors() treats index 0 as the bottom.
        tower[8] = "x,l,b,b,b,b,b,b,b,b,b,b,b,gl,b,b,b,b,r";
        GameController.Instance.InitDebugGameWithLevel("gondola_left5\n" + floors(tower));
        UnitGondola gondola = unit<UnitGondola>();
        float y = gondola.transform.position.y;

        Play.ClimbTo(8);
        Play.Until(() => gondola.transform.position.y != y, 3, "the lift");
        // gondola_left5 asks for 5 rows, but 8 + 5 = 13 passes floor 9, the top of the block 0 to
        // 9, so the lift stops after 1 row.
        Assert.Equal(y + MyScreen.ROW_HEIGHT, gondola.transform.position.y);
        Play.Do("seconds 1");

        List<CollisionType> hits = new List<CollisionType>();
        // Collision takes a callback for each hit. After the lift no hit is reported, and the
        // gondola stays one row up.
        gondola.Collision(hits.Add);
        Play.Do("seconds 1");
        Assert.Empty(hits);
        Assert.Equal(y + MyScreen.ROW_HEIGHT, gondola.transform.position.y);
        Play.NoErrors();
    });

    [Fact]
    public void ABreakableWallFadesForFourTenthsOfASecondAndComesBackOnARestart() => Fresh.Run(() =>
    {
        Play.Start();
        GameController.Instance.InitDebugGameWithLevel(floors("x,l:,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,:r", Plain));
        UnitBreakable wall = GameObject.FindGameObjectsWithTag("Unit").Select(u => u.GetComponent<UnitBreakable>())
            .First(u => u != null && u.GetCollisionType() == UnitType.RightWall);

        List<CollisionType> hits = new List<CollisionType>();
        wall.Collision(hits.Add);
        // The first hit reports a right wall once and starts the fade.
        Assert.Equal(new[] { CollisionType.RIGHT_WALL }, hits);
        Play.Do("seconds 0.3");
        Assert.Equal(UnitType.RightWall, wall.GetCollisionType());
        // At 0.3 s the wall still blocks but is already partly faded.
        Assert.True(wall.GetComponent<SpriteRenderer>().color.a < 0.8f);
        Play.Do("seconds 0.15");
        // By 0.45 s, past the 0.4 s fade, the wall counts as empty, and a second hit adds nothing.
        Assert.Equal(UnitType.Empty, wall.GetCollisionType());
        wall.Collision(hits.Add);
        Assert.Single(hits);

        // The ball rolls through the gap and falls: an instant restart puts the wall back.
        Play.Until(() => GameController.CurrentState == GameState.INSTANT_RESTART, 5, "the fall");
        // The same wall object is reused after the restart and is solid again.
        Assert.Equal(UnitType.RightWall, wall.GetCollisionType());
        Play.NoErrors();
    });

    [Fact]
    public void ASplitTowerTakesTheSideOfTheSafetyFloorTheBallArrivesOn() => Fresh.Run(() =>
    {
        Play.Start();
        GameController.Instance.InitDebugGameWithLevel(System.IO.File.ReadAllText("Resources/DebugLevels/debug_04_split.txt"));
        // Floor 5 of the split file is a dual floor. By floor 25 the tower is single again and
        // SafeToContinue holds.
        Assert.True(FloorManager.Instance.GetFloor(5).DualFloor);

        Play.ClimbTo(25);

        Assert.False(FloorManager.Instance.GetFloor(25).DualFloor);
        Assert.True(FloorManager.Instance.SafeToContinue(25));
        Play.NoErrors();
    });

    [Fact]
    public void TheSafetySideIsTheNearerPlatformCentreAndTiesGoRight() => Fresh.Run(() =>
    {
        Play.Start();
        GameController.Instance.InitDebugGameWithLevel(System.IO.File.ReadAllText("Resources/DebugLevels/debug_04_split.txt"));
        FloorManager manager = FloorManager.Instance;
        FloorController safety = manager.GetFloor(10);
        // GetCenterOfPlatform takes a side value: float.MinValue reads the left platform and
        // float.MaxValue the right one.
        float left = safety.GetCenterOfPlatform(float.MinValue);
        float right = safety.GetCenterOfPlatform(float.MaxValue);
        // Floor 10 has no side chosen before the ball arrives.
        Assert.False(manager.SafeToContinue(10));

        manager.SetArrivedAtSafetyZone(manager.GetFloor(0), left);
        // Floor 0 is not the split's safety floor, so arriving there leaves the side at 0.
        Assert.Equal(0f, manager.DualFloorSide);
        manager.SetArrivedAtSafetyZone(safety, (left + right) / 2f);
        // At the exact midpoint the two distances tie, and the right side, float.MaxValue, wins.
        // ContinueSide takes the same value.
        Assert.Equal(float.MaxValue, manager.DualFloorSide);
        Assert.Equal(float.MaxValue, manager.ContinueSide);

        // Only the first safety floor of a split picks a side.
        manager.SetArrivedAtSafetyZone(safety, left);
        Assert.Equal(float.MaxValue, manager.ContinueSide);

        // Reloading the level clears the chosen side, so left + 1, nearer the left centre, now
        // picks float.MinValue.
        GameController.Instance.InitDebugGameWithLevel(System.IO.File.ReadAllText("Resources/DebugLevels/debug_04_split.txt"));
        FloorManager.Instance.SetArrivedAtSafetyZone(FloorManager.Instance.GetFloor(10), left + 1f);
        Assert.Equal(float.MinValue, FloorManager.Instance.ContinueSide);
        Play.NoErrors();
    });

    [Fact]
    public void MarkersBannerAndConfettiFollowTheFloorsAndScores() => Fresh.Run(() =>
    {
        Play.Start();
        UnlockManager.Instance.gameData.AverageScoreCount = 3;
        UnlockManager.Instance.gameData.AverageScore = 12.4f;
        Play.Do("key R");

        GameObject average = GameObject.FindGameObjectsWithTag("AverageMarker").Single();
        // An average score of 12.4 puts the average marker on floor 12, at (12 + 6) rows.
        Assert.Equal((12 + 6) * MyScreen.ROW_HEIGHT, average.transform.position.y);
        SafetyZoneMarkerController tenth = GameObject.FindGameObjectsWithTag("SafetyZoneMarker").Single().GetComponent<SafetyZoneMarkerController>();
        // The only safety zone marker is for floor 10, and it shows its logo.
        Assert.Equal((10 + 6) * MyScreen.ROW_HEIGHT, tenth.transform.position.y);
        Assert.True(tenth.LogoImage.activeSelf);

        Play.ClimbTo(19);
        HighscoreConfettiExplosionController explosion = GameObject.FindGameObjectsWithTag("HighscoreExplosion").Single().GetComponent<HighscoreConfettiExplosionController>();
        // The high score explosion sits 60 units below floor 20's height of (20 + 6) rows.
        Assert.Equal((20 + 6) * MyScreen.ROW_HEIGHT - 60, explosion.transform.position.y);
        Assert.DoesNotContain("NewHighscoreText", Play.Show());
        // At floor 19 nothing celebrates yet, though floor 20 is already labelled.
        Assert.False(explosion.ParticleSystems[0].isPlaying);
        Assert.Contains("FloorNumber: 20", Play.Show());
        Play.ClimbTo(20);
        Assert.Contains("NewHighscoreText: NEW HIGH SCORE", Play.Show());
        // Reaching floor 20 shows the banner and starts the confetti, and no lasting high score
        // effect appears.
        Assert.True(explosion.ParticleSystems[0].isPlaying);
        Assert.Empty(GameObject.FindGameObjectsWithTag("HighscorePerpetual"));
        Play.NoErrors();
    });

    [Fact]
    public void DriftingFloorsGetCornerPieces() => Fresh.Run(() =>
    {
        Play.Start();
        GameController.Instance.InitDebugGameWithLevel(System.IO.File.ReadAllText("Resources/DebugLevels/debug_06_corners.txt"));

        string[] names = GameObject.FindGameObjectsWithTag("Unit").Select(u => u.name).ToArray();
        // The corners level gives a left corner piece and no right one.
        Assert.Contains("CornerLeft", names);
        Assert.DoesNotContain("CornerRight", names);
        Play.NoErrors();
    });

    [Fact]
    public void TheGameOverPanelShowsANewBestOnlyWhenTheRunBeatsIt() => Fresh.Run(() =>
    {
        Play.Start();
        UnlockManager.Instance.RemoveAds();
        SROptions.Current.DebugStartingLevel = 20;
        // A debug start on floor 20 counts 20 as the best already: the run climbs one above it.
        string breakable = "x,l:,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,:r";
        // Read bottom up, this is one plain floor and then two breakable floors, numbered 20, 21
        // and 22 from the debug start.
        GameController.Instance.InitDebugGameWithLevel(floors(Plain, breakable, breakable));
        Play.ClimbTo(21);
        // After reaching 21 the ball passes the breaking walls and falls, which ends the game.
        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER, 10, "game over");
        Assert.Contains("GameOverNewBest: High score!", Play.Show());
        Assert.Contains("GameOverBest: 21", Play.Show());
        // The best is saved as 21, one above the starting floor.
        Assert.Equal(21, UnlockManager.Instance.gameData.HighScore);

        Play.Do("tap");
        // This run does not beat 21, so the new-best line is missing and the best stays 21.
        GameController.Instance.InitDebugGameWithLevel(floors(breakable, breakable));
        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER, 10, "game over");
        Assert.DoesNotContain("GameOverNewBest", Play.Show());
        Assert.Contains("GameOverBest: 21", Play.Show());
        Play.NoErrors();
    });

    [Fact]
    public void CollisionBandsAreThirteenUnitsPastTheBallsEdge() => Fresh.Run(() =>
    {
        Play.Start();
        // Both walls come from the pool and are placed by hand at (500, 960), with no level
        // involved.
        UnitWall wall = PoolManager.Instance.Get<UnitWall>();
        wall.SetType(UnitType.RightWall);
        wall.SetPosition(new Vector3(500, 960));
        float right = 500 + MyScreen.COLUMN_WIDTH / 2;

        // A hit from the left counts for x from right - 40 down to just above right - 53. An x
        // 12.9 past still hits; 13 past, or 1 short, does not.
        Assert.True(wall.IsCollisionFromLeft(right - 40));
        Assert.True(wall.IsCollisionFromLeft(right - 40 - 12.9f));
        Assert.False(wall.IsCollisionFromLeft(right - 40 - 13));
        Assert.False(wall.IsCollisionFromLeft(right - 39));

        UnitWall floor = PoolManager.Instance.Get<UnitWall>();
        floor.SetType(UnitType.Base);
        floor.SetPosition(new Vector3(500, 960));
        // A floor unit is hit from the top for y from 960 - ROW_HEIGHT / 3 up to 973, which is 13
        // above its centre.
        Assert.True(floor.IsCollisionFromTop(new Vector3(500, 973)));
        Assert.False(floor.IsCollisionFromTop(new Vector3(500, 973.1f)));
        Assert.True(floor.IsCollisionFromTop(new Vector3(500, 960 - MyScreen.ROW_HEIGHT / 3)));
        Assert.False(floor.IsCollisionFromTop(new Vector3(500, 960 - MyScreen.ROW_HEIGHT / 3 - 1)));
        // WithinBounds reaches 52 = 27 + 25 left of the centre: 448 is inside and 447.9 is not.
        Assert.True(floor.WithinBounds(500 - 27 - 25));
        Assert.False(floor.WithinBounds(500 - 27 - 25.1f));
    });
}
