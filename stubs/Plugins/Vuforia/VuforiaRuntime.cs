// Stand-in for Vuforia's runtime (VuforiaRuntime, VuforiaARController, TrackerManager, trackers, DataSet): a plain AR device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Host;

namespace Vuforia
{
    public static class VuforiaUnity
    {
        public enum InitError
        {
            INIT_EXTERNAL_DEVICE_NOT_DETECTED = -10,
            INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH = -9,
            INIT_LICENSE_ERROR_INVALID_KEY = -8,
            INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT = -7,
            INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT = -6,
            INIT_LICENSE_ERROR_CANCELED_KEY = -5,
            INIT_LICENSE_ERROR_MISSING_KEY = -4,
            INIT_NO_CAMERA_ACCESS = -3,
            INIT_DEVICE_NOT_SUPPORTED = -2,
            INIT_ERROR = -1,
        }

        public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
    }

    // Everything the device holds; dropped when the engine resets (its hidden GameObject is gone).
    internal sealed class VuforiaState
    {
        static VuforiaState current;
        static GameObject sentinel;

        internal readonly VuforiaRuntime runtime = new VuforiaRuntime();
        internal readonly VuforiaARController controller = new VuforiaARController();
        internal readonly TrackerManager trackers = new TrackerManager();
        internal readonly List<DataSet> activeDataSets = new List<DataSet>();
        internal readonly List<TrackableBehaviour> trackables = new List<TrackableBehaviour>();
        internal readonly List<PlaneFinderBehaviour> planeFinders = new List<PlaneFinderBehaviour>();
        internal bool initializing, initialized, started, groundFound;

        internal static VuforiaState Get()
        {
            if (current == null || sentinel == null)
            {
                current = new VuforiaState();
                sentinel = new GameObject("[Vuforia]");
            }
            return current;
        }

        internal static void Print(string line) => Player.Print("Vuforia: " + line);
    }

    public class VuforiaRuntime
    {
        /// <summary>
        /// No code in this stub ever invokes the registered init-error callbacks, so initialization
        /// never reports a failure, whereas Vuforia passes errors such as a missing or invalid
        /// license key to them.
        /// </summary>
        Action<VuforiaUnity.InitError> onError;

        public static VuforiaRuntime Instance => VuforiaState.Get().runtime;

