// Stand-in for the Unity player's host side: loads scenes, runs frames, feeds taps, drags and keys, prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<Exception> errors = new List<Exception>();
        public static readonly List<string> Output = new List<string>();
        public static bool Echo = true;

        public static IReadOnlyList<Exception> Errors { get { return errors; } }
        public static bool QuitRequested { get { return Application.quitRequested; } }

        internal static void Print(string line)
        {
            Output.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        // Clears every object, the time and the captured output, then loads the scene.
        public static void LoadScene(string scene)
        {
            Engine.Reset();
            errors.Clear(); Output.Clear();
            Application.quitRequested = false;
            SceneManagement.SceneManager.LoadScene(scene);
        }

        public static void Frame() { Engine.Frame(); }
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * Engine.Rate); i > 0 && !QuitRequested; i--) Engine.Frame();
        }

        public static bool Tap(string path)
        {
            var go = Target(path);
            if (go == null) return false;
            var trigger = go.GetComponent<EventTrigger>();
            var ev = new PointerEventData(null) { position = go.transform.position };
            Pointer(go.transform.position, true, false, () => trigger?.OnPointerDown(ev));
            Pointer(go.transform.position, false, true, () => { trigger?.OnPointerUp(ev); trigger?.OnPointerClick(ev); });
            return true;
        }

        public static bool Drag(string path, float x1, float y1, float x2, float y2, int steps = 10)
        {
            var go = Target(path);
            if (go == null) return false;
            var trigger = go.GetComponent<EventTrigger>();
            var ev = new PointerEventData(null);
            var from = new Vector3(x1, y1, 0); var to = new Vector3(x2, y2, 0);
            Pointer(from, true, false, () => { ev.position = from; trigger?.OnPointerDown(ev); });
            for (int i = 1; i <= steps; i++)
            {
                var p = Vector3.Lerp(from, to, (float)i / steps);
                Pointer(p, false, false, () => { ev.position = p; trigger?.OnDrag(ev); });
            }
            Pointer(to, false, true, () => { ev.position = to; trigger?.OnPointerUp(ev); });
            return true;
        }

        public static void Key(KeyCode key)
        {
            Input.keys.Add(key);
            Engine.Frame();
            Input.keys.Clear();
        }

        static GameObject Target(string path)
        {
            var go = GameObject.Find(path);
            if (go == null || !go.activeInHierarchy) { Print("no active object " + path); return null; }
            // As Unity's event system: a pointer reaches an object only through an active graphic that is a raycast target.
            if (go.GetComponentsInChildren<UI.Graphic>().Any(g => g.enabled && g.raycastTarget)) return go;
            Print("nothing at " + path + " takes the pointer");
            return null;
        }

        static void Pointer(Vector3 at, bool down, bool up, Action events)
        {
            Input.mouse = at; Input.down = down; Input.up = up;
            Engine.Frame(events);
            Input.down = Input.up = false;
        }

        // The screen as text: each active object with its place and what its components show.
        public static string Show(string path = null)
        {
            var sb = new StringBuilder();
            var tops = path == null ? Engine.roots.ToList() : new List<GameObject> { GameObject.Find(path) };
            foreach (var g in tops.Where(g => g != null)) Show(g, 0, sb);
            var text = sb.ToString();
            Print(text.TrimEnd('\n'));
            return text;
        }

        static void Show(GameObject g, int depth, StringBuilder sb)
        {
            if (!g.activeInHierarchy) return;
            var t = g.transform; var p = t.position;
            sb.Append(new string(' ', depth * 2)).Append(g.name).Append(" (").Append(F(p.x)).Append(',').Append(F(p.y)).Append(')');
            float z = t.eulerAngles.z;
            if (Math.Abs(z) > 0.5f && Math.Abs(z - 360) > 0.5f) sb.Append(" rot=").Append(F(z));
            var s = t.localScale;
            if (Math.Abs(s.x - 1) > 0.001f || Math.Abs(s.y - 1) > 0.001f) sb.Append(" scale=(").Append(F2(s.x)).Append(',').Append(F2(s.y)).Append(')');
            foreach (var c in g.m_Components) { var d = c.m_Destroyed ? null : c.Describe(); if (d != null) sb.Append(' ').Append(d); }
            sb.Append('\n');
            foreach (var ch in t.m_Children.ToArray()) Show(ch.gameObject, depth + 1, sb);
        }
        static string F(float v) { return Math.Round(v).ToString(CultureInfo.InvariantCulture); }
        static string F2(float v) { return Math.Round(v, 2).ToString(CultureInfo.InvariantCulture); }
    }
}
