/*
 * Raises Clicked on any click, then hides itself; listeners run before it is deactivated.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Ui.Mainscreen
{
    public class TooltipModalBlocker : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent Clicked;

        public void OnPointerClick(PointerEventData eventData)
        {
            Clicked.Invoke();
            gameObject.SetActive(false);
        }
    }
}
