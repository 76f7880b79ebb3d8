/*
 * Tests for the skins screen and the unlock flow, driven through Play commands in a fresh game and
 * checked against the screen text, GameData and the log. The first two tests go through the user
 * interface. The other three call the unlocks helper, which runs UnlockManager.CheckAchievements
 * directly and dismisses the congratulation it raises. The threshold tests swap in one-item lists
 * so that a single test item is the only thing left to unlock, then set each GameData counter just
 * below its minimum in turn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The skins screen and unlocks, with the unlock thresholds.
/// </summary>
public class SkinsAndUnlockTests
{
    [Fact]
    public void TheSkinsScreenSelectsUnlockedSkinsAndExplainsLockedOnes() => Fresh.Run(() =>
    {
        Play.Start();
        // Unlocks are added straight to GameData before the screen opens, so ball_03 shows as
        // selectable while ball_02 stays locked.
        UnlockManager.Instance.gameData.UnlockedIds.Add("ball_03");
        UnlockManager.Instance.gameData.UnlockedIds.Add("background_02");
        // The NEW flag is set here so the test can see that opening the skins screen clears it.
        SettingsModel.Instance.NewSkins.Value = true;

        Play.Do("click ButtonSkins");
        string screen = Play.Show();
        Assert.Contains("scene: SkinsScene", screen);
        Assert.Contains("button BallSkin(Clone)#1 [tile ball_01 skin_active]", screen);
        // A locked skin is drawn dimmed and carries no skin state marker, unlike the active and
        // unlocked tiles.
        Assert.Contains("button BallSkin(Clone)#2 [tile ball_02(dim)]", screen);
        Assert.Contains("button BallSkin(Clone)#3 [tile ball_03 skin_unlocked]", screen);
        Assert.DoesNotContain("BackgroundSkin", screen);
        Assert.False(SettingsModel.Instance.NewSkins.Value);

        Play.Do("click BallSkin(Clone)#2");
        // Clicking a locked tile shows its unlock condition instead of selecting it.
        Assert.Contains("UnlockCondition: Fall before floor 20 3 times", Play.Show());
        Play.Do("click OkButton", "click BallSkin(Clone)#3");
        Assert.Contains("button BallSkin(Clone)#3 [tile ball_03 skin_active]", Play.Show());
        // Selecting ball_03 moves the active marker, and ball_01 falls back to plain unlocked.
        Assert.Contains("button BallSkin(Clone)#1 [tile ball_01 skin_unlocked]", Play.Show());

        Play.Do("click BackgroundTab");
        Assert.DoesNotContain("BallSkin", Play.Show());
        Play.Do("click BackgroundSkin(Clone)#2", "click BackButton");

        Assert.Contains("scene: GameScene", Play.Show());
        Assert.Contains("ball: ball_03", Play.Show());
        // Tile #2 on the background tab is index 1 of Backgrounds, because tile numbers start at 1
        // and the list starts at 0.
        Background background = UnlockManager.Instance.BackgroundList.Backgrounds[1];
        Assert.Equal(background.BackgroundColor, Camera.main.backgroundColor);
        // The chosen background tints the camera and every object tagged Unit.
        Assert.All(GameObject.FindGameObjectsWithTag("Unit"), u => Assert.Equal(background.SpriteColor, u.GetComponent<SpriteRenderer>().color));
        Assert.Contains(Play.Log, l => l.Contains("event day_000 / change_ball_skin / ball_03 / 0"));
        Assert.Contains(Play.Log, l => l.Contains("event day_000 / change_wall_skin / background_02 / 0"));
        Play.NoErrors();
    });

    [Fact]
    public void GamesUnlockSkinsOneCongratulationAtATimeWhilePlayWaits() => Fresh.Run(() =>
    {
        Play.Start();
        UnlockManager.Instance.RemoveAds();
        GameData data = UnlockManager.Instance.gameData;
        data.PlayCount = 2;
        // A GameOverBefore20Count of 3 meets ball_02's condition shown on the skins screen,
        // falling before floor 20 three times, so ball_02 is the first unlock.
        data.GameOverBefore20Count = 3;
        Play.FallingTower(20, 2);
        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER, 10, "game over");
        Play.Do("tap");

        Assert.Contains("UnlockSubtitle: New ball unlocked", Play.Show());
        Assert.Contains("NewSkins: NEW", Play.Show());
        // While the first congratulation is showing, only its id has been added; the later unlocks
        // wait their turn.
        Assert.Equal(new[] { "ball_01", "background_01", "ball_02" }, data.UnlockedIds);
        // The ball's position is saved to show that play stands still behind the congratulation.
        Vector3 waiting = Play.Get<PlayerController>("Ball").transform.position;
        Play.Do("seconds 1");
        Assert.Equal(waiting, Play.Get<PlayerController>("Ball").transform.position);

        // Two frames give the next congratulation time to come up after OK, and each one adds its
        // id as it appears.
        Play.Do("click OkButton", "frames 2");
        Assert.Contains("UnlockSubtitle: New ball unlocked", Play.Show());
        Assert.Contains("ball_03", data.UnlockedIds);
        Play.Do("click OkButton", "frames 2");
        Assert.Contains("UnlockSubtitle: New background unlocked", Play.Show());
        Play.Do("click OkButton", "frames 2");
        Assert.DoesNotContain("UnlockTitle", Play.Show());
        // UnlockedIds keeps unlock order, ending with ball_03 and background_05 after three
        // congratulations.
        Assert.Equal(new[] { "ball_01", "background_01", "ball_02", "ball_03", "background_05" }, data.UnlockedIds);
        Play.Do("seconds 1");
        // Play goes on only once the last congratulation is dismissed, and the NEW badge stays
        // until the skins screen is opened.
        Assert.NotEqual(waiting, Play.Get<PlayerController>("Ball").transform.position);
        Assert.Contains("NewSkins: NEW", Play.Show());
        Play.NoErrors();
    });

    /// <summary>
    /// Runs an achievement check and reports whether candidate's id ended up in UnlockedIds. When
    /// it did, a congratulation is showing, so the helper clicks OK and expects the completion
    /// callback to have run by then. When it did not, nothing is clicked and the callback is not
    /// checked. The count passed to the callback is ignored.
    /// </summary>
    static bool unlocks(IUnlockable candidate)
    {
        bool finished = false;
        UnlockManager.Instance.CheckAchievements(count => finished = true);
        bool unlocked = UnlockManager.Instance.gameData.UnlockedIds.Contains(candidate.GetId());
        if (unlocked)
        {
            Play.Do("click OkButton");
            Assert.True(finished);
        }
        return unlocked;
    }

    [Fact]
    public void TheLoginBallUnlocksOnTheSecondDayInARow() => Fresh.Run(() =>
    {
        Play.Start();
        Ball ball = UnlockManager.Instance.BallList.Balls.Single(b => b.Id == "ball_06");
        Assert.Equal("Play again the next day", ball.GetUnlockText());
        // A continuous-login count of 1 is enough for ball_06.
        UnlockManager.Instance.gameData.ContinuousLoginCount = 1;
        Assert.True(unlocks(ball));
        Play.NoErrors();
    });

    [Fact]
    public void ABallUnlocksOnlyWhenAllFiveThresholdsAreMet() => Fresh.Run(() =>
    {
        Play.Start();
        GameData data = UnlockManager.Instance.gameData;
        Ball ball = ScriptableObject.CreateInstance<Ball>();
        ball.Id = "ball_test";
        // The requirement key picks the unlock text, filled with MinimumPlayCount, as the closing
        // assertion "Play 2 times" shows.
        ball.UnlockRequirements = "unlock_play_x_times";
        ball.MinimumPlayCount = ball.MinimumScoreCount = ball.MinimumContinueCount = ball.MinimumContinuousLoginCount = ball.MinimumGameOverBefore20Count = 2;
        UnlockManager.Instance.BallList = ScriptableObject.CreateInstance<UnlockableBallList>();
        UnlockManager.Instance.BallList.Balls = new List<Ball> { ball };
        // The backgrounds are cut to the first one, which a fresh game already has unlocked, so
        // the test ball is the only item left to unlock.
        UnlockManager.Instance.BackgroundList.Backgrounds = UnlockManager.Instance.BackgroundList.Backgrounds.Take(1).ToList();

        // Each setter writes one of the five counters compared against the ball's minimums;
        // HighScore is the one checked against MinimumScoreCount.
        System.Action<int>[] counters =
        {
            v => data.PlayCount = v, v => data.HighScore = v, v => data.ContinueCount = v,
            v => data.ContinuousLoginCount = v, v => data.GameOverBefore20Count = v,
        };
        // There are five cases, each with every counter at 2 and then one lowered to 1. For
        // example, the first case has PlayCount 1 and the other four at 2, and the ball must stay
        // locked.
        foreach (System.Action<int> counter in counters)
        {
            foreach (System.Action<int> each in counters)
            {
                each(2);
            }
            counter(1);
            Assert.False(unlocks(ball));
        }
        // With every counter back at 2, each minimum is met exactly, so equality is enough to
        // unlock.
        foreach (System.Action<int> each in counters)
        {
            each(2);
        }
        Assert.True(unlocks(ball));
        Assert.Equal("Play 2 times", ball.GetUnlockText());
        Play.NoErrors();
    });

    [Fact]
    public void ABackgroundUnlocksOnlyWhenAllFourThresholdsAreMet() => Fresh.Run(() =>
    {
        Play.Start();
        GameData data = UnlockManager.Instance.gameData;
        Background background = ScriptableObject.CreateInstance<Background>();
        background.Id = "background_test";
        background.UnlockRequirements = "unlock_fall_x_times";
        background.MinimumSmallJumpCount = 3;
        background.MinimumPlayCount = 2;
        background.MinimumBigFallCount = 4;
        background.MinimumPowerupJumpCount = 1;
        // The ball list is cut to its first ball so the test background is the only item left to
        // unlock.
        UnlockManager.Instance.BallList.Balls = UnlockManager.Instance.BallList.Balls.Take(1).ToList();
        UnlockManager.Instance.BackgroundList = ScriptableObject.CreateInstance<UnlockableBackgroundList>();
        UnlockManager.Instance.BackgroundList.Backgrounds = new List<Background> { background };

        System.Action[] shortOne =
        {
            () => data.SmallJumpCount = 2, () => data.PlayCount = 1, () => data.BigFallCount = 3, () => data.PowerupJumpCount = 0,
        };
        // Each case resets all four counters to their minimums and then lowers one by a step, so
        // exactly one threshold is missed.
        foreach (System.Action shortCounter in shortOne)
        {
            data.SmallJumpCount = 3;
            data.PlayCount = 2;
            data.BigFallCount = 4;
            data.PowerupJumpCount = 1;
            shortCounter();
            Assert.False(unlocks(background));
        }
        // The last case left PowerupJumpCount at 0, and restoring it to 1 meets all four minimums.
        data.PowerupJumpCount = 1;
        Assert.True(unlocks(background));
        // The fall requirement key takes its number from MinimumBigFallCount, here 4.
        Assert.Equal("Fall down floors 4 times", background.GetUnlockText());
        Play.NoErrors();
    });
}
