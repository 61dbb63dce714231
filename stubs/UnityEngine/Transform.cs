// Stand-in for Unity's Transform and RectTransform (UnityEngine core module): the hierarchy,
// sibling order, positions, rotation and scale, and the rect of UI objects as plain data.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>
        /// Only lossyScale and rotation are used here. Under a rotated parent with non-uniform
        /// scale, the result differs from Unity, which applies the full matrix, skew included.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var s = lossyScale;
            return new Vector3(s.x != 0 ? local.x / s.x : 0, s.y != 0 ? local.y / s.y : 0, s.z != 0 ? local.z / s.z : 0);
        }

        public void Translate(Vector3 translation) => position += translation;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            if (_parent != null) _parent._children.Remove(this);
            else gameObject._scene?.RemoveRoot(gameObject);
            _parent = p;
            if (p != null)
            {
                p._children.Add(this);
                SetScene(p.gameObject._scene);
            }
            else
            {
                gameObject._scene?.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
            }
            EngineLoop.RefreshActivation(gameObject);
        }

        private static float Div(float a, float b) => b == 0 ? a : a / b;

        internal void SetScene(SceneData scene)
        {
            gameObject._scene = scene;
            foreach (var child in _children) child.SetScene(scene);
        }

        public Transform GetChild(int index) => _children[index];

        /// <summary>A child by name, or a path of names ("a/b").</summary>
        public Transform Find(string n)
        {
            var current = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                current = current._children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public int GetSiblingIndex() => _parent == null ? (gameObject._scene?.Roots.IndexOf(gameObject) ?? 0) : _parent._children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            var list = _parent?._children;
            // For a root object this returns without moving it, unlike Unity, which reorders the
            // scene's root objects.
            if (list == null) return;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void DetachChildren()
        {
            foreach (var child in _children.ToList()) child.SetParent(null);
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in _children.ToList())
            {
                foreach (var t in child.SelfAndDescendants()) yield return t;
            }
        }
    }

    /// <summary>Every object carries one (so a cast of <c>transform</c> to it always works). The
    /// rect comes from the size, the anchors and the parent's rect; nothing is laid out.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => localPosition;
            set => localPosition = value;
        }

        public Rect rect
        {
            get
            {
                var size = sizeDelta;
                if (parent is RectTransform p && (anchorMin != anchorMax))
                {
                    var parentSize = p.rect.size;
                    size += new Vector2(parentSize.x * (anchorMax.x - anchorMin.x), parentSize.y * (anchorMax.y - anchorMin.y));
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        public enum Axis { Horizontal, Vertical }

        /// <summary>
        /// Unity subtracts the parent's size times the anchor spread on that axis; this stub sets
        /// sizeDelta to the size outright. The two agree only when the anchors meet on that axis.
        /// For example, with anchors 0 and 1 and size 300 under a 300-wide parent, Unity gives
        /// sizeDelta.x 0 and this stub gives 300.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);

    }
}
