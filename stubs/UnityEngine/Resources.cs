// Stand-in for Unity's Resources and AssetBundle loading (UnityEngine core module). Resources.Load
// reads src/Resources/<path> (copied beside the assembly): text assets by their file's extension,
// ScriptableObjects from <path>.json when the file is there. A prefab, sprite, clip or
// ScriptableObject with no file is a blank placeholder; a text asset with no file is null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Resources.Load caches each result under its path and requested type until the object is
    /// destroyed, and sends components and untyped loads that have no file through the prefab path;
    /// AssetBundle builds each asset once per name and type from its JSON contents.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }

        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text => Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF');
        public byte[] bytes => _bytes;
        public override string ToString() => text;
    }

    public sealed class Resources
    {
        private static readonly Dictionary<(string, Type), Object> Cache = new Dictionary<(string, Type), Object>();

        /// <summary>The folder that stands for the game's Resources; by default the copy beside the assembly.</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            // A prefab is one asset whatever type it is asked for by.
            if ((systemTypeInstance == typeof(Object) || typeof(Component).IsAssignableFrom(systemTypeInstance)) && FindFile(path) == null)
            {
                var prefab = (GameObject)Load(path, typeof(GameObject));
                return systemTypeInstance == typeof(Object) ? prefab : prefab.GetComponent(systemTypeInstance);
            }
            var key = (path, systemTypeInstance);
            if (Cache.TryGetValue(key, out var cached) && cached != null) return cached;
            var loaded = LoadUncached(path, systemTypeInstance);
            if (loaded != null) Cache[key] = loaded;
            return loaded;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder)
                .Select(f => Path.GetRelativePath(Root, Path.Combine(Path.GetDirectoryName(f), Path.GetFileNameWithoutExtension(f))).Replace('\\', '/'))
                .Distinct()
                .Select(p => Load(p, typeof(T)) as T)
                .Where(o => o != null)
                .ToArray();
        }

        /// <summary>
        /// Unlike Unity, this unloads nothing and completes at once; the load cache keeps every
        /// asset.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        /// <summary>The file standing for a resource path, whatever its extension.</summary>
        internal static string FindFile(string path)
        {
            var full = Path.Combine(Root, path);
            var folder = Path.GetDirectoryName(full);
            if (folder == null || !Directory.Exists(folder)) return null;
            var name = Path.GetFileName(full);
            return Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"));
        }

        private static Object LoadUncached(string path, Type type)
        {
            var file = FindFile(path);
            var name = Path.GetFileName(path);
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
            {
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            return Assets.Blank(type, name, file);
        }
    }

    /// <summary>Blank placeholder assets, shared by Resources and AssetBundle.</summary>
    internal static class Assets
    {
        internal static Object Blank(Type type, string name, string jsonFile)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = GameObject.CreateAsset(name);
                prefab._placeholder = true;
                if (type == typeof(Object) || type == typeof(GameObject)) return prefab;
                return prefab.GetComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = name;
                if (jsonFile != null) JsonConvert.PopulateObject(File.ReadAllText(jsonFile), so, Serializer.JsonSettings);
                Serializer.InitializeFields(so, jsonFile == null ? Serializer.PlaceholderDepth : 0);
                EngineLoop.SendMessage(so, "Awake");
                EngineLoop.SendMessage(so, "OnEnable");
                return so;
            }
            if (type.IsAbstract) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }

    public class AssetBundle : Object
    {
        private readonly byte[] _bytes;
        private readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

        internal AssetBundle(byte[] bytes) { _bytes = bytes ?? new byte[0]; }

        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle(File.ReadAllBytes(path)) { name = Path.GetFileName(path) } : null;

        public static AssetBundle LoadFromMemory(byte[] binary) => new AssetBundle(binary);

        /// <summary>A bundle's content is not art here: it is a JSON object from asset names to the text
        /// of the text assets, or an audio clip's length in seconds (null for any other asset), and every
        /// other asset loads as a blank placeholder.</summary>
        private Dictionary<string, string> Contents
        {
            get
            {
                try
                {
                    return JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.UTF8.GetString(_bytes)) ?? new Dictionary<string, string>();
                }
                catch (JsonException)
                {
                    return new Dictionary<string, string>();
                }
            }
        }

        public T LoadAsset<T>(string assetName) where T : Object => (T)LoadAsset(assetName, typeof(T));

        public Object LoadAsset(string assetName, Type type)
        {
            if (!_loaded.TryGetValue((assetName, type), out var asset))
            {
                var name = Path.GetFileNameWithoutExtension(assetName);
                asset = !Contents.TryGetValue(assetName, out var text) || text == null ? Assets.Blank(type, name, null)
                    : type == typeof(TextAsset) ? new TextAsset(text) { name = name }
                    : type == typeof(AudioClip) ? new AudioClip { name = name, length = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture) }
                    : Assets.Blank(type, name, null);
                _loaded[(assetName, type)] = asset;
            }
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            // Completes synchronously before it is returned, where Unity loads in the background.
            var request = new AssetBundleRequest { asset = LoadAsset<T>(name) };
            request.Complete();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var asset in _loaded.Values) EngineLoop.DestroyNow(asset);
            _loaded.Clear();
            _destroyed = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public struct CachedAssetBundle
    {
        public CachedAssetBundle(string name, Hash128 hash) { this.name = name; this.hash = hash; }
        public string name { get; set; }
        public Hash128 hash { get; set; }
    }

    /// <summary>The bundle cache: which bundle versions were downloaded in this run.</summary>
    public sealed class Caching
    {
        internal static readonly HashSet<(string, Hash128)> Cached = new HashSet<(string, Hash128)>();

        public static bool IsVersionCached(CachedAssetBundle cachedBundle) => Cached.Contains((cachedBundle.name, cachedBundle.hash));
    }
}
