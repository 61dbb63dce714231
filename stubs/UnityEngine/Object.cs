// Stand-in for Unity's object model (UnityEngine core module): Object, GameObject, Component,
// Behaviour, MonoBehaviour, ScriptableObject. Plain state; the frame loop in EngineLoop.cs calls the
// game's Awake/OnEnable/Start/Update/... methods as the engine would. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private int _instanceId = System.Threading.Interlocked.Increment(ref _nextId);
        internal bool _destroyed;
        internal bool _destroyQueued;
        private string _name = "";

        public virtual string name
        {
            get => _name;
            set => _name = value ?? "";
        }

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy._instanceId = System.Threading.Interlocked.Increment(ref _nextId);
            return copy;
        }

        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => _instanceId;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            var aNull = IsNull(a);
            var bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            (T)Cloner.Instantiate(original, parent, instantiateInWorldSpace, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Instantiate(original, null, false, (position, rotation));

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Instantiate(original, parent, false, (position, rotation));

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null);

        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null);

        /// <summary>The object goes at the end of the current frame.</summary>
        public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj, 0f);

        public static void Destroy(Object obj, float t) => EngineLoop.QueueDestroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // Moves the whole hierarchy that holds the object, by way of its root. Unity only
            // honours DontDestroyOnLoad for a root object or a component on one, and warns and
            // does nothing otherwise.
            var root = go.transform.root.gameObject;
            SceneManager.MoveToDontDestroyOnLoad(root);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Only components are gathered, so asking for GameObject or a ScriptableObject type
        /// returns an empty array here, unlike Unity. Behaviours that are disabled are left out.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            SceneManager.AllLoadedRoots()
                .SelectMany(r => r.GetComponentsInChildren<Component>(false))
                .OfType<T>()
                .Where(c => !(c is Behaviour b) || b.enabled)
                .ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal SceneData _scene;
        /// <summary>A blank placeholder (an asset with no file): GetComponent adds what is asked for.</summary>
        internal bool _placeholder;
        /// <summary>Made by Instantiate: a copy of a prefab whose components were settled when it was built.</summary>
        internal bool _copy;
        /// <summary>A placeholder standing for a prefab that a field references: an asset, not a part of
        /// the scene, so nothing under it is injected with the scene.</summary>
        internal bool _prefabReference;
        private Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _scene = SceneManager.SceneForNewObjects();
            // Every object here is given a RectTransform, unlike Unity, which gives a plain
            // Transform to objects that are not UI.
            _transform = new RectTransform();
            _transform._gameObject = this;
            _components.Add(_transform);
            _scene?.AddRoot(this);
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal static GameObject CreateAsset(string name)
        {
            var go = new GameObject(name);
            go._scene?.RemoveRoot(go);
            go._scene = null;
            return go;
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string value) => tag == value;
        public Scene scene => new Scene(_scene);

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => !_destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Awake, OnEnable and the frame loop reach components only in a loaded scene.</summary>
        internal bool IsLive => activeInHierarchy && _scene != null && !_scene.Suspended;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            EngineLoop.RefreshActivation(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || componentType == typeof(RectTransform)) return transform;
            var component = (Component)Activator.CreateInstance(componentType, true);
            component._gameObject = this;
            Serializer.InitializeFields(component, _placeholder ? Serializer.PlaceholderDepth : 0);
            _components.Add(component);
            if (_placeholder) Serializer.WireHandlers(component);
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && GetComponent(required) == null) AddComponent(required);
                }
            }
            EngineLoop.RefreshComponent(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            }
            // A blank placeholder gains what is asked of it; but a copy that already is one kind of a generic
            // base (one selector's button) is not also another kind of it when probed for that.
            if (_placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
                && !(_copy && _components.Any(c => GenericBases(c.GetType()).Intersect(GenericBases(type)).Any())))
            {
                return AddComponent(type);
            }
            return null;
        }

        private static IEnumerable<Type> GenericBases(Type type)
        {
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType) yield return t.GetGenericTypeDefinition();
            }
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform._children.ToList())
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }

        /// <summary>
        /// Walks up through inactive parents and inactive objects too, unlike Unity, where
        /// GetComponentInParent and GetComponentsInParent skip inactive objects unless asked to
        /// include them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponents<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>()
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t.parent) result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        /// <summary>Finds an active object by name, or by a path of names ("a/b").</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var path = name.TrimStart('/').Split('/');
            foreach (var root in SceneManager.AllLoadedRoots())
            {
                if (!root.activeInHierarchy) continue;
                if (path.Length > 1)
                {
                    if (root.name != path[0]) continue;
                    var found = root.transform.Find(string.Join("/", path.Skip(1)));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                    continue;
                }
                var match = FindInChildren(root, name);
                if (match != null) return match;
            }
            return null;
        }

        private static GameObject FindInChildren(GameObject go, string name)
        {
            if (!go.activeInHierarchy) return null;
            if (go.name == name) return go;
            foreach (var child in go.transform._children)
            {
                var match = FindInChildren(child.gameObject, name);
                if (match != null) return match;
            }
            return null;
        }

    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        public override string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public bool CompareTag(string value) => _gameObject.tag == value;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>() => _gameObject.GetComponentsInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        /// <summary>Whether OnEnable has run and OnDisable has not yet followed it.</summary>
        internal bool _enabledCalled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                EngineLoop.RefreshComponent(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal bool _started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (_gameObject == null || !_gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return new Coroutine(this, routine) { Done = true };
            }
            var coroutine = new Coroutine(this, routine);
            _coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.Done = true;
            _coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in _coroutines.Where(c => c.Root == routine).ToList()) StopCoroutine(c);
        }

        public void StopAllCoroutines()
        {
            foreach (var c in _coroutines.ToList()) c.Done = true;
            _coroutines.Clear();
        }

        /// <summary>
        /// Runs as an ordinary coroutine on this behaviour, so StopCoroutine or StopAllCoroutines
        /// cancels it and it cannot start while the object is inactive, unlike Unity, where an
        /// Invoke is separate from coroutines and is cancelled with CancelInvoke.
        /// </summary>
        public void Invoke(string methodName, float time) => StartCoroutine(InvokeAfter(methodName, time));

        private IEnumerator InvokeAfter(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            EngineLoop.SendMessage(this, methodName);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.InitializeFields(so, 0);
            EngineLoop.SendMessage(so, "Awake");
            EngineLoop.SendMessage(so, "OnEnable");
            return so;
        }
    }
}
