/*
 * Shows the character's name as text and keeps it in step with the view model's observed name.
 */
using DanceBattle.Character;
using UnityEngine;
using TMPro;
using Zenject;

namespace DanceBattle.Character.Ui
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class NameView : MonoBehaviour
    {
        private TextMeshProUGUI _valueTextMeshProUgui;

        [Inject] private NameViewModel _viewModel;

        [Inject]
        private void OnPostInject()
        {
            _valueTextMeshProUgui = gameObject.GetComponent<TextMeshProUGUI>();
            _viewModel.Name.Changed += NameOnChanged;
            
            // Calling the handler once writes the current name, so the text is correct before any
            // change arrives.
            NameOnChanged(_viewModel.Name.Value);
        }

        private void NameOnChanged(string _name)
        {
            _valueTextMeshProUgui.text = _name.ToString();
        }

        private void OnDestroy()
        {
            _viewModel.Name.Changed -= NameOnChanged;
        }
    }
}
