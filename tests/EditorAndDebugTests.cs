/*
 * Drives the level editor and debug mode with host commands, then checks the scene, the log, the
 * copy buffer and the choices that are saved. Each test body runs in its own Fresh launch, so
 * every static starts anew. Values that must outlast a relaunch, such as the save folder and the
 * development build flag, are set as environment variables outside the runs.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The level editor and debug mode.
/// </summary>
public class EditorAndDebugTests
{
    [Fact]
    public void TheEditorLoadsLevelsChangesUnitsCopiesTextAndPans() => Fresh.Run(() =>
    {
        Play.Start();
        Play.Do("scene LevelEditorScene", "click LoadPremadeButton");
        Assert.Contains("button premade_01", Play.Show());
        Play.Do("click premade_02");
        Assert.Equal(6, GameObject.FindGameObjectsWithTag("FloorPrefab").Length);

        Play.Do("click FloorPrefab0/UnitBase#2");
        Assert.Contains("button SelectRightWallButton [editor_wall_right]", Play.Show());
        Play.Do("click SelectRightWallButton");
        GameObject changed = Program.Find("FloorPrefab0/UnitRightWall");
        Assert.Equal("editor_wall_right", changed.GetComponent<SpriteRenderer>().sprite.name);
        // The edit is logged as the edited floor's text, in which a right wall now follows l,b.
        Assert.Contains(Play.Log, l => l.EndsWith("x,x,x,x,l,b,r,b,b,b,b,b,b,b,b,r\n"));

        // An empty level is an error in the script: it is logged, nothing loads and play goes on.
        Play.Do("click LoadTextButton", "click LoadButton");
        // Assert.Single requires exactly one logged error. Clearing it keeps the later NoErrors
        // checks meaningful.
        Assert.Contains("ArgumentOutOfRange", Assert.Single(Play.Errors));
        Play.Errors.Clear();
        Assert.Empty(GameObject.FindGameObjectsWithTag("FloorPrefab"));

        // A floor of walls alone, or of no units, has no platform but loads.
        Play.Do("click LoadTextButton", "type LevelInputField l,r\\nx,x,x", "click LoadButton");
        Play.NoErrors();
        // Two text lines give two floors, even though neither line holds a base.
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("FloorPrefab").Length);

        Play.Do("click LoadTextButton", "type LevelInputField x,l,b,b,r\\nx,l,b,b,b,r", "click LoadButton", "click CopyButton");
        // Copying gives the loaded floors back as text, one newline-terminated line per floor, in
        // the order they were typed.
        Assert.Equal("x,l,b,b,r\nx,l,b,b,b,r\n", GUIUtility.systemCopyBuffer);

        Transform camera = Camera.main.transform;
        Play.Do("drag -100 -200");
        // The camera moves against the drag, from the reset position (540, 960) by +100 and +200
        // to (640, 1160), and z stays at -10.
        Assert.Equal(new Vector3(640, 1160, -10), camera.position);
        // A command whose numbers cannot be read is answered like an unknown one.
        Assert.Equal("commands: " + Program.Commands + Environment.NewLine, Play.Do("drag 100"));
        Play.Do("click ResetCameraButton");
        Assert.Equal(new Vector3(540, 960, -10), camera.position);
        Play.NoErrors();
    });

    [Fact]
    public void DebugModeCyclesTheDebugLevelsAndRemembersTheNextOne()
    {
        // SAVE_DIR is set once, outside both runs, so the second launch reads the save the first
        // one wrote.
        Environment.SetEnvironmentVariable("SAVE_DIR", Play.NewSaveDir());
        Fresh.Run(() =>
        {
            Play.Launch();
            Play.Do("click DebugModeButton");
            Assert.Equal("debug_01_powerup", Play.Text("DebugLevelText"));
            Play.Do("click DebugPreviousButton");
            // Going back from the first debug level wraps round to the last one.
            Assert.Equal("debug_07_fall_from_20", Play.Text("DebugLevelText"));
            Play.Do("click DebugNextButton", "click DebugNextButton");
            // Two steps forward from debug_07 wrap to debug_01 and then reach debug_02.
            Assert.Equal("debug_02_gondola", Play.Text("DebugLevelText"));
            Assert.Contains("GondolaLeft", string.Join(",", GameObject.FindGameObjectsWithTag("Unit").Select(u => u.name)));
        });
        Fresh.Run(() =>
        {
            Play.Launch();
            Play.Do("click DebugModeButton");
            // The relaunch opens on the level last shown, not on the first.
            Assert.Equal("debug_02_gondola", Play.Text("DebugLevelText"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void ADebugLevelReturnsTheFloorsItReplacesSoNoPooledUnitDies() => Fresh.Run(() =>
    {
        Play.Start();
        string plain = "x,l,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,r";
        // tower puts its first string on the top line and fills the rest with plain floors,
        // because the level text lists the bottom floor last.
        Func<string, int, string> tower = (first, floors) => string.Join("\n", new[] { first }.Concat(Enumerable.Repeat(plain, floors - 1)));
        // A wall and base piece returns its parts to the pools; the restart's level takes the
        // pieces again, and a debug level then replaces those floors.
        GameController.Instance.InitDebugGameWithLevel(tower("x,l_,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,_r", 60));
        Play.Do("key R");
        GameController.Instance.InitDebugGameWithLevel(tower(plain, 12));
        Play.Do("frames 1");
        GameController.Instance.InitDebugGameWithLevel(tower(plain, 90));
        // With 90 floors the highest floor number is 89, one below the count.
        Assert.Equal(89, FloorManager.Instance.GetMaxFloorNumber());
        Play.NoErrors();
    });

    [Fact]
    public void TheDebugPanelsStartingLevelNumbersTheFirstFloorFromThere()
    {
        Fresh.Run(() =>
        {
            Play.Start();
            // Without a development build the option command is refused with a note that there is
            // no debug panel.
            Assert.Contains("no debug panel", Play.Do("option DebugStartingLevel 40"));
        });
        Environment.SetEnvironmentVariable("DEVELOPMENT_BUILD", "1");
        try
        {
            Fresh.Run(() =>
            {
                Play.Start();
                // Key R restarts the game, so the starting level of 40 takes effect: the bottom
                // floor becomes number 40 and the score already reads 40.
                Play.Do("option DebugStartingLevel 40", "key R");
                Assert.Equal(40, FloorManager.Instance.GetMinFloorNumber());
                Assert.Equal("40", Play.Text("CurrentScoreText"));
                Play.NoErrors();
            });
        }
        finally
        {
            // Environment variables are shared by the whole process. Clearing the flag in finally
            // keeps it out of later launches even when an assertion fails.
            Environment.SetEnvironmentVariable("DEVELOPMENT_BUILD", null);
        }
    }
}
