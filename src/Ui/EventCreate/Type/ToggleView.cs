/*
 * A two-state switch: each click flips IsOn, swaps the background sprite and on/off labels, slides
 * the knob, and then raises Clicked so listeners see the new state.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.EventCreate.Type
{
    [RequireComponent(typeof(Button))]
    public class ToggleView : MonoBehaviour
    {
        /// <summary>
        /// Starts with an empty handler, so Clicked() can be raised without a null check when
        /// nobody has subscribed.
        /// </summary>
        public event Action Clicked = () => { };

        /// <summary>
        /// These are the knob's anchored X positions, and it slides between 30 and 130 over
        /// TOGGLE_SWAP_SPEED seconds.
        /// </summary>
        public const int TOGGLE_OFF_POSITION = 30;

        public const int TOGGLE_ON_POSITION = 130;

        public const float TOGGLE_SWAP_SPEED = 0.1f;

        [SerializeField]
        private RectTransform _toggle;

        [SerializeField]
        private Text _onText;

        [SerializeField]
        private Text _offText;

        [SerializeField]
        private Image _backgroundImage;

        [SerializeField]
        private Sprite _onSprite;

        [SerializeField]
        private Sprite _offSprite;

        /// <summary>
        /// Setting this field directly does not restyle the control; only OnClick calls Redraw.
        /// </summary>
        public bool IsOn = false;

        private void Redraw()
        {
            if (IsOn)
            {
                _backgroundImage.sprite = _onSprite;
                _toggle.GetComponent<RectTransform>().DOAnchorPosX(TOGGLE_ON_POSITION, TOGGLE_SWAP_SPEED);
            }
            else
            {
                _backgroundImage.sprite = _offSprite;
                _toggle.GetComponent<RectTransform>().DOAnchorPosX(TOGGLE_OFF_POSITION, TOGGLE_SWAP_SPEED);
            }
            _onText.gameObject.SetActive(IsOn);
            _offText.gameObject.SetActive(!IsOn);
        }

        public void OnClick()
        {
            IsOn = !IsOn;
            Redraw();
            Clicked();
        }

    }
}
