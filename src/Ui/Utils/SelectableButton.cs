/*
 * Turns a button click into a Clicked event that passes the button itself; OnClick raises it, and
 * InvokeClicked lets subclasses raise it from code.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Utils
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Button))]
    public class SelectableButton : MonoBehaviour
    {
        private Image _image;
        public event Action<SelectableButton> Clicked = (SelectableButton a) => { };

        private void Awake()
        {
            _image = GetComponent<Image>();
        }

        public Image Image { get { return _image; } }

        public void OnClick()
        {
            Clicked(this);
        }

        protected void InvokeClicked()
        {
            OnClick();
        }
    }
}