        public void RegisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback) => onError += callback;
        public void UnregisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback) => onError -= callback;

        /// <summary>
        /// Initialization here never fails: one posted engine step later it marks the device
        /// initialized and started and raises both callback lists, whereas in Vuforia
        /// initialization can end with an InitError.
        /// </summary>
        public void InitVuforia()
        {
            var st = VuforiaState.Get();
            if (st.initialized || st.initializing) return;
            st.initializing = true;
            Engine.Post(() =>
            {
                if (st != VuforiaState.Get()) return;
                st.initializing = false;
                st.initialized = true;
                st.trackers.InitTracker<ObjectTracker>();
                st.trackers.InitTracker<PositionalDeviceTracker>();
                st.controller.RaiseInitialized();
                st.started = true;
                VuforiaState.Print("started (object tracker, device tracker)");
                st.controller.RaiseStarted();
            });
        }
    }

    public class VuforiaARController
    {
        Action onInitialized, onStarted;

        public static VuforiaARController Instance => VuforiaState.Get().controller;

        public void RegisterVuforiaInitializedCallback(Action callback)
        {
            onInitialized += callback;
            if (VuforiaState.Get().initialized) Call(callback);
        }

        public void UnregisterVuforiaInitializedCallback(Action callback) => onInitialized -= callback;

        public void RegisterVuforiaStartedCallback(Action callback)
        {
            onStarted += callback;
            if (VuforiaState.Get().started) Call(callback);
        }

        public void UnregisterVuforiaStartedCallback(Action callback) => onStarted -= callback;

        internal void RaiseInitialized() => Call(onInitialized);
        internal void RaiseStarted() => Call(onStarted);

        static void Call(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList())
                try { d(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class VuforiaRuntimeUtilities
    {
        /// <summary>
        /// Always true in this stub, whereas Vuforia's answer depends on whether Vuforia support is
        /// enabled for the project.
        /// </summary>
        public static bool IsVuforiaEnabled() => true;
    }

    public class TrackerManager
    {
        readonly Dictionary<Type, Tracker> trackers = new Dictionary<Type, Tracker>();

        public static TrackerManager Instance => VuforiaState.Get().trackers;

        public T GetTracker<T>() where T : Tracker => trackers.TryGetValue(typeof(T), out var t) ? (T)t : null;

        public T InitTracker<T>() where T : Tracker
        {
            if (!VuforiaState.Get().initialized) return null;
            if (!trackers.TryGetValue(typeof(T), out var t))
                trackers[typeof(T)] = t = (Tracker)Activator.CreateInstance(typeof(T), true);
            return (T)t;
        }
    }

    public abstract class Tracker
    {
    }

    public class ObjectTracker : Tracker
    {
        internal ObjectTracker() { }

        public DataSet CreateDataSet() => new DataSet();

        public bool ActivateDataSet(DataSet dataSet)
        {
            var st = VuforiaState.Get();
            if (dataSet == null || dataSet.Path == null) return false;
            if (!st.activeDataSets.Contains(dataSet)) st.activeDataSets.Add(dataSet);
            foreach (var name in dataSet.targets)
            {
                if (st.trackables.Any(t => t != null && t.TrackableName == name)) continue;
                var go = new GameObject(name);
                go.AddComponent<ImageTargetBehaviour>().SetName(name);
            }
            VuforiaState.Print("dataset " + dataSet.Name + " activated: targets " + string.Join(", ", dataSet.targets));
            return true;
        }
    }

    public class DataSet
    {
        internal string Path;
        internal readonly List<string> targets = new List<string>();

        internal string Name => System.IO.Path.GetFileNameWithoutExtension(Path);

        // Reads the dataset's .xml for its target names; the .dat beside it must exist, as on the device.
        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            // The storageType argument is ignored and path is read as a file-system path exactly
            // as given, whereas Vuforia resolves it against the app's bundled resources or its
            // storage unless the type is STORAGE_ABSOLUTE.
            string dat = System.IO.Path.ChangeExtension(path, ".dat");
            if (!File.Exists(path) || !File.Exists(dat))
            {
                Debug.LogError("Vuforia: dataset not found: " + path + (File.Exists(path) ? " (no .dat)" : ""));
                return false;
            }
            try
            {
                var tracking = XDocument.Load(path).Descendants().FirstOrDefault(e => e.Name.LocalName == "Tracking");
                targets.Clear();
                if (tracking != null)
                    foreach (var e in tracking.Elements())
                    {
                        string n = (string)e.Attribute("name");
                        if (!string.IsNullOrEmpty(n) && !targets.Contains(n)) targets.Add(n);
                    }
            }
            catch (Exception e)
            {
                Debug.LogError("Vuforia: dataset " + path + " unreadable: " + e.Message);
                return false;
            }
            Path = path;
            return true;
        }
    }

    public class PositionalDeviceTracker : Tracker
    {
        internal PositionalDeviceTracker() { }

        public GameObject CreatePlaneAnchor(string anchorName, HitTestResult hitTestResult)
        {
            if (hitTestResult == null) return null;
            var go = new GameObject(anchorName);
            go.transform.position = hitTestResult.Position;
            go.transform.rotation = hitTestResult.Rotation;
            return go;
        }
    }

    public class HitTestResult
    {
        public Vector3 Position { get; }
        public Quaternion Rotation { get; }

        internal HitTestResult(Vector3 position, Quaternion rotation) { Position = position; Rotation = rotation; }
    }
}
