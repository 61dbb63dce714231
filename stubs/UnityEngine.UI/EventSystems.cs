// Stand-in for uGUI's event system (UnityEngine.EventSystems): pointer data, raycast results,
// raycasters, the handler interfaces, and the delivery of a touch to an object's handlers as the
// touch screen would deliver it (down, up, click; begin drag, drag, end drag). The host names the
// object it touches; nothing is hit-tested against drawn pixels.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public bool isValid => module != null && gameObject != null;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract Camera eventCamera { get; }
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    /// <summary>Casts into the world through its camera; the game's CustomRaycaster overrides Raycast.</summary>
    public class PhysicsRaycaster : BaseRaycaster
    {
        private Camera _camera;

        protected PhysicsRaycaster() { }

        public override Camera eventCamera => _camera != null ? _camera : (_camera = GetComponent<Camera>() ?? Camera.main);
        public int eventMask { get; set; } = -1;
        public int finalEventMask => eventMask;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
        }
    }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;

        public static EventSystem current
        {
            get => _current != null ? _current : (_current = new GameObject("EventSystem").AddComponent<EventSystem>());
            set => _current = value;
        }

        /// <summary>The raycasters of the loaded scenes, for a touch at a screen position (the world behind the UI).</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            foreach (var raycaster in Object.FindObjectsOfType<BaseRaycaster>()) raycaster.Raycast(eventData, raycastResults);
            raycastResults.Sort((a, b) => a.distance.CompareTo(b.distance));
        }
    }

    public static class ExecuteEvents
    {
        /// <summary>Calls the handler of type T nearest to the target, up its parents; returns the object that handled it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, System.Action<T, BaseEventData> functor) where T : IEventSystemHandler
        {
            var handler = GetEventHandler<T>(root);
            if (handler == null) return null;
            foreach (var component in handler.GetComponents<T>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled)) functor(component, eventData);
            return handler;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponents<T>().Any(c => !(c is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            }
            return null;
        }
    }

    /// <summary>The touch screen: the host touches an object (found by its path) and the event
    /// system delivers what a finger on it would.</summary>
    public static class TouchScreen
    {
        public static PointerEventData NewPointer(GameObject target, Vector2? position)
        {
            var screen = position ?? ScreenPositionOf(target);
            // The raycaster that would have hit it: its canvas's, or for a world object the camera's.
            var module = target.GetComponentInParent<BaseRaycaster>() ?? (target.GetComponentInParent<Canvas>() == null ? Object.FindObjectOfType<PhysicsRaycaster>() : null);
            var raycast = new RaycastResult { gameObject = target, module = module, screenPosition = screen, worldPosition = WorldPositionOf(target, screen) };
            return new PointerEventData(EventSystem.current)
            {
                position = screen, pressPosition = screen, pointerCurrentRaycast = raycast, pointerPressRaycast = raycast, clickCount = 1, clickTime = Time.unscaledTime
            };
        }

        public static GameObject Down(GameObject target, PointerEventData data)
        {
            Input.mousePosition = data.position;
            Input.Touches.Clear();
            Input.Touches.Add(new Touch { position = data.position, phase = TouchPhase.Began });
            var pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            data.pointerPress = pressed ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            return data.pointerPress;
        }

        public static void Up(GameObject target, PointerEventData data, bool click)
        {
            Input.Touches.Clear();
            if (data.pointerPress == null) return;
            ExecuteEvents.ExecuteHierarchy<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp((PointerEventData)d));
            if (click && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
            {
                ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(data.pointerPress, data, (h, d) => h.OnPointerClick((PointerEventData)d));
            }
        }

        /// <summary>Down, up and click on the object, in one frame.</summary>
        public static void Tap(GameObject target, Vector2? position = null)
        {
            var data = NewPointer(target, position);
            Down(target, data);
            Up(target, data, true);
        }

        /// <summary>Down, then the frames of the hold, then up without a click (a long press).</summary>
        public static void Hold(GameObject target, float seconds, Vector2? position = null)
        {
            var data = NewPointer(target, position);
            Down(target, data);
            EngineLoop.RunFor(seconds);
            Up(target, data, false);
        }

        /// <summary>Down, begin drag, drag by the offset over a few frames, end drag, up.</summary>
        public static void Drag(GameObject target, Vector2 offset, Vector2? position = null)
        {
            const int steps = 5;
            var data = NewPointer(target, position);
            Down(target, data);
            data.dragging = true;
            data.pointerDrag = ExecuteEvents.ExecuteHierarchy<IBeginDragHandler>(target, data, (h, d) => h.OnBeginDrag((PointerEventData)d)) ?? target;
            for (var i = 0; i < steps; i++)
            {
                data.delta = offset / steps;
                data.position += data.delta;
                Input.mousePosition = data.position;
                ExecuteEvents.ExecuteHierarchy<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag((PointerEventData)d));
                EngineLoop.RunFrame();
            }
            ExecuteEvents.ExecuteHierarchy<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag((PointerEventData)d));
            data.dragging = false;
            Up(target, data, false);
        }

        /// <summary>The mouse wheel or a trackpad over the object: one scroll by the delta.</summary>
        public static void Scroll(GameObject target, float deltaY)
        {
            var data = NewPointer(target, null);
            data.scrollDelta = new Vector2(0, deltaY);
            ExecuteEvents.ExecuteHierarchy<IScrollHandler>(target, data, (h, d) => h.OnScroll((PointerEventData)d));
        }

        /// <summary>Where the object shows on the screen: through the main camera for world objects, its own position for UI.</summary>
        public static Vector2 ScreenPositionOf(GameObject target)
        {
            var camera = Camera.main;
            if (target.GetComponentInParent<Canvas>() == null && camera != null) return camera.WorldToScreenPoint(target.transform.position);
            return new Vector2(Screen.width / 2f, Screen.height / 2f) + (Vector2)target.transform.position;
        }

        private static Vector3 WorldPositionOf(GameObject target, Vector2 screen)
        {
            var camera = Camera.main;
            return target.GetComponentInParent<Canvas>() == null && camera != null ? camera.ScreenToWorldPoint(screen) : target.transform.position;
        }
    }
}
