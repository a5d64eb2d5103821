// Stand-in for the camera's view of the world: the player's `target`, `lose` and `ground` commands feed Vuforia.
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;

namespace Vuforia
{
    internal static class VuforiaPlayer
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            Player.RegisterCommand("target", a => Track(a, TrackableBehaviour.Status.TRACKED));
            Player.RegisterCommand("lose", a => Track(a, TrackableBehaviour.Status.NOT_FOUND));
            Player.RegisterCommand("ground", Ground);
        }

        static bool Running(VuforiaState st)
        {
            if (!st.started) { VuforiaState.Print("not running"); return false; }
            var cam = VuforiaBehaviour.Instance;
            if (cam != null && !(cam.enabled && cam.gameObject.activeInHierarchy)) { VuforiaState.Print("camera is off"); return false; }
            return true;
        }

        /// <summary>
        /// A target's status changes only when the player types the command. Only enabled, active
        /// trackables whose name matches exactly, case included, are updated.
        /// </summary>
        static void Track(string[] args, TrackableBehaviour.Status status)
        {
            string name = string.Join(" ", args).Trim();
            var st = VuforiaState.Get();
            if (name.Length == 0) { VuforiaState.Print("usage: target|lose NAME"); return; }
            if (!Running(st)) return;
            if (!st.activeDataSets.Any(d => d.targets.Contains(name)))
            {
                VuforiaState.Print("no active dataset has a target " + name);
                return;
            }
            st.trackables.RemoveAll(t => t == null);
            var seen = st.trackables.Where(t => t.TrackableName == name && t.enabled && t.gameObject.activeInHierarchy).ToList();
            VuforiaState.Print("target " + name + (status == TrackableBehaviour.Status.TRACKED ? " tracked" : " lost"));
            foreach (var t in seen) t.SetStatus(status);
        }

        static void Ground(string[] args)
        {
            var st = VuforiaState.Get();
            if (args.Length < 2 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            {
                VuforiaState.Print("usage: ground X Y");
                return;
            }
            if (!Running(st)) return;
            if (TrackerManager.Instance.GetTracker<PositionalDeviceTracker>() == null) { VuforiaState.Print("no device tracker"); return; }
            var hit = GroundHit(new Vector2(x, y));
            if (hit == null) { VuforiaState.Print("no floor at (" + x + ", " + y + ")"); return; }
            st.groundFound = true;
            var p = hit.Position;
            VuforiaState.Print(string.Format(CultureInfo.InvariantCulture, "ground plane found at ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z));
            st.planeFinders.RemoveAll(f => f == null);
            foreach (var f in st.planeFinders.Where(f => f.enabled && f.gameObject.activeInHierarchy).ToList())
                f.OnAutomaticHitTest.Invoke(hit);
        }

        // Where the camera ray through a screen point meets the floor (the y = 0 plane).
        internal static HitTestResult GroundHit(Vector2 screen)
        {
            // Vuforia hit-tests against a plane it has detected. This stub casts the screen ray
            // onto the fixed y = 0 plane and gives null when the ray misses the plane or points
            // away from it.
            Camera cam = VuforiaBehaviour.Instance != null ? VuforiaBehaviour.Instance.GetComponent<Camera>() : null;
            if (cam == null) cam = Camera.main;
            if (cam == null) cam = Object.FindObjectOfType<Camera>();
            if (cam == null) return null;
            Ray ray = cam.ScreenPointToRay(new Vector3(screen.x, screen.y, 0f));
            if (!new Plane(Vector3.up, Vector3.zero).Raycast(ray, out float d) || d <= 0f) return null;
            return new HitTestResult(ray.GetPoint(d), Quaternion.identity);
        }
    }
}
