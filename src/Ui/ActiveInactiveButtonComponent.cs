/*
 * Shows one of two sprites on an image, according to a flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ui
{
    public class ActiveInactiveButtonComponent : MonoBehaviour
    {
        [SerializeField]
        private Sprite _activeSprite;

        [SerializeField]
        private Sprite _inactiveSprite;

        [SerializeField]
        private Image _image;

        private bool _active;

        public bool Active
        {
            get { return _active; }

            // The sprite changes only through this setter, so the image keeps its editor sprite
            // until Active is first assigned.
            set
            {
                _active = value;
                _image.sprite = _active 
                    ? _activeSprite 
                    : _inactiveSprite;
            }
        }
    }
}
