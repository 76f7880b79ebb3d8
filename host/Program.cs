/*
 * Drives the game headless from standard input. Main runs Start once and prints the first screen,
 * then passes each input line to Execute until input ends or a quit command arrives. Start
 * registers the scene builders and runs every static method marked RuntimeInitializeOnLoadMethod
 * in the GameController assembly, split around the GameScene load by load type, then runs one
 * frame. Execute hands the line to run, which offers input first to a showing ad or to a native
 * view and only then to the game, and runs a frame after most actions. Find resolves objects by
 * name or path suffix, and Show prints a text snapshot of the scene and the platform overlays.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AndroidStandIns;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does what Unity does when the app launches (the RuntimeInitializeOnLoadMethod
/// methods, then GameScene), then runs frames while the player acts, one command a line.
/// </summary>
public static class Program
{
    /// <summary>
    /// The usage line printed for an unknown command, and by Execute when a number argument is
    /// missing or cannot be parsed.
    /// </summary>
    public const string Commands =
        "tap | key NAME | click NAME[#N] | type NAME TEXT | drag DX DY | frames N | seconds S | background | foreground | dialog ok|cancel | option NAME VALUE | scene NAME | show | quit";

    /// <summary>
    /// A drag holds the pointer for DragSteps + 1 frames, at equal fractions of the move, then
    /// releases in one more frame.
    /// </summary>
    const int DragSteps = 4;

    /// <summary>
    /// Both ways out return 0. On the quit command, run has already called ApplicationQuit, so Main
    /// returns at once. When input ends, Main calls ApplicationQuit itself, so the quit hooks run
    /// once either way.
    /// </summary>
    public static int Main(string[] args)
    {
        Start();
        Console.Out.Write(Show());
        string line;
        // ReadLine returns null at end of input, which ends the loop without a quit command.
        while ((line = Console.ReadLine()) != null)
        {
            if (!Execute(line, Console.Out))
            {
                return 0;
            }
        }
        EngineLoop.ApplicationQuit();
        return 0;
    }

    /// <summary>
    /// BeforeSceneLoad methods, GameScene, the other load methods, then the first frame.
    /// </summary>
    public static void Start()
    {
        Scenes.Register();
        // Only static methods, public or not, of types in the assembly that declares
        // GameController are scanned, so instance methods carrying the attribute are never run.
        List<MethodInfo> methods = typeof(GameController).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null)
            .ToList();
        // BeforeSceneLoad methods run before GameScene exists. Every other load type runs after
        // the scene is built but before the first frame. Within each group the order is whatever
        // reflection returns.
        Func<MethodInfo, bool> beforeScene = m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType == RuntimeInitializeLoadType.BeforeSceneLoad;
        foreach (MethodInfo method in methods.Where(beforeScene))
        {
            method.Invoke(null, null);
        }
        // Scenes.Register must already have run, or no builder is known for this name.
        EngineLoop.LoadSceneNow("GameScene");
        foreach (MethodInfo method in methods.Where(m => !beforeScene(m)))
        {
            method.Invoke(null, null);
        }
        // The first frame runs so scripts have started before Main prints the first Show.
        EngineLoop.RunFrame();
    }

    /// <summary>
    /// Runs one command; false after quit.
    /// </summary>
    public static bool Execute(string line, TextWriter output)
    {
        // The scene name is taken before the command, so a load caused by it can be detected
        // afterwards.
        string scene = EngineLoop.ActiveScene;
        bool more;
        try
        {
            // Only parse failures are caught. "frames x" throws FormatException, and "drag 5"
            // throws IndexOutOfRangeException at the second number. Any other exception leaves
            // Execute and Main.
            more = run(line, output);
        }
        catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
        {
            // A number that is missing or cannot be read: as with an unknown command.
            output.WriteLine("commands: " + Commands);
            return true;
        }
        // Quit returns false, so no extra frame follows it even if the scene changed.
        if (more && EngineLoop.ActiveScene != scene)
        {
            // A loaded scene shows once its scripts have started, in its first frame.
            EngineLoop.RunFrame();
        }
        return more;
    }

    /// <summary>
    /// The line splits into at most two parts, so in "type Field hello world" the argument keeps
    /// "Field hello world" with its spaces. Command words are case-sensitive. Blank lines and lines
    /// starting with "#" are skipped, return true and run no frame.
    /// </summary>
    static bool run(string line, TextWriter output)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || parts[0].StartsWith("#"))
        {
            return true;
        }
        string argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        // Only tap, key and click are swallowed while an ad shows. Drag, type, frames and the
        // other commands still reach the game. One frame still runs.
        if (IronSource.ShowingAd != null && (parts[0] == "tap" || parts[0] == "key" || parts[0] == "click"))
        {
            // A full-screen ad is another activity over the game: the input goes to it.
            output.WriteLine("the " + IronSource.ShowingAd + " takes it");
            EngineLoop.RunFrame();
            return true;
        }
        // DispatchTouch is asked for every tap or click that no ad took. When it reports true, the
        // game gets nothing. Keys are never offered to it.
        if ((parts[0] == "tap" || parts[0] == "click") && UnityPlayer.currentActivity.DispatchTouch())
        {
            output.WriteLine("a view over the game takes the touch");
            EngineLoop.RunFrame();
            return true;
        }
        switch (parts[0])
        {
            case "tap":
                EngineLoop.Tap();
                EngineLoop.RunFrame();
                break;
            case "key":
                KeyCode key;
                // TryParse ignores case, so "key escape" and "key Escape" both name the same
                // KeyCode.
                if (!Enum.TryParse(argument, true, out key))
                {
                    output.WriteLine("no key named " + argument);
                    break;
                }
                Input.PressKey(key);
                EngineLoop.RunFrame();
                break;
            case "click":
                // The argument may carry "#N" to pick among several objects with the same name, as
                // Show numbers duplicate buttons.
                GameObject target = Find(argument);
                if (target == null)
                {
                    output.WriteLine("nothing active is named " + argument);
                    break;
                }
                EngineLoop.Click(target);
                EngineLoop.RunFrame();
                break;
            case "type":
                // The first word names the field and the rest is the text. With no text the field
                // is set to empty, and the new value takes effect in one frame.
                string[] field = argument.Split(new[] { ' ' }, 2);
                GameObject fieldObject = Find(field[0]);
                InputField input = fieldObject == null ? null : fieldObject.GetComponent<InputField>();
                if (input == null)
                {
                    output.WriteLine("no active input field is named " + field[0]);
                    break;
                }
                // "\n" in the typed line is a new line in the field.
                input.text = field.Length > 1 ? field[1].Replace("\\n", "\n") : string.Empty;
                EngineLoop.RunFrame();
                break;
            case "drag":
                string[] delta = argument.Split(' ');
                // The drag starts at the screen centre. DX and DY are pixel offsets from it,
                // parsed with the invariant culture so "1.5" reads the same everywhere.
                Vector3 start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                Vector3 move = new Vector3(float.Parse(delta[0], CultureInfo.InvariantCulture), float.Parse(delta[1], CultureInfo.InvariantCulture), 0);
                // With DragSteps 4, "drag 100 0" holds the pointer at x offsets 0, 25, 50, 75 and
                // 100 for one frame each, then releases at 100 in a sixth frame.
                for (int step = 0; step <= DragSteps; step++)
                {
                    Input.SetMouse(true, start + move * step / DragSteps);
                    EngineLoop.RunFrame();
                }
                // The release frame is needed so the game sees the pointer go up at the final
                // position.
                Input.SetMouse(false, start + move);
                EngineLoop.RunFrame();
                break;
            case "frames":
                // The count goes to RunFrames as parsed, with no range check here.
                EngineLoop.RunFrames(int.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "seconds":
                EngineLoop.RunSeconds(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "background":
                EngineLoop.ApplicationPause(true);
                break;
            case "foreground":
                EngineLoop.ApplicationPause(false);
                break;
            // "dialog ok" answers true. Any other argument, including "cancel", answers false.
            case "dialog":
                if (NativeUtilsPlugin.OpenDialog == null)
                {
                    output.WriteLine("no dialog is open");
                    break;
                }
                NativeUtilsPlugin.Answer(argument == "ok");
                break;
            case "option":
                // SROptions are set only once SRDebug has been initialized.
                if (!SRDebug.IsInitialized)
                {
                    output.WriteLine("no debug panel: only a development build (DEVELOPMENT_BUILD=1) has one");
                    break;
                }
                string[] option = argument.Split(' ');
                // GetProperty matches the public property name case-sensitively. A missing value
                // is reported the same way as an unknown name.
                PropertyInfo property = typeof(SROptions).GetProperty(option[0]);
                if (property == null || option.Length < 2)
                {
                    output.WriteLine("no option named " + option[0]);
                    break;
                }
                // The value is converted to the property's type with the invariant culture. Text
                // that cannot be converted to a number or bool throws FormatException, which
                // Execute turns into the usage line.
                property.SetValue(SROptions.Current, Convert.ChangeType(option[1], property.PropertyType, CultureInfo.InvariantCulture));
                break;
            case "scene":
                // LoadScene runs one frame here. If the active scene name then differs, Execute
                // runs one more so the new scene shows.
                UnityEngine.SceneManagement.SceneManager.LoadScene(argument);
                EngineLoop.RunFrame();
                break;
            case "show":
                output.Write(Show());
                break;
            case "quit":
                // False ends Main's loop. Main then returns without calling ApplicationQuit a
                // second time.
                EngineLoop.ApplicationQuit();
                return false;
            default:
                output.WriteLine("commands: " + Commands);
                break;
        }
        return true;
    }

    /// <summary>
    /// Builds names from the root down, joined with "/". For example ButtonSkins under TopMenu
    /// under GameCanvas gives "GameCanvas/TopMenu/ButtonSkins".
    /// </summary>
    static string path(GameObject go)
    {
        Transform parent = go.transform.parent;
        return parent == null ? go.name : path(parent.gameObject) + "/" + go.name;
    }

    /// <summary>
    /// The active object with that name, or whose path ends with it ("FloorPrefab3/UnitBase");
    /// "#N" picks the Nth of several.
    /// </summary>
    public static GameObject Find(string name)
    {
        // The index starts at 1, so a name without "#" picks the first match. The check hash > 0
        // leaves a name that begins with "#" unsplit.
        int index = 1;
        int hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index))
        {
            name = name.Substring(0, hash);
        }
        // Matches come in EngineLoop.Objects order, among active objects only. A name matches by
        // exact name, by full path, or as a path suffix after "/". For example
        // "TopMenu/ButtonSkins" matches "GameCanvas/TopMenu/ButtonSkins". An index outside
        // 1..count returns null.
        List<GameObject> matches = EngineLoop.Objects
            .Where(o => o.activeInHierarchy && (o.name == name || path(o) == name || path(o).EndsWith("/" + name)))
            .ToList();
        return index >= 1 && index <= matches.Count ? matches[index - 1] : null;
    }

    /// <summary>
    /// Looks at the object's own Image and its direct children's only, since enumerating a
    /// Transform yields its immediate children. Images without a sprite are skipped. Alpha below 1
    /// is marked, so a tab image with alpha 0 prints as "tab(dim)".
    /// </summary>
    static string images(GameObject go)
    {
        IEnumerable<Image> all = new[] { go }.Concat(go.transform.Cast<Transform>().Select(t => t.gameObject))
            .Where(o => o.activeInHierarchy)
            .Select(o => o.GetComponent<Image>())
            .Where(i => i != null && i.sprite != null);
        return string.Join(" ", all.Select(i => i.sprite.name + (i.color.a < 1f ? "(dim)" : string.Empty)));
    }

    /// <summary>
    /// Only x and y of the screen point are tested, with inclusive edges.
    /// </summary>
    static bool inView(Camera camera, Vector3 position)
    {
        Vector3 point = camera.WorldToScreenPoint(position);
        return point.x >= 0 && point.x <= Screen.width && point.y >= 0 && point.y <= Screen.height;
    }

    /// <summary>
    /// What the screen shows: the scene, the texts, the buttons, the texts and effects of the
    /// world in view, the ball and the camera, and whatever the phone puts over the game.
    /// </summary>
    public static string Show()
    {
        StringBuilder text = new StringBuilder();
        text.AppendLine("scene: " + EngineLoop.ActiveScene);
        // One snapshot of the active objects feeds every section below, so all sections describe
        // the same moment.
        List<GameObject> active = EngineLoop.Objects.Where(o => o.activeInHierarchy).ToList();
        foreach (GameObject go in active)
        {
            Text label = go.GetComponent<Text>();
            // Disabled Text components and empty strings are left out.
            if (label != null && label.enabled && label.text.Length > 0)
            {
                text.AppendLine(go.name + ": " + label.text);
            }
        }
        List<GameObject> buttons = active.Where(o => o.GetComponent<Button>() != null).ToList();
        foreach (GameObject go in buttons)
        {
            // Buttons sharing a name are numbered in object order. Three buttons named OkButton
            // print as OkButton#1, OkButton#2 and OkButton#3. A name used once gets no suffix.
            List<GameObject> same = buttons.Where(o => o.name == go.name).ToList();
            string name = same.Count > 1 ? go.name + "#" + (same.IndexOf(go) + 1) : go.name;
            string look = images(go);
            text.AppendLine("button " + name + (look.Length > 0 ? " [" + look + "]" : string.Empty)
                + (go.GetComponent<Button>().interactable ? string.Empty : " (disabled)"));
        }
        foreach (GameObject go in active)
        {
            Animation animation = go.GetComponent<Animation>();
            if (animation == null)
            {
                continue;
            }
            // Enumerating an Animation yields its states. Only enabled states are listed, and a
            // negative speed prints as backward.
            foreach (AnimationState state in animation)
            {
                if (state.enabled)
                {
                    text.AppendLine("animation " + go.name + ": " + state.name + (state.speed < 0 ? " backward" : " forward"));
                }
            }
        }
        Camera camera = Camera.main;
        // With no main camera this whole section is skipped. Otherwise only objects whose position
        // projects onto the screen are listed.
        foreach (GameObject go in active.Where(o => camera != null && inView(camera, o.transform.position)))
        {
            TextMesh mesh = go.GetComponent<TextMesh>();
            if (mesh != null && mesh.text.Length > 0)
            {
                text.AppendLine(go.name + ": " + mesh.text);
            }
            ParticleSystem effect = go.GetComponent<ParticleSystem>();
            if (effect != null && effect.isPlaying)
            {
                text.AppendLine("effect " + path(go) + " playing");
            }
        }
        // Only the first active PlayerController in object order is reported.
        PlayerController ball = active.Select(o => o.GetComponent<PlayerController>()).FirstOrDefault(p => p != null);
        if (ball != null)
        {
            text.AppendLine("ball: " + (ball.BallSprite.sprite != null ? ball.BallSprite.sprite.name + " " : string.Empty) + ball.transform.position);
        }
        if (camera != null)
        {
            text.AppendLine("camera: " + camera.transform.position + " background " + camera.backgroundColor);
        }
        // Only visible content views count. A banner prints only once loaded, and a banner without
        // LayoutParams counts as top. Bottom is tested before top, and a gravity with neither full
        // flag set prints as center.
        foreach (View view in UnityPlayer.currentActivity.ContentViews.Where(v => v.Visibility == View.VISIBLE))
        {
            if (view is IronSourceBannerLayout banner)
            {
                if (banner.Loaded)
                {
                    int gravity = banner.LayoutParams == null ? Gravity.TOP : banner.LayoutParams.Gravity;
                    text.AppendLine("banner ad: " + ((gravity & Gravity.BOTTOM) == Gravity.BOTTOM ? "bottom" : (gravity & Gravity.TOP) == Gravity.TOP ? "top" : "center"));
                }
            }
            else if (view is FrameLayout overlay)
            {
                // Any other FrameLayout prints the text of its direct TextView children, in child
                // order.
                text.AppendLine("overlay: " + string.Join(" ", overlay.Children.OfType<TextView>().Select(t => t.Text)));
            }
        }
        if (IronSource.ShowingAd != null)
        {
            // The remaining ad time is clamped at zero and printed with one decimal in the
            // invariant culture.
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "ad: {0} playing, {1:F1} s left",
                IronSource.ShowingAd, Math.Max(0f, IronSource.ShowingUntil - Time.realtimeSinceStartup)));
        }
        NativeUtilsPlugin.Dialog dialog = NativeUtilsPlugin.OpenDialog;
        if (dialog != null)
        {
            // The cancel button is printed only when the dialog has one.
            text.AppendLine("dialog: " + dialog.Title + " - " + dialog.Text + " [" + dialog.OkButton + "]"
                + (dialog.CancelButton != null ? " [" + dialog.CancelButton + "]" : string.Empty));
        }
        if (GUIUtility.systemCopyBuffer.Length > 0)
        {
            // New lines are shown as " / " so the clipboard fits on one output line.
            text.AppendLine("clipboard: " + GUIUtility.systemCopyBuffer.Replace("\n", " / "));
        }
        return text.ToString();
    }
}
