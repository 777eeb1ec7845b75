// Stand-in for Unity's player loop: life cycle messages, frames, time, coroutines, Invoke and destruction (headless).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, atEndOfFrame;
        internal int resumeFrame;
        internal float resumeTime;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Step()
        {
            atEndOfFrame = false; waitFor = null; resumeTime = 0;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { done = true; return; }
            resumeFrame = Time.frameCount + 1;
            switch (routine.Current)
            {
                case WaitForSeconds w: resumeTime = Time.time + w.seconds; break;
                case WaitForEndOfFrame _: atEndOfFrame = true; resumeFrame = Engine.inEndOfFrame ? Time.frameCount + 1 : Time.frameCount; break;
                case Coroutine c: waitFor = c; break;
            }
        }

        internal bool Alive { get { return !done && owner != null && owner.gameObject.activeInHierarchy; } }
    }

    internal static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static bool inFrame, inEndOfFrame;
        internal static string pendingScene;

        internal static string DataPath { get { return AppContext.BaseDirectory; } }
        internal static int Rate { get { return Application.targetFrameRate > 0 ? Application.targetFrameRate : 60; } }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (var r in roots.ToArray())
                foreach (var g in Walk(r)) if (!g.m_Destroyed) yield return g;
        }
        internal static IEnumerable<GameObject> Walk(GameObject g)
        {
            yield return g;
            foreach (var c in g.m_Transform.m_Children.ToArray())
                foreach (var d in Walk(c.gameObject)) yield return d;
        }
        internal static IEnumerable<T> Live<T>() where T : Component { return Live(typeof(T)).Cast<T>(); }
        internal static IEnumerable<Component> Live(Type type)
        {
            foreach (var g in LiveObjects())
                if (g.activeInHierarchy)
                    foreach (var c in g.m_Components.ToArray())
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, Type), MethodInfo> cache = new Dictionary<(Type, string, Type), MethodInfo>();
        internal static MethodInfo FindMessage(Type t, string name, object arg = null)
        {
            var key = (t, name, arg?.GetType());
            if (cache.TryGetValue(key, out var found)) return found;
            MethodInfo best = null;
            for (var ty = t; ty != null && ty != typeof(Object); ty = ty.BaseType)
            {
                foreach (var m in ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.ContainsGenericParameters) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && arg != null && Convertible(arg, ps[0].ParameterType)) { best = m; break; }
                    if (ps.Length == 0 && best == null) best = m;
                    if (ps.Length == 1 && arg == null && best == null) best = m;
                }
                if (best != null) break;
            }
            cache[key] = best;
            return best;
        }
        static bool Convertible(object v, Type t) { return t.IsInstanceOfType(v) || (v is IConvertible && (t.IsPrimitive || t == typeof(string))); }
        internal static object Convert(object v, Type t)
        {
            if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v)) return v;
            if (v is GameObject g) return t == typeof(Transform) || t == typeof(RectTransform) ? (object)g.transform : g.GetComponent(t);
            if (v is Component c && t == typeof(GameObject)) return c.gameObject;
            return System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
        }
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
        static void Message(Component c, string name)
        {
            var m = FindMessage(c.GetType(), name);
            if (m != null && m.GetParameters().Length == 0) Call(c, m, null);
        }

        // ---- life cycle ----
        internal static Component Attach(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            return c;
        }
        internal static void Wake(Component c)
        {
            if (c.m_Destroyed || c.m_Awoken) return;
            c.m_Awoken = true;
            Message(c, "Awake");
            pendingStart.Add(c);
            if (!c.m_Destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) CallEnable(c);
        }
        internal static void CallEnable(Component c)
        {
            if (c.m_EnableCalled) return;
            c.m_EnableCalled = true;
            Message(c, "OnEnable");
        }
        internal static void CallDisable(Component c)
        {
            if (!c.m_EnableCalled) return;
            c.m_EnableCalled = false;
            Message(c, "OnDisable");
        }
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy || go.m_Asset || go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.m_Awoken) Wake(c);
                else if (!(c is Behaviour b) || b.enabled) CallEnable(c);
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray()) if (ch.gameObject.m_Active) Activate(ch.gameObject);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (var ch in go.m_Transform.m_Children.ToArray()) if (ch.gameObject.m_Active) Deactivate(ch.gameObject);
            foreach (var c in go.m_Components.ToArray()) CallDisable(c);
            foreach (var co in coroutines) if (co.owner != null && co.owner.gameObject == go) co.done = true;
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, delay > 0 ? Time.time + delay : -1));
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (var ch in go.m_Transform.m_Children.ToArray()) DestroyNow(ch.gameObject);
                foreach (var c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                roots.Remove(go);
                go.m_Destroyed = true;
                go.m_Transform.m_Destroyed = true;
            }
            else if (obj is Component c && !(c is Transform)) DestroyComponent(c);
            else if (!(obj is Component)) obj.m_Destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c.gameObject.IsLive)
            {
                CallDisable(c);
                if (c.m_Awoken) Message(c, "OnDestroy");
            }
            c.m_Destroyed = true;
            c.gameObject.m_Components.Remove(c);
            foreach (var co in coroutines) if (co.owner == c) co.done = true;
            invokes.RemoveAll(i => i.owner == c);
        }

        // ---- frames ----
        internal static void Frame(Action inputPhase = null)
        {
            float dt = 1f / Rate;
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += dt;
            inFrame = true;
            try
            {
                foreach (var c in pendingStart.ToArray())
                {
                    if (c.m_Destroyed) { pendingStart.Remove(c); continue; }
                    if (c.m_Started || !c.gameObject.activeInHierarchy || (c is Behaviour b && !b.enabled)) continue;
                    c.m_Started = true;
                    pendingStart.Remove(c);
                    Message(c, "Start");
                }
                if (Time.deltaTime > 0) Physics2D.Simulate(Time.deltaTime);
                try { inputPhase?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
                foreach (var c in Live<Component>().ToArray())
                    if (!c.m_Destroyed && c.m_Started && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Message(c, "Update");
                foreach (var co in coroutines.ToArray())
                {
                    if (!co.Alive || co.atEndOfFrame || co.resumeFrame > Time.frameCount) continue;
                    if (co.waitFor != null ? !co.waitFor.done : Time.time < co.resumeTime) continue;
                    co.Step();
                }
                foreach (var inv in invokes.OrderBy(i => i.due).ToArray())
                {
                    if (Time.time < inv.due || !invokes.Contains(inv)) continue;
                    if (inv.owner == null) { invokes.Remove(inv); continue; }
                    if (inv.rate >= 0) inv.due += Math.Max(inv.rate, 0.0001f); else invokes.Remove(inv);
                    var m = FindMessage(inv.owner.GetType(), inv.method);
                    if (m != null) Call(inv.owner, m, m.GetParameters().Length == 0 ? null : new object[m.GetParameters().Length]);
                }
                inEndOfFrame = true;
                foreach (var co in coroutines.ToArray())
                    if (co.Alive && co.atEndOfFrame && co.resumeFrame <= Time.frameCount) co.Step();
                inEndOfFrame = false;
                coroutines.RemoveAll(co => !co.Alive);
                foreach (var d in pendingDestroy.ToArray())
                    if (d.Value <= Time.time) { pendingDestroy.Remove(d); DestroyNow(d.Key); }
            }
            finally { inFrame = false; inEndOfFrame = false; }
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; SceneManagement.SceneManager.LoadNow(s); }
        }

        internal static void ClearScene(bool all)
        {
            foreach (var r in roots.ToArray()) if (all || !r.m_Persistent) DestroyNow(r);
            pendingDestroy.RemoveAll(d => d.Key == null);
            invokes.RemoveAll(i => i.owner == null);
            coroutines.RemoveAll(c => !c.Alive);
        }

        internal static void Reset()
        {
            ClearScene(true);
            pendingDestroy.Clear(); pendingStart.Clear(); invokes.Clear(); coroutines.Clear();
            pendingScene = null;
            Time.timeScale = 1; Time.time = 0; Time.realtimeSinceStartup = 0; Time.frameCount = 0;
            Application.targetFrameRate = -1;
        }
    }
}
