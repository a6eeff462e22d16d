// Stand-in for Unity's UnityEngine.SceneManagement: scenes are names with no content of their own (a
// host may register a builder for a name). LoadSceneAsync holds at progress 0.9 while
// allowSceneActivation is false; a Single load destroys the old scenes' roots but DontDestroyOnLoad
// ones; sceneLoaded fires. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public partial struct Scene
    {
        internal int handle;

        public string name { get { return SceneManager.Info(handle)?.name; } }
        /// <summary>
        /// path is the string the load was given, with backslashes turned into slashes, so loading
        /// "Menu" gives path "Menu"; Unity reports the scene asset's path from the build settings
        /// instead.
        /// </summary>
        public string path { get { return SceneManager.Info(handle)?.path; } }

        public bool IsValid() { return SceneManager.Info(handle) != null; }

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            // An unknown or unloaded handle gives an empty array here, while Unity throws an
            // ArgumentException for a scene that is not loaded.
            return EngineHost.LiveGameObjects().Where(g => ReferenceEquals(g.transform.parent, null) && g.sceneHandle == h).ToArray();
        }

        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static partial class SceneManager
    {
        internal class SceneInfo
        {
            public string name;
            public string path;
        }

        internal const int DontDestroyHandle = -1;
        private static readonly Dictionary<int, SceneInfo> scenes = new Dictionary<int, SceneInfo>();
        private static int nextHandle = 1;
        private static int activeHandle;
        private static int? buildingHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneInfo Info(int handle)
        {
            SceneInfo info;
            return scenes.TryGetValue(handle, out info) ? info : null;
        }

        internal static Scene SceneFromHandle(int handle) { return new Scene { handle = handle }; }

        internal static void ResetScenes(string firstScene)
        {
            scenes.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            buildingHandle = null;
            scenes[DontDestroyHandle] = new SceneInfo { name = "DontDestroyOnLoad", path = "DontDestroyOnLoad" };
            activeHandle = CreateScene(firstScene).handle;
        }

        private static Scene CreateScene(string nameOrPath)
        {
            int h = nextHandle++;
            string path = nameOrPath.Replace('\\', '/');
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (name.EndsWith(".unity")) { name = name.Substring(0, name.Length - 6); }
            scenes[h] = new SceneInfo { name = name, path = path };
            return SceneFromHandle(h);
        }

        /// <summary>Scene that new GameObjects join: the one being built, else the active one.</summary>
        internal static int NewObjectHandle { get { return buildingHandle ?? activeHandle; } }

        public static Scene GetActiveScene() { return SceneFromHandle(activeHandle); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || scene.handle == DontDestroyHandle) { return false; }
            Scene old = SceneFromHandle(activeHandle);
            activeHandle = scene.handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            KeyValuePair<int, SceneInfo> s = scenes.FirstOrDefault(p => p.Key != DontDestroyHandle && (p.Value.name == name || p.Value.path == name));
            return SceneFromHandle(s.Value == null ? 0 : s.Key);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            SceneLoadOperation op = new SceneLoadOperation(sceneName, mode);
            op.Track();
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid()) { throw new ArgumentException("Scene to unload is invalid"); }
            SceneUnloadOperation op = new SceneUnloadOperation(scene);
            op.Track();
            return op;
        }

        internal static Scene Activate(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (int h in scenes.Keys.Where(k => k != DontDestroyHandle).ToArray()) { Unload(SceneFromHandle(h)); }
            }
            Scene scene = CreateScene(sceneName);
            if (mode == LoadSceneMode.Single) { activeHandle = scene.handle; }
            int? before = buildingHandle;
            buildingHandle = scene.handle;
            try { EngineHost.BuildScene(scene); }
            finally { buildingHandle = before; }
            sceneLoaded?.Invoke(scene, mode);
            return scene;
        }

        internal static void Unload(Scene scene)
        {
            foreach (GameObject g in scene.GetRootGameObjects())
            {
                if ((g.hideFlags & HideFlags.DontSave) == HideFlags.DontSave) { g.sceneHandle = DontDestroyHandle; }
                else { EngineHost.DestroyNow(g); }
            }
            scenes.Remove(scene.handle);
            if (activeHandle == scene.handle)
            {
                activeHandle = scenes.Keys.Where(k => k != DontDestroyHandle).DefaultIfEmpty(0).First();
            }
            sceneUnloaded?.Invoke(scene);
        }

        private sealed class SceneLoadOperation : AsyncOperation
        {
            private readonly string sceneName;
            private readonly LoadSceneMode mode;

            public SceneLoadOperation(string sceneName, LoadSceneMode mode)
            {
                this.sceneName = sceneName;
                this.mode = mode;
            }

            protected internal override void Tick()
            {
                // Progress jumps straight to 0.9 on the first tick and the scene activates on a
                // later tick, while Unity's progress rises in steps as the scene's data loads.
                if (progress < 0.9f) { progress = 0.9f; return; }
                if (!allowSceneActivation) { return; }
                Activate(sceneName, mode);
                Complete();
            }
        }

        private sealed class SceneUnloadOperation : AsyncOperation
        {
            private readonly Scene scene;

            public SceneUnloadOperation(Scene scene) { this.scene = scene; }

            protected internal override void Tick()
            {
                if (scene.IsValid()) { Unload(scene); }
                Complete();
            }
        }
    }
}
