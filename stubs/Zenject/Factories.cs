// Stand-in for Zenject's factories and memory pools (PlaceholderFactory with 0 to 3 parameters, the
// older Factory<> name, IFactory, MemoryPool, MonoMemoryPool) and their binders, written from the
// game's calls. A factory or pool makes each value through its container, with the Create/Spawn
// arguments as extra injection arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>How a factory or pool makes one value: constructed, or a component of a new prefab copy.</summary>
    internal sealed class Creation
    {
        internal readonly Type Value;
        internal Object Prefab;
        internal string Group;

        internal Creation(Type value) { Value = value; }

        internal object Make(DiContainer container, object[] args)
        {
            if (Prefab == null) return container.Instantiate(Value, args);
            var go = container.InstantiatePrefab(Prefab, container.GroupTransform(Group), args, Value);
            return go.GetComponentsInChildren<Component>(true).First(Value.IsInstanceOfType);
        }
    }

    public class FactoryBinder<TValue>
    {
        private readonly Creation _creation;

        internal FactoryBinder(Creation creation) { _creation = creation; }

        public FactoryBinder<TValue> FromNew()
        {
            _creation.Prefab = null;
            return this;
        }

        public FactoryBinder<TValue> FromComponentInNewPrefab(Object prefab)
        {
            _creation.Prefab = prefab ?? throw new ZenjectException($"Null prefab given for the factory of '{typeof(TValue).FullName}'.");
            return this;
        }

        public FactoryBinder<TValue> UnderTransformGroup(string group)
        {
            _creation.Group = group;
            return this;
        }
    }

    public class PoolBinder<TItem>
    {
        private readonly Creation _creation;
        internal int InitialSize;

        internal PoolBinder(Creation creation) { _creation = creation; }

        public PoolBinder<TItem> WithInitialSize(int size)
        {
            InitialSize = size;
            return this;
        }

        public PoolBinder<TItem> FromComponentInNewPrefab(Object prefab)
        {
            _creation.Prefab = prefab ?? throw new ZenjectException($"Null prefab given for the pool of '{typeof(TItem).FullName}'.");
            return this;
        }

        public PoolBinder<TItem> UnderTransformGroup(string group)
        {
            _creation.Group = group;
            return this;
        }
    }

    public interface IFactory<TValue>
    {
        TValue Create();
    }

    public abstract class PlaceholderFactoryBase<TValue>
    {
        private DiContainer _container;
        private Creation _creation;

        internal void Setup(DiContainer container, Creation creation)
        {
            _container = container;
            _creation = creation;
        }

        protected TValue CreateInternal(params object[] args)
        {
            if (_container == null) throw new ZenjectException($"The factory '{GetType().FullName}' was not bound with BindFactory.");
            return (TValue)_creation.Make(_container, args);
        }
    }

    public class PlaceholderFactory<TValue> : PlaceholderFactoryBase<TValue>, IFactory<TValue>
    {
        public virtual TValue Create() => CreateInternal();
    }

    public class PlaceholderFactory<TParam1, TValue> : PlaceholderFactoryBase<TValue>
    {
        public virtual TValue Create(TParam1 param1) => CreateInternal(param1);
    }

    public class PlaceholderFactory<TParam1, TParam2, TValue> : PlaceholderFactoryBase<TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2) => CreateInternal(param1, param2);
    }

    public class PlaceholderFactory<TParam1, TParam2, TParam3, TValue> : PlaceholderFactoryBase<TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3) => CreateInternal(param1, param2, param3);
    }

    /// <summary>The name the older API gave the placeholder factory.</summary>
    public class Factory<TParam1, TParam2, TValue> : PlaceholderFactory<TParam1, TParam2, TValue>
    {
    }

    public abstract class MemoryPoolBase<TContract>
    {
        private readonly Stack<TContract> _inactive = new Stack<TContract>();
        private DiContainer _container;
        private Creation _creation;

        public int NumActive { get; private set; }
        public int NumInactive => _inactive.Count;

        internal void Setup(DiContainer container, Creation creation, int initialSize)
        {
            _container = container;
            _creation = creation;
            for (var i = 0; i < initialSize; i++) _inactive.Push(New());
        }

        private TContract New()
        {
            var item = (TContract)_creation.Make(_container, new object[0]);
            OnCreated(item);
            return item;
        }

        protected TContract GetInternal()
        {
            if (_container == null) throw new ZenjectException($"The pool '{GetType().FullName}' was not bound with BindMemoryPool.");
            var item = _inactive.Count > 0 ? _inactive.Pop() : New();
            NumActive++;
            OnSpawned(item);
            return item;
        }

        public void Despawn(TContract item)
        {
            if (_inactive.Contains(item)) throw new ZenjectException($"Tried to return an item to the pool '{GetType().Name}' twice.");
            NumActive--;
            _inactive.Push(item);
            OnDespawned(item);
        }

        protected virtual void OnCreated(TContract item) { }
        protected virtual void OnSpawned(TContract item) { }
        protected virtual void OnDespawned(TContract item) { }
    }

    public class MemoryPool<TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn()
        {
            var item = GetInternal();
            Reinitialize(item);
            return item;
        }

        protected virtual void Reinitialize(TValue item) { }
    }

    public class MemoryPool<TParam1, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param)
        {
            var item = GetInternal();
            Reinitialize(param, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 p1, TValue item) { }
    }

    /// <summary>Items are components: hidden when made and returned, shown when spawned.</summary>
    public class MonoMemoryPool<TValue> : MemoryPool<TValue> where TValue : Component
    {
        protected override void OnCreated(TValue item) => item.gameObject.SetActive(false);
        protected override void OnSpawned(TValue item) => item.gameObject.SetActive(true);
        /// <summary>
        /// Despawned items are only hidden here. Zenject's MonoMemoryPool also moves each one back
        /// under the parent it had when it was created.
        /// </summary>
        protected override void OnDespawned(TValue item) => item.gameObject.SetActive(false);
    }

    public class MonoMemoryPool<TParam1, TValue> : MemoryPool<TParam1, TValue> where TValue : Component
    {
        protected override void OnCreated(TValue item) => item.gameObject.SetActive(false);
        protected override void OnSpawned(TValue item) => item.gameObject.SetActive(true);
        /// <summary>
        /// As in the one-parameter-less pool above, an item is hidden but not moved back to its
        /// original parent, which Zenject's pool does.
        /// </summary>
        protected override void OnDespawned(TValue item) => item.gameObject.SetActive(false);
    }
}
