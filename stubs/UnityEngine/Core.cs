// Stand-in for the Unity engine: the runtime services the game calls (Debug, PlayerPrefs, Application,
// SystemInfo, Screen, Handheld, JsonUtility) and the scene components (Camera, Physics2D and BoxCollider2D,
// renderers, Sprite, Texture2D, Material, Font, TextMesh, Animator, Animation, AudioSource, ParticleSystem).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Logger { public bool logEnabled = true; }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();
        static void Write(string kind, object message) { if (unityLogger.logEnabled) EngineDriver.Write(kind + message); }
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }

    // Kept as JSON in the file at FilePath (stand-in only), written on every change.
    public static class PlayerPrefs
    {
        static string path = "game.prefs";
        static Dictionary<string, object> data;
        public static string FilePath { get => path; set { path = value; data = null; } }

        static Dictionary<string, object> Entries
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (!File.Exists(path)) return data;
                using var doc = JsonDocument.Parse(File.ReadAllText(path));
                foreach (var section in doc.RootElement.EnumerateObject())
                    foreach (var p in section.Value.EnumerateObject())
                        data[p.Name] = section.Name == "int" ? p.Value.GetInt32() : (object)p.Value.GetString();
                return data;
            }
        }

        public static void Save()
        {
            var file = new Dictionary<string, Dictionary<string, object>> { ["int"] = new(), ["string"] = new() };
            foreach (var kv in Entries) file[kv.Value is int ? "int" : "string"][kv.Key] = kv.Value;
            File.WriteAllText(path, JsonSerializer.Serialize(file));
        }
        static void Set(string key, object value) { Entries[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Entries.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Entries.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) => Entries.ContainsKey(key);
        public static void DeleteKey(string key) { Entries.Remove(key); Save(); }
        public static void DeleteAll() { Entries.Clear(); Save(); }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Always "1.0" in this stub, unlike Unity, which gives the version set for the built
        /// project.
        /// </summary>
        public static string version => "1.0";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isPlaying => true;
        public static void OpenURL(string url) => EngineDriver.Write("OpenURL " + url);
        public static void Quit()
        {
            EngineDriver.QuitRequested = true;
            EngineDriver.SendAll("OnApplicationQuit");
            EngineDriver.Write("Quit");
        }
    }

    public static class SystemInfo
    {
        // Stable for one prefs file: derived from its full path.
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Path.GetFullPath(PlayerPrefs.FilePath)))).ToLowerInvariant();
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }

    public static class Screen
    {
        /// <summary>
        /// These start at a fixed 1080 by 1920 and can be set here, unlike Unity, where width and
        /// height are read-only and report the real screen or window.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public static class Handheld
    {
        /// <summary>
        /// Only writes a line naming the path; no movie plays.
        /// </summary>
        public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) => EngineDriver.Write("PlayFullScreenMovie " + path);
    }

    public static class JsonUtility
    {
        // Fills the public (and [SerializeField]) fields of target from JSON text.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var doc = JsonDocument.Parse(json);
            Fill(doc.RootElement, objectToOverwrite);
        }

        static void Fill(JsonElement e, object target)
        {
            foreach (var f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && e.TryGetProperty(f.Name, out var v))
                    f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
        }

        static object Read(JsonElement e, Type t, object existing)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(e.GetDouble(), t);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (var x in e.EnumerateArray()) list.Add(Read(x, et, null));
                if (!t.IsArray) return list;
                var a = Array.CreateInstance(et, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            if (typeof(Object).IsAssignableFrom(t)) return existing;
            var o = existing ?? Activator.CreateInstance(t);
            Fill(e, o);
            return o;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect => Screen.width / (float)Screen.height;

        /// <summary>
        /// Returns the first active object with an enabled Camera and ignores tags, unlike Unity,
        /// which looks only for an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (var g in Engine.all)
                    if (g.activeInHierarchy) { var c = g.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * aspect, c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3(((w.x - c.x) / (orthographicSize * aspect) + 1) / 2 * Screen.width, ((w.y - c.y) / orthographicSize + 1) / 2 * Screen.height, w.z - c.z);
        }
    }

    public class Collider2D : Behaviour { public Vector2 offset; }
    public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static class Physics2D
    {
        // With a zero direction: the box collider under the point on the mask's layers, nearest the camera.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            BoxCollider2D best = null;
            foreach (var g in Engine.all)
            {
                if (!g.activeInHierarchy || ((1 << g.layer) & layerMask) == 0) continue;
                foreach (var c in g.components)
                {
                    if (!(c is BoxCollider2D b) || !b.enabled || b.destroyed) continue;
                    var s = b.transform.lossyScale;
                    var p = b.transform.position;
                    float cx = p.x + b.offset.x * s.x, cy = p.y + b.offset.y * s.y;
                    float hw = Math.Abs(b.size.x * s.x) / 2, hh = Math.Abs(b.size.y * s.y) / 2;
                    if (Math.Abs(origin.x - cx) <= hw && Math.Abs(origin.y - cy) <= hh && (best == null || p.z < best.transform.position.z)) best = b;
                }
            }
            return new RaycastHit2D { collider = best };
        }
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture?.name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public void SetInt(string name, int value) => ints[name] = value;
    }

    public class Font : Object
    {
        public Material material = new Material();
        public Font(string name) { this.name = name; }
    }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material material;
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text;
        public Font font;
        public int fontSize;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        public string playing;     // stand-in: the last state played
        public Action<string> onPlay;  // stand-in only: called with the state played, in place of the clip it would run
        public void Play(string stateName) { playing = stateName; onPlay?.Invoke(stateName); }
    }

    public class AnimationClip : Object
    {
        // Stand-in only: called each time the clip's state time is set, in place of the curves it would animate.
        public Action<float> onTime;
    }

    public class AnimationState
    {
        float t;
        internal Action<float> onTime;
        public float speed = 1;
        public float time { get => t; set { t = value; onTime?.Invoke(value); } }
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public void AddClip(AnimationClip clip, string newName) => states[newName] = new AnimationState { onTime = clip.onTime };
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : null;
        /// <summary>
        /// Returns true and plays nothing, unlike Unity, which starts the default clip and returns
        /// false when there is none.
        /// </summary>
        public bool Play() => true;
    }

    public class AudioClip : Object { }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called, unlike Unity, where it also turns false when
        /// the clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }
}
