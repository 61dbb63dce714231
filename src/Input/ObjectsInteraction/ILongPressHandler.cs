/*
 * Implemented by objects that respond to a long press and receive the pointer event data.
 */
using DG.Tweening;
using UnityEngine.EventSystems;

namespace Input.ObjectsInteraction
{
    public interface ILongPressHandler
    {
        void OnLongPress(PointerEventData eventData);
    }
}
