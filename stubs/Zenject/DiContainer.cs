// Stand-in for Zenject's container (the 5.x/6.x API the game calls), written from the game's calls:
// bindings, resolving, constructor/field/property/method injection, scopes, NonLazy, sub-containers,
// prefab instantiation with injection before Awake, and the initialize/tick/dispose lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    internal enum Scope { Unset, Transient, Single }

    /// <summary>One binding: the contracts it answers, where its instance comes from, and its scope.</summary>
    internal sealed class Binding
    {
        internal readonly List<Type> Contracts = new List<Type>();
        internal object Id;
        internal Type Concrete;
        internal Scope Scope;
        internal bool NonLazy;
        internal string TransformGroup;
        /// <summary>Makes a new instance; null means "construct Concrete".</summary>
        internal Func<DiContainer, Type, object> From;
        internal bool FromResolve;
        internal object Instance;
        internal bool HasInstance;
        /// <summary>False for a scene object bound by a ZenjectBinding: its own context injects it.</summary>
        internal bool InjectInstance = true;
        internal object Single;
        internal bool Building;
    }

    public class DiContainer
    {
        /// <summary>
        /// Every object injected by any container is added to this one static set, and this file
        /// never removes entries. InjectOnce and InjectGameObject therefore skip an object already
        /// injected anywhere during the run. Zenject keeps no such record, so its InjectGameObject
        /// injects every component each time it is called.
        /// </summary>
        private static readonly HashSet<object> Injected = new HashSet<object>(ReferenceEqualityComparer.Instance);

        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<Type, object> _singlesByConcrete = new Dictionary<Type, object>();
        private readonly Stack<Type> _building = new Stack<Type>();
        private readonly List<IInitializable> _initialized = new List<IInitializable>();
        private readonly List<ITickable> _tickables = new List<ITickable>();
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        public DiContainer() : this(null) { }

        public DiContainer(DiContainer parent)
        {
            ParentContainers = parent == null ? new DiContainer[0] : new[] { parent };
            Bind<DiContainer>().FromInstance(this);
        }

        public DiContainer[] ParentContainers { get; }

        /// <summary>The object new GameObjects made by this container go under (the context's own).</summary>
        internal Transform DefaultParent { get; set; }

        public DiContainer CreateSubContainer() => new DiContainer(this) { DefaultParent = DefaultParent };

        // ---- binding ----

        public BindingBuilder<TContract> Bind<TContract>() => new BindingBuilder<TContract>(this, NewBinding(typeof(TContract)));

        public BindingBuilder<object> Bind(params Type[] contractTypes) => new BindingBuilder<object>(this, NewBinding(contractTypes));

        public BindingBuilder<TConcrete> BindInterfacesTo<TConcrete>() =>
            new BindingBuilder<TConcrete>(this, NewBinding(typeof(TConcrete).GetInterfaces())).ToConcrete(typeof(TConcrete));

        public BindingBuilder<TConcrete> BindInterfacesAndSelfTo<TConcrete>() =>
            new BindingBuilder<TConcrete>(this, NewBinding(typeof(TConcrete).GetInterfaces().Prepend(typeof(TConcrete)).ToArray())).ToConcrete(typeof(TConcrete));

        internal Binding NewBinding(params Type[] contracts)
        {
            var binding = new Binding();
            binding.Contracts.AddRange(contracts);
            binding.Concrete = contracts.Length == 1 ? contracts[0] : null;
            _bindings.Add(binding);
            return binding;
        }

        public FactoryBinder<TValue> BindFactory<TValue, TFactory>() where TFactory : PlaceholderFactoryBase<TValue> =>
            BindFactoryOf<TValue, TFactory>();

        public FactoryBinder<TValue> BindFactory<TParam1, TValue, TFactory>() where TFactory : PlaceholderFactoryBase<TValue> =>
            BindFactoryOf<TValue, TFactory>();

        public FactoryBinder<TValue> BindFactory<TParam1, TParam2, TValue, TFactory>() where TFactory : PlaceholderFactoryBase<TValue> =>
            BindFactoryOf<TValue, TFactory>();

        public FactoryBinder<TValue> BindFactory<TParam1, TParam2, TParam3, TValue, TFactory>() where TFactory : PlaceholderFactoryBase<TValue> =>
            BindFactoryOf<TValue, TFactory>();

        private FactoryBinder<TValue> BindFactoryOf<TValue, TFactory>() where TFactory : PlaceholderFactoryBase<TValue>
        {
            var creation = new Creation(typeof(TValue));
            var binding = NewBinding(typeof(TFactory));
            binding.Scope = Scope.Single;
            binding.From = (c, t) =>
            {
                var factory = (TFactory)c.Instantiate(typeof(TFactory), new object[0]);
                factory.Setup(c, creation);
                return factory;
            };
            return new FactoryBinder<TValue>(creation);
        }

        public PoolBinder<TItem> BindMemoryPool<TItem, TPool>() where TPool : MemoryPoolBase<TItem>
        {
            var creation = new Creation(typeof(TItem));
            var binder = new PoolBinder<TItem>(creation);
            var binding = NewBinding(typeof(TPool));
            binding.Scope = Scope.Single;
            binding.From = (c, t) =>
            {
                var pool = (TPool)c.Instantiate(typeof(TPool), new object[0]);
                pool.Setup(c, creation, binder.InitialSize);
                return pool;
            };
            return binder;
        }

        // ---- resolving ----

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));

        public object Resolve(Type contract) => ResolveId(contract, null, null);

        public TContract ResolveId<TContract>(object id) => (TContract)ResolveId(typeof(TContract), id, null);

        public List<TContract> ResolveAll<TContract>() => ResolveAllOf(typeof(TContract)).Cast<TContract>().ToList();

        internal object ResolveId(Type contract, object id, Type consumer)
        {
            var found = TryResolve(contract, id, out var value);
            if (found) return value;
            if (contract.IsGenericType && contract.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = contract.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(contract);
                foreach (var item in ResolveAllOf(element)) list.Add(item);
                return list;
            }
            throw new ZenjectException($"Unable to resolve '{Describe(contract, id)}'" +
                                       (consumer != null ? $" while building object with type '{consumer.FullName}'" : "") + ".");
        }

        private static string Describe(Type contract, object id) => id == null ? contract.FullName : $"{contract.FullName}' with ID '{id}";

        internal bool TryResolve(Type contract, object id, out object value)
        {
            for (var c = this; c != null; c = c.ParentContainers.FirstOrDefault())
            {
                var matches = c._bindings.Where(b => b.Contracts.Contains(contract) && Equals(b.Id, id)).ToList();
                if (matches.Count > 1)
                {
                    throw new ZenjectException($"Found multiple matches when only one was expected for type '{Describe(contract, id)}'.");
                }
                if (matches.Count == 1)
                {
                    value = c.Provide(matches[0], contract);
                    return true;
                }
            }
            value = null;
            return false;
        }

        private IEnumerable<object> ResolveAllOf(Type contract)
        {
            var result = new List<object>();
            for (var c = this; c != null; c = c.ParentContainers.FirstOrDefault())
            {
                foreach (var b in c._bindings.Where(b => b.Contracts.Contains(contract) && b.Id == null).ToList()) result.Add(c.Provide(b, contract));
            }
            return result;
        }

        private object Provide(Binding binding, Type contract)
        {
            if (binding.HasInstance)
            {
                if (binding.InjectInstance) InjectOnce(binding.Instance);
                return binding.Instance;
            }
            var concrete = binding.Concrete ?? contract;
            if (binding.FromResolve) return ResolveId(concrete, null, contract);
            if (binding.Scope == Scope.Single)
            {
                if (binding.Single != null) return binding.Single;
                if (binding.From == null && _singlesByConcrete.TryGetValue(concrete, out var shared)) return binding.Single = shared;
                if (binding.Building) throw new ZenjectException($"Circular dependency detected while resolving '{concrete.FullName}'.");
                binding.Building = true;
                try
                {
                    // Kept as soon as it is constructed, so members injected later may point back at it.
                    var made = Create(binding, concrete, early =>
                    {
                        binding.Single = early;
                        if (binding.From == null) _singlesByConcrete[concrete] = early;
                    });
                    binding.Single = made;
                    if (binding.From == null) _singlesByConcrete[concrete] = made;
                    return made;
                }
                finally
                {
                    binding.Building = false;
                }
            }
            return Create(binding, concrete);
        }

        private object Create(Binding binding, Type concrete, Action<object> constructed = null)
        {
            var made = binding.From != null ? binding.From(this, concrete) : Instantiate(concrete, new object[0], binding.TransformGroup, constructed);
            Track(made);
            return made;
        }

        /// <summary>Keeps what the lifecycle needs: IInitializable before the first frame, ITickable each frame, IDisposable at the end.</summary>
        private void Track(object made)
        {
            // Anything this container creates that implements ITickable is ticked, and anything
            // implementing IDisposable (other than a Unity object) is disposed, even when it was
            // not bound to those interfaces. Zenject ticks and disposes only objects bound to
            // ITickable or IDisposable.
            if (made is ITickable tickable && !_tickables.Contains(tickable)) _tickables.Add(tickable);
            if (made is IDisposable disposable && !(made is Object) && !_disposables.Contains(disposable)) _disposables.Add(disposable);
        }

        // ---- instantiating and injecting ----

        public T Instantiate<T>() => (T)Instantiate(typeof(T), new object[0]);

        public T Instantiate<T>(IEnumerable<object> extraArgs) => (T)Instantiate(typeof(T), extraArgs);

        public object Instantiate(Type concrete, IEnumerable<object> extraArgs) => Instantiate(concrete, extraArgs, null);

        private object Instantiate(Type concrete, IEnumerable<object> extraArgs, string transformGroup, Action<object> constructed = null)
        {
            var args = extraArgs.ToList();
            // Here a Component type is built on a new GameObject and a ScriptableObject type
            // through CreateInstance. Zenject's plain Instantiate refuses both kinds and asks for
            // its component, prefab or ScriptableObject resource methods instead.
            if (typeof(Component).IsAssignableFrom(concrete))
            {
                var go = new GameObject(concrete.Name);
                go.SetActive(false);
                go.transform.SetParent(GroupTransform(transformGroup), false);
                var component = go.AddComponent(concrete);
                constructed?.Invoke(component);
                InjectMembers(component, args);
                go.SetActive(true);
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(concrete))
            {
                var so = ScriptableObject.CreateInstance(concrete);
                InjectMembers(so, args);
                return so;
            }
            if (concrete.IsAbstract || concrete.IsInterface)
            {
                throw new ZenjectException($"Unable to resolve '{concrete.FullName}': an abstract type or interface cannot be constructed; bind it to a concrete type.");
            }
            if (_building.Contains(concrete))
            {
                throw new ZenjectException($"Circular dependency detected while constructing '{concrete.FullName}': {string.Join(" -> ", _building.Reverse().Select(t => t.Name))} -> {concrete.Name}.");
            }
            var ctor = ChooseConstructor(concrete);
            _building.Push(concrete);
            object instance;
            try
            {
                var values = ctor == null ? new object[0] : ctor.GetParameters().Select(p => Argument(p.ParameterType, p, args, concrete)).ToArray();
                try
                {
                    instance = ctor == null ? Activator.CreateInstance(concrete) : ctor.Invoke(values);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); throw;
                }
            }
            finally
            {
                _building.Pop();
            }
            constructed?.Invoke(instance);
            InjectMembers(instance, args);
            return instance;
        }

        private static ConstructorInfo ChooseConstructor(Type type)
        {
            var all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var marked = all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true));
            if (marked != null) return marked;
            var visible = all.Where(c => c.IsPublic).ToArray();
            if (visible.Length == 0) visible = all;
            return visible.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
        }

        private object Argument(Type type, ICustomAttributeProvider target, List<object> args, Type consumer)
        {
            var extra = args.FirstOrDefault(a => a != null && type.IsInstanceOfType(a));
            if (extra != null)
            {
                args.Remove(extra);
                return extra;
            }
            var attribute = (InjectAttributeBase)target.GetCustomAttributes(typeof(InjectAttributeBase), true).FirstOrDefault();
            var optional = attribute?.Optional == true || (target is ParameterInfo p && p.HasDefaultValue);
            if (optional && !TryResolve(type, attribute?.Id, out _))
            {
                return target is ParameterInfo pi && pi.HasDefaultValue ? pi.DefaultValue : (type.IsValueType ? Activator.CreateInstance(type) : null);
            }
            return ResolveId(type, attribute?.Id, consumer);
        }

        public void Inject(object injectable) => InjectMembers(injectable, new List<object>());

        public void Inject(object injectable, IEnumerable<object> extraArgs) => InjectMembers(injectable, extraArgs.ToList());

        internal void InjectOnce(object instance)
        {
            if (instance == null || instance is DiContainer) return;
            lock (Injected)
            {
                if (Injected.Contains(instance)) return;
            }
            InjectMembers(instance, new List<object>());
        }

        /// <summary>[Inject] fields and properties (private and inherited ones too), then [Inject]
        /// methods from the base class down.</summary>
        private void InjectMembers(object instance, List<object> args)
        {
            lock (Injected) Injected.Add(instance);
            var type = instance.GetType();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            // The Static flag makes static fields and properties marked for injection get filled
            // too, with a null target. Zenject injects instance members only.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var t in chain)
            {
                foreach (var field in t.GetFields(flags).Where(f => f.IsDefined(typeof(InjectAttributeBase), true)))
                {
                    field.SetValue(field.IsStatic ? null : instance, Argument(field.FieldType, field, args, type));
                }
                foreach (var property in t.GetProperties(flags).Where(pr => pr.IsDefined(typeof(InjectAttributeBase), true)))
                {
                    var setter = property.GetSetMethod(true);
                    if (setter == null)
                    {
                        var backing = t.GetField($"<{property.Name}>k__BackingField", flags);
                        backing?.SetValue(backing.IsStatic ? null : instance, Argument(property.PropertyType, property, args, type));
                        continue;
                    }
                    setter.Invoke(setter.IsStatic ? null : instance, new[] { Argument(property.PropertyType, property, args, type) });
                }
            }
            foreach (var t in chain)
            {
                foreach (var method in t.GetMethods(flags).Where(m => !m.IsStatic && m.IsDefined(typeof(InjectAttribute), true)))
                {
                    var values = method.GetParameters().Select(p => Argument(p.ParameterType, p, args, type)).ToArray();
                    try
                    {
                        method.Invoke(instance, values);
                    }
                    catch (TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); throw;
                    }
                }
            }
        }

        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var component in BottomUp(gameObject)) InjectOnce(component);
        }

        /// <summary>The behaviours under an object, children before their parents, as Zenject injects
        /// them so that a parent's inject method finds its children ready.</summary>
        internal static IEnumerable<MonoBehaviour> BottomUp(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform)
            {
                if (child.gameObject._prefabReference) continue;
                foreach (var component in BottomUp(child.gameObject)) yield return component;
            }
            foreach (var component in gameObject.GetComponents<MonoBehaviour>()) yield return component;
        }

        public GameObject InstantiatePrefab(Object prefab) => InstantiatePrefab(prefab, null, new object[0]);

        public GameObject InstantiatePrefab(Object prefab, Transform parent) => InstantiatePrefab(prefab, parent, new object[0]);

        public GameObject InstantiatePrefabResource(string resourcePath) => InstantiatePrefab(Resources.Load(resourcePath));

        public T InstantiatePrefabForComponent<T>(Object prefab) => ComponentOf<T>(InstantiatePrefab(prefab, null, new object[0], MainComponent<T>()));

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parent) => ComponentOf<T>(InstantiatePrefab(prefab, parent, new object[0], MainComponent<T>()));

        public T InstantiatePrefabResourceForComponent<T>(string resourcePath) => ComponentOf<T>(InstantiatePrefab(Resources.Load(resourcePath), null, new object[0], MainComponent<T>()));

        /// <summary>The component a blank placeholder prefab is given when the code asks for it.</summary>
        private static Type MainComponent<T>() => typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract ? typeof(T) : null;

        private static T ComponentOf<T>(GameObject go)
        {
            var component = go.GetComponentsInChildren<T>(true).FirstOrDefault();
            if (component == null) component = go.GetComponent<T>();
            if (component == null) throw new ZenjectException($"Could not find component '{typeof(T).FullName}' on prefab '{go.name}'.");
            return component;
        }

        /// <summary>Clones the prefab inactive, injects every component of the copy, then activates
        /// it, so that Awake sees the injected members.</summary>
        internal GameObject InstantiatePrefab(Object prefab, Transform parent, IEnumerable<object> args, Type mainComponent = null)
        {
            var source = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (source == null) throw new ZenjectException("Prefab is null.");
            // A blank placeholder prefab is given the component asked for, so every copy carries it.
            if (mainComponent != null && source.GetComponentsInChildren<Component>(true).All(c => !mainComponent.IsInstanceOfType(c)))
            {
                source.GetComponent(mainComponent);
            }
            var wasActive = source.activeSelf;
            var wasReference = source._prefabReference;
            source._activeSelf = source._prefabReference = false;
            GameObject copy;
            try
            {
                copy = Object.Instantiate(source, parent ?? DefaultParent, false);
            }
            finally
            {
                source._activeSelf = wasActive;
                source._prefabReference = wasReference;
            }
            copy.name = source.name;
            var argList = args.ToList();
            if (mainComponent != null && copy.GetComponentsInChildren<Component>(true).All(c => !mainComponent.IsInstanceOfType(c)))
            {
                copy.GetComponent(mainComponent);
            }
            foreach (var component in BottomUp(copy))
            {
                InjectMembers(component, mainComponent != null && mainComponent.IsInstanceOfType(component) ? argList : new List<object>());
            }
            // A prefab reference's copy is live, as the copy of an active prefab asset is.
            copy.SetActive(wasActive || wasReference);
            return copy;
        }

        internal Transform GroupTransform(string group)
        {
            if (group == null) return DefaultParent;
            var parent = DefaultParent;
            var existing = parent != null ? parent.Find(group) : GameObject.Find(group)?.transform;
            if (existing != null) return existing;
            var go = new GameObject(group);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        // ---- lifecycle ----

        /// <summary>Builds the NonLazy bindings and everything bound as IInitializable, then calls Initialize.</summary>
        public void ResolveRoots()
        {
            foreach (var binding in _bindings.Where(b => b.NonLazy).ToList()) Provide(binding, binding.Contracts.First());
            foreach (var binding in _bindings.Where(b => b.Contracts.Contains(typeof(ITickable))).ToList()) Track(Provide(binding, typeof(ITickable)));
            foreach (var binding in _bindings.Where(b => b.Contracts.Contains(typeof(IDisposable)) && b.Scope == Scope.Single).ToList())
            {
                Track(Provide(binding, typeof(IDisposable)));
            }
            foreach (var binding in _bindings.Where(b => b.Contracts.Contains(typeof(IInitializable))).ToList())
            {
                var initializable = (IInitializable)Provide(binding, typeof(IInitializable));
                if (_initialized.Contains(initializable)) continue;
                _initialized.Add(initializable);
                initializable.Initialize();
            }
        }

        public void Tick()
        {
            foreach (var tickable in _tickables.ToList()) tickable.Tick();
        }

        public void Dispose()
        {
            foreach (var disposable in Enumerable.Reverse(_disposables.ToList())) disposable.Dispose();
            _disposables.Clear();
            _tickables.Clear();
        }
    }

    /// <summary>One fluent binder for every binding form the game writes (Zenject splits it into
    /// many small binder types; the game never names them).</summary>
    public class BindingBuilder<TContract>
    {
        private readonly DiContainer _container;
        internal readonly Binding Binding;

        internal BindingBuilder(DiContainer container, Binding binding)
        {
            _container = container;
            Binding = binding;
        }

        internal BindingBuilder<TContract> ToConcrete(Type concrete)
        {
            Binding.Concrete = concrete;
            return this;
        }

        public BindingBuilder<TContract> WithId(object id)
        {
            Binding.Id = id;
            return this;
        }

        public BindingBuilder<TContract> To<TConcrete>() where TConcrete : TContract => ToConcrete(typeof(TConcrete));

        /// <summary>
        /// More than one type throws here, because Single needs exactly one. Zenject binds the
        /// contract to each of the given types.
        /// </summary>
        public BindingBuilder<TContract> To(params Type[] concreteTypes) => ToConcrete(concreteTypes.Single());

        public BindingBuilder<TContract> FromNew() => this;

        public BindingBuilder<TContract> FromInstance(TContract instance)
        {
            Binding.Instance = instance;
            Binding.HasInstance = true;
            return this;
        }

        internal BindingBuilder<TContract> FromSceneObject(TContract instance)
        {
            FromInstance(instance);
            Binding.InjectInstance = false;
            return this;
        }

        public BindingBuilder<TContract> FromResolve()
        {
            Binding.FromResolve = true;
            return this;
        }

        public BindingBuilder<TContract> FromComponentInHierarchy(bool includeInactive = true)
        {
            Binding.From = (c, t) =>
            {
                var scene = c.DefaultParent != null ? c.DefaultParent.gameObject.scene : UnityEngine.SceneManagement.SceneManager.GetActiveScene();
                var found = scene.GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Component>(includeInactive)).FirstOrDefault(t.IsInstanceOfType);
                if (found == null) throw new ZenjectException($"Could not find component '{t.FullName}' in the scene hierarchy.");
                return found;
            };
            return this;
        }

        public BindingBuilder<TContract> FromComponentsOn(GameObject gameObject)
        {
            Binding.From = (c, t) =>
            {
                if (gameObject == null) throw new ZenjectException($"FromComponentsOn for '{t.FullName}' was given no GameObject.");
                // Only the first matching component on the object is returned. Zenject's
                // FromComponentsOn gives every matching component on it.
                return gameObject.GetComponent(t) ?? throw new ZenjectException($"Could not find component '{t.FullName}' on '{gameObject.name}'.");
            };
            return this;
        }

        public BindingBuilder<TContract> FromNewComponentOnNewGameObject()
        {
            Binding.From = (c, t) => c.Instantiate(t, new object[0]);
            return this;
        }

        public BindingBuilder<TContract> FromComponentInNewPrefab(Object prefab)
        {
            Binding.From = (c, t) => PrefabComponent(c, prefab, t);
            return this;
        }

        public BindingBuilder<TContract> FromComponentInNewPrefabResource(string resourcePath)
        {
            Binding.From = (c, t) => PrefabComponent(c, Resources.Load(resourcePath), t);
            return this;
        }

        private object PrefabComponent(DiContainer c, Object prefab, Type t)
        {
            var go = c.InstantiatePrefab(prefab, c.GroupTransform(Binding.TransformGroup), new object[0], t);
            return go.GetComponentsInChildren<Component>(true).FirstOrDefault(t.IsInstanceOfType);
        }

        public BindingBuilder<TContract> FromNewScriptableObjectResource(string resourcePath)
        {
            Binding.From = (c, t) =>
            {
                var asset = Resources.Load(resourcePath, t) ?? throw new ZenjectException($"Could not find resource '{resourcePath}'.");
                var copy = Object.Instantiate(asset);
                c.Inject(copy);
                return copy;
            };
            return this;
        }

        public BindingBuilder<TContract> AsSingle()
        {
            Binding.Scope = Scope.Single;
            return this;
        }

        public BindingBuilder<TContract> AsTransient()
        {
            Binding.Scope = Scope.Transient;
            return this;
        }

        public BindingBuilder<TContract> NonLazy()
        {
            Binding.NonLazy = true;
            // A NonLazy binding given no scope becomes single here. In Zenject a binding with no
            // scope stays transient, and NonLazy only makes it build one instance at startup.
            if (Binding.Scope == Scope.Unset) Binding.Scope = Scope.Single;
            return this;
        }

        public BindingBuilder<TContract> UnderTransformGroup(string group)
        {
            Binding.TransformGroup = group;
            return this;
        }
    }
}
