/*
 * Shows a tutorial dialog with an NPC portrait, a localized message, an optional button and an
 * optional extra image. All of these are read from the view model whenever it raises Redraw. The
 * view places itself at the dialog's anchored position and closes when the view model raises
 * Close.
 */
using Assets.Scripts.Services;
using Ui.Base;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Tutorial
{
    [ViewDefinition("Ui/Windows/TutorialDialog", "npcdialog", UiLayer.Tutorial)]
    public class TutorialDialogView: AView<TutorialDialogViewModel>
    {
        [SerializeField]
        private Image _npcImageLeft;
        [SerializeField]
        private Image _npcImageRight;
        [SerializeField]
        private UiTextLocalizerComponent _messageUiTextLocalizerComponent;
        [SerializeField]
        private UiTextLocalizerComponent _buttonUiTextLocalizerComponent;
        [SerializeField]
        private Image _additionalImageView;
        [SerializeField]
        private GameObject _button;

        protected override void OnViewModelReady()
        {
            // Redraw must be subscribed before SetViewOptions is called, because SetViewOptions
            // raises Redraw at once; in the reverse order the first draw would be missed.
            ViewModel.Close += Close;
            ViewModel.Redraw += Redraw;
            ViewModel.SetViewOptions((TutorialDialogViewOptions) ViewOptions);
        }

        private void Redraw()
        {
            // Both portrait images get the same sprite; the flip flag only selects which one is
            // visible.
            _npcImageLeft.sprite = _npcImageRight.sprite = ViewModel.NpcSprite;
            _npcImageLeft.gameObject.SetActive(!ViewModel.IsNpcImageFlipped);
            _npcImageRight.gameObject.SetActive(ViewModel.IsNpcImageFlipped);
            _messageUiTextLocalizerComponent.SetKey(ViewModel.MessageTextKey);
            
            if (!ViewModel.HasButton)
            {
                _button.SetActive(false);
            }
            else
            {
                _buttonUiTextLocalizerComponent.SetKey(ViewModel.ButtonKey);
            }

            // Treats the view's root as a RectTransform, so the position is an anchored UI
            // position rather than a world position.
            var view = transform as RectTransform;
            view.anchoredPosition = ViewModel.Position;

            // The extra image is hidden whenever the view model yields no sprite for it.
            _additionalImageView.gameObject.SetActive(ViewModel.AdditionalImageSprite != null);
            _additionalImageView.sprite = ViewModel.AdditionalImageSprite;
        }

        protected override void OnBeforeClose()
        {
            ViewModel.Redraw -= Redraw;
            ViewModel.Close -= Close;
        }
    }
}
