/*
 * Class-level attribute that carries a prefab path and an id for a view class; it can be applied
 * once per class and is inherited by subclasses.
 */
using System;

namespace Ui.Base
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class ViewDefinitionAttribute : Attribute
    {
        private readonly string _prefabPath;
        private readonly UiLayer _layer;
        private readonly string _id;

        /// <summary>
        /// Leaves the layer at the default UiLayer value, since only the obsolete overload assigns
        /// it.
        /// </summary>
        public ViewDefinitionAttribute(string prefabPath, string id)
        {
            _prefabPath = prefabPath;
            _id = id;
        }

        [Obsolete("Migrating to explicitly specifying layer via corresponding UiManager method")]
        public ViewDefinitionAttribute(string prefabPath, string id, UiLayer layer)
        {
            _prefabPath = prefabPath;
            _layer = layer;
            _id = id;
        }

        public string PrefabPath
        {
            get { return _prefabPath; }
        }

        public UiLayer Layer
        {
            get { return _layer; }
        }

        public string Id
        {
            get { return _id; }
        }
    }
}
