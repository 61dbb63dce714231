/*
 * Counts down to a target time, writes the remaining time as a localized short timer once per
 * second, and raises TimeUp when time runs out. Init stores the services and the target and starts
 * the coroutine on the given DefaultMonoBehaviour rather than on this object, which is why
 * OnDestroy stops it there.
 */
namespace Ui.Leaderboard {
    using System;
    using System.Collections;
    using Services.Localization;
    using UnityEngine;
    using global::Utils;

    public class GenericTimerComponent : MonoBehaviour {
        [SerializeField] TMPro.TextMeshProUGUI _timerView;

        ILocalizationService _localizationService;
        DefaultMonoBehaviour _defaultMonoBehaviour;
        DateTime              _timeZ;
        Coroutine             _coroutine;

        public event Action TimeUp = delegate {};
       

        public void Init(ILocalizationService localizationService, DefaultMonoBehaviour defaultMonoBehaviour, DateTime timeZ) {
            _localizationService    = localizationService;
           _defaultMonoBehaviour   = defaultMonoBehaviour;
            _timeZ                  = timeZ;

            // A second Init while the timer runs only replaces the target; the running loop reads
            // the new _timeZ on its next pass.
            if (_coroutine == null) {
                _coroutine = _defaultMonoBehaviour.StartCoroutine(Timer());
            }
        }

        void OnDestroy() {
            if (_coroutine != null) {
                _defaultMonoBehaviour.StopCoroutine(_coroutine);
            }
        }

        public IEnumerator Timer() {
            TimeSpan timeLeft;

            do {
                // Compared with local time, so the target must be local as well. The text is
                // written before the loop check, so the last value shown can be zero or negative
                // just before TimeUp fires.
                timeLeft = _timeZ - DateTime.Now;
                _timerView.text = timeLeft.ToStringWithTranslationAsShortTimer(_localizationService);
                yield return new WaitForSeconds(1f);
            } while ((timeLeft).TotalSeconds > 0);

            _coroutine = null;
            TimeUp.Invoke();
        }
    }
}
