/*
 * Shows one language's flag icon, draws it at half alpha while its view model is not selected, and
 * raises Clicked with that model when pressed. SetViewModel binds the model, subscribes to its
 * SelectionChanged event, loads the flag from Resources by the model's locale code and applies the
 * current selection state.
 */
namespace Ui.Language {
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class LanguageView : MonoBehaviour {
        [SerializeField] Image _iconImage;

        public LanguageViewModel ViewModel;

        public event Action<LanguageViewModel> Clicked = delegate {};

        public void SetViewModel(LanguageViewModel viewModel) {
            if (viewModel == null) throw new ArgumentNullException("viewModel");
            ViewModel = viewModel;
            ViewModel.SelectionChanged += OnSelectionChanged;
            _iconImage.sprite = GetFlagSprite();
            // Called once straight away so the alpha matches the current state before any change
            // event fires.
            OnSelectionChanged();
        }

        public void OnSelectionChanged() {
            var alpha = ViewModel.Selected ? 1.0f : 0.5f;
            _iconImage.color = new Color(_iconImage.color.r, _iconImage.color.g, _iconImage.color.b, alpha);
        }

        public void OnClick() {
            Clicked.Invoke(ViewModel);
        }

        Sprite GetFlagSprite() {
            var path = $"Ui/Windows/Settings/flags/{ViewModel.LocaleCode}";
            var sprite = Resources.Load<Sprite>(path);
            if (sprite == null) Debug.LogError($"Unable to load flag sprite for locale '{ViewModel.LocaleCode}' from '{path}'");

            // A missing locale flag is logged, then a fixed fallback path is tried; the result can
            // still be null, and the image is then left without a sprite.
            if (sprite == null) {
                var fallbackPath = $"Ui/settings/flags/gb";
                sprite = Resources.Load<Sprite>(fallbackPath);
                if (sprite == null) Debug.LogError($"Also unable to load fallback flag sprite from '{fallbackPath}'");
            }

            return sprite;
        }
    }
}
