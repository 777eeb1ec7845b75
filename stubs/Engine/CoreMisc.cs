// Stand-in for Unity's Application, Debug, Input, Camera and LayerMask, and the project settings they read (headless).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    internal static class Settings
    {
        static Dictionary<string, string> values;
        static List<string[]> ignored;

        static void Read()
        {
            if (values != null) return;
            values = new Dictionary<string, string>();
            ignored = new List<string[]>();
            var file = Path.Combine(Engine.DataPath, "ProjectSettings", "ProjectSettings.txt");
            foreach (var line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
            {
                var l = line.Trim();
                int eq = l.IndexOf('=');
                if (l.StartsWith("#") || eq < 0) continue;
                string k = l.Substring(0, eq).Trim(), v = l.Substring(eq + 1).Trim();
                if (k == "ignore") ignored.Add(v.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
                else values[k] = v;
            }
        }
        internal static string Get(string key) { Read(); return values.TryGetValue(key, out var v) ? v : ""; }
        internal static int Layer(string name)
        {
            Read();
            var kv = values.FirstOrDefault(p => p.Key.StartsWith("layer.") && p.Value == name);
            return kv.Key == null ? -1 : int.Parse(kv.Key.Substring(6));
        }
        internal static string LayerName(int layer) { return Get("layer." + layer); }
        static bool Is(string s, int layer) { return s == "*" || s == layer.ToString() || s == LayerName(layer); }
        internal static bool LayersTouch(int a, int b)
        {
            Read();
            return !ignored.Any(p => (Is(p[0], a) && Is(p[1], b)) || (Is(p[0], b) && Is(p[1], a)));
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        internal static bool quitRequested;
        public static string identifier { get { return Settings.Get("identifier"); } }
        public static string companyName { get { return Settings.Get("companyName"); } }
        /// <summary>
        /// The folder comes from the ARCHER_DATA_DIR environment variable or a folder under the
        /// user's home. Unity derives a per-platform path from the company and product names
        /// instead.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("ARCHER_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".archer-duel");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// Quit only sets a flag and logs, and OpenURL only logs, unlike Unity, which ends the
        /// player and opens the address.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("application: quit"); }
        public static void OpenURL(string url) { Debug.Log("open url: " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Print(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Host.Print("error: " + message); }
        public static void LogException(Exception e) { Host.errors.Add(e); Host.Print("exception: " + e); }
    }

    public enum KeyCode { None = 0, Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static bool down, up;
        internal static readonly List<KeyCode> keys = new List<KeyCode>();
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        /// <summary>
        /// Touches are always an empty array here, unlike Unity, which reports the touches of the
        /// current frame.
        /// </summary>
        public static Touch[] touches { get { return new Touch[0]; } }
    }

    public sealed class Camera : Behaviour
    {
        // No scene holds a camera: the host's own stands in.
        static Camera host;
        public static Camera main
        {
            get
            {
                if (host == null) host = new GameObject("Main Camera", false, true).AddComponent<Camera>();
                return host;
            }
        }
        // One screen pixel is one world unit.
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName) { return Settings.Layer(layerName); }
    }
}
