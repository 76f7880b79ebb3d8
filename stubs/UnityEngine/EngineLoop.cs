// Stand-in for the Unity player loop. A host drives it: it loads scenes through builders the host
// registers, runs simulated frames of 1/60 s (FixedUpdate every 0.02 s of scaled time), sends the
// MonoBehaviour messages, runs coroutines and animations, and destroys objects at the end of a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<Scheduled> scheduled = new List<Scheduled>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static int loadingScene;
        static string requestedScene;
        static float fixedAccumulator;
        static GameObject clickTarget;

        class Scheduled
        {
            public Action Action;
            public int Frame;
            public float Time;
        }

        public static string ActiveScene { get; private set; }

        public static bool Paused { get; private set; }

        /// <summary>
        /// True while another activity (a full-screen ad) covers the game.
        /// </summary>
        public static bool Covered { get; private set; }

        public static int FrameCount { get; private set; }

        public static IEnumerable<GameObject> Objects
        {
            get { return objects; }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        public static void RegisterScene(string name, Action builder)
        {
            sceneBuilders[name] = builder;
        }

        internal static void RequestScene(string name)
        {
            requestedScene = name;
        }

        /// <summary>
        /// Destroys what is not kept across loads, builds the scene, then wakes its objects.
        /// </summary>
        public static void LoadSceneNow(string name)
        {
            Action builder;
            if (!sceneBuilders.TryGetValue(name, out builder))
            {
                throw new ArgumentException("No scene named " + name);
            }
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToList())
            {
                destroyNow(go);
            }
            int first = objects.Count;
            loadingScene++;
            try
            {
                builder();
            }
            finally
            {
                loadingScene--;
            }
            ActiveScene = name;
            foreach (GameObject go in objects.Skip(first).ToList())
            {
                if (!go.isDestroyed && go.activeInHierarchy)
                {
                    wake(go);
                }
            }
            processDestroys();
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null)
            {
                return;
            }
            behaviours.Add(b);
            if (loadingScene == 0 && b.gameObject.activeInHierarchy)
            {
                wakeBehaviour(b);
            }
        }

        internal static void Adopt(Component c)
        {
            if (c is Behaviour b)
            {
                behaviours.Add(b);
            }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (loadingScene > 0)
            {
                return;
            }
            if (nowActive)
            {
                wakeTree(go);
            }
            else
            {
                sleepTree(go);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (loadingScene > 0 || !b.awoken || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled)
            {
                deliverEnable(b);
            }
            else
            {
                deliverDisable(b);
            }
        }

        static void wakeTree(GameObject go)
        {
            if (go.isDestroyed || !go.activeInHierarchy)
            {
                return;
            }
            wake(go);
            foreach (Transform child in go.transform.children.ToList())
            {
                wakeTree(child.gameObject);
            }
        }

        static void wake(GameObject go)
        {
            foreach (Component c in go.LiveComponents())
            {
                if (c is Behaviour b && go.activeInHierarchy)
                {
                    wakeBehaviour(b);
                }
                else if (c is ParticleSystem particles && go.activeInHierarchy)
                {
                    particles.Awaken();
                }
            }
        }

        static void wakeBehaviour(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                send(b, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy && !b.isDestroyed)
            {
                deliverEnable(b);
            }
        }

        static void deliverEnable(Behaviour b)
        {
            if (b.enableDelivered)
            {
                return;
            }
            b.enableDelivered = true;
            b.EngineEnabled(true);
            send(b, "OnEnable");
        }

        static void deliverDisable(Behaviour b)
        {
            if (!b.enableDelivered)
            {
                return;
            }
            b.enableDelivered = false;
            b.EngineEnabled(false);
            send(b, "OnDisable");
            if (b is MonoBehaviour m && !m.gameObject.activeInHierarchy)
            {
                // Unity stops an object's coroutines when the object is deactivated.
                foreach (Coroutine routine in m.coroutines)
                {
                    routine.stopped = true;
                }
            }
        }

        static void sleepTree(GameObject go)
        {
            foreach (Component c in go.LiveComponents())
            {
                if (c is Behaviour b)
                {
                    deliverDisable(b);
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    sleepTree(child.gameObject);
                }
            }
        }

        // ---- destruction ----

        internal static void MarkForDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        static bool markedForDestroy(Behaviour b)
        {
            return pendingDestroy.Contains(b) || pendingDestroy.Contains(b.gameObject);
        }

        static void processDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (obj.isDestroyed)
                {
                    continue;
                }
                if (obj is GameObject go)
                {
                    destroyNow(go);
                }
                else if (obj is Component c && !(c is Transform))
                {
                    destroyComponent(c);
                }
                else
                {
                    obj.isDestroyed = true;
                }
            }
        }

        static void destroyNow(GameObject go)
        {
            if (go.isDestroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                destroyNow(child.gameObject);
            }
            foreach (Component c in go.LiveComponents())
            {
                if (!(c is Transform))
                {
                    destroyComponent(c);
                }
            }
            go.transform.SetParent(null, false);
            go.transform.isDestroyed = true;
            go.isDestroyed = true;
            objects.Remove(go);
        }

        static void destroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                deliverDisable(b);
                if (b.awoken)
                {
                    send(b, "OnDestroy");
                }
                if (b is MonoBehaviour m)
                {
                    foreach (Coroutine routine in m.coroutines)
                    {
                        routine.stopped = true;
                    }
                }
                behaviours.Remove(b);
            }
            c.isDestroyed = true;
            c.gameObject.components.Remove(c);
        }

        // ---- messages ----

        static MethodInfo findMessage(Type type, string message)
        {
            MethodInfo method;
            if (messageCache.TryGetValue((type, message), out method))
            {
                return method;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                if (method != null)
                {
                    break;
                }
            }
            messageCache[(type, message)] = method;
            return method;
        }

        static void send(Behaviour b, string message, params object[] args)
        {
            if (!(b is MonoBehaviour))
            {
                return;
            }
            MethodInfo method = findMessage(b.GetType(), message);
            if (method == null)
            {
                return;
            }
            object[] callArgs = method.GetParameters().Length == 0 ? null : args;
            try
            {
                object result = method.Invoke(b, callArgs);
                if (result is IEnumerator routine)
                {
                    ((MonoBehaviour)b).StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>
        /// Calls a method by name on every script of the object, as SendMessage and animation
        /// events do.
        /// </summary>
        internal static void SendToObject(GameObject go, string message)
        {
            foreach (Component c in go.LiveComponents())
            {
                if (c is Behaviour b)
                {
                    send(b, message);
                }
            }
        }

        static void ensureStarted(Behaviour b)
        {
            if (!b.started)
            {
                b.started = true;
                send(b, "Start");
            }
        }

        static IEnumerable<Behaviour> running()
        {
            return behaviours.ToList().Where(b => !b.isDestroyed && b.awoken && b.isActiveAndEnabled && !markedForDestroy(b));
        }

        static void startPass()
        {
            foreach (Behaviour b in running())
            {
                if (!b.isDestroyed && b.isActiveAndEnabled)
                {
                    ensureStarted(b);
                }
            }
        }

        static void phase(string message)
        {
            foreach (Behaviour b in running())
            {
                if (!b.isDestroyed && b.isActiveAndEnabled && findMessage(b.GetType(), message) != null)
                {
                    ensureStarted(b);
                    if (!b.isDestroyed && b.isActiveAndEnabled)
                    {
                        send(b, message);
                    }
                }
            }
        }

        // ---- frames ----

        /// <summary>
        /// One frame of 1/60 s of unscaled time. The app in background runs no frames; while
        /// another activity covers it, only that activity's clock (the scheduled actions) runs.
        /// </summary>
        public static void RunFrame()
        {
            if (Paused && !Covered)
            {
                return;
            }
            FrameCount++;
            Time.unscaledDeltaTime = FrameTime;
            // realtimeSinceStartup grows by exactly FrameTime each frame, so it tracks simulated
            // frames. Unity reads the device clock, so here time the host spends between RunFrame
            // calls is never counted.
            Time.realtimeSinceStartup += FrameTime;
            runScheduled();
            if (Covered)
            {
                return;
            }

            fixedAccumulator += FrameTime * Time.timeScale;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                startPass();
                // Time.time is not advanced during these fixed steps, so FixedUpdate sees the
                // previous frame's time. In Unity, Time.time read inside FixedUpdate returns
                // Time.fixedTime instead.
                phase("FixedUpdate");
            }

            Time.deltaTime = FrameTime * Time.timeScale;
            // Here smoothDeltaTime is a plain copy of deltaTime. Unity's smoothDeltaTime is
            // smoothed over recent frames, so it differs when frame times vary.
            Time.smoothDeltaTime = Time.deltaTime;
            Time.time += Time.deltaTime;

            startPass();
            deliverClick();
            phase("Update");
            runCoroutines(false);
            Animation.AdvanceAll(Time.deltaTime);
            startPass();
            phase("LateUpdate");
            if (FrameCount == 1)
            {
                RemoteSettings.FetchCompleted();
            }
            runCoroutines(true);
            processDestroys();

            Input.EndFrame();
            EventSystems.EventSystem.pointerOverUI = false;
            if (requestedScene != null)
            {
                string scene = requestedScene;
                requestedScene = null;
                LoadSceneNow(scene);
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / FrameTime - 1e-4));
        }

        /// <summary>
        /// Runs the action at the start of a later frame, no sooner than the delay in unscaled
        /// seconds.
        /// </summary>
        internal static void Schedule(Action action, float delaySeconds = 0f)
        {
            scheduled.Add(new Scheduled { Action = action, Frame = FrameCount + 1, Time = Time.realtimeSinceStartup + delaySeconds });
        }

        static void runScheduled()
        {
            List<Scheduled> due = scheduled.Where(s => s.Frame <= FrameCount && s.Time <= Time.realtimeSinceStartup + 1e-4f).ToList();
            foreach (Scheduled s in due)
            {
                scheduled.Remove(s);
                try
                {
                    s.Action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // ---- input from the host ----

        /// <summary>
        /// A finger touches the screen centre this frame. A full-screen UI element there takes
        /// the touch, and a button among them is clicked.
        /// </summary>
        public static void Tap()
        {
            GameObject topmost = objects.Where(o => o.activeInHierarchy && coversScreen(o)).LastOrDefault();
            if (topmost != null)
            {
                clickTarget = topmost;
            }
            Input.Press(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        }

        static bool coversScreen(GameObject go)
        {
            RectTransform rect = go.transform as RectTransform;
            return rect != null && rect.anchorMin == Vector2.zero && rect.anchorMax == new Vector2(1, 1)
                && (go.GetComponent<UI.Button>() != null || go.GetComponent<UI.Image>() != null);
        }

        /// <summary>
        /// A finger on the object this frame: a Button is clicked, anything else gets OnMouseDown.
        /// </summary>
        public static void Click(GameObject target)
        {
            clickTarget = target;
            Input.Press(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        }

        static void deliverClick()
        {
            GameObject target = clickTarget;
            clickTarget = null;
            if (target == null || target.isDestroyed || !target.activeInHierarchy)
            {
                return;
            }
            if (target.transform is RectTransform)
            {
                EventSystems.EventSystem.pointerOverUI = true;
                UI.Button button = target.GetComponent<UI.Button>();
                if (button != null && button.isActiveAndEnabled && button.interactable)
                {
                    try
                    {
                        button.onClick.Invoke();
                    }
                    catch (Exception e)
                    {
                        // As Unity's event system does, the error is logged and the frame goes on.
                        Debug.LogException(e);
                    }
                }
            }
            else
            {
                SendToObject(target, "OnMouseDown");
            }
        }

        /// <summary>
        /// The phone sending the app to background (true) or back (false).
        /// </summary>
        public static void ApplicationPause(bool paused)
        {
            Paused = paused;
            foreach (Behaviour b in behaviours.ToList().Where(x => !x.isDestroyed && x.awoken && x.isActiveAndEnabled))
            {
                send(b, "OnApplicationPause", paused);
            }
            processDestroys();
        }

        /// <summary>
        /// Another activity opens over the game (true) or closes (false): the app pauses and
        /// resumes as it does for the background.
        /// </summary>
        public static void Cover(bool covered)
        {
            Covered = covered;
            ApplicationPause(covered);
        }

        public static void ApplicationQuit()
        {
            foreach (Behaviour b in behaviours.ToList().Where(x => !x.isDestroyed && x.awoken && x.isActiveAndEnabled))
            {
                send(b, "OnApplicationQuit");
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // The routine is started and stepped even when the owner's object is inactive. Unity
            // logs an error and starts nothing for a coroutine on an inactive object.
            Coroutine c = new Coroutine(owner, routine);
            owner.coroutines.Add(c);
            step(c);
            return c;
        }

        static void step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    finish(c);
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                finish(c);
                return;
            }
            c.wait = c.routine.Current;
            c.waitStart = Time.time;
            if (c.wait is IEnumerator nested && !(c.wait is CustomYieldInstruction))
            {
                c.wait = StartCoroutine(c.owner, nested);
            }
        }

        static void finish(Coroutine c)
        {
            c.done = true;
            c.owner.coroutines.Remove(c);
        }

        static void runCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour m in behaviours.OfType<MonoBehaviour>().Where(x => x.coroutines.Count > 0).ToList())
            {
                foreach (Coroutine c in m.coroutines.ToList())
                {
                    if (c.stopped || m.isDestroyed)
                    {
                        finish(c);
                    }
                    else if (c.ready(endOfFrame))
                    {
                        step(c);
                    }
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object wait;
        internal float waitStart;
        internal bool stopped;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (wait is WaitForSeconds seconds)
            {
                return Time.time - waitStart >= seconds.seconds - 1e-5f;
            }
            if (wait is CustomYieldInstruction custom)
            {
                return !custom.keepWaiting;
            }
            if (wait is Coroutine nested)
            {
                return nested.done || nested.stopped;
            }
            return true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < until - 1e-5f; }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = EngineLoop.FrameTime;
        public static float unscaledDeltaTime { get; internal set; } = EngineLoop.FrameTime;
        public static float smoothDeltaTime { get; internal set; } = EngineLoop.FrameTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>
    /// This Touch carries only position and phase. Unity's Touch also has fingerId, deltaPosition,
    /// tapCount and other members, which cannot be read from this stub.
    /// </summary>
    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// What the host pressed this frame. A touch also presses mouse button 0, which is released
    /// the next frame, as Unity simulates the mouse from touches.
    /// </summary>
    public static class Input
    {
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool mouseDown;
        static bool mouseUp;
        static bool mouseHeld;
        static bool releaseNextFrame;

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount
        {
            get { return touchList.Count; }
        }

        public static Touch[] touches
        {
            get { return touchList.ToArray(); }
        }

        public static bool anyKeyDown
        {
            get { return keysDown.Count > 0 || mouseDown; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        /// <summary>
        /// Only button 0 is ever reported, here and in GetMouseButtonUp. Unity also reports the
        /// right and middle buttons (1 and 2) from a real mouse.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        internal static void Press(Vector3 position)
        {
            touchList.Add(new Touch { position = position, phase = TouchPhase.Began });
            mousePosition = position;
            mouseDown = true;
            mouseHeld = true;
            releaseNextFrame = true;
        }

        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        /// <summary>
        /// Mouse button 0 held (or released) at a position, for drags.
        /// </summary>
        public static void SetMouse(bool held, Vector3 position)
        {
            mousePosition = position;
            if (held && !mouseHeld)
            {
                mouseDown = true;
                mouseUp = false;
            }
            if (!held && mouseHeld)
            {
                mouseUp = true;
            }
            mouseHeld = held;
            releaseNextFrame = false;
        }

        internal static void EndFrame()
        {
            // A touch lasts one frame and is dropped without ever reaching the Ended phase. In
            // Unity the same finger is reported again with Ended when it lifts.
            touchList.Clear();
            keysDown.Clear();
            mouseDown = false;
            mouseUp = false;
            if (releaseNextFrame)
            {
                releaseNextFrame = false;
                mouseHeld = false;
                mouseUp = true;
            }
        }
    }

    /// <summary>
    /// Members are numbered in sequence from zero, so casting between KeyCode and int gives
    /// different numbers from Unity, whose values follow character codes. Only the names match, and
    /// most of Unity's keys are absent.
    /// </summary>
    public enum KeyCode
    {
        None,
        Backspace,
        Tab,
        Return,
        Escape,
        Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow
    }
}
