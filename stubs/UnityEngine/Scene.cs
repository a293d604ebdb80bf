// Stand-in for the Unity engine: scenes (UnityEngine.SceneManagement), coroutine yield types, Time, Input,
// and EngineDriver, the stand-in-only frame driver that the start, the player and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal object wait;
        internal int frame;
        internal float until;
    }
    // A wait is measured from the moment it is yielded, so one instance can be yielded again and again.
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Unity's CustomYieldInstruction implements IEnumerator. This one does not, so it can only be
    /// yielded from a coroutine and cannot be passed to StartCoroutine.
    /// </summary>
    public abstract class CustomYieldInstruction { public abstract bool keepWaiting { get; } }
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public virtual bool isDone => done;
    }

    public static class Time
    {
        internal static float levelLoad;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float timeSinceLevelLoad => time - levelLoad;
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        internal static bool down, up;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 is tracked. Asking about any other button always gives false here, while
        /// Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    // Stand-in only: runs frames and feeds input, in place of the engine's player loop.
    public static class EngineDriver
    {
        public static Action<string> Output;
        public static bool QuitRequested { get; internal set; }
        internal static void Write(string line) => Output?.Invoke(line);

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var g in Engine.all.ToArray())
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour m && !m.destroyed) yield return m;
        }
        internal static void SendAll(string msg, params object[] args)
        {
            foreach (var m in Behaviours()) if (m.live) Engine.Send(m, msg, args);
        }

        // Destroys every object (kept ones too) and clears time, input and coroutines; scenes stay registered.
        public static void Reset()
        {
            foreach (var g in Engine.all.ToArray()) if (g.transform.parent is null) Engine.DestroyNow(g);
            Engine.all.Clear(); Engine.routines.Clear(); Engine.doomed.Clear(); Engine.later.Clear(); Engine.frame = 0;
            SceneManagement.SceneManager.Reset();
            Input.keys.Clear(); Input.down = Input.up = false; Input.mousePosition = Vector3.zero;
            Time.time = Time.deltaTime = Time.levelLoad = 0;
            Time.timeScale = 1;
            QuitRequested = false;
        }

        public static void Frame(float deltaTime)
        {
            Engine.frame++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            SceneManagement.SceneManager.RunPending();
            foreach (var a in Engine.later.ToArray()) { Engine.later.Remove(a); try { a(); } catch (Exception e) { Debug.LogException(e); } }
            foreach (var m in Behaviours())
                if (m.live && !m.started)
                {
                    m.started = true;
                    if (Engine.Send(m, "Start") is IEnumerator e) m.StartCoroutine(e);
                }
            foreach (var m in Behaviours()) if (m.live && m.started) Engine.Send(m, "Update");
            Engine.RunCoroutines(false);
            Engine.RunCoroutines(true);
            foreach (var d in Engine.doomed.ToArray())
                if (d.at <= Time.time) { Engine.doomed.Remove(d); Engine.DestroyNow(d.obj); }
            Input.keys.Clear(); Input.down = Input.up = false;
        }

        // Pointer down at a screen point: mouse button 0 goes down for the next frame, and OnMouseDown goes
        // to the collider nearest the camera under the point (any layer).
        public static void PointerDown(Vector2 screen)
        {
            Input.mousePosition = screen; Input.down = true;
            var cam = Camera.main;
            if (!cam) return;
            var hit = Physics2D.Raycast(cam.ScreenToWorldPoint(screen), Vector2.zero, float.PositiveInfinity, ~0);
            if (hit) foreach (var m in hit.collider.GetComponents<MonoBehaviour>()) if (m.live) Engine.Send(m, "OnMouseDown");
        }
        public static void PointerUp(Vector2 screen) { Input.mousePosition = screen; Input.up = true; }

        public static void Drag(Vector2 from, Vector2 to)
        {
            PointerDown(from);
            Frame(0.02f);
            var data = new PointerEventData();
            var handlers = new List<MonoBehaviour>();
            foreach (var m in Behaviours()) if (m.live && (m is IBeginDragHandler || m is IDragHandler || m is IEndDragHandler)) handlers.Add(m);
            foreach (var m in handlers) if (m is IBeginDragHandler h) h.OnBeginDrag(data);
            Input.mousePosition = to;
            foreach (var m in handlers) if (m is IDragHandler h && m) h.OnDrag(data);
            foreach (var m in handlers) if (m is IEndDragHandler h && m) h.OnEndDrag(data);
            PointerUp(to);
            Frame(0.02f);
        }

        public static void KeyDown(KeyCode key) => Input.keys.Add(key);
        public static void Pause(bool paused) => SendAll("OnApplicationPause", paused);
        public static void Focus(bool focus) => SendAll("OnApplicationFocus", focus);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly List<(int index, AsyncOperation op)> pending = new List<(int, AsyncOperation)>();
        static Scene active;

        // Stand-in only: registers a scene built by code; its build index is the registration order.
        public static void AddScene(string name, Action build)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
        }

        public static Scene GetActiveScene() => active;
        /// <summary>
        /// The old scene is destroyed and the new one built at once, inside this call. Unity's
        /// LoadScene completes the load in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Load(IndexOf(sceneName));
        public static void LoadScene(int sceneBuildIndex) => Load(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(IndexOf(sceneName));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            pending.Add((sceneBuildIndex, op));
            return op;
        }

        static int IndexOf(string n) => scenes.FindIndex(s => s.name == n);
        internal static void Reset() { pending.Clear(); active = default; }
        internal static void RunPending()
        {
            foreach (var p in pending.ToArray()) { pending.Remove(p); Load(p.index); p.op.done = true; }
        }

        // Destroys the last scene (but objects kept with DontDestroyOnLoad), builds the new one, then sends
        // Awake and OnEnable to its objects in creation order. Start comes before each one's first Update.
        static void Load(int index)
        {
            if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded."); return; }
            foreach (var g in Engine.all.ToArray())
                if (!g.destroyed && g.transform.parent is null && !g.keep) Engine.DestroyNow(g);
            active = new Scene { name = scenes[index].name };
            Time.levelLoad = Time.time;
            Engine.born.Clear();
            Engine.building = true;
            try { scenes[index].build(); }
            finally { Engine.building = false; }
            var made = Engine.born.ToArray();
            Engine.born.Clear();
            foreach (var g in made)
                foreach (var c in g.components.ToArray()) Engine.Wake(c);
        }
    }
}
