/*
 * Shows the seconds left in a round once ShowRoundTimerSignal asks for it. The target is
 * TrackDuration minus the last Timing entry, measured against ITimeService.CurrentTime. A
 * coroutine redraws the text once a second until the remaining time drops below zero whole
 * seconds.
 */
using System;
using System.Collections;
using System.Linq;
using DanceBattle.Signals;
using DanceBattle.TimeLine.DataModel;
using DanceBattle.TimeService;
using TMPro;
using UnityEngine;
using Zenject;

namespace DanceBattle.TimeLine.Ui
{
    public class BeforeEndTimerView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _timeLineTimerTextMeshProText;

        [Inject] private ShowRoundTimerSignal _showSignal;
        [Inject] private TimeLineModel _timeLineModel;
        [Inject] private ITimeService _timeService;

        private Coroutine _coroutine;
        private int _duration;

        /// <summary>
        /// Milliseconds are converted to whole seconds, truncated toward zero: 14500 ms left shows
        /// 14, and -500 ms also gives 0, so the loop runs until at least a second past the target.
        /// </summary>
        private int SecondsCountLeft => (int) TimeSpan.FromMilliseconds(_duration - _timeService.CurrentTime).TotalSeconds;

        [Inject]
        public void OnPostInject()
        {
            _showSignal.Listen(StartCountdownTimer);
        }

        private void Start()
        {
            _timeLineTimerTextMeshProText.enabled = false;
        }

        private void OnDestroy()
        {
            _showSignal.Unlisten(StartCountdownTimer);
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }

        private void StartCountdownTimer(bool show)
        {
            // Timing must not be empty, because Last throws on an empty list.
            _duration = (_timeLineModel.TrackDuration - _timeLineModel.Timing.Last());
            // Hiding only disables the text; a running countdown is not stopped.
            _timeLineTimerTextMeshProText.enabled = show;
            if(show)
            {
                // Stops any earlier countdown, so a repeated show leaves only one coroutine
                // updating the text.
                if (_coroutine != null)
                {
                    StopCoroutine(_coroutine);
                    _coroutine = null;
                }
                _coroutine = StartCoroutine(Countdown());
            }
        }

        private IEnumerator Countdown()
        {
            while (0 <= SecondsCountLeft)
            {
                Redraw();
                yield return new WaitForSeconds(1);
            }

            yield return null;
        }

        private void Redraw()
        {
            _timeLineTimerTextMeshProText.text = (SecondsCountLeft).ToString();
        }

        private void OnApplicationPause(bool pause)
        {
            if(pause)
            {
                
            }
            else
            {
                // Refreshes on resume instead of waiting for the next one-second step.
                Redraw();
            }
        }
    }
}
