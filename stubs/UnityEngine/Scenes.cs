// Stand-in for UnityEngine.SceneManagement. Engine scenes are not written: the host registers one
// builder per scene name, and loading a scene runs it. A load happens at the start of the next
// frame, as in Unity; the scene's objects get Awake/OnEnable once its builder is done.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal readonly List<GameObject> Roots = new List<GameObject>();
        internal string Name;
        internal bool Loaded;
        /// <summary>While the builder runs, nothing in the scene wakes up.</summary>
        internal bool Suspended;

        internal void AddRoot(GameObject go)
        {
            if (!Roots.Contains(go)) Roots.Add(go);
        }

        internal void RemoveRoot(GameObject go) => Roots.Remove(go);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal readonly SceneData Data;

        internal Scene(SceneData data) { Data = data; }

        public string name => Data?.Name;
        public bool isLoaded => Data != null && Data.Loaded;
        public int rootCount => Data?.Roots.Count ?? 0;
        public GameObject[] GetRootGameObjects() => Data?.Roots.Where(r => r != null).ToArray() ?? new GameObject[0];

        public static bool operator ==(Scene a, Scene b) => a.Data == b.Data;
        public static bool operator !=(Scene a, Scene b) => a.Data != b.Data;
        public override bool Equals(object obj) => obj is Scene s && s.Data == Data;
        public override int GetHashCode() => Data?.GetHashCode() ?? 0;
    }

    public class SceneManager
    {
        private static readonly List<SceneData> LoadedScenes = new List<SceneData>();
        private static readonly Dictionary<string, Action<Scene>> Builders = new Dictionary<string, Action<Scene>>();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation operation)> Pending =
            new List<(string, LoadSceneMode, AsyncOperation)>();
        private static SceneData _active;
        private static SceneData _building;
        private static SceneData _dontDestroyOnLoad;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        /// <summary>For the host: what loading a scene of this name builds.</summary>
        public static void RegisterBuilder(string sceneName, Action<Scene> builder) => Builders[sceneName] = builder;

        /// <summary>
        /// Unlike Unity, whose sceneCount leaves out the DontDestroyOnLoad scene, this stub counts
        /// that scene once MoveToDontDestroyOnLoad has made it, so GetSceneAt can also return it.
        /// </summary>
        public static int sceneCount => LoadedScenes.Count;

        public static Scene GetActiveScene() => new Scene(_active);

        public static Scene GetSceneAt(int index) => new Scene(LoadedScenes[index]);

        public static Scene GetSceneByName(string name) => new Scene(LoadedScenes.FirstOrDefault(s => s.Name == name));

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Builders.ContainsKey(sceneName))
            {
                // Unity logs an error for a scene missing from the build and does not throw; this
                // stub throws ArgumentException instead, and it does so for LoadScene too, since
                // LoadScene goes through here.
                throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
            }
            var operation = new AsyncOperation();
            Pending.Add((sceneName, mode, operation));
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var operation = new AsyncOperation();
            // Unity will not unload the last loaded scene; this stub has no such check and unloads
            // any scene in LoadedScenes.
            if (scene.Data == null || !LoadedScenes.Contains(scene.Data)) return null;
            EngineLoop.Post(() =>
            {
                Unload(scene.Data);
                operation.Complete();
            });
            return operation;
        }

        /// <summary>Loads a scene at once, for the host's first scene.</summary>
        public static Scene LoadSceneNow(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneName, mode);

        internal static void ProcessPendingLoads()
        {
            while (Pending.Count > 0)
            {
                var (name, mode, operation) = Pending[0];
                Pending.RemoveAt(0);
                Load(name, mode);
                operation.Complete();
            }
        }

        private static Scene Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var scene in LoadedScenes.Where(s => s != _dontDestroyOnLoad).ToList()) Unload(scene);
            }
            var data = new SceneData { Name = name, Loaded = true, Suspended = true };
            LoadedScenes.Add(data);
            if (mode == LoadSceneMode.Single || _active == null || _active == _dontDestroyOnLoad) _active = data;
            var previous = _building;
            _building = data;
            try
            {
                Builders[name](new Scene(data));
            }
            finally
            {
                _building = previous;
                data.Suspended = false;
            }
            var components = data.Roots.ToList()
                .SelectMany(r => r.transform.SelfAndDescendants()).SelectMany(t => t.gameObject._components.ToList())
                .OrderBy(EngineLoop.ExecutionOrder).ToList();
            foreach (var c in components) EngineLoop.RefreshComponent(c);
            sceneLoaded?.Invoke(new Scene(data), mode);
            return new Scene(data);
        }

        private static void Unload(SceneData data)
        {
            foreach (var root in data.Roots.ToList()) EngineLoop.DestroyNow(root);
            data.Loaded = false;
            LoadedScenes.Remove(data);
            // Unity never makes DontDestroyOnLoad the active scene, but this stub does when that
            // is the only scene left.
            if (_active == data) _active = LoadedScenes.FirstOrDefault(s => s != _dontDestroyOnLoad) ?? LoadedScenes.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(data));
        }

        internal static void UnloadAll()
        {
            Pending.Clear();
            foreach (var scene in LoadedScenes.ToList()) Unload(scene);
            _dontDestroyOnLoad = null;
            _active = null;
        }

        /// <summary>Objects made while a builder runs go into its scene; else into the active one
        /// (a first, empty scene is made if none is loaded).</summary>
        internal static SceneData SceneForNewObjects()
        {
            if (_building != null) return _building;
            if (_active == null)
            {
                _active = new SceneData { Name = "Untitled", Loaded = true };
                LoadedScenes.Add(_active);
            }
            return _active;
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (_dontDestroyOnLoad == null)
            {
                _dontDestroyOnLoad = new SceneData { Name = "DontDestroyOnLoad", Loaded = true };
                LoadedScenes.Add(_dontDestroyOnLoad);
            }
            if (root._scene == _dontDestroyOnLoad || root._scene == null) return;
            root._scene.RemoveRoot(root);
            root.transform.SetScene(_dontDestroyOnLoad);
            _dontDestroyOnLoad.AddRoot(root);
        }

        internal static IEnumerable<GameObject> AllLoadedRoots() => LoadedScenes.ToList().SelectMany(s => s.Roots.ToList());
    }
}
