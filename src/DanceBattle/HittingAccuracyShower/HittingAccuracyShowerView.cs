/*
 * Shows a localized hit-accuracy caption, colored with the gradient that matches the style name
 * sent. The caption is cleared after _showTime seconds, and every new caption restarts that timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Ui.Utils;
using UnityEngine;
using Zenject;

namespace DanceBattle.HittingAccuracyShower
{
    public class HittingAccuracyShowerView : MonoBehaviour
    {
        /// <summary>
        /// Inspector-edited entry that links a style name to a TextMeshPro color gradient.
        /// </summary>
        [Serializable]
        public class StyleNameTextMeshProColorGradient
        {
            public string StyleName;
            public TMP_ColorGradient TextMeshProColorGradient;
        }

        [SerializeField] private TextMeshProUGUI _hittingAccurancyTextMeshProText;
        [SerializeField] private TextMeshProLocalizerComponent _hittingAccurancyLocalizerComponent;
        [SerializeField] private float _showTime;
        [SerializeField] private List<StyleNameTextMeshProColorGradient> _styleNamesTextMeshProColorGradients;

        [Inject] private HittingAccuracyShowerViewModel _hittingAccuracyShowerViewModel;

        private Coroutine _coroutine;

        /// <summary>
        /// Zenject calls this after injection: the text starts empty and the view starts listening
        /// to the view model.
        /// </summary>
        [Inject]
        private void OnPostInject()
        {
            _hittingAccurancyTextMeshProText.text = string.Empty;
            _hittingAccuracyShowerViewModel.ShowText += HittingAccuracyShowerViewModelOnShowText;
        }

        private void HittingAccuracyShowerViewModelOnShowText(
            HittingAccuracyVisualizationData hittingAccuracyVisualizationData)
        {
            _hittingAccurancyLocalizerComponent.SetKey(hittingAccuracyVisualizationData.Text);
            // First throws InvalidOperationException when no entry matches the style name.
            _hittingAccurancyTextMeshProText.colorGradientPreset = _styleNamesTextMeshProColorGradients
                .First((x => x.StyleName == hittingAccuracyVisualizationData.Style)).TextMeshProColorGradient;

            // Stopping the previous timer keeps an older caption's timer from clearing the new
            // caption early.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }

            _coroutine = StartCoroutine(HideText());
        }

        private void OnDestroy()
        {
            // Detaching here stops the view model from calling into a destroyed view.
            _hittingAccuracyShowerViewModel.ShowText -= HittingAccuracyShowerViewModelOnShowText;

            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
        }

        private IEnumerator HideText()
        {
            yield return new WaitForSeconds(_showTime);

            // Only the text is cleared; the gradient stays until the next caption sets one.
            _hittingAccurancyTextMeshProText.text = string.Empty;
        }
    }
}
