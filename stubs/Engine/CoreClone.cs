// Stand-in for Unity's Instantiate and serialization rules: copies a hierarchy and its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            var src = original is Component oc ? oc.gameObject : original as GameObject;
            if (src == null) return original;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(src, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
            copy.m_Name = src.m_Name + "(Clone)";
            foreach (var g in Engine.Walk(copy)) g.m_Asset = false;
            if (parent == null)
            {
                Engine.roots.Add(copy);
                copy.m_Transform.m_LocalPosition = src.m_Transform.position;
                copy.m_Transform.m_LocalRotation = src.m_Transform.rotation;
            }
            else
            {
                copy.m_Transform.m_Parent = parent;
                parent.m_Children.Add(copy.m_Transform);
            }
            if (pos.HasValue) copy.m_Transform.position = pos.Value;
            if (rot.HasValue) copy.m_Transform.rotation = rot.Value;
            if (parent != null && parent.gameObject.m_Asset) foreach (var g in Engine.Walk(copy)) g.m_Asset = true;
            else Engine.Activate(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.m_Name, s.m_Transform is RectTransform, true);
            g.m_Active = s.m_Active; g.tag = s.tag; g.layer = s.layer;
            g.m_Transform.CopyFrom(s.m_Transform);
            map[s] = g; map[s.m_Transform] = g.m_Transform;
            foreach (var c in s.m_Components)
                if (!(c is Transform) && !c.m_Destroyed) map[c] = Engine.Attach(g, c.GetType());
            foreach (var ch in s.m_Transform.m_Children)
            {
                var cg = CloneTree(ch.gameObject, map);
                cg.m_Transform.m_Parent = g.m_Transform;
                g.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return g;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool all = t.Assembly == engine;
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || !Serializable(f.FieldType)) continue;
                    if (all || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t) && t != typeof(object);
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case UnityEventBase e:
                    var ne = (UnityEventBase)Activator.CreateInstance(e.GetType(), true);
                    foreach (var call in e.m_PersistentCalls)
                        ne.AddPersistent((Object)CopyValue(call.target, map), call.method, CopyValue(call.argument, map), call.hasArgument);
                    return ne;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CopyValue(x, map));
                    return nl;
            }
            if (v.GetType().IsValueType) return v;
            var n = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, n, map);
            return n;
        }

        // As Unity does for a new component: no serializable array, list or [Serializable] class field is left null.
        internal static void FillNulls(Component c)
        {
            foreach (var f in SerializedFields(c.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(c) != null || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) continue;
                if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (!t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    f.SetValue(c, Activator.CreateInstance(t, true));
            }
        }
    }
}
