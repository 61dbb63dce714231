using Input.ObjectsInteraction;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Ui
{
    /// <summary>
    /// Tells a short press from a long one: OnLongPress fires while the finger is still down once
    /// the threshold has passed, OnShortPress when it is lifted before that.
    /// </summary>
    public class LongPressEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, ILongPressHandler
    {
        public UnityEvent OnShortPress = new UnityEvent();
        public UnityEvent OnLongPress = new UnityEvent();

        [SerializeField] private float _longPressTime = 0.5f;

        private LongPressHelper _longPressHelper;
        private bool _longPressed;

        private void Awake()
        {
            _longPressHelper = new LongPressHelper(this, _longPressTime);
        }

        private void Update()
        {
            _longPressHelper.Update();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _longPressed = false;
            _longPressHelper.Start(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _longPressHelper.Cancel();
            if (!_longPressed)
            {
                OnShortPress.Invoke();
            }
        }

        void ILongPressHandler.OnLongPress(PointerEventData eventData)
        {
            _longPressed = true;
            OnLongPress.Invoke();
        }
    }
}
