/*
 * Raises Clicked when its Image is clicked and exposes that Image's colour alpha.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ui {
    [RequireComponent(typeof(Image))]
    public class ModalBlocker : MonoBehaviour, IPointerClickHandler {
        public event Action Clicked = () => { };

        public float Alpha {
            get { return GetComponent<Image>().color.a; }
            set {
                // Color is a struct, so it is copied, changed and assigned back for the new alpha
                // to take effect.
                Color color = GetComponent<Image>().color;
                color.a = value;
                GetComponent<Image>().color = color;
            }
        }

        public void OnPointerClick(PointerEventData eventData) {
            Clicked();
        }
    }
}
