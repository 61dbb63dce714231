/*
 * Once InitReadySignal fires, shows the charisma multiplier as "x" followed by its value. The text
 * is not updated after that.
 */
using DanceBattle.Signals;
using TMPro;
using UnityEngine;
using Zenject;

namespace DanceBattle.Score.Ui
{
    public class CharismaMultiView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _valueTextMeshProUgui;
        private ScoreDataModel _scoreDataModel;

        private InitReadySignal _initReadySignal;
        
        [Inject]
        private void Construct(ScoreDataModel scoreDataModel, InitReadySignal initReadySignal)
        {
            _scoreDataModel = scoreDataModel;
            _initReadySignal = initReadySignal;
            
            // Listening during injection, not in Start, lets the view catch the signal even if it
            // fires before Start.
            _initReadySignal.Listen(OnInitReady);
        }

        private void OnInitReady()
        {
            _valueTextMeshProUgui.text = $"x{_scoreDataModel.CharismaMulti}";
        }

        private void OnDestroy()
        {
            // Detaches the listener so the signal does not call into a destroyed view.
            _initReadySignal.Unlisten(OnInitReady);
        }
    }
}
