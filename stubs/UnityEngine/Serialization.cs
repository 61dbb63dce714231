// Stand-in for what Unity's serializer does (UnityEngine core module): the values a component or
// asset gets when nothing was set (strings empty, lists and arrays empty, [Serializable] classes
// new, and, for loaded resources and scene objects, blank placeholders for every UnityEngine.Object
// field), the copy that Instantiate makes, and JsonUtility's field rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Serializer
    {
        /// <summary>How many levels of placeholders a loaded resource or scene object gets.</summary>
        public static int PlaceholderDepth { get; set; } = 4;

        private const int MaxPlainDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Type[] EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        /// <summary>Gives the target's unset serialized fields what Unity's deserializer gives them;
        /// with a depth above zero, UnityEngine.Object fields get blank placeholders too.</summary>
        public static void InitializeFields(object target, int placeholderDepth) =>
            Initialize(target, placeholderDepth, (target as Component)?.gameObject, 0);

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (FieldCache)
            {
                if (FieldCache.TryGetValue(type, out var cached)) return cached;
                var fields = new List<FieldInfo>();
                for (var t = type; t != null && !EngineBases.Contains(t) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) fields.Add(f);
                    }
                }
                return FieldCache[type] = fields.ToArray();
            }
        }

        private static void Initialize(object target, int depth, GameObject owner, int plainDepth)
        {
            foreach (var field in SerializedFields(target.GetType()))
            {
                var type = field.FieldType;
                var value = field.GetValue(target);
                if (value != null && !(value is Object o && o._destroyed))
                {
                    if (IsPlainSerializable(type) && plainDepth < MaxPlainDepth) Initialize(value, depth - 1, owner, plainDepth + 1);
                    continue;
                }
                if (type == typeof(string)) field.SetValue(target, "");
                else if (type.IsArray) field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(target, Activator.CreateInstance(type));
                else if (typeof(Object).IsAssignableFrom(type))
                {
                    if (depth > 0) field.SetValue(target, Placeholder(type, field.Name, owner, depth - 1));
                }
                else if (IsPlainSerializable(type) && plainDepth < MaxPlainDepth)
                {
                    var instance = Activator.CreateInstance(type, true);
                    field.SetValue(target, instance);
                    Initialize(instance, depth - 1, owner, plainDepth + 1);
                }
            }
        }

        private static bool IsPlainSerializable(Type type) =>
            type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type)
            && type != typeof(string) && !typeof(IDictionary).IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        /// <summary>A blank placeholder for a field of an Object type: a child object named after the
        /// field (carrying the component asked for), a new ScriptableObject, or a blank asset.</summary>
        internal static Object Placeholder(Type type, string name, GameObject owner, int depth)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // A field of an abstract component type held some concrete one: the first by name stands in.
                if (type.IsAbstract) type = type.Assembly.GetTypes().Where(t => type.IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters).OrderBy(t => t.FullName).FirstOrDefault();
                if (type == null) return null;
                var child = new GameObject(name) { _placeholder = true };
                // A prefab reference is an asset, not a part of the scene: its stand-in stays inactive.
                if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) child._activeSelf = !(child._prefabReference = true);
                if (owner != null) AttachQuietly(child, owner);
                else { child._scene?.RemoveRoot(child); child._scene = null; }
                if (type == typeof(GameObject)) return child;
                if (typeof(Transform).IsAssignableFrom(type)) return child.transform;
                var component = (Component)Activator.CreateInstance(type, true);
                component._gameObject = child;
                child._components.Add(component);
                Initialize(component, depth, child, 0);
                WireHandlers(component);
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = name;
                Initialize(so, depth, owner, 0);
                return so;
            }
            if (type.IsAbstract || type == typeof(Object)) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>Parents a placeholder without waking it: the owner's activation reaches it later.</summary>
        private static void AttachQuietly(GameObject child, GameObject owner)
        {
            child._scene?.RemoveRoot(child);
            child.transform._parent = owner.transform;
            owner.transform._children.Add(child.transform);
            child.transform.SetScene(owner._scene);
        }

        /// <summary>A view added to a blank placeholder prefab gets what the prefab's inspector wiring
        /// gave it: for each public handler (On...Click, Clicked, Pressed), the view's own button of that
        /// name (`_changeNameButton` for OnChangeNameButtonClick) calls it, or else a new button named after it.</summary>
        internal static void WireHandlers(Component component)
        {
            if (!(component is MonoBehaviour)) return;
            foreach (var method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (method.GetParameters().Length != 0 || method.IsSpecialName || method.ReturnType != typeof(void) || !method.Name.StartsWith("On")) continue;
                var suffix = new[] { "Clicked", "Click", "Pressed" }.FirstOrDefault(method.Name.EndsWith);
                if (suffix == null || component.transform.Find(method.Name) != null) continue;
                var name = "_" + method.Name.Substring(2, method.Name.Length - 2 - suffix.Length);
                var field = SerializedFields(component.GetType()).FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
                var own = field?.GetValue(component) switch { GameObject go => go, Component c => c.gameObject, _ => null };
                if (own == null || own == component.gameObject)
                {
                    own = new GameObject(method.Name) { _placeholder = true };
                    AttachQuietly(own, component.gameObject);
                }
                WireHandler(component, method.Name, own);
            }
        }

        /// <summary>A button on the object that calls the component's method, as an inspector's OnClick entry does
        /// (its OnEndEdit entry on an input field, its OnValueChanged entry on a toggle or a slider, or with
        /// onRelease an EventTrigger's PointerUp entry). A button the naming rule made for that handler goes.</summary>
        public static void WireHandler(Component component, string method, GameObject button, bool onRelease = false, int argument = 0)
        {
            var made = component.transform.Find(method);
            if (made != null && made.gameObject._placeholder && made.gameObject != button) Object.Destroy(made.gameObject);
            if (onRelease)
            {
                var release = button.AddComponent<InspectorReleaseCall>();
                release._target = component;
                release._method = method;
                return;
            }
            if (button.GetComponents<Component>().All(c => !(c is UI.Button || c is UI.InputField || c is UI.Toggle || c is UI.Slider || c is TMPro.TMP_Dropdown))) button.AddComponent<UI.Button>();
            var call = button.AddComponent<InspectorCall>();
            call._target = component;
            call._method = method;
            call._argument = argument;
        }

        /// <summary>Newtonsoft settings that read and write the fields Unity serializes.</summary>
        public static JsonSerializerSettings JsonSettings { get; } = new JsonSerializerSettings { ContractResolver = new SerializedFieldsResolver() };

        private sealed class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                SerializedFields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }

    /// <summary>What Object.Instantiate does: a copy of an object with its components and children,
    /// where references inside the copied hierarchy point at the copies.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? placement)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var sourceRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(sourceRoot, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component source && !(source is Transform)) CopyFields(source, pair.Value, map, 0);
            }
            root.name = sourceRoot.name + "(Clone)";
            // An instance of a prefab reference is a live object, as the copy of an active prefab asset is.
            if (sourceRoot._prefabReference) root._activeSelf = !(root._prefabReference = false);
            var scene = parent != null ? parent.gameObject._scene : UnityEngine.SceneManagement.SceneManager.SceneForNewObjects();
            root.transform.SetScene(scene);
            if (parent != null)
            {
                root.transform._parent = parent;
                parent._children.Add(root.transform);
            }
            else
            {
                scene?.AddRoot(root);
            }
            if (placement != null)
            {
                root.transform.position = placement.Value.position;
                root.transform.rotation = placement.Value.rotation;
            }
            EngineLoop.RefreshActivation(root);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = GameObject.CreateAsset(source.name);
            go._activeSelf = source._activeSelf;
            go._placeholder = source._placeholder;
            go._copy = true;
            go._prefabReference = source._prefabReference;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            map[source.transform] = go.transform;
            var from = (RectTransform)source.transform;
            var to = (RectTransform)go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            to.anchorMin = from.anchorMin;
            to.anchorMax = from.anchorMax;
            to.pivot = from.pivot;
            to.sizeDelta = from.sizeDelta;
            foreach (var component in source._components.Where(c => !(c is Transform) && !c._destroyed))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                map[component] = copy;
            }
            foreach (var child in source.transform._children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform._parent = go.transform;
                go.transform._children.Add(childCopy.transform);
            }
            return go;
        }

        /// <summary>Serialized fields of the game's types; every field of the stand-ins' own types
        /// (whose state Unity keeps in serialized fields too).</summary>
        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            // A field of a type Unity does not serialize (a plain class such as an observed value) keeps
            // the copy's own initial value.
            var fields = new List<FieldInfo>(Serializer.SerializedFields(source.GetType()).Where(f => UnitySerializes(f.FieldType)));
            for (var t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                if (!IsStandIn(t)) continue;
                fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
            }
            foreach (var field in fields.Distinct())
            {
                field.SetValue(target, Remap(field.GetValue(source), map, depth));
            }
        }

        private static bool UnitySerializes(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false))
            || (t.IsArray && UnitySerializes(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && UnitySerializes(t.GetGenericArguments()[0]));

        private static bool IsStandIn(Type t) =>
            t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("TMPro")) && t.Name != "CustomRaycaster";

        private static object Remap(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) arrayCopy.SetValue(Remap(array.GetValue(i), map, depth + 1), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) listCopy.Add(Remap(item, map, depth + 1));
                    return listCopy;
            }
            var type = value.GetType();
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && depth < 7 && !(value is IDictionary)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }

    /// <summary>A button's call set in the inspector: on Awake it adds a listener that calls the
    /// target's method by name, so a copy of the prefab calls its own copy of the target.</summary>
    internal sealed class InspectorCall : MonoBehaviour
    {
        [SerializeField] internal Component _target;
        [SerializeField] internal string _method;
        /// <summary>The entry's number, for a handler that takes one.</summary>
        [SerializeField] internal int _argument;

        // The handler's own exception is what the click raises, as a direct call would. A handler with
        // a parameter gets the entry's number, or the control's own value (a toggle's, a field's text).
        internal static void Call(Component target, string method, object argument = null)
        {
            var handler = target.GetType().GetMethod(method, Type.EmptyTypes) ?? target.GetType().GetMethods().First(m => m.Name == method && m.GetParameters().Length == 1);
            handler.Invoke(target, BindingFlags.DoNotWrapExceptions, null, handler.GetParameters().Length == 0 ? null : new[] { argument }, null);
        }

        private void Awake()
        {
            var input = GetComponents<UI.InputField>().FirstOrDefault();
            var toggle = GetComponents<UI.Toggle>().FirstOrDefault();
            var slider = GetComponents<UI.Slider>().FirstOrDefault();
            var dropdown = GetComponents<TMPro.TMP_Dropdown>().FirstOrDefault();
            if (input != null) input.onEndEdit.AddListener(text => Call(_target, _method, text));
            else if (toggle != null) toggle.onValueChanged.AddListener(on => Call(_target, _method, on));
            else if (slider != null) slider.onValueChanged.AddListener(_ => Call(_target, _method));
            else if (dropdown != null) dropdown.onValueChanged.AddListener(_ => Call(_target, _method));
            else GetComponent<UI.Button>().onClick.AddListener(() => Call(_target, _method, _argument));
        }
    }

    /// <summary>An EventTrigger with a PointerUp entry.</summary>
    internal sealed class InspectorReleaseCall : EventSystems.EventTrigger
    {
        [SerializeField] internal Component _target;
        [SerializeField] internal string _method;

        public override void OnPointerUp(EventSystems.PointerEventData eventData) => InspectorCall.Call(_target, _method);
    }
}
