// Stand-in for Unity's Object.Instantiate copy (Unity engine): deep copy of a hierarchy and its serialized fields, references re-pointed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine.Host
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if ((object)original == null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null)
            {
                var copy = (Object)Object.Create(original.GetType());
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(srcGo, map);
            foreach (var kv in map.ToList())
                if (kv.Key is Component sc) CopyFields(sc, (Component)kv.Value, map, 0);
            root.m_Name = srcGo.m_Name + "(Clone)";
            var rt = root.transform;
            if (parent != null) { rt.m_Parent = parent; parent.m_Children.Add(rt); }
            else Engine.AddRoot(root);
            if (hasPose) { rt.position = pos; rt.rotation = rot; }
            else if (parent == null ? srcGo.transform.m_Parent != null : worldStays)
            {
                rt.position = srcGo.transform.position; rt.rotation = srcGo.transform.rotation;
            }
            foreach (var g in root.Walk(true).ToList())
                foreach (var c in g.m_Components)
                    if (c is MonoBehaviour mb) Engine.Register(mb);
            Engine.Activated(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.m_Name, false, src.transform.GetType()) { m_ActiveSelf = src.m_ActiveSelf, tag = src.tag, layer = src.layer };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components.Skip(1))
            {
                if (c.m_Destroyed) continue;
                var nc = (Component)Object.Create(c.GetType());
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src.transform.m_Children)
            {
                var cg = CopyTree(ch.m_GameObject, map);
                cg.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cg.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        internal static FieldInfo[] SerializedFields(Type t)
        {
            if (s_Fields.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var k = t; k != null && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            return s_Fields[t] = list.ToArray();
        }
        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            // Nested collections, such as an array of arrays or a list of lists, pass this check
            // and are deep-copied. Unity's serializer does not serialize nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsGenericType) return false;
            // A [Serializable] class or struct counts here only when it is declared in the same
            // assembly as Object. Fields of such types declared in game code are therefore left
            // uncopied on the clone, whereas Unity serializes [Serializable] types from any
            // assembly.
            return t.IsSerializable && t.Assembly == typeof(Object).Assembly;
        }
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), map, depth));
        }
        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (depth > 10) return null;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList l && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in l) nl.Add(Copy(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType && SerializedFields(t).All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum)) return v;
            object n;
            try { n = Activator.CreateInstance(t, true); } catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}
