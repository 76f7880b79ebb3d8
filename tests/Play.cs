using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives a launched game through the host's commands, inside a Fresh launch.
/// </summary>
static class Play
{
    public static readonly List<string> Errors = new List<string>();
    public static readonly List<string> Log = new List<string>();

    public static string NewSaveDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// Launches the game with its save folder, English, and a fixed random seed.
    /// </summary>
    public static void Start(string lang = "en_US.UTF-8")
    {
        Environment.SetEnvironmentVariable("SAVE_DIR", NewSaveDir());
        Launch(lang);
    }

    /// <summary>
    /// Launches with the save folder that SAVE_DIR names, as a second start of the app.
    /// </summary>
    public static void Launch(string lang = "en_US.UTF-8")
    {
        Environment.SetEnvironmentVariable("LANG", lang);
        Application.logMessageReceived += (text, stack, type) =>
        {
            Log.Add(text);
            if (type == LogType.Exception || type == LogType.Error)
            {
                Errors.Add(text);
            }
        };
        UnityEngine.Random.InitState(7);
        Program.Start();
    }

    public static string Do(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands)
        {
            Program.Execute(command, output);
        }
        return output.ToString();
    }

    /// <summary>
    /// Runs frames until the condition holds, failing after the given seconds of play.
    /// </summary>
    public static void Until(Func<bool> condition, float seconds, string what)
    {
        for (int frame = 0; !condition(); frame++)
        {
            Assert.True(frame < seconds * 60, "not within " + seconds + " s: " + what);
            EngineLoop.RunFrame();
        }
    }

    /// <summary>
    /// Taps until the score reaches the floor: a tap, then frames until the ball is back on a
    /// floor.
    /// </summary>
    public static void ClimbTo(int floor)
    {
        for (int i = 0; int.Parse(Text("CurrentScoreText")) < floor; i++)
        {
            Assert.True(i < floor * 4, "could not climb to floor " + floor);
            Do("tap", "frames 24");
        }
    }

    public static string Show()
    {
        return Program.Show();
    }

    public static T Get<T>(string name)
    {
        GameObject go = Program.Find(name);
        Assert.True(go != null, "nothing active is named " + name);
        return go.GetComponent<T>();
    }

    public static string Text(string name)
    {
        return Get<UnityEngine.UI.Text>(name).text;
    }

    /// <summary>
    /// A fall from the starting floor: breakable walls on every floor of a tower numbered from
    /// the given floor.
    /// </summary>
    public static void FallingTower(int firstFloor, int floors)
    {
        SROptions.Current.DebugStartingLevel = firstFloor;
        GameController.Instance.InitDebugGameWithLevel(string.Join("\n", Enumerable.Repeat("x,l:,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,b,:r", floors)));
    }

    public static void NoErrors()
    {
        Assert.Empty(Errors);
    }
}
