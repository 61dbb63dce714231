/*
 * Shows the current round number in a localized text. It shows 1 at start and then follows every
 * change of the shared round counter.
 */
using Ui.Utils;
using UnityEngine;
using Zenject;

namespace DanceBattle.RoundResults
{
    public class CurrentRoundView : MonoBehaviour
    {
        [SerializeField] private UiTextLocalizerComponent _rondCounterText;
        private RoundResultsDataStorage _roundResultDataStorage;

        [Inject]
        private void OnPostInject(RoundResultsDataStorage roundResultDataStorage)
        {
            _roundResultDataStorage = roundResultDataStorage;
        }
        
        private void Start()
        {
            // The number goes to the localizer through OutputObjects, and the text argument stays
            // empty; 1 is shown before any change arrives.
            _rondCounterText.OutputObjects = new object[] {1};
            _rondCounterText.SetText(string.Empty);

            // Subscribes in Start because the storage is only assigned during injection.
            _roundResultDataStorage.CurrentRound.Changed += CurrentRoundOnChanged;
        }

        private void CurrentRoundOnChanged(int i)
        {
            _rondCounterText.OutputObjects = new object[] {i};
            _rondCounterText.SetText(string.Empty);
        }
    }
}
