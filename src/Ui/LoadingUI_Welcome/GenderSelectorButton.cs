/*
 * Gender button that passes the selection on to its base and tints both of its images on every
 * change. An unselected button is full white, and a selected one uses the faded color, which is
 * white at 60% alpha.
 */
using Ui.Utils.ASelector;
using UnityEngine;
using UnityEngine.UI;
using Map.Objects.Characters;
using Random = UnityEngine.Random;

namespace Ui.LoadingUI_Welcome
{
    public class GenderSelectorButton : ASelectorButton<CharacterGender>
    {
        [SerializeField] private Image _image;
        [SerializeField] private Image _subImage;
        
        /// <summary>
        /// Applied when Selected is true.
        /// </summary>
        private readonly Color _fadedColor = new Color(1, 1, 1, 0.6f);

        public override bool Selected
        {
            set
            {
                base.Selected = value;
                var image = _image;
                var color = value == false ? Color.white : _fadedColor;
                _subImage.color = color;
                image.color = color;
            }
        }
    }
}
