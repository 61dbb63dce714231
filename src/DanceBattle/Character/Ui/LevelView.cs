/*
 * Shows the character's level as text and keeps it in step with the view model's observed level.
 */
using DanceBattle.Character;
using TMPro;
using UnityEngine;
using Zenject;

namespace DanceBattle.Character.Ui
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LevelView : MonoBehaviour
    {
        private TextMeshProUGUI _valueTextMeshProUgui;

        [Inject] private LevelViewModel _viewModel;

        [Inject]
        private void OnPostInject()
        {
            _valueTextMeshProUgui = gameObject.GetComponent<TextMeshProUGUI>();
            _viewModel.Level.Changed += LevelOnChanged;
            
            // Calling the handler once writes the current level, so the text is correct before any
            // change arrives.
            LevelOnChanged(_viewModel.Level.Value);
        }

        private void LevelOnChanged(int level)
        {
            _valueTextMeshProUgui.text = level.ToString();
        }

        private void OnDestroy()
        {
            _viewModel.Level.Changed -= LevelOnChanged;
        }
    }
}
