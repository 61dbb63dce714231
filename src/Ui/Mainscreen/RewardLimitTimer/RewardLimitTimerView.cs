/*
 * Shows the limit value, feeds the progress bar's values, and shows either a countdown to the next
 * regeneration or a full marker, following the view model's Limit. The countdown runs as a
 * coroutine on the shared DefaultMonoBehaviour, starting whenever the limit is below full and
 * stopping on close.
 */
using System;
using System.Collections; 
using Services.Localization;
using Ui.Base;
using UnityEngine;
using TMPro;
using Utils;
using Zenject;

namespace Ui.Mainscreen.RewardLimitTimer
{
    [ViewDefinition("", "reward_limit")]
    public class RewardLimitTimerView : AView<RewardLimitTimerViewModel>
    {
        [SerializeField] private TextMeshProUGUI _timerView;
        [SerializeField] private TextMeshProUGUI _limit;
        [SerializeField] private GameObject _fullText;
        [SerializeField] private ProgressBarInfoView _progressBarInfo;
        

        [Inject] private ILocalizationService _localizationService;
        [Inject] private DefaultMonoBehaviour _defaultMonoBehaviour;
        

        private Coroutine _coroutine;

        protected override void OnViewModelReady()
        {
            ViewModel.Limit.Changed += OnLimitChanged;
            // Calls the handler once so the current value is drawn before any change arrives.
            OnLimitChanged(ViewModel.Limit.Value);
        }

        protected override void OnBeforeClose()
        {
            // The coroutine belongs to the shared behaviour, not this view, so it must be stopped
            // here or it would keep writing to this view after close.
            if (_coroutine != null)
                _defaultMonoBehaviour.StopCoroutine(_coroutine);
            ViewModel.Limit.Changed -= OnLimitChanged;
        }

        public void OnLimitChanged(int limit)
        {
            _progressBarInfo.MaxValue = ViewModel.MaxLimit;
            _progressBarInfo.CurentValue = limit;
            if (ViewModel.IsFull)
            {
                _timerView.gameObject.SetActive(false);
                _limit.text = limit.ToString();
                _fullText.gameObject.SetActive(true);
            }
            else
            {
                _timerView.gameObject.SetActive(true);
                _fullText.gameObject.SetActive(false);

                if (_coroutine == null)
                    _coroutine = _defaultMonoBehaviour.StartCoroutine(Timer());
                _limit.text = ViewModel.Limit.Value.ToString();
            }
        }

        public IEnumerator Timer()
        {
            TimeSpan timeLeft;
            do
            {
                // Shows two seconds more than remains, e.g. 30 seconds until NextUpdateTime shows
                // 32. The loop ends, clearing _coroutine for a restart, only once this padded
                // value is zero or less, checked after the one-second wait that follows it.
                timeLeft = ViewModel.NextUpdateTime - DateTime.Now + TimeSpan.FromSeconds(2);
                _timerView.text = timeLeft.ToStringWithTranslationAsTimer(_localizationService);

                yield return new WaitForSeconds(1f);
            } while (timeLeft.TotalSeconds > 0);

            _coroutine = null;
        }
    }
}
