/*
 * Exposes Unity's begin-drag and end-drag callbacks as C# events, so other code can subscribe
 * without implementing the handler interfaces itself.
 */
using System;
using UnityEngine.EventSystems;

public class DraggableObject : UnityEngine.MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public event Action<PointerEventData> BeginDrag = (a) => { };
    public event Action<PointerEventData> EndDrag = (a) => { };

    public void OnBeginDrag(PointerEventData eventData)
    {
        BeginDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        EndDrag(eventData);
    }
}
