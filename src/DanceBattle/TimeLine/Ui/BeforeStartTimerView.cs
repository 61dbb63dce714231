/*
 * Shows the pre-round countdown when StartCountDownTimerSignal fires. A coroutine counts down from
 * DanceBattleSettings.StartPeriod to zero, one step per second, and replays the object's
 * DOTweenAnimation on each step. At zero it shows the localized text for the configured key, and
 * then it hides the text.
 */
using System.Collections;
using DanceBattle.Signals;
using DG.Tweening;
using Services.Localization;
using TMPro;
using UnityEngine;
using Zenject;

namespace DanceBattle.TimeLine.Ui
{
    public class BeforeStartTimerView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _timeLineTimerTextMeshProText;
        [SerializeField] private string _zeroSecondsLeftSpecificVisualizationKey;

        private StartCountDownTimerSignal _startCountDownTimerSignal;
        private ILocalizationService _localizationService;
        private DanceBattleSettings _danceBattleSettings;

        private Coroutine _coroutine;

        [Inject]
        private void OnInject(StartCountDownTimerSignal startCountDownTimerSignal, DanceBattleSettings danceBattleSettings,
            ILocalizationService localizationService)
        {
            _localizationService = localizationService;
            _startCountDownTimerSignal = startCountDownTimerSignal;
            _danceBattleSettings = danceBattleSettings;
            // Listening begins at injection; OnDestroy removes the handler.
            _startCountDownTimerSignal.Listen(StartTimer);
        }

        private void Start()
        {
            _timeLineTimerTextMeshProText.enabled = false;
        }

        private void OnDestroy()
        {
            _startCountDownTimerSignal.Unlisten(StartTimer);
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }

        private void StartTimer()
        {
            _timeLineTimerTextMeshProText.enabled = true;
            // If the signal fires while a countdown is running, the countdown restarts from
            // StartPeriod.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }
            _coroutine = StartCoroutine(Countdown());
        }
        private IEnumerator Countdown()
        {
            var countDown = _danceBattleSettings.StartPeriod;
            // Zero is included, so a StartPeriod of 3 shows 3, 2, 1 and then the zero text over
            // four seconds before hiding. A negative StartPeriod hides the text at once.
            while (0 <= countDown)
            {
                Redraw(countDown);
                countDown--;
                yield return new WaitForSeconds(1);
            }

            _timeLineTimerTextMeshProText.enabled = false;
            yield return null;
        }
        private void Redraw(int countDown)
        {
            if (countDown == 0)
            {
                _timeLineTimerTextMeshProText.text = _localizationService.Translate(_zeroSecondsLeftSpecificVisualizationKey);
            }
            else
            {
                _timeLineTimerTextMeshProText.text = countDown.ToString();
            }
            
            // Needs a DOTweenAnimation on the same GameObject, which is looked up on every redraw.
            gameObject.GetComponent<DOTweenAnimation>().DORestart(false);
        }
    }
}
