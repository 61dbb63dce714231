/*
 * Drives a prefab button from a ButtonVisualizationData that a Zenject factory hands to
 * PostInject, which sets its header, background, main text and icon. When the data carries a
 * PressOneMoreTimeTextKey, the button needs two presses. The first press only shows that key as a
 * positive context message, and the second raises ButtonClicked. The counter then rearms for the
 * next round.
 */
using System;
using Assets.Scripts.Services;
using JetBrains.Annotations;
using TMPro;
using Ui.Mainscreen;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Button = UnityEngine.UI.Button;

namespace Ui.Common
{
    [RequireComponent(typeof(Button))]
    public class ButtonView : MonoBehaviour
    {
        /// <summary>
        /// Starts with an empty handler, so ButtonClicked() can be invoked without a null check
        /// even when nobody has subscribed.
        /// </summary>
        public event Action ButtonClicked = () => { };

        [Inject] private ImageManager _imageManager;
        [Inject] private ContextMessageManager _contextMessageManager;

        [SerializeField] private Image _backgroundImage;
        [SerializeField] private TextMeshProLocalizerComponent _headerTextMeshProLocalizerComponent;
        [SerializeField] private TextMeshProLocalizerComponent _textTextMeshProLocalizerComponent;
        
        [SerializeField] private Image _iconImage;

        private const int _timesToPress = 2;
        
        /// <summary>
        /// Stays 0 when no confirmation key is set, because PostInject only resets it when the key
        /// is present. OnButtonClicked then goes straight to the firing branch, since 0 &gt; 1 is
        /// false.
        /// </summary>
        private int _timesToPressLeft;

        /// <summary>
        /// Gives 1 when the confirmation key is null or empty, otherwise _timesToPress (2). It
        /// reads _buttonVisualizationData, so it must not run before PostInject.
        /// </summary>
        private int TimesToPress
        {
            get
            {
                var count = 1;
                if (!string.IsNullOrEmpty(_buttonVisualizationData.PressOneMoreTimeTextKey))
                {
                    count = _timesToPress;
                }

                return count;
            }
        }

        private Services.StuffObtainigService.ButtonVisualizationData _buttonVisualizationData;

        /// <summary>
        /// The header is hidden only when its key is null, so an empty key still shows the header.
        /// The icon is hidden when the data has no sprite.
        /// </summary>
        [Inject]
        public void PostInject(Services.StuffObtainigService.ButtonVisualizationData buttonVisualizationData) 
        {
            _buttonVisualizationData = buttonVisualizationData;
            if(_buttonVisualizationData.HeaderTextKey != null)
            {
                _headerTextMeshProLocalizerComponent.gameObject.SetActive(true);
                _headerTextMeshProLocalizerComponent.SetKey(_buttonVisualizationData.HeaderTextKey);
            }
            else
            {
                _headerTextMeshProLocalizerComponent.gameObject.SetActive(false);
            }

            _backgroundImage.sprite = _buttonVisualizationData.BackgroundImage;
            _textTextMeshProLocalizerComponent.OutputObjects = _buttonVisualizationData.MainTextObjects;
            _textTextMeshProLocalizerComponent.SetKey(_buttonVisualizationData.MainTextKey);

            if(_buttonVisualizationData.IconImage != null)
            {
                _iconImage.gameObject.SetActive(true);
                _iconImage.sprite = _buttonVisualizationData.IconImage;
            }
            else
            {
                _iconImage.gameObject.SetActive(false);
            }
            
            if (!string.IsNullOrEmpty(_buttonVisualizationData.PressOneMoreTimeTextKey))
            {
                ResetTimesToPressLeftCount();
            }
        }

        public void ResetTimesToPressLeftCount()
        {
            _timesToPressLeft = TimesToPress;
        }

        /// <summary>
        /// With a key set, the counter starts at 2. The first click shows the message and leaves 1.
        /// The second click takes the else branch, resets the counter to 2 and fires ButtonClicked.
        /// </summary>
        public void OnButtonClicked()
        {
            if (_timesToPressLeft > 1)
            {
                _contextMessageManager.ShowPositive(_buttonVisualizationData.PressOneMoreTimeTextKey);
                _timesToPressLeft--;
            }
            else
            {
                if (!string.IsNullOrEmpty(_buttonVisualizationData.PressOneMoreTimeTextKey))
                {
                    ResetTimesToPressLeftCount();
                }

                ButtonClicked();
            }
        }
        
        /// <summary>
        /// The data argument passed to Create reaches PostInject through injection.
        /// </summary>
        public class Factory : PlaceholderFactory<Services.StuffObtainigService.ButtonVisualizationData, ButtonView> {}
    }
}
