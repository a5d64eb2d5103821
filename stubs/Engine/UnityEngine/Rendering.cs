// Stand-in for UnityEngine rendering, animation and physics components (Unity engine): plain data holders, a simple camera model, ray-box physics.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Data holders for rendering, animation and physics components, a perspective or orthographic
    /// camera model that maps screen, viewport and world points through the camera transform, and
    /// ray tests against the bounds of the scene's colliders.
    /// </summary>
    public class Shader : Object
    {
        /// <summary>
        /// Any name yields a new shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { m_Name = name };
        /// <summary>
        /// Ids come from string hashing, so two names can share one; Unity gives each property name
        /// its own id.
        /// </summary>
        public static int PropertyToID(string name) => name.GetHashCode();
    }
    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public int renderQueue = 2000;
        [SerializeField] internal List<string> m_Keys = new List<string>();
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; m_Name = shader?.name ?? ""; }
        /// <summary>
        /// Keywords and renderQueue are not copied here; Unity copies them with the other
        /// properties.
        /// </summary>
        public Material(Material source) { m_Name = source.m_Name; shader = source.shader; color = source.color; mainTexture = source.mainTexture; foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value; }
        internal Material() { shader = Shader.Find("Standard"); } // a material from a view has the default shader
        public void SetColor(string n, Color c) { if (n == "_Color") color = c; m_Props[n] = c; }
        public Color GetColor(string n) => n == "_Color" ? color : m_Props.TryGetValue(n, out var v) && v is Color c ? c : default;
        public void SetTexture(string n, Texture t) { if (n == "_MainTex") mainTexture = t; m_Props[n] = t; }
        public Texture GetTexture(string n) => n == "_MainTex" ? mainTexture : m_Props.TryGetValue(n, out var v) ? v as Texture : null;
        public void SetFloat(string n, float f) => m_Props[n] = f;
        public float GetFloat(string n) => m_Props.TryGetValue(n, out var v) && v is float f ? f : 0f;
        /// <summary>
        /// Stored as an int, so GetFloat on the same name returns 0 here; Unity stores SetInt
        /// values as floats.
        /// </summary>
        public void SetInt(string n, int i) => m_Props[n] = i;
        public bool HasProperty(string n) => n == "_Color" || n == "_MainTex" || m_Props.ContainsKey(n);
        public void EnableKeyword(string k) { if (!m_Keys.Contains(k)) m_Keys.Add(k); }
        public void DisableKeyword(string k) => m_Keys.Remove(k);
    }

    [Serializable]
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        [SerializeField] internal Bounds m_Bounds = new Bounds(Vector3.zero, Vector3.one);
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }
        public int vertexCount => vertices.Length;
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            m_Bounds = b;
        }
        /// <summary>
        /// Leaves normals untouched; Unity computes them from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
        /// <summary>
        /// Normals and uv are kept here; Unity clears all vertex data.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; colors = new Color[0]; triangles = new int[0]; }
        // a mesh a view names: Unity's built-in "Cube" (unit cube corners) and "Plane" (10x10 grid, 11x11 vertices) carry their vertices
        internal static Mesh Named(string name)
        {
            var m = new Mesh { m_Name = name };
            if (name == "Cube") m.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
            else if (name == "Plane") m.vertices = Enumerable.Range(0, 121).Select(i => new Vector3(i % 11 - 5, 0, i / 11 - 5)).ToArray();
            if (m.vertices.Length > 0) m.RecalculateBounds();
            return m;
        }
    }
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself; Unity hands out a per-filter copy of it.
        /// </summary>
        public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh { m_Name = name }; return sharedMesh; } set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// Only checks enabled and active state; in Unity it means some camera sees the renderer.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        public Material[] sharedMaterials = new Material[0];
        public Material sharedMaterial { get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null; set => sharedMaterials = new[] { value }; }
        public Material material
        {
            // A present shared material is returned as is; Unity gives the renderer its own copy
            // on first access.
            get { if (sharedMaterials.Length == 0 || sharedMaterials[0] == null) sharedMaterials = new[] { new Material { m_Name = name + " (Instance)" } }; return sharedMaterials[0]; }
            set => sharedMaterial = value;
        }
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value ?? new Material[0]; }
        public int sortingOrder { get; set; }
        public bool receiveShadows { get; set; } = true;
        public Bounds bounds => Physics.WorldBounds(gameObject);
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class LineRenderer : Renderer
    {
        public Vector3[] m_Positions = new Vector3[0];
        public float startWidth = 1, endWidth = 1, widthMultiplier = 1;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true, loop;
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetPositions(Vector3[] positions) { positionCount = Math.Max(positionCount, positions.Length); Array.Copy(positions, m_Positions, positions.Length); }
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_Positions.Length); Array.Copy(m_Positions, positions, n); return n; }
        public void SetPosition(int index, Vector3 p) => m_Positions[index] = p;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }
    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1;
    }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Directional;
        public float intensity = 1f, range = 10f, spotAngle = 30f, shadowStrength = 1f;
        public Color color = Color.white;
        public LightShadows shadows;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        public bool orthographic;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public float aspect => (float)pixelWidth / pixelHeight;
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);

        static IEnumerable<Camera> All => Engine.SceneObjects(false).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled);
        /// <summary>
        /// Unity looks only for the MainCamera tag; this falls back to the name and then to any
        /// enabled camera.
        /// </summary>
        public static Camera main => All.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? All.FirstOrDefault(c => c.name == "MainCamera") ?? All.FirstOrDefault();
        public static Camera current => main;
        public static Camera[] allCameras => All.ToArray();
        public static int allCamerasCount => All.Count();

        float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = pos.x / pixelWidth * 2f - 1f, ny = pos.y / pixelHeight * 2f - 1f;
            var t = transform;
            if (orthographic)
                return new Ray(t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize) + t.forward * nearClipPlane, t.forward);
            var dir = t.rotation * new Vector3(nx * TanHalf * aspect, ny * TanHalf, 1f);
            return new Ray(t.position + dir * nearClipPlane, dir);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            var l = Quaternion.Inverse(t.rotation) * (position - t.position);
            float sx, sy;
            if (orthographic) { sx = l.x / (orthographicSize * aspect); sy = l.y / orthographicSize; }
            else { float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z; sx = l.x / (z * TanHalf * aspect); sy = l.y / (z * TanHalf); }
            return new Vector3((sx + 1f) * 0.5f * pixelWidth, (sy + 1f) * 0.5f * pixelHeight, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = position.x / pixelWidth * 2f - 1f, ny = position.y / pixelHeight * 2f - 1f, z = position.z;
            var l = orthographic ? new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, z) : new Vector3(nx * TanHalf * aspect * z, ny * TanHalf * z, z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 WorldToViewportPoint(Vector3 position) { var s = WorldToScreenPoint(position); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Ray ViewportPointToRay(Vector3 p) => ScreenPointToRay(ViewportToScreenPoint(p));
        public void Render() { }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public class AnimationClip : Object
    {
        public float length = 1f;
        public float frameRate = 30f;
        public WrapMode wrapMode;
        public bool legacy = true;
    }
    public class AnimationState
    {
        internal float m_Start;
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float weight { get; set; }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 1f;
        public float normalizedTime => length > 0 ? time / length : 0;
    }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        public AnimationClip clip;
        public AnimationClip[] clips = new AnimationClip[0];
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        AnimationState m_Playing;

        public AnimationState this[string name] => State(name);
        AnimationState State(string name)
        {
            if (name == null) return null;
            if (!m_States.TryGetValue(name, out var s))
            {
                var c = (clip != null && clip.name == name) ? clip : clips.FirstOrDefault(x => x != null && x.name == name) ?? new AnimationClip { m_Name = name };
                m_States[name] = s = new AnimationState { name = name, clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
            }
            return s;
        }
        public System.Collections.IEnumerator GetEnumerator() => (clip != null ? new[] { clip } : new AnimationClip[0]).Concat(clips).Where(c => c != null).Select(c => State(c.name)).Distinct().GetEnumerator();
        public int GetClipCount() => clips.Length;
        public bool isPlaying => m_Playing != null && IsRunning(m_Playing);
        bool IsRunning(AnimationState s) =>
            s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong || s.wrapMode == WrapMode.ClampForever || s.speed == 0 ||
            Time.time - s.m_Start < s.length / Math.Abs(s.speed);
        public bool IsPlaying(string name) => m_Playing != null && m_Playing.name == name && IsRunning(m_Playing);
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation)
        {
            var s = State(animation);
            if (s == null) return false;
            // time is set to 0 and never advanced, while Unity advances it each frame; whether the
            // state still plays comes from Time.time against m_Start instead.
            s.m_Start = Time.time; s.time = 0; s.enabled = true; s.weight = 1;
            m_Playing = s;
            return true;
        }
        public void CrossFade(string animation) => Play(animation);
        /// <summary>
        /// No blending here; the state starts at once, while Unity fades over fadeLength.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void Stop() { if (m_Playing != null) m_Playing.enabled = false; m_Playing = null; }
        public void Stop(string name) { if (m_Playing?.name == name) Stop(); }
        public void AddClip(AnimationClip c, string newName) { c.m_Name = newName; clips = clips.Concat(new[] { c }).ToArray(); }
        public string PlayingClip => isPlaying ? m_Playing.name : null;
        void OnEnable() { if (playAutomatically && m_Playing == null) Play(); }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        readonly List<string> m_Triggers = new List<string>();
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public void SetBool(string name, bool value) => m_Params[name] = value;
        public bool GetBool(string name) => m_Params.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => m_Params[name] = value;
        public int GetInteger(string name) => m_Params.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => m_Params[name] = value;
        public float GetFloat(string name) => m_Params.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetTrigger(string name) { if (!m_Triggers.Contains(name)) m_Triggers.Add(name); }
        public void ResetTrigger(string name) => m_Triggers.Remove(name);
        /// <summary>
        /// Only records the name under the key "state"; Unity jumps the state machine to that
        /// state.
        /// </summary>
        public void Play(string stateName) => m_Params["state"] = stateName;
        public string Describe() => string.Join(" ", m_Params.Select(kv => kv.Key + "=" + kv.Value).Concat(m_Triggers.Select(t => t + "!")));
    }

    public class Collider : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger;
        public Bounds bounds => Physics.ColliderBounds(this);
    }
    public sealed class BoxCollider : Collider { public Vector3 center; public Vector3 size = Vector3.one; }
    public sealed class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
    public sealed class MeshCollider : Collider { public Mesh sharedMesh; public bool convex; }
    public sealed class CharacterController : Collider
    {
        public float height = 2f, radius = 0.5f, slopeLimit = 45f, stepOffset = 0.3f;
        public Vector3 center;
        public bool isGrounded { get; private set; } = true;
        public Vector3 velocity { get; private set; }
        public bool SimpleMove(Vector3 speed)
        {
            velocity = new Vector3(speed.x, 0, speed.z);
            transform.position += velocity * Time.deltaTime;
            // isGrounded never changes from true and no gravity is applied here; Unity's
            // SimpleMove adds gravity.
            return isGrounded;
        }
        /// <summary>
        /// Moves with no collision test and returns None; Unity stops at colliders and reports
        /// contacts.
        /// </summary>
        public CollisionFlags Move(Vector3 motion) { transform.position += motion; return CollisionFlags.None; }
    }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    public enum ForceMode { Force, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public sealed class Rigidbody : Component
    {
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic;
        public Vector3 velocity, angularVelocity;
        /// <summary>
        /// Forces are ignored and the body is never simulated here.
        /// </summary>
        public void AddForce(Vector3 force) { }
        public void AddForce(Vector3 force, ForceMode mode) { }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.GetComponent<Rigidbody>() : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var all = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = all.Length > 0 ? all[0] : default;
            return all.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance) => Raycast(ray, out _, maxDistance);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, float.PositiveInfinity);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => RaycastAll(ray, maxDistance, DefaultRaycastLayers);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var go in Engine.SceneObjects(false))
            {
                if (((1 << go.layer) & layerMask) == 0) continue;
                foreach (var c in go.GetComponents<Collider>())
                {
                    if (!c.enabled || !HitCollider(c, ray, out var d, out var n) || d > maxDistance) continue;
                    hits.Add(new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c });
                }
            }
            // Sorted nearest first here; Unity's RaycastAll gives no order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
        static bool HitCollider(Collider c, Ray ray, out float dist, out Vector3 normal)
        {
            // Every hit reports the reversed ray direction as its normal, not the surface normal
            // Unity gives.
            normal = -ray.direction;
            if (c is BoxCollider box)
            {
                var t = c.transform;
                var o = t.InverseTransformPoint(ray.origin);
                var d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
                var h = box.size * 0.5f;
                return RayBox(o, d, box.center - h, box.center + h, out dist);
            }
            // Colliders other than boxes, spheres among them, are tested as their world-aligned
            // bounding box.
            var b = ColliderBounds(c);
            return RayBox(ray.origin, ray.direction, b.min, b.max, out dist);
        }
        internal static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float dist)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < min[i] || o[i] > max[i]) { dist = 0; return false; } continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { var x = t1; t1 = t2; t2 = x; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
            }
            dist = tmin >= 0 ? tmin : tmax;
            return tmax >= tmin && tmax >= 0;
        }
        static Bounds Transformed(Transform t, Vector3 center, Vector3 size)
        {
            var h = size * 0.5f;
            Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
            return b;
        }
        internal static Bounds ColliderBounds(Collider c)
        {
            switch (c)
            {
                case BoxCollider box: return Transformed(c.transform, box.center, box.size);
                case SphereCollider s: return Transformed(c.transform, s.center, Vector3.one * (s.radius * 2));
                case CharacterController cc: return Transformed(c.transform, cc.center, new Vector3(cc.radius * 2, cc.height, cc.radius * 2));
                case MeshCollider mc when mc.sharedMesh != null: return Transformed(c.transform, mc.sharedMesh.bounds.center, mc.sharedMesh.bounds.size);
                default: return WorldBounds(c.gameObject, false);
            }
        }
        internal static Bounds WorldBounds(GameObject go, bool useCollider = true)
        {
            var t = go.transform;
            var box = useCollider ? go.GetComponent<BoxCollider>() : null;
            if (box != null) return Transformed(t, box.center, box.size);
            var mf = go.GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null) return Transformed(t, mf.sharedMesh.bounds.center, mf.sharedMesh.bounds.size);
            var sm = go.GetComponent<SkinnedMeshRenderer>();
            if (sm != null && sm.sharedMesh != null) return Transformed(t, sm.sharedMesh.bounds.center, sm.sharedMesh.bounds.size);
            return Transformed(t, Vector3.zero, Vector3.one);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public bool overrideSorting;
        public Camera worldCamera;
        public float scaleFactor = 1f;
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas { get { Canvas r = this; for (var t = transform.parent; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) r = c; } return r; } }
        /// <summary>
        /// Does nothing here; Unity runs pending canvas layout updates.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
}
