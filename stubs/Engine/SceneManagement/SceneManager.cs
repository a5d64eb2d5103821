// Stand-in for UnityEngine.SceneManagement (Unity engine): a scene is a view (Resources "scenes/NAME" or one a loaded bundle registered) instantiated into the one running scene.
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get; internal set; }
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, GameObject> s_BundleScenes = new Dictionary<string, GameObject>();
        static Scene s_Active = new Scene { name = "Main", isLoaded = true };

        public static Scene GetActiveScene() => s_Active;
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !s_BundleScenes.TryGetValue(sceneName, out var view)) view = Resources.Load<GameObject>("scenes/" + sceneName);
            if (view == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            Engine.Post(() =>
            {
                Object.Instantiate(view).name = view.name;
                // Single mode here only replaces the active scene's name and keeps every object
                // already loaded, whereas Unity unloads the loaded scenes first.
                if (mode == LoadSceneMode.Single) s_Active = new Scene { name = sceneName, isLoaded = true };
                op.SetDone();
            });
            return op;
        }
    }
}
