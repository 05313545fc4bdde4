// Stands in for the Unity engine (namespace UnityEngine): only the members that src/ and its host
// call. No rendering and no physics: forces are summed, sounds are recorded, time is a clock that
// Engine.FixedFrame advances.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})");
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        // Turns v by this rotation: v + 2w(u × v) + 2u × (u × v), u being (x, y, z).
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = Cross(u, v) * 2;
            return v + t * q.w + Cross(u, t);
        }

        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public class Object
    {
        public string name;

        // Puts a copy of a prefab into the scene: its tag and a fresh copy of each component.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var prefab = (GameObject)original;
            var copy = new GameObject(prefab.name) { tag = prefab.tag };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var component in prefab.components)
                copy.components.Add(component.CopyFor(copy));
            Engine.Scene.Add(copy);
            return copy;
        }

        public static void Destroy(Object obj) => Engine.Scene.Remove(obj as GameObject);
    }

    public class Transform
    {
        public Vector3 position;
        public Quaternion rotation = new Quaternion(0, 0, 0, 1);
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 up => rotation * new Vector3(0, 1, 0);
    }

    /// <summary>
    /// Objects made with new are the host's scene and its assets; the scene that
    /// FindGameObjectsWithTag searches holds what Instantiate put there.
    /// </summary>
    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name) => this.name = name;

        public bool activeSelf { get; private set; } = true;
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.Scene.Where(o => o.activeSelf && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        internal Component CopyFor(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Rigidbody : Component
    {
        // What the body has been given; nothing moves it.
        public Vector3 force { get; private set; }
        public void AddForce(Vector3 force) => this.force += force;
    }

    public class AudioSource : Component
    {
        // The delay of each play since the host last cleared the list; no sound device is driven.
        public List<float> plays = new List<float>();
        public void Play() => plays.Add(0);
        public void PlayDelayed(float delay) => plays.Add(delay);
    }

    /// <summary>
    /// The engine's own part, for the host to call: it sends messages, runs fixed frames and keeps
    /// the scene, the clock and the waiting coroutines.
    /// </summary>
    public static class Engine
    {
        public const float FixedDeltaTime = 0.02f;
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        static readonly List<(IEnumerator routine, float at)> waiting = new List<(IEnumerator, float)>();

        // Calls a message such as Awake, Start or FixedUpdate, private or not, as the engine does.
        public static void Send(MonoBehaviour behaviour, string message) =>
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);

        public static void FixedFrame(MonoBehaviour behaviour)
        {
            Time.time += FixedDeltaTime * Time.timeScale;
            Send(behaviour, "FixedUpdate");
            foreach (var due in waiting.Where(w => w.at <= Time.time).ToList())
            {
                waiting.Remove(due);
                Resume(due.routine);
            }
        }

        // Runs a routine to its next yield; a WaitForSeconds makes it wait that much scaled time.
        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
                waiting.Add((routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
        }

        // Empties the scene and the clock and sets the engine's defaults, for each new scene.
        public static void Reset()
        {
            Scene.Clear();
            waiting.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Input.deviceOrientation = DeviceOrientation.Unknown;
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float timeScale;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static float Range(float a, float b) => a + (b - a) * (float)random.NextDouble();

        public static Quaternion rotation
        {
            get
            {
                var q = new Quaternion(Range(-1, 1), Range(-1, 1), Range(-1, 1), Range(-1, 1));
                var length = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
                return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1, 1), Range(-1, 1), Range(-1, 1));
                while (v.x * v.x + v.y * v.y + v.z * v.z > 1);
                return v;
            }
        }
    }

    /// <summary>
    /// Saved to a file, one "key TAB value" line each: the file named by UNITY_PLAYERPREFS, or
    /// ~/.config/unity3d/playerprefs.txt.
    /// </summary>
    public static class PlayerPrefs
    {
        static string Path => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") is { Length: > 0 } path ? path :
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "playerprefs.txt");

        static Dictionary<string, string> Read() => File.Exists(Path)
            ? File.ReadAllLines(Path).Select(line => line.Split('\t', 2)).Where(kv => kv.Length == 2).ToDictionary(kv => kv[0], kv => kv[1])
            : new Dictionary<string, string>();

        public static string GetString(string key) => Read().TryGetValue(key, out var value) ? value : "";

        public static void SetString(string key, string value)
        {
            var prefs = Read();
            prefs[key] = value;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
            File.WriteAllLines(Path, prefs.Select(kv => kv.Key + "\t" + kv.Value));
        }
    }

    public enum DeviceOrientation { Unknown, Portrait, LandscapeLeft, LandscapeRight, FaceUp }
    public enum ScreenOrientation { LandscapeLeft, LandscapeRight }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout;
        public static ScreenOrientation orientation;
    }

    public static class Input
    {
        // The device's reading; the host sets it.
        public static DeviceOrientation deviceOrientation;
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Application
    {
        public static int targetFrameRate;
    }
}
