/*
 * Renders one static map object as child sprites and routes pointer input either to the model's
 * relocation logic or to the shared input handler. After injection it resolves its
 * StaticObjectModel from the per-view container, subscribes to the model's render, relocation and
 * transparency events, then asks for render data, letting the model drive every rebuild. Each
 * pointer callback checks IsRelocating: while relocating, drags go to the model and taps are
 * swallowed; otherwise events pass to InputHandlerComponent. A LongPressHelper ticked from Update
 * turns a held press into a grab request. OnDestroy detaches the handlers and forwards destruction
 * to the model.
 */
using DG.Tweening;
using Input;
using Input.ObjectsInteraction;
using Isometric;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Map.Objects.Static
{
    public class StaticObjectView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IEndDragHandler, 
        IDragHandler, ILongPressHandler, IScrollHandler
    {
        private const float LONG_PRESS_THRESHOLD = 0.6f;
        /// <summary>
        /// DOTween durations are in seconds.
        /// </summary>
        private const float HIGHLIGHT_DURATION = 0.3f;

        /// <summary>
        /// The child container built by StaticObjectViewFactory, where this view's model is bound.
        /// </summary>
        [Inject(Id = "StaticObjectViewContainer")] private DiContainer _container;
        [Inject] private IsometricProjector _projector;
        [Inject] private InputHandlerComponent _inputHandler;

        private StaticObjectModel _model;
        private Transform _parts;
        private GameObject _relocationCollider;

        private LongPressHelper _longPressHelper;
        private Sequence _highlightSequence;

        /// <summary>
        /// Alpha values written by SetStaticObjectsAlpha when the model asks for transparency or
        /// opacity.
        /// </summary>
        private const float _transparentStaticObjectsAlpha = 0.5f;
        private const float _opaqueStaticObjectsAlpha = 1f;

        [Inject]
        private void OnPostInject()
        {
            // Resolving from the child container returns the exact model instance the factory
            // bound for this view.
            _model = _container.Resolve<StaticObjectModel>();
            
            // for sorting
            var positionComponent = gameObject.AddComponent<MapObjectPositionComponent>();
            // AddComponent does not go through the container, so the new component's dependencies
            // must be injected by hand.
            _container.Inject(positionComponent);
            
            _longPressHelper = new LongPressHelper(this, LONG_PRESS_THRESHOLD);

            // represent map object parts two levels from instance
			_parts = new GameObject("Parts").transform;
			// Sprites live under this intermediate transform so that clearing and flipping touch
			// only them, not the root or the relocation collider.
			_parts.parent = transform;
			_parts.localPosition = Vector3.zero;
			_parts.localScale = Vector3.one;

            _model.RenderDataChanged += OnRenderDataChanged;
            _model.RelocationStarted += OnRelocationStarted;
            _model.RelocationApplied += OnRelocationApplied;
            _model.RelocationCanceled += OnRelocationCancelled;
            _model.TransparencyRequired += OnTransparencyRequired;
            _model.OpaqueRequired += OnOpaqueRequired;

            // Requested only after the handlers are attached, so any RenderDataChanged this raises
            // is received.
            _model.RequestRenderData();
        }

        private void OnDestroy()
        {
            _model.RenderDataChanged -= OnRenderDataChanged;
            _model.RelocationStarted -= OnRelocationStarted;
            _model.RelocationApplied -= OnRelocationApplied;
            _model.RelocationCanceled -= OnRelocationCancelled;
            _model.TransparencyRequired -= OnTransparencyRequired;
            _model.OpaqueRequired -= OnOpaqueRequired;
            _model.OnDestroy();
        }

        private void OnRenderDataChanged(RenderData data)
        {
            // The old collider was sized to the old sprites; it is rebuilt at the end if
            // relocation is still active.
            DestroyRelocationCollider();

            // destroy all parts
            foreach (Transform part in _parts)
            {
                // Unity's Destroy is deferred to the end of the frame, so these children stay
                // under _parts for the rest of this call.
                Destroy(part.gameObject);
            }

            // Resets any earlier flip so mirroring applies only when the new data asks for it.
            _parts.localScale = Vector3.one;

            // create new parts
            foreach (var partData in data.Parts)
            {
                var part = new GameObject();
                part.transform.SetParent(_parts);
                part.transform.localPosition = partData.Offset;

                var renderer = part.AddComponent<SpriteRenderer>();
                renderer.sprite = partData.Sprite;
                renderer.sortingLayerName = partData.Layer.Name;

                // Parts of non-interactive objects get no collider, so pointer raycasts cannot hit
                // them.
                if (_model.Interactive)
                {
                    part.layer = LayerMask.NameToLayer("InputLayer");
                    part.AddComponent<BoxCollider2D>();
                }
            }

            // flip if needed
            if (data.Flip)
            {
                // A negative x scale mirrors every part horizontally about the object's origin.
                _parts.localScale = new Vector3(-1, 1, 1);
            }

            // update relocation items
            if (_model.IsRelocating.Value)
            {
                CreateRelocationCollider();
            }
        }

        private void OnRelocationStarted()
        {
            CreateRelocationCollider();
        }

        private void OnRelocationApplied()
        {
            DestroyRelocationCollider();
        }

        private void OnRelocationCancelled()
        {
            DestroyRelocationCollider();
        }

        private void OnTransparencyRequired()
        {
            SetStaticObjectsAlpha(_transparentStaticObjectsAlpha);
        }

        private void OnOpaqueRequired()
        {
            SetStaticObjectsAlpha(_opaqueStaticObjectsAlpha);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _longPressHelper.Start(eventData);
            // Example: on a normal tap the tint starts 0.1 s after the press, and a release before
            // then kills it through Unhighlight; while relocating, tinting starts at once.
            Highlight(_model.IsRelocating.Value ? 0 : 0.1f);
            if (_model.IsRelocating.Value == false)
            {
                _inputHandler.OnPointerDown(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Releasing ends any pending long press, so only a press held past the threshold
            // grabs.
            _longPressHelper.Cancel();
            Unhighlight();
            if (_model.IsRelocating.Value == false)
            {
                _inputHandler.OnPointerUp(eventData);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_model.IsRelocating.Value == false)
            {
                _inputHandler.OnPointerClick(eventData);
            }
        }
        
        public void OnLongPress(PointerEventData eventData)
        {
            if (_model.IsRelocating.Value == false)
            {
                // A long press only starts a grab when the object is not already relocating.
                _model.HandleGrab();
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Starting a drag cancels the long press, so dragging never also grabs.
            _longPressHelper.Cancel();
            if (_model.IsRelocating.Value)
            {
                _model.HandleBeginDrag(eventData);
            }
            else
            {
                // The press has become a drag handled by the input handler, so the tint is
                // removed.
                Unhighlight();
                _inputHandler.OnBeginDrag(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_model.IsRelocating.Value == false)
            {
                _inputHandler.OnEndDrag(eventData);
            }

            // Runs at every drag end, whether or not the object was relocating.
            _model.PauseRelocation();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_model.IsRelocating.Value)
            {
                _model.HandleDrag(eventData);
            }
            else
            {
                _inputHandler.OnDrag(eventData);
            }
        }
        
        public void OnScroll(PointerEventData eventData)
        {
            // Scroll is forwarded even while relocating.
            _inputHandler.OnScroll(eventData);
        }

        private void SetStaticObjectsAlpha(float alpha)
        {
            // Collects every SpriteRenderer under the root and changes only alpha, keeping each
            // sprite's current RGB tint.
            SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sr in renderers)
            {
                var col = sr.color;
                col.a = alpha;
                sr.color = col;
            }
        }

        private void Update()
        {
            // The helper needs a tick every frame to notice when a press has lasted past the
            // threshold.
            _longPressHelper.Update();
        }

        private void Highlight(float delay = 0f)
        {
            // Killing the running sequence keeps a single tween sequence driving the part colors
            // at any time.
            if (_highlightSequence != null)
            {
                _highlightSequence.Kill();
            }

            _highlightSequence = DOTween.Sequence();
            foreach (Transform child in _parts)
            {
                // Every tween is inserted at the same time point, so all parts tint together; new
                // Color(r,g,b) has alpha 1, and DOColor tweens all four channels.
                _highlightSequence.Insert(delay, child.GetComponent<SpriteRenderer>().DOColor(new Color(0.7f, 0.7f, 0.7f), HIGHLIGHT_DURATION));
            }
        }

        private void Unhighlight()
        {
            if (_highlightSequence != null)
            {
                _highlightSequence.Kill();
            }

            _highlightSequence = DOTween.Sequence();
            foreach (Transform child in _parts)
            {
                // White is the untinted color, so this undoes the highlight.
                _highlightSequence.Insert(0, child.GetComponent<SpriteRenderer>().DOColor(Color.white, HIGHLIGHT_DURATION));
            }
        }

        /// <summary>
        /// Creates an input collider enclosing all parts of the map object while it is relocated
        /// </summary>
        private void CreateRelocationCollider()
        {
            // With no parts there is nothing to enclose, and _relocationCollider keeps its
            // previous value.
            if (_parts.childCount <= 0)
            {
                return;
            }

            // get common bounds
            var bounds = _parts.GetChild(0).GetComponent<SpriteRenderer>().bounds;
            foreach (Transform child in _parts)
            {
                bounds.Encapsulate(child.GetComponent<SpriteRenderer>().bounds);
            }
            // Bounds.Expand grows the total size by its argument, so each side moves out one unit;
            // a 3x2 box becomes 5x4.
            bounds.Expand(1f * 2);

            // create collider 
            var go = new GameObject("Collider");
            // Parented to the root rather than _parts, so clearing parts and flipping do not
            // affect it.
            go.transform.SetParent(transform, false);
            go.layer = LayerMask.NameToLayer("InputLayer");
            var collider = go.AddComponent<BoxCollider2D>();
            // Bounds are in world space; subtracting the position of _parts, which sits at the
            // root's origin, turns the center into a local offset.
            collider.offset = bounds.center - _parts.position;
            collider.size = bounds.size;

            _relocationCollider = go;
        }

        private void DestroyRelocationCollider()
        {
            Destroy(_relocationCollider);
        }
    }
}
