/*
 * Shows a countdown as a fill bar and a timer text. SetViewModel swaps the observed
 * TimeBarViewModel and redraws. Enabling the object starts a coroutine that lowers the model's
 * TimeLeft by one second and redraws, once per second. The model's TimeIsOver event hides the bar.
 */
using System;
using System.Collections;
using Services.Localization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Department
{
    public class TimeBarView : MonoBehaviour
    {
        [Inject] private ILocalizationService _localizationService;

        [SerializeField] private Text _text;
        [SerializeField] private RectTransform _fill;

        private TimeBarViewModel _viewModel;

        public void SetViewModel(TimeBarViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel must be not null");
            }

            if (_viewModel != null)
            {
                _viewModel.TimeIsOver -= OnTimeIsOver;
            }

            _viewModel = viewModel;
            _viewModel.TimeIsOver += OnTimeIsOver;

            Redraw();
        }

        private void OnDestroy()
        {
            if (_viewModel == null)
            {
                return;
            }

            _viewModel.TimeIsOver -= OnTimeIsOver;
        }

        private void Redraw()
        {
            // Activating the object fires OnEnable when it was inactive, which starts the
            // countdown.
            gameObject.SetActive(true);

            UpdateTimer();
        }

        private void OnDisable()
        {
            StopCoroutine(Countdown());
        }

        private void OnEnable()
        {
            StartCoroutine(Countdown());
        }

        private void UpdateTimer()
        {
            // Before a delayed start begins, the bar is full and the text shows the whole
            // duration.
            if (_viewModel.WithDelayedStart && DateTime.Now <= _viewModel.StartDateTime)
            {
                _fill.sizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().GetWidth(),
                    gameObject.GetComponent<RectTransform>().GetHeight());

                _text.text = _viewModel.Duration.ToStringWithTranslationAsTimer(_localizationService);

                return;
            }

            var currentScaleFactorPercent = 0f;
            // Works out the fill share in percent. For a 200 s duration one percent is 2 s, so 50
            // s left gives 25 % when reversed or 75 % otherwise; on a 400 px wide bar, 75 % sets
            // the fill to 300 px.
            var onePercentScale = (float) (_viewModel.Duration.TotalSeconds / 100);

            if (_viewModel.Reversed)
            {
                currentScaleFactorPercent = (float) (_viewModel.TimeLeft.TotalSeconds / onePercentScale);
            }
            else
            {
                currentScaleFactorPercent =
                    100 - ((float) _viewModel.TimeLeft.TotalSeconds / onePercentScale);
            }

            var onePixelScale = gameObject.GetComponent<RectTransform>().GetWidth() / 100;
            var currentDesiredOffsetPixels = currentScaleFactorPercent * onePixelScale;

            _fill.sizeDelta = new Vector2(currentDesiredOffsetPixels,
                gameObject.GetComponent<RectTransform>().GetHeight());

            _text.text = _viewModel.TimeLeft.ToStringWithTranslationAsTimer(_localizationService);
        }

        private void OneSecondPassed()
        {
            UpdateTimer();
        }

        private IEnumerator Countdown()
        {
            // Waits frame by frame until a view model is set, since OnEnable can run before
            // SetViewModel.
            while (_viewModel == null)
            {
                yield return new WaitForEndOfFrame();
            }

            while (_viewModel.TimeLeft > TimeSpan.FromSeconds(0))
            {
                // The first second is taken off at once, before the first wait.
                _viewModel.TimeLeft = _viewModel.TimeLeft.Subtract(TimeSpan.FromSeconds(1));
                OneSecondPassed();

                yield return new WaitForSeconds(1f);
            }
        }

        private void OnTimeIsOver()
        {
            gameObject.SetActive(false);
            _viewModel.TimeIsOver -= OnTimeIsOver;
            StopCoroutine(Countdown());
        }
    }
}
