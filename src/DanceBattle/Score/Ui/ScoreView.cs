/*
 * Copies a view model's observable score into the attached TextMeshPro text. Injection finds the
 * text component, subscribes to the injected view model and shows its current value. Assigning
 * ViewModel later moves the subscription to the new model and redraws the text. OnDestroy
 * unsubscribes from whichever model is current.
 */
using UnityEngine;
using TMPro;
using Zenject;

namespace DanceBattle.Score.Ui
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class ScoreView : MonoBehaviour
    {
        private TextMeshProUGUI _valueTextMeshProUgui;
        private IScoreViewModel _scoreViewModel;

        public IScoreViewModel ViewModel
        {
            get => _scoreViewModel;
            set
            {
                // Detaches from the old model first, so its later score changes no longer rewrite
                // this text.
                Unsubscribe();
                
                _scoreViewModel = value;

                Subscribe();
                OnScroreChanged(ViewModel.Score.Value);
            }
        }

        [Inject]
        private void OnPostInject(IScoreViewModel scoreViewModel)
        {
            // RequireComponent guarantees this component exists on the same object.
            _valueTextMeshProUgui = gameObject.GetComponent<TextMeshProUGUI>();
            _scoreViewModel = scoreViewModel;
            
            Subscribe();
            OnScroreChanged(ViewModel.Score.Value);
        }

        private void Subscribe()
        {
            ViewModel.Score.Changed += OnScroreChanged;
        }

        private void Unsubscribe()
        {
            ViewModel.Score.Changed -= OnScroreChanged;
        }
        
        private void OnScroreChanged(int score)
        {
            _valueTextMeshProUgui.text = score.ToString();
        }

        private void OnDestroy()
        {
            Unsubscribe();
        }
    }
}
