/*
 * A menu button whose color and localized text are set from outside. It forwards Button clicks to
 * its Clicked event; the listener is attached in Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using Services.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using Ui.Utils;
using Ui.YesNoDialog;

namespace Ui.Menu { 
    [RequireComponent(typeof(Button))]
    public class MenuButtonView : MonoBehaviour
    {
        public event System.Action<MenuButtonView> Clicked = view => { };

        public ButtonColor Color
        {
            set 
            {
                // Uses the first sprite of the matching type; First throws if none matches.
                _backgroundImage.sprite = _buttonSprites
                    .First(x => x.Type == value)
                    .Sprite;
            }
        }

        [SerializeField] Image _backgroundImage;
        [SerializeField] UiTextLocalizerComponent _textLocalizerComponent;
        [SerializeField] List<YesNoDialogView.SpriteType> _buttonSprites;

        public string Text
        {
            set
            {
                _textLocalizerComponent.SetKey(value);
            }
        }

        private void Start()
        {
            gameObject.GetComponent<Button>().onClick.AddListener(OnClick);
        }

        public void UnsubscribeFromClicks()
        {
            // Replaces every subscriber with an empty handler, so Clicked can still be raised
            // without a null check.
            Clicked = view => { };
        }

        private void OnClick()
        {
            Clicked(this);
        }

        private void OnDestroy()
        {
            gameObject.GetComponent<Button>().onClick.RemoveListener(OnClick);
        }
    }
}
