// Stand-in for Zenject's installers and contexts, written from the game's calls and the scenes'
// needs: ProjectContext (one, parent of every scene), SceneContext (runs its installers, injects the
// scene's MonoBehaviours before their Awake, builds NonLazy bindings, initializes, ticks),
// GameObjectContext (a sub-container for one object's subtree), ZenjectBinding, ZenjectSceneLoader,
// and the [Inject] attribute and lifecycle interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.Method | AttributeTargets.Constructor)]
    public abstract class InjectAttributeBase : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    public class InjectAttribute : InjectAttributeBase
    {
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public abstract class MonoInstallerBase : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        internal void InstallInto(DiContainer container)
        {
            Container = container;
            container.Inject(this);
            InstallBindings();
        }

        public virtual void InstallBindings() { }

        public virtual void Start() { }
    }

    public class MonoInstaller : MonoInstallerBase
    {
    }

    public abstract class ScriptableObjectInstallerBase : ScriptableObject
    {
        protected DiContainer Container { get; private set; }

        internal void InstallInto(DiContainer container)
        {
            Container = container;
            container.Inject(this);
            InstallBindings();
        }

        public virtual void InstallBindings() { }
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstallerBase where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }

    public abstract class Context : MonoBehaviour
    {
        [SerializeField] private List<MonoInstaller> _monoInstallers = new List<MonoInstaller>();
        [SerializeField] private List<ScriptableObjectInstallerBase> _scriptableObjectInstallers = new List<ScriptableObjectInstallerBase>();

        public List<MonoInstaller> Installers => _monoInstallers;
        public List<ScriptableObjectInstallerBase> ScriptableObjectInstallers => _scriptableObjectInstallers;
        public DiContainer Container { get; private set; }

        protected void Install(DiContainer parent, IEnumerable<GameObject> injectRoots)
        {
            Container = new DiContainer(parent) { DefaultParent = transform };
            Container.Bind<Context>().FromInstance(this);
            Container.Bind<ZenjectSceneLoader>().AsSingle();
            foreach (var installer in _monoInstallers.Where(i => i != null)) installer.InstallInto(Container);
            foreach (var installer in _scriptableObjectInstallers.Where(i => i != null)) installer.InstallInto(Container);
            var roots = injectRoots.ToList();
            foreach (var binding in roots.SelectMany(r => r.GetComponentsInChildren<ZenjectBinding>(true)).Where(b => Owns(b.transform)))
            {
                binding.BindInto(Container);
            }
            foreach (var root in roots) InjectOwned(root);
            Container.ResolveRoots();
        }

        /// <summary>Injects the MonoBehaviours under the root that no nested context owns, before their Awake.</summary>
        private void InjectOwned(GameObject root)
        {
            foreach (var component in DiContainer.BottomUp(root))
            {
                if (component is MonoInstallerBase || component == this) continue;
                if (!Owns(component is GameObjectContext ? component.transform.parent : component.transform)) continue;
                Container.InjectOnce(component);
            }
        }

        private bool Owns(Transform start)
        {
            for (var t = start; t != null; t = t.parent)
            {
                var context = t.GetComponents<GameObjectContext>().FirstOrDefault();
                if (context != null) return context == this;
            }
            return true;
        }

        private void Update()
        {
            Container?.Tick();
        }

        private void OnDestroy()
        {
            Container?.Dispose();
        }
    }

    /// <summary>The one context every scene's container has as parent. The host gives it its
    /// installers (Unity loads it from the "ProjectContext" resource prefab).</summary>
    [DefaultExecutionOrder(-10000)]
    public class ProjectContext : Context
    {
        private static ProjectContext _instance;

        public static bool HasInstance => _instance != null;

        public static ProjectContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Zenject makes an empty ProjectContext when no such resource exists; this
                    // stub has no such fallback and passes whatever Resources.Load returns
                    // straight to Instantiate.
                    var prefab = Resources.Load<GameObject>("ProjectContext");
                    var go = UnityEngine.Object.Instantiate(prefab);
                    go.name = "ProjectContext";
                    _instance = go.GetComponent<ProjectContext>();
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    _instance.Install(null, new[] { go });
                }
                return _instance;
            }
        }
    }

    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        /// <summary>Set by ZenjectSceneLoader for the next scene to load under a given container.</summary>
        internal static DiContainer NextParent;

        private void Awake()
        {
            var parent = NextParent ?? ProjectContext.Instance.Container;
            NextParent = null;
            Install(parent, gameObject.scene.GetRootGameObjects());
        }
    }

    public class GameObjectContext : Context
    {
        [Inject] private DiContainer _parentContainer;

        [Inject]
        private void Construct()
        {
            Install(_parentContainer, new[] { gameObject });
        }
    }

    public enum ZenjectBindType
    {
        Self,
        AllInterfaces,
        AllInterfacesAndSelf
    }

    /// <summary>Binds a scene object's components into the context that owns the object.</summary>
    public class ZenjectBinding : MonoBehaviour
    {
        [SerializeField] private Component[] _components = new Component[0];
        [SerializeField] private ZenjectBindType _bindType;

        public Component[] Components { get => _components; set => _components = value; }
        public ZenjectBindType BindType { get => _bindType; set => _bindType = value; }

        /// <summary>
        /// Unlike Zenject's ZenjectBinding, this stub has no identifier, context or if-not-bound
        /// setting. Components are always bound without an id into the container passed in by the
        /// owning context.
        /// </summary>
        internal void BindInto(DiContainer container)
        {
            foreach (var component in _components.Where(c => c != null))
            {
                var type = component.GetType();
                var contracts = _bindType == ZenjectBindType.Self ? new[] { type }
                    : _bindType == ZenjectBindType.AllInterfaces ? type.GetInterfaces()
                    : type.GetInterfaces().Prepend(type).ToArray();
                container.Bind(contracts).FromSceneObject(component);
            }
        }
    }

    public enum LoadSceneRelationship
    {
        None,
        Child,
        Sibling
    }

    /// <summary>Loads a scene whose SceneContext gets the right parent container.</summary>
    public class ZenjectSceneLoader
    {
        private readonly DiContainer _container;

        public ZenjectSceneLoader(DiContainer container)
        {
            _container = container;
        }

        public void LoadScene(string sceneName, LoadSceneMode loadMode = LoadSceneMode.Single, LoadSceneRelationship relationship = LoadSceneRelationship.None)
        {
            var parent = relationship == LoadSceneRelationship.Child ? _container
                : relationship == LoadSceneRelationship.Sibling ? _container.ParentContainers.FirstOrDefault()
                : null;
            SceneManager.sceneLoaded += Clear;
            SceneContext.NextParent = parent;
            SceneManager.LoadScene(sceneName, loadMode);
        }

        private static void Clear(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= Clear;
            SceneContext.NextParent = null;
        }
    }
}

namespace ModestTree.Util
{
    public class ValuePair<T1, T2>
    {
        public readonly T1 First;
        public readonly T2 Second;

        public ValuePair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }
    }
}

namespace Zenject.Internal
{
    /// <summary>Only imported by the game; nothing in this namespace is called.</summary>
    internal static class ImportedOnly
    {
    }
}

namespace ModestTree
{
    public static class LinqExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
