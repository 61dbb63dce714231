/*
 * Counts down to an event's start or end and redraws the text once per second. SetViewModel binds
 * the event, draws at once and restarts the countdown. OnEnable restarts it too, since Unity stops
 * a behaviour's coroutines when its object is disabled.
 */
using System;
using System.Collections;
using Ui.EventCreate;
using Services.Localization;
using UnityEngine;
using TMPro;
using Zenject;

namespace Ui.Mainscreen
{
    public class TimerView : MonoBehaviour
    {
        [Inject] private ILocalizationService _localizationService;
        
        [SerializeField] private TextMeshProUGUI _timerValueTextMeshProText;

        private TimeSpan _timeSpan;
        private EventViewModel _eventViewModel;
        private Coroutine _coroutine;

        public TimeSpan TimeSpan
        {
            get
            {
                // Recomputed on each read: time to the end once started, otherwise time to the
                // start; anything set is overwritten at the next read.
                if (_eventViewModel.IsStarted)
                    _timeSpan = _eventViewModel.EndedDateTime.Subtract(DateTime.Now);
                else
                    _timeSpan = _eventViewModel.StartedDateTime.Subtract(DateTime.Now);

                return _timeSpan;
            }
            set { _timeSpan = value; }
        }

        public void SetViewModel(EventViewModel eventViewModel)
        {
            if (eventViewModel == null)
            {
                throw new ArgumentNullException("viewModel must be not null");
            }

            _eventViewModel = eventViewModel;
            Redraw();

            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }

            _coroutine = StartCoroutine(Countdown());
        }

        private void OnEnable()
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }

            _coroutine = StartCoroutine(Countdown());
        }

        private void Redraw()
        {
            _timerValueTextMeshProText.text = TimeSpan.ToStringWithTranslationAsTimer(_localizationService);
        }

        private void OneSecondPassed()
        {
            Redraw();
        }

        private IEnumerator Countdown()
        {
            while (true)
            {
                // Polls each second until a view model is bound, since OnEnable can start this
                // before SetViewModel.
                while (_eventViewModel == null)
                    yield return new WaitForSeconds(1);

                while (TimeSpan > TimeSpan.FromSeconds(0))
                {
                    OneSecondPassed();
                    yield return new WaitForSeconds(1);
                }
                // After the span reaches zero the text keeps its last drawn value and the check
                // repeats each second, so drawing resumes if the getter yields a positive span
                // again, e.g. once the event counts as started.
                yield return new WaitForSeconds(1);
            }
        }
    }
}
