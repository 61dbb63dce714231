/*
 * Shows the time service's current time as a debug text. The show signal sets the text's renderer
 * alpha, and the debug HUD signal turns the text component on or off, so both must allow it before
 * it appears. A countdown coroutine can redraw the value until the time passes the track duration,
 * and the value is also redrawn when the app resumes.
 */
using System.Collections;
using DanceBattle.Signals;
using DanceBattle.TimeLine.DataModel;
using DanceBattle.TimeService;
using TMPro;
using UnityEngine;
using Zenject;

namespace DanceBattle.TimeLine.Ui
{
    public class TimeLineTimerView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _timeLineTimerTextMeshProText;

        [Inject]
        private ShowRoundTimerSignal _showSignal;
        
        [Inject]
        private ITimeService _timeService;
        
        [Inject]
        private TimeLineModel _timeLineModel;
        
        [Inject]
        private ShowDebugHUDSignal _showDebugHudSignal;

        private Coroutine _coroutine;
        
        [Inject]
        public void OnPostInject()
        {
             _showSignal .Listen(ShowTimer);
             _showDebugHudSignal.Listen(ShowDebugHudSignalHandler);
        }

        private void Awake()
        {
            // The timer is made transparent in Awake, before any show signal can arrive.
            ShowTimer(false);
        }

        private void OnDestroy()
        {
            _showSignal.Unlisten(ShowTimer);
            _showDebugHudSignal.Unlisten(ShowDebugHudSignalHandler);
        }

        private void ShowDebugHudSignalHandler(bool showDebugHud)
        {
            _timeLineTimerTextMeshProText.enabled = showDebugHud;
        }

        private void StartTimer()
        {
            // Any running countdown is stopped first, so at most one coroutine updates the text.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }

            _coroutine = StartCoroutine(Countdown());
        }

        private IEnumerator Countdown()
        {
            while (_timeService.CurrentTime <= _timeLineModel.TrackDuration)
            {
                Redraw();
                // A delay this short resumes no sooner than the next frame, so in practice the
                // text redraws once per frame.
                yield return new WaitForSeconds(0.001f);
            }
            yield return null;
        }

        private void Redraw()
        {
            _timeLineTimerTextMeshProText.text = _timeService.CurrentTime.ToString(); 
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                
            }
            else
            {
                Redraw();
            }
        }

        private void ShowTimer(bool show)
        {
            // This changes only the renderer's alpha, leaving the component's enabled flag, which
            // the debug handler sets, untouched.
            _timeLineTimerTextMeshProText.canvasRenderer.SetAlpha(show ? 1 : 0);
        }
    }
}
