/*
 * Shows the current score multiplier as text and follows changes to ScoreDataModel.CurrentMulti.
 * The text is hidden at Start. A show signal turns it on or off, and each change event redraws the
 * number with a configured suffix.
 */
using DanceBattle.Score;
using DanceBattle.Signals;
using TMPro;
using UnityEngine;
using Zenject;

namespace DanceBattle.TimeLine.Ui
{
    public class ScoresMultiplierCounterView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _scoresMultiplierCounterTextMeshProText;

        [SerializeField] 
        private string _scoresMultiplierAdditionalSymbol;

        [Inject]
        private ShowRoundTimerSignal _showSignal;
        
        [Inject]
        private ScoreDataModel _scoreDataModel;

        [Inject]
        public void OnPostInject()
        {
             _showSignal .Listen(Show);
             _scoreDataModel.CurrentMulti.Changed += ScoresMultiplierCounterOnChanged;
             // The text is drawn once at once, so it is right before the first Changed event
             // arrives.
             Redraw(_scoreDataModel.CurrentMulti.Value);
        }

        private void OnDestroy()
        {
            _showSignal.Unlisten(Show);
            _scoreDataModel.CurrentMulti.Changed -= ScoresMultiplierCounterOnChanged;
        }

        private void Start()
        {
            // Start runs after injection, so the counter begins hidden until the show signal says
            // otherwise.
            Show(false);
        }

        private void Show(bool show)
        {
            _scoresMultiplierCounterTextMeshProText.enabled = show;
        }

        private void ScoresMultiplierCounterOnChanged(int scoresMultiplierCounter)
        {
            Redraw(scoresMultiplierCounter);
        }

        private void Redraw(int scoresMultiplierCounter)
        {
            // The number is joined with the suffix; with a suffix of "x", a value of 3 shows as
            // "3x".
            _scoresMultiplierCounterTextMeshProText.text = scoresMultiplierCounter + _scoresMultiplierAdditionalSymbol;
        }
    }
}
