/*
 * Tests for the main loop: the top screen, climbing with floors streamed in and out, falls below
 * and from floor 20, the game-over panel with its countdown and interstitial, pausing, the R and N
 * keys, and level building up to floor 320. Each test starts a fresh game, drives it with Play
 * commands such as taps, clicks, keys and waits, and checks screen text, GameController state,
 * FloorManager floor numbers and the log. The fall tests load BreakableFloors through
 * InitDebugGameWithLevel. When the run must begin at floor 20, they set
 * SROptions.DebugStartingLevel first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Start, play, falls, pause and resume, restart and next level.
/// </summary>
public class StartAndPlayTests
{
    /// <summary>
    /// A two-row debug level that the fall tests load, so the run ends in a fall without any tap.
    /// </summary>
    const string BreakableFloors =
        "x,l:,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,:r\n" +
        "x,l:,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,:r";

    [Fact]
    public void StartShowsTheTopMenuWithTheBestScore() => Fresh.Run(() =>
    {
        Play.Start();

        string screen = Play.Show();
        Assert.Contains("scene: GameScene", screen);
        Assert.Contains("HighscoreText: 0", screen);
        Assert.Contains("button ButtonSkins", screen);
        Assert.Contains("button SettingsButton", screen);
        // The pause button appears only once play has begun, not on the top screen.
        Assert.DoesNotContain("PauseButton", screen);
        Assert.True(GameController.Instance.TopScreenVisible());
        Play.NoErrors();
    });

    [Fact]
    public void TapsClimbTheTowerWhileFloorsComeAndGo() => Fresh.Run(() =>
    {
        Play.Start();
        PlayerController ball = Play.Get<PlayerController>("Ball");
        float x = ball.transform.position.x;
        // The ball moves sideways before any tap, while the score stays at 0 until it climbs.
        Play.Do("seconds 2");
        Assert.NotEqual(x, ball.transform.position.x);
        Assert.Equal("0", Play.Text("CurrentScoreText"));

        Play.ClimbTo(45);

        int score = int.Parse(Play.Text("CurrentScoreText"));
        Assert.Contains("button PauseButton", Play.Show());
        Assert.False(GameController.Instance.TopScreenVisible());
        // Floors behind the ball are dropped and new ones are added ahead, so the floor numbers
        // form a moving window around the score.
        Assert.True(FloorManager.Instance.GetMinFloorNumber() > 0, "old floors are returned");
        Assert.True(FloorManager.Instance.GetMaxFloorNumber() > score + 10, "new floors are appended");
        // Game speed follows the score through GetTimeScale and is already above normal at this
        // height.
        Assert.Equal(GameController.GetTimeScale(score), Time.timeScale);
        Assert.True(Time.timeScale > 1f);
        // Floors link upward by number: the floor after floor n is n + 1.
        Assert.Equal(score + 1, FloorManager.Instance.GetNextFloor(FloorManager.Instance.GetFloor(score)).FloorNumber);

        // A jump that comes back down on the top of the wall below lands, and a later tap on that
        // floor still jumps.
        GameController.Instance.InitDebugGameWithLevel(string.Join("\n", "x,l,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,r",
            "x,l,x,x,x,x,x,b,b,b,b,b,b,b,b,b,b,b,r", "l,x,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,r", "x,l,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,r"));
        Play.Do("tap", "frames 78", "tap", "seconds 2");
        // After landing on the wall top, the ball counts as on floor 1, and the next tap still
        // takes it to floor 2.
        Assert.Equal(1, FloorManager.Instance.GetFloorNumberByPosition(ball.transform.position.y));
        Play.Do("tap", "frames 30");
        Assert.Equal(2, FloorManager.Instance.GetFloorNumberByPosition(ball.transform.position.y));
        Play.NoErrors();
    });

    [Fact]
    public void AFallBelowFloorTwentyRestartsAtOnce() => Fresh.Run(() =>
    {
        Play.Start();
        GameController.Instance.InitDebugGameWithLevel(BreakableFloors);

        // A fall below floor 20 is counted in GameOverBefore20Count and play resumes without the
        // panel. PlayCount stays 0, so such runs are not counted as plays.
        Play.Until(() => UnlockManager.Instance.gameData.GameOverBefore20Count == 1, 10, "an instant restart");
        Play.Until(() => GameController.CurrentState == GameState.RUNNING, 5, "play again");
        Assert.Equal(0, UnlockManager.Instance.gameData.PlayCount);
        Assert.DoesNotContain("GameOverScore", Play.Show());
        Assert.Equal("0", Play.Text("CurrentScoreText"));
        Play.NoErrors();
    });

    [Fact]
    public void AFallFromFloorTwentyShowsTheGameOverPanelUntilItsCountdownEnds() => Fresh.Run(() =>
    {
        Play.Start();
        // Setting the starting level before loading makes the run begin at floor 20, so the fall
        // scores 20 and sets a best of 20.
        SROptions.Current.DebugStartingLevel = 20;
        GameController.Instance.InitDebugGameWithLevel(BreakableFloors);

        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER, 10, "game over");
        string panel = Play.Show();
        Assert.Contains("GameOverScore: 20", panel);
        Assert.Contains("GameOverBest: 20", panel);
        Assert.Contains("TapToRestart: Tap to restart", panel);
        // Unlike a fall below floor 20, this one counts as a play.
        Assert.Equal(1, UnlockManager.Instance.gameData.PlayCount);

        // Four seconds in, the panel is still up because its countdown has not ended.
        Play.Do("seconds 4");
        Assert.Contains("GameOverScore", Play.Show());
        // The countdown's end restarts through an interstitial, since ads are on.
        Play.Until(() => AndroidStandIns.IronSource.ShowingAd == "interstitial", 2, "the interstitial");
        Play.Until(() => GameController.CurrentState == GameState.RUNNING, 5, "a new game");
        Assert.DoesNotContain("GameOverScore", Play.Show());
        Assert.True(GameController.Instance.TopScreenVisible());
        Play.NoErrors();
    });

    [Fact]
    public void ATapOnTheGameOverPanelRestartsOnceAfterTheInterstitialThatPausesTheGame() => Fresh.Run(() =>
    {
        Play.Start();
        SROptions.Current.DebugStartingLevel = 20;
        GameController.Instance.InitDebugGameWithLevel(BreakableFloors);
        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER, 10, "game over");

        // A tap one second into the panel asks for the restart, which brings up the interstitial
        // at once.
        Play.Do("seconds 1", "tap", "frames 2");
        // The ad is an activity over the game: the app pauses, game time stands, input goes to it.
        Assert.True(EngineLoop.Paused);
        float time = Time.time;
        // A click on RaycastBlocker is reported as taken by the interstitial, and a second of
        // waiting leaves Time.time unchanged.
        Assert.Contains("the interstitial takes it", Play.Do("click RaycastBlocker", "seconds 1"));
        Assert.Equal(time, Time.time);

        Play.Until(() => GameController.CurrentState == GameState.RUNNING, 3, "a new game");
        Assert.False(EngineLoop.Paused);
        Play.Do("seconds 5");
        // One currentScore log line is taken as one restart, and five more seconds bring no second
        // one.
        Assert.Single(Play.Log, l => l.StartsWith("currentScore: "));
        Assert.DoesNotContain("GameOverScore", Play.Show());
        Play.NoErrors();
    });

    [Fact]
    public void ATapAsTheCountdownEndsRestartsOnce()
    {
        Fresh.Run(() => tapAsTheCountdownEnds(true));
        Fresh.Run(() => tapAsTheCountdownEnds(false));
    }

    /// <summary>
    /// Taps in the countdown's last frame, or in the frame after its end while the interstitial is
    /// on its way.
    /// </summary>
    static void tapAsTheCountdownEnds(bool beforeItsEnd)
    {
        Play.Start();
        SROptions.Current.DebugStartingLevel = 20;
        GameController.Instance.InitDebugGameWithLevel(BreakableFloors);
        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER, 10, "game over");
        UnityEngine.UI.Image ring = Play.Get<UnityEngine.UI.Image>("Countdown");
        // One mode waits for the countdown ring to be nearly empty, the other for the restart's
        // currentScore log line. The tap therefore lands either just before or just after the
        // countdown ends.
        Play.Until(() => beforeItsEnd ? ring.fillAmount < 0.004f : Play.Log.Any(l => l.StartsWith("currentScore: ")), 6, "the countdown's end");
        Play.Do("tap", "seconds 5");
        // Whatever the timing, the tap must not cause a second restart.
        Assert.Single(Play.Log, l => l.StartsWith("currentScore: "));
        Play.NoErrors();
    }

    [Fact]
    public void PauseAndResumeFromEveryWayIn() => Fresh.Run(() =>
    {
        Play.Start();
        Play.Do("tap", "frames 30");
        PlayerController ball = Play.Get<PlayerController>("Ball");

        // Four ways in are tried: the P key, the pause button, Escape, and sending the app to the
        // background. P also resumes.
        Play.Do("key P");
        Assert.Equal(GameState.PAUSED, GameController.CurrentState);
        Assert.Contains("PauseTitle: Pause", Play.Show());
        Vector3 paused = ball.transform.position;
        // While paused, a second passes without the ball moving.
        Play.Do("seconds 1");
        Assert.Equal(paused, ball.transform.position);
        Play.Do("click ResumeButton");
        Assert.Equal(GameState.RUNNING, GameController.CurrentState);
        Assert.DoesNotContain("PauseTitle", Play.Show());

        Play.Do("click PauseButton");
        Assert.Equal(GameState.PAUSED, GameController.CurrentState);
        Play.Do("key P");
        Assert.Equal(GameState.RUNNING, GameController.CurrentState);

        Play.Do("key Escape");
        Assert.Equal(GameState.PAUSED, GameController.CurrentState);
        Play.Do("click ResumeButton");

        // Coming back from the background leaves the game paused with its panel showing.
        Play.Do("background", "foreground");
        Assert.Equal(GameState.PAUSED, GameController.CurrentState);
        Assert.Contains("PauseTitle: Pause", Play.Show());
        Play.NoErrors();
    });

    [Fact]
    public void RestartAndNextLevelKeys() => Fresh.Run(() =>
    {
        Play.Start();
        Play.ClimbTo(5);

        // R restarts the run: the score is 0, the top screen is back, and floors start from 0
        // again.
        Play.Do("key R");
        Assert.Equal("0", Play.Text("CurrentScoreText"));
        Assert.True(GameController.Instance.TopScreenVisible());
        Assert.Equal(0, FloorManager.Instance.GetMinFloorNumber());

        // N builds a new level: floor 0 is a different object afterwards, and the state is
        // RUNNING.
        FloorController first = FloorManager.Instance.GetFloor(0);
        Play.Do("key N");
        Assert.NotSame(first, FloorManager.Instance.GetFloor(0));
        Assert.Equal("0", Play.Text("CurrentScoreText"));
        Assert.Equal(GameState.RUNNING, GameController.CurrentState);

        // After a continue, N starts a run that has its continue again.
        Play.FallingTower(20, 12);
        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER, 10, "game over");
        Play.Do("click ContinueButton");
        Play.Until(() => GameController.CurrentState == GameState.RUNNING, 5, "the continue");
        Play.Do("key N");
        Assert.True(GameController.Instance.ContinueAvailable);
        Play.NoErrors();
    });

    [Fact]
    public void TheShippedLevelsKeepTheTowerGoingPastFloorThreeHundred() => Fresh.Run(() =>
    {
        Play.Start();
        FloorManager floors = FloorManager.Instance;
        // The ball reaching each floor in turn: every size and its transition level are found.
        for (int floor = 1; floor <= 320; floor++)
        {
            // Each call puts the ball on the next floor, so FloorManager adds floors above and
            // drops the ones far below.
            GameController.Instance.SetFloor(floors.GetFloor(floor), 540f);
        }
        // At floor 320, floors reach beyond 330 and the lowest kept is 300, twenty below the ball.
        Assert.True(floors.GetMaxFloorNumber() > 330);
        Assert.Equal(300, floors.GetMinFloorNumber());
        Play.NoErrors();
    });
}
