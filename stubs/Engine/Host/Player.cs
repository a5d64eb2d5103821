// Stand-in for the phone (host side): a text-console player that runs frames, reads commands (taps, typing, gestures, native messages) and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Host
{
    public static class Player
    {
        sealed class CommandError : Exception { public CommandError(string m) : base(m) { } }

        static readonly Dictionary<string, Action<string[]>> s_Commands = new Dictionary<string, Action<string[]>>(StringComparer.OrdinalIgnoreCase);
        static readonly object s_Lock = new object();
        static TextWriter s_Out;
        static List<(string root, string path, string desc)> s_Last = new List<(string, string, string)>();
        static bool s_Quit;

        // Which objects are the screens on top: the top page and the open dialogs, in that order (the lead may replace it).
        public static Func<IList<GameObject>> Screens = DefaultScreens;

        public static void RegisterCommand(string name, Action<string[]> handler) => s_Commands[name] = handler;

        public static void Print(string line)
        {
            lock (s_Lock) (s_Out ?? Console.Out).WriteLine(line);
        }

        public static void Run(TextReader input, TextWriter output)
        {
            lock (s_Lock) s_Out = output;
            s_Quit = false;
            s_Last = new List<(string, string, string)>();
            try
            {
                Engine.RunUntilIdle();
                PrintChanges();
                string line;
                while (!s_Quit && !Engine.QuitRequested && (line = input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    Print("> " + line);
                    try { Execute(line); }
                    catch (CommandError e) { Print("error: " + e.Message); }
                    catch (Exception e) { Print("error: " + e.GetType().Name + ": " + e.Message.Replace('\n', ' ')); }
                    if (s_Quit) break;
                    Engine.RunUntilIdle();
                    PrintChanges();
                }
            }
            finally { lock (s_Lock) { output.Flush(); s_Out = null; } }
        }

        // ---- commands
        static void Execute(string line)
        {
            var args = Tokenize(line);
            string cmd = args[0].ToLowerInvariant();
            var rest = args.Skip(1).ToArray();
            switch (cmd)
            {
                case "show": foreach (var l in Format(Snapshot(), true)) Print(l); break;
                case "tap": Need(rest, 1, "tap PATH"); Tap(Resolve(rest[0])); break;
                case "type": Need(rest, 1, "type PATH TEXT"); TypeInto(Resolve(rest[0]), rest.Length > 1 ? TextAfter(line, 2) : ""); break;
                case "back":
                    Input.SetKey(KeyCode.Escape, true); Engine.Frame(); Input.SetKey(KeyCode.Escape, false); Engine.Frame();
                    break;
                case "wait":
                    Need(rest, 1, "wait SECONDS");
                    float until = Time.time + Num(rest[0]);
                    while (Time.time < until && !Engine.QuitRequested) Engine.Frame();
                    break;
                case "touch":
                    Need(rest, 2, "touch X Y [X2 Y2]");
                    var pts = new List<Vector2> { new Vector2(Num(rest[0]), Num(rest[1])) };
                    if (rest.Length >= 4) pts.Add(new Vector2(Num(rest[2]), Num(rest[3])));
                    Gesture(pts.ToArray(), pts.ToArray(), 2);
                    break;
                case "drag":
                    Need(rest, 4, "drag X1 Y1 X2 Y2 [FRAMES]");
                    Gesture(new[] { new Vector2(Num(rest[0]), Num(rest[1])) }, new[] { new Vector2(Num(rest[2]), Num(rest[3])) }, rest.Length > 4 ? (int)Num(rest[4]) : 10);
                    break;
                case "drag2":
                    bool late = Late(ref rest);
                    Need(rest, 4, "drag2 X1 Y1 X2 Y2 [FRAMES] [late]");
                    var a = new Vector2(Num(rest[0]), Num(rest[1])); var b = new Vector2(Num(rest[2]), Num(rest[3])); var apart = new Vector2(100, 0);
                    Gesture(new[] { a - apart, a + apart }, new[] { b - apart, b + apart }, rest.Length > 4 ? (int)Num(rest[4]) : 10, late);
                    break;
                case "pinch":
                    late = Late(ref rest);
                    Need(rest, 4, "pinch X Y FROM_DISTANCE TO_DISTANCE [FRAMES] [late]");
                    float cx = Num(rest[0]), cy = Num(rest[1]), d0 = Num(rest[2]) / 2, d1 = Num(rest[3]) / 2;
                    Gesture(new[] { new Vector2(cx - d0, cy), new Vector2(cx + d0, cy) }, new[] { new Vector2(cx - d1, cy), new Vector2(cx + d1, cy) }, rest.Length > 4 ? (int)Num(rest[4]) : 10, late);
                    break;
                case "send":
                    Need(rest, 2, "send OBJECT METHOD [ARG]");
                    Send(rest[0], rest[1], rest.Length > 2 ? TextAfter(line, 3) : null);
                    break;
                case "quit": case "exit": s_Quit = true; break;
                default:
                    if (!s_Commands.TryGetValue(cmd, out var h))
                        throw new CommandError("unknown command '" + cmd + "' (show, tap, type, back, wait, touch, drag, drag2, pinch, send, quit"
                            + string.Concat(s_Commands.Keys.Select(k => ", " + k)) + ")");
                    h(rest);
                    break;
            }
        }

        // A trailing "late": the second finger lands a frame after the first.
        static bool Late(ref string[] a) { bool late = a.Length > 0 && a[^1] == "late"; if (late) a = a[..^1]; return late; }
        static void Need(string[] a, int n, string usage) { if (a.Length < n) throw new CommandError("usage: " + usage); }
        static float Num(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : throw new CommandError("not a number: " + s);

        static List<string> Tokenize(string line)
        {
            var r = new List<string>(); var sb = new StringBuilder(); bool q = false, any = false;
            foreach (char ch in line)
            {
                if (ch == '"') { q = !q; any = true; }
                else if (char.IsWhiteSpace(ch) && !q) { if (any) r.Add(sb.ToString()); sb.Clear(); any = false; }
                else { sb.Append(ch); any = true; }
            }
            if (any) r.Add(sb.ToString());
            return r;
        }
        // The raw text after the first `skip` tokens (one surrounding pair of quotes removed).
        static string TextAfter(string line, int skip)
        {
            int i = 0;
            for (int t = 0; t < skip; t++)
            {
                while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
                bool q = false;
                while (i < line.Length && (q || !char.IsWhiteSpace(line[i]))) { if (line[i] == '"') q = !q; i++; }
            }
            var s = line.Substring(i).Trim();
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        // ---- screens
        // The top page is the last active page (a component with an `isDialog` field, false); then the open dialogs (true),
        // then other active children of the canvas (overlays such as status views).
        static IList<GameObject> DefaultScreens()
        {
            var canvas = GameObject.Find("MainCanvas");
            if (canvas == null) { var c = Object.FindObjectOfType<Canvas>(); canvas = c != null ? c.gameObject : null; }
            if (canvas == null) return new List<GameObject>();
            var kids = canvas.transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToList();
            var page = kids.LastOrDefault(g => Kind(g) == "page") ?? kids.LastOrDefault(g => Kind(g) == "overlay");
            var r = new List<GameObject>();
            if (page != null) r.Add(page);
            r.AddRange(kids.Where(g => Kind(g) == "dialog"));
            r.AddRange(kids.Where(g => g != page && Kind(g) == "overlay"));
            return r;
        }
        static string Kind(GameObject g)
        {
            foreach (var c in g.GetComponents<MonoBehaviour>())
                if (c.GetType().GetField("isDialog") is System.Reflection.FieldInfo f && f.FieldType == typeof(bool)) return (bool)f.GetValue(c) ? "dialog" : "page";
            return "overlay";
        }

        static GameObject Resolve(string path)
        {
            GameObject inactive = null;
            foreach (var s in Screens().Reverse())
            {
                var rel = path.StartsWith(s.name + "/") ? path.Substring(s.name.Length + 1) : path == s.name ? "" : path;
                var t = rel.Length == 0 ? s.transform : FindActive(s.transform, rel.Split('/'), 0) ?? s.transform.Find(rel);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                if (t != null) inactive ??= t.gameObject;
            }
            var g = GameObject.Find(path);
            if (g != null) return g;
            throw new CommandError((inactive != null ? "not active: " : "no such object: ") + path);
        }

        // Like Transform.Find, but when siblings share a name (list cells, several list views) the first active match wins.
        static Transform FindActive(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t.gameObject.activeInHierarchy ? t : null;
            if (parts[i].Length == 0) return FindActive(t, parts, i + 1);
            // NAME#K: the K-th child called NAME (1-based), for list cells that share a name
            int hash = parts[i].LastIndexOf('#'), k = 0;
            string name = hash > 0 && int.TryParse(parts[i].Substring(hash + 1), out k) ? parts[i].Substring(0, hash) : parts[i];
            foreach (Transform c in t)
                if (c.name == name && --k <= 0 && FindActive(c, parts, i + 1) is Transform r) return r;
            return null;
        }

        // ---- UI input
        static PointerEventData Pointer(GameObject go, Vector2 pos)
        {
            var es = EventSystem.current;
            var d = new PointerEventData(es) { position = pos, pressPosition = pos, pointerId = -1, eligibleForClick = true, clickCount = 1, clickTime = Time.unscaledTime };
            d.pointerEnter = go;
            return d;
        }
        static Vector2 Center(GameObject go)
        {
            if (!(go.transform is RectTransform rt)) return new Vector2(Screen.width / 2f, Screen.height / 2f);
            var c = new Vector3[4]; rt.GetWorldCorners(c);
            return (c[0] + c[2]) / 2f;
        }
        static GameObject PressDown(GameObject go, PointerEventData d)
        {
            var es = EventSystem.current;
            var sel = ExecuteEvents.GetEventHandler<ISelectHandler>(go);
            if (sel != es.currentSelectedGameObject) es.SetSelectedGameObject(null, d);
            var press = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            d.pointerPress = d.rawPointerPress = press;
            d.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            return press;
        }
        static void Release(GameObject over, PointerEventData d)
        {
            if (d.pointerPress != null) ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
            var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (d.pointerPress != null && d.pointerPress == click && d.eligibleForClick) ExecuteEvents.Execute(click, d, ExecuteEvents.pointerClickHandler);
            if (d.pointerDrag != null && d.dragging) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
        }

        static void Tap(GameObject go)
        {
            // Unlike Unity's input module, which raycasts at the pointer position and sends events
            // to whatever is on top there, this sends the events straight to the named object, so
            // a graphic lying over it does not block the tap.
            var d = Pointer(go, Center(go));
            var press = PressDown(go, d);
            Engine.Frame(); Engine.Frame();
            Release(go, d);
            if (press == null) Print("note: nothing at " + go.name + " takes a tap");
            else if (press.GetComponent<Selectable>() is Selectable s && s.isActiveAndEnabled && !s.IsInteractable()) Print("note: " + press.name + " is not interactable");
        }

        static void TypeInto(GameObject go, string text)
        {
            var es = EventSystem.current;
            if (go.GetComponent<InputField>() is InputField f && f.isActiveAndEnabled)
            {
                if (!f.IsInteractable()) throw new CommandError("not interactable: " + go.name);
                es.SetSelectedGameObject(go);
                f.ActivateInputField();
                Engine.Frame();
                f.text = text;
                Engine.Frame();
                es.SetSelectedGameObject(null);
                f.DeactivateInputField();
            }
            else if (go.GetComponent<Dropdown>() is Dropdown dd && dd.isActiveAndEnabled)
            {
                int i = dd.options.FindIndex(o => o.text == text);
                dd.value = i >= 0 ? i : (int)Num(text);
            }
            else if (go.GetComponent<Slider>() is Slider sl && sl.isActiveAndEnabled) sl.value = Num(text);
            else if (go.GetComponent<Toggle>() is Toggle tg && tg.isActiveAndEnabled) tg.isOn = text == "on" || text == "true" || text == "1";
            else throw new CommandError("no InputField, Dropdown, Slider or Toggle at " + go.name);
        }

        static void Send(string objectName, string method, string arg)
        {
            var go = GameObject.Find(objectName) ?? throw new CommandError("no such object: " + objectName);
            bool any = false;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                if (Engine.SendWithArg(mb, method, arg)) any = true;
            if (!any) throw new CommandError("no method " + method + " on " + objectName);
        }

        // ---- gestures at screen points (touches, the mouse for finger 0, and the UI under finger 0)
        internal static GameObject UIAt(Vector2 p)
        {
            // Unity's GraphicRaycaster works only on canvases that carry that component and sorts
            // hits by depth. This instead returns the first raycast-target graphic containing the
            // point. It checks canvases in descending sortingOrder, and within each canvas walks
            // its graphics in reverse hierarchy order.
            foreach (var canvas in Object.FindObjectsOfType<Canvas>().OrderByDescending(c => c.sortingOrder))
                foreach (var g in canvas.GetComponentsInChildren<Graphic>().Reverse())
                    if (g.raycastTarget && g.IsActive() && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, p) && g.Raycast(p, null))
                        return g.gameObject;
            return null;
        }

        static void Gesture(Vector2[] from, Vector2[] to, int frames, bool late = false)
        {
            frames = Math.Max(1, frames);
            int n = from.Length;
            var prev = (Vector2[])from.Clone();
            var ui = UIAt(from[0]);
            PointerEventData d = null;
            Touch[] Touches(Vector2[] pos, TouchPhase ph) => Enumerable.Range(0, n).Select(i => new Touch
            { fingerId = i, position = pos[i], rawPosition = pos[i], deltaPosition = pos[i] - prev[i], deltaTime = Engine.FrameTime, tapCount = 1, phase = ph }).ToArray();

            var began = Touches(from, TouchPhase.Began);
            if (late) { Input.SetTouches(began[0]); Input.SetMouse(from[0], true); Engine.Frame(); began[0].phase = TouchPhase.Stationary; }
            Input.SetTouches(began);
            Input.SetMouse(from[0], true);
            // Only finger 0 gets UI pointer events here, while Unity's input module sends them for
            // every touch, so a UI element under the second finger is never pressed, dragged or
            // clicked by these gestures.
            if (ui != null) { d = Pointer(ui, from[0]); PressDown(ui, d); }
            Engine.Frame();
            bool moves = Enumerable.Range(0, n).Any(i => from[i] != to[i]);
            if (moves)
                for (int f = 1; f <= frames; f++)
                {
                    var pos = Enumerable.Range(0, n).Select(i => Vector2.Lerp(from[i], to[i], (float)f / frames)).ToArray();
                    Input.SetTouches(Touches(pos, TouchPhase.Moved));
                    Input.SetMouse(pos[0], true);
                    if (d != null) DragStep(ui, d, pos[0] - prev[0], pos[0]);
                    prev = pos;
                    Engine.Frame();
                }
            else { Input.SetTouches(Touches(from, TouchPhase.Stationary)); Engine.Frame(); }
            Input.SetTouches(Touches(to, TouchPhase.Ended));
            Input.SetMouse(to[0], false);
            if (d != null) { d.position = to[0]; Release(UIAt(to[0]) ?? ui, d); }
            Engine.Frame();
            Input.SetTouches();
        }

        static void DragStep(GameObject ui, PointerEventData d, Vector2 delta, Vector2 pos)
        {
            d.position = pos; d.delta = delta;
            if (d.pointerDrag == null) return;
            // Unity starts a drag only after the pointer has moved past
            // EventSystem.pixelDragThreshold. Here the drag begins on the first moved frame,
            // however small the move, which also cancels the pending click when the drag handler
            // is not the pressed object.
            if (!d.dragging)
            {
                d.dragging = true;
                ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.beginDragHandler);
                if (d.pointerPress != d.pointerDrag)
                {
                    if (d.pointerPress != null) ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
                    d.eligibleForClick = false; d.pointerPress = null; d.rawPointerPress = null;
                }
            }
            ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
        }

        // ---- what the screen shows
        static string Path(Transform t, Transform root)
        {
            var parts = new List<string>();
            for (; t != null && t != root; t = t.parent) parts.Add(t.name);
            parts.Reverse();
            return string.Join("/", parts);
        }
        static string Q(string s)
        {
            s = (s ?? "").Replace("\r", "").Replace("\n", "\\n");
            if (s.Length > 100) s = s.Substring(0, 100) + "...";
            return "\"" + s + "\"";
        }
        static string F(float f) => (Math.Abs(f) < 0.005f ? 0f : f).ToString("0.##", CultureInfo.InvariantCulture);
        static string Name(Object o) => o == null ? null : !string.IsNullOrEmpty(o.name) ? o.name : o is Texture t ? t.width + "x" + t.height : o is Sprite s && s.texture != null ? s.texture.width + "x" + s.texture.height : "(unnamed)";

        static List<(string root, string path, string desc)> Snapshot()
        {
            var r = new List<(string, string, string)>();
            var screens = Screens();
            foreach (var screen in screens)
            {
                string root = (screen == screens[0] ? "page" : Kind(screen)) + " " + screen.name;
                r.Add((root, "", ""));
                var used = new HashSet<Graphic>();
                foreach (var inp in screen.GetComponentsInChildren<InputField>())
                { if (inp.textComponent != null) used.Add(inp.textComponent); if (inp.placeholder != null) used.Add(inp.placeholder); }
                foreach (var dd in screen.GetComponentsInChildren<Dropdown>()) if (dd.captionText != null) used.Add(dd.captionText);
                foreach (var t in screen.GetComponentsInChildren<Transform>())
                {
                    var parts = new List<string>();
                    foreach (var c in t.GetComponents<Behaviour>())
                    {
                        if (!c.isActiveAndEnabled) continue;
                        switch (c)
                        {
                            case InputField f:
                                var ph = f.placeholder as Text;
                                parts.Add("input " + Q(f.text) + (f.text.Length == 0 && ph != null ? " (" + ph.text + ")" : "") + (f.IsInteractable() ? "" : " disabled"));
                                break;
                            case Button b:
                                var label = Label(b, used);
                                parts.Add("button" + (label != null ? " " + Q(label) : "") + (b.IsInteractable() ? "" : " disabled"));
                                break;
                            case Toggle tg:
                                var tl = Label(tg, used);
                                parts.Add("toggle " + (tg.isOn ? "on" : "off") + (tl != null ? " " + Q(tl) : "") + (tg.IsInteractable() ? "" : " disabled"));
                                break;
                            case Slider s: parts.Add("slider " + F(s.value)); break;
                            case Dropdown dd: parts.Add("dropdown " + dd.value + (dd.value < dd.options.Count ? " " + Q(dd.options[dd.value].text) : "")); break;
                            case Text tx when !used.Contains(tx): parts.Add(Q(tx.text)); break;
                            case Image im:
                                if (im.type == Image.Type.Filled) parts.Add("fill " + F(im.fillAmount));
                                if (im.sprite != null) parts.Add("image " + Name(im.sprite));
                                break;
                            case RawImage ri when ri.texture != null: parts.Add("texture " + Name(ri.texture)); break;
                        }
                    }
                    if (parts.Count > 0) r.Add((root, Path(t, screen.transform), string.Join(", ", parts)));
                }
            }
            // the 3D scene (what the camera would show): models' renderers, animations and lights, and the placement of groups that hold them
            var scene = new List<(string, string, string)>();
            foreach (var go in Engine.SceneObjects(false))
            {
                if (go.GetComponentInParent<Canvas>() != null) continue;
                var t = go.transform; var parts = new List<string>();
                foreach (var c in go.GetComponents<Component>())
                    switch (c)
                    {
                        case LineRenderer lr when lr.enabled: parts.Add("line " + string.Join(" to ", lr.m_Positions.Select(p => "(" + F(p.x) + ", " + F(p.y) + ", " + F(p.z) + ")"))); break;
                        case Renderer rd when rd.enabled: parts.Add("material " + string.Join(" ", rd.sharedMaterials.Select(m => m == null ? "none" : m.name + (m.mainTexture != null ? " (texture " + Name(m.mainTexture) + ")" : "")))); break;
                        case Animation an when an.clip != null: parts.Add("animation " + (an.isPlaying ? an.PlayingClip : an.clip.name) + (an.isPlaying ? (an[an.clip.name].speed == 0 ? " paused" : " playing") : " stopped")); break;
                        case TextMesh tm: parts.Add("text " + Q(tm.text)); break;
                        case MeshFilter mf when mf.sharedMesh != null && mf.sharedMesh.colors.Length > 0:
                            var cs = mf.sharedMesh.colors.Select(c => (Color32)c).Select(c => "#" + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2")).Distinct().ToList();
                            parts.Add("colours " + string.Join(" ", cs.Take(3)) + (cs.Count > 3 ? " ... (" + cs.Count + " distinct)" : "")); break;
                        case Camera cam when cam.enabled && cam.targetTexture != null: parts.Add("camera to " + Name(cam.targetTexture) + " size " + F(cam.orthographicSize)); break;
                        case Animator am: parts.Add("animator " + am.Describe()); break;
                        case Light l when l.enabled: parts.Add("light " + F(l.intensity)); break;
                    }
                if (parts.Count == 0 && go.GetComponentsInChildren<Renderer>().Length > 0 && (t.localPosition != Vector3.zero || t.localRotation != Quaternion.identity || t.localScale != Vector3.one))
                    parts.Add("at (" + F(t.localPosition.x) + ", " + F(t.localPosition.y) + ", " + F(t.localPosition.z) + ") rotation (" + F(t.localEulerAngles.x) + ", " + F(t.localEulerAngles.y) + ", " + F(t.localEulerAngles.z) + ") scale " + F(t.localScale.x));
                if (parts.Count > 0) scene.Add(("scene", Path(t, null), string.Join(", ", parts)));
            }
            if (scene.Count > 0) { r.Add(("scene", "", "")); r.AddRange(scene); }
            return r;
        }
        static string Label(Selectable s, HashSet<Graphic> used)
        {
            foreach (var tx in s.GetComponentsInChildren<Text>())
                if (!used.Contains(tx) && tx.GetComponentInParent<Selectable>() == s && tx.isActiveAndEnabled) { used.Add(tx); return tx.text; }
            return null;
        }

        static IEnumerable<string> Format(IEnumerable<(string root, string path, string desc)> lines, bool headers)
        {
            foreach (var l in lines)
                if (l.path == "" && l.desc == "") { if (headers) yield return "== " + l.root; }
                else yield return "  " + (l.path == "" ? "." : l.path) + ": " + l.desc;
        }

        static void PrintChanges()
        {
            var now = Snapshot();
            var oldRoots = s_Last.Where(l => l.path == "" && l.desc == "").Select(l => l.root).ToList();
            var newRoots = now.Where(l => l.path == "" && l.desc == "").Select(l => l.root).ToList();
            foreach (var root in oldRoots.Except(newRoots)) Print("== closed " + root);
            foreach (var root in newRoots)
            {
                var cur = now.Where(l => l.root == root && l.path + l.desc != "").ToList();
                if (!oldRoots.Contains(root)) { Print("== " + root); foreach (var l in Format(cur, false)) Print(l); continue; }
                var old = s_Last.Where(l => l.root == root && l.path + l.desc != "").ToList();
                var oldSet = new HashSet<(string, string, string)>(old);
                var curPaths = new HashSet<string>(cur.Select(l => l.path));
                var changed = cur.Where(l => !oldSet.Contains(l)).ToList();
                var gone = old.Where(l => !curPaths.Contains(l.path)).ToList();
                if (changed.Count == 0 && gone.Count == 0) continue;
                Print("== " + root);
                foreach (var l in Format(changed, false)) Print(l);
                foreach (var l in gone) Print("  " + l.path + ": (gone)");
            }
            s_Last = now;
        }
    }
}
