// Stand-in for Unity's prefab deserialisation (Unity engine): parses the plain-text view format (DESIGN.md "Views") into an asset GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine.Host
{
    internal static class ViewLoader
    {
        static Dictionary<string, Type> s_Types;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Component types are looked up by their full or short class name, and a UnityEngine type
        /// wins when two types share a short name; Unity prefabs instead refer to script classes
        /// through asset GUIDs.
        /// </summary>
        internal static Type ResolveType(string name)
        {
            if (s_Types == null)
            {
                var d = new Dictionary<string, Type>();
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in ts)
                    {
                        if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) continue;
                        d[t.FullName.Replace('+', '.')] = t;
                        if (!d.TryGetValue(t.Name, out var prev) || (t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && !(prev.Namespace ?? "").StartsWith("UnityEngine")))
                            d[t.Name] = t;
                    }
                }
                s_Types = d;
            }
            return s_Types.TryGetValue(name, out var r) ? r : null;
        }

        class Pending { public GameObject Go; public Object Target; public string Field, Value; }

        internal static GameObject Parse(string text, string source)
        {
            GameObject root = null;
            var stack = new List<(int level, GameObject go)>();
            var pending = new List<Pending>();
            int lineNo = 0;
            foreach (var raw in text.Replace("\r\n", "\n").Split('\n'))
            {
                lineNo++;
                var line = raw.Replace("\t", "  ");
                var trimmed = line.Trim();
                if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
                int level = (line.Length - line.TrimStart(' ').Length) / 2;
                int colon = trimmed.IndexOf(':');
                var name = (colon < 0 ? trimmed : trimmed.Substring(0, colon)).Trim();
                var rest = colon < 0 ? "" : trimmed.Substring(colon + 1);
                bool inactive = name.EndsWith("!");
                if (inactive) name = name.Substring(0, name.Length - 1).Trim();
                var comps = Split(rest, ';', false).Where(c => c.Trim().Length > 0).ToList();
                bool rect = comps.Any(c => Split(c, ' ', true).FirstOrDefault() == "RectTransform");
                var go = new GameObject(name, true, rect ? typeof(RectTransform) : typeof(Transform)) { m_ActiveSelf = !inactive };
                while (stack.Count > 0 && stack[stack.Count - 1].level >= level) stack.RemoveAt(stack.Count - 1);
                if (root == null) root = go;
                else
                {
                    if (stack.Count == 0) { Debug.LogError(source + ":" + lineNo + ": a second root object '" + name + "'"); continue; }
                    var p = stack[stack.Count - 1].go.transform;
                    go.transform.m_Parent = p; p.m_Children.Add(go.transform);
                }
                stack.Add((level, go));
                foreach (var comp in comps)
                {
                    var toks = Split(comp, ' ', true);
                    if (toks.Count == 0) continue;
                    Object target;
                    if (toks[0] == "GameObject") target = go;
                    else
                    {
                        var t = ResolveType(toks[0]);
                        if (t == null) { Debug.LogError(source + ":" + lineNo + ": unknown component type '" + toks[0] + "'"); continue; }
                        target = typeof(Transform).IsAssignableFrom(t) ? go.transform : go.AddComponent(t);
                    }
                    foreach (var tok in toks.Skip(1))
                    {
                        int eq = tok.IndexOf('=');
                        if (eq <= 0) { Debug.LogError(source + ":" + lineNo + ": expected field=value, got '" + tok + "'"); continue; }
                        pending.Add(new Pending { Go = go, Target = target, Field = tok.Substring(0, eq), Value = tok.Substring(eq + 1) });
                    }
                }
            }
            if (root == null) return null;
            foreach (var p in pending)
            {
                try { Assign(root, p, source); }
                catch (Exception e) { Debug.LogError(source + ": " + p.Go.name + " " + p.Target.GetType().Name + "." + p.Field + "=" + p.Value + ": " + e.Message); }
            }
            return root;
        }

        // split at `sep` outside quotes and brackets; whitespace separator means any whitespace
        internal static List<string> Split(string s, char sep, bool ws)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            int depth = 0; bool q = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (q)
                {
                    sb.Append(c);
                    if (c == '\\' && i + 1 < s.Length) sb.Append(s[++i]);
                    else if (c == '"') q = false;
                    continue;
                }
                if (c == '"') { q = true; sb.Append(c); continue; }
                if (c == '[' || c == '(') depth++;
                if (c == ']' || c == ')') depth--;
                if (depth == 0 && (ws ? char.IsWhiteSpace(c) : c == sep))
                {
                    if (!ws || sb.Length > 0) list.Add(sb.ToString());
                    sb.Clear();
                    continue;
                }
                sb.Append(c);
            }
            if (sb.Length > 0 || (!ws && list.Count > 0)) list.Add(sb.ToString());
            return list;
        }
        static string Unquote(string s)
        {
            s = s.Trim();
            if (s.Length < 2 || s[0] != '"') return s;
            var sb = new StringBuilder();
            for (int i = 1; i < s.Length - 1; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length - 1)
                {
                    char n = s[++i];
                    sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        static MemberInfo FindMember(Type t, string name, out Type memberType)
        {
            foreach (var ic in new[] { false, true })
                for (var k = t; k != null && k != typeof(object); k = k.BaseType)
                {
                    const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    var f = k.GetFields(F).FirstOrDefault(x => string.Equals(x.Name, name, ic ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) && !x.IsInitOnly);
                    if (f != null) { memberType = f.FieldType; return f; }
                    var p = k.GetProperties(F).FirstOrDefault(x => string.Equals(x.Name, name, ic ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) && x.GetIndexParameters().Length == 0 && (x.CanWrite || typeof(UnityEventBase).IsAssignableFrom(x.PropertyType)));
                    if (p != null) { memberType = p.PropertyType; return p; }
                }
            memberType = null;
            return null;
        }
        static object Get(MemberInfo m, object o) => m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o);
        static void Set(MemberInfo m, object o, object v) { if (m is FieldInfo f) f.SetValue(o, v); else ((PropertyInfo)m).SetValue(o, v); }

        static void Assign(GameObject root, Pending p, string source)
        {
            var m = FindMember(p.Target.GetType(), p.Field, out var mt);
            if (m == null) { Debug.LogError(source + ": " + p.Target.GetType().Name + " has no field or property '" + p.Field + "'"); return; }
            if (typeof(UnityEventBase).IsAssignableFrom(mt))
            {
                var ev = (UnityEventBase)Get(m, p.Target);
                if (ev == null) { ev = (UnityEventBase)Activator.CreateInstance(mt, true); Set(m, p.Target, ev); }
                var v = p.Value.Trim();
                var wirings = v.StartsWith("[") ? Split(v.Substring(1, v.Length - 2), ',', false) : new List<string> { v };
                foreach (var w in wirings) Wire(root, p.Go, ev, w.Trim(), source);
                return;
            }
            Set(m, p.Target, Convert(root, p.Go, p.Value, mt, source));
        }

        static void Wire(GameObject root, GameObject self, UnityEventBase ev, string w, string source)
        {
            string arg = null;
            int paren = w.IndexOf('(');
            if (paren >= 0) { arg = w.Substring(paren + 1, w.LastIndexOf(')') - paren - 1).Trim(); w = w.Substring(0, paren); }
            GameObject from = self; bool named = false;
            if (w.StartsWith("@"))
            {
                int dot = w.LastIndexOf('.');
                from = FindObject(root, w.Substring(1, dot - 1));
                if (from == null) { Debug.LogError(source + ": wiring target '" + w + "' not found"); return; }
                w = w.Substring(dot + 1); named = true;
            }
            Component target = null;
            // Any component on the source object or one of its ancestors becomes the call target
            // if its type has a public method of that name, and parameters are not checked. A
            // Unity persistent call names its exact target object and method signature.
            for (var t = from.transform; t != null && target == null; t = t.m_Parent)
                target = t.m_GameObject.m_Components.FirstOrDefault(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Any(mi => mi.Name == w));
            if (target == null) { Debug.LogError(source + ": no component with a public method '" + w + "' on '" + from.name + "' or above"); return; }
            Object objArg = null;
            if (arg != null && arg.StartsWith("@")) { objArg = FindObject(root, arg.Substring(1)); arg = null; }
            else if (arg != null) arg = Unquote(arg);
            ev.AddPersistentCall(new PersistentCall(target, w, arg, objArg));
        }

        static GameObject FindObject(GameObject root, string path)
        {
            path = path.Trim();
            if (path == "" || path == "." || path == "/") return root;
            var t = root.transform.Find(path);
            if (t == null && path.StartsWith(root.m_Name + "/")) t = root.transform.Find(path.Substring(root.m_Name.Length + 1));
            if (t == null && path == root.m_Name) return root;
            return t?.m_GameObject;
        }

        static object Convert(GameObject root, GameObject self, string token, Type t, string source)
        {
            token = token.Trim();
            if (token == "null") return null;
            if (token.StartsWith("@"))
            {
                var go = FindObject(root, token.Substring(1));
                if (go == null) { Debug.LogError(source + ": reference '" + token + "' not found"); return null; }
                if (t == typeof(GameObject) || t == typeof(Object) || t == typeof(object)) return go;
                var c = go.GetComponent(t);
                if (c == null) Debug.LogError(source + ": '" + token + "' has no " + t.Name);
                return c;
            }
            if (token.StartsWith("res:")) return Res(token.Substring(4).Trim(), t);
            if (token.StartsWith("\"")) return FromString(Unquote(token), t);
            if (token.StartsWith("#") && (t == typeof(Color) || t == typeof(Color32))) { var c = Hex(token); return t == typeof(Color32) ? (object)(Color32)c : c; }
            if (token.StartsWith("[") || token.StartsWith("("))
            {
                var items = Split(token.Substring(1, token.Length - 2), ',', false).Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(t.GetElementType(), items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(Convert(root, self, items[i], t.GetElementType(), source), i);
                    return a;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var l = (IList)Activator.CreateInstance(t);
                    foreach (var it in items) l.Add(Convert(root, self, it, t.GetGenericArguments()[0], source));
                    return l;
                }
                var f = items.Select(x => float.Parse(x, Inv)).ToArray();
                float F(int i) => i < f.Length ? f[i] : 0f;
                if (t == typeof(Vector2)) return new Vector2(F(0), F(1));
                if (t == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
                if (t == typeof(Vector4)) return new Vector4(F(0), F(1), F(2), F(3));
                if (t == typeof(Quaternion)) return f.Length == 4 ? new Quaternion(F(0), F(1), F(2), F(3)) : Quaternion.Euler(F(0), F(1), F(2));
                if (t == typeof(Rect)) return new Rect(F(0), F(1), F(2), F(3));
                if (t == typeof(Color)) return new Color(F(0), F(1), F(2), f.Length > 3 ? F(3) : 1f);
                if (t == typeof(RectOffset)) return new RectOffset((int)F(0), (int)F(1), (int)F(2), (int)F(3));
                throw new FormatException("a list cannot be assigned to " + t.Name);
            }
            return FromString(token, t);
        }

        static object FromString(string s, Type t)
        {
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsEnum)
            {
                if (long.TryParse(s, out var n)) return Enum.ToObject(t, n);
                return Enum.Parse(t, s.Replace('|', ','), true);
            }
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(double.Parse(s, Inv), t, Inv);
            if (t == typeof(Color) && s.StartsWith("#")) return Hex(s);
            if (t == typeof(Mesh)) return Mesh.Named(s);
            // A name given for a non-component asset type, such as a material, creates a new empty
            // instance carrying that name instead of loading an asset. Unity links the stored
            // asset itself.
            if (typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && !t.IsAbstract)
            {
                var o = (Object)Activator.CreateInstance(t, true);
                o.m_Name = s;
                return o;
            }
            if (t.GetConstructor(new[] { typeof(string) }) is ConstructorInfo ci) return ci.Invoke(new object[] { s });
            throw new FormatException("cannot convert '" + s + "' to " + t.Name);
        }

        static Color Hex(string s)
        {
            s = s.TrimStart('#');
            byte B(int i) => byte.Parse(s.Substring(i, 2), NumberStyles.HexNumber);
            return new Color32(B(0), B(2), B(4), s.Length >= 8 ? B(6) : (byte)255);
        }

        static object Res(string path, Type t)
        {
            string leaf = path.Substring(path.LastIndexOf('/') + 1);
            // A sprite or texture that Resources.Load cannot find is replaced by a blank
            // placeholder named after the path's last segment. Unity's Resources.Load gives null
            // in that case.
            if (t == typeof(Sprite)) return Resources.Load(path, typeof(Sprite)) ?? Sprite.Blank(leaf);
            if (t == typeof(Texture) || t == typeof(Texture2D)) return Resources.Load(path, typeof(Texture2D)) ?? new Texture2D(8, 8) { m_Name = leaf };
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var o = Resources.Load(path, t);
                if (o == null) Debug.LogError("res:" + path + ": no view " + path + ".prefab for " + t.Name);
                return o;
            }
            if (t == typeof(TextAsset)) return Resources.Load(path, t);
            var r = Resources.Load(path, typeof(Object));
            if (r != null && t.IsInstanceOfType(r)) return r;
            return FromString(leaf, t);
        }
    }
}
