/*
 * Shows a localized "round N" caption when the init-ready signal fires, then hides it after the
 * pre-round pause. Injection wires the signal, the localization service, the settings and the
 * round storage. ShowRound is the only entry point, and it starts a coroutine that later hides the
 * caption.
 */
using System.Collections;
using DanceBattle.Signals;
using Services.Localization;
using TMPro;
using UnityEngine;
using Zenject;

namespace DanceBattle.TimeLine.Ui
{
    public class RoundNumberView : MonoBehaviour
    {
        [SerializeField] 
        private TextMeshProUGUI _timeLineTimerTextMeshProText;

        private InitReadySignal _initReadySignal;
        private ILocalizationService _localizationService;
        private DanceBattleSettings _danceBattleSettings;
        private RoundResults.RoundResultsDataStorage _roundResultsDataStorage;

        private Coroutine _coroutine;

        [Inject]
        private void OnInject(InitReadySignal initReadySignal, 
            DanceBattleSettings danceBattleSettings,
            ILocalizationService localizationService,
            RoundResults.RoundResultsDataStorage roundResultsDataStorage)
        {
            _localizationService = localizationService;
            _initReadySignal = initReadySignal;
            _danceBattleSettings = danceBattleSettings;
            _roundResultsDataStorage = roundResultsDataStorage;
            
            // The listener is registered during injection, so the dependencies above must be
            // assigned first.
            _initReadySignal.Listen(ShowRound);
        }
        
        private void ShowRound()
        {
            _timeLineTimerTextMeshProText.enabled = true;
            // The translated string is used as a format pattern with the round value plus one, so
            // a stored round of 0 is shown as 1.
            _timeLineTimerTextMeshProText.text = string.Format(_localizationService.Translate("hud_dance_caption_round"), _roundResultsDataStorage.CurrentRound.Value + 1); ;
            StartCoroutine(HideRound());
        }

        private IEnumerator HideRound()
        {
            // WaitForSeconds reads BeforeRoundPause in seconds of scaled game time.
            yield return new WaitForSeconds(_danceBattleSettings.BeforeRoundPause);
            _timeLineTimerTextMeshProText.enabled = false;
            yield return null;
        }
    }
}
