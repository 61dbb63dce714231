/*
 * Shows an NPC dialog: a portrait, a localized message and up to four buttons in two rows of two.
 * The view model's Redraw event rebuilds everything from its current state, and its Close event
 * closes the window. Both are hooked in OnViewModelReady and released in OnBeforeClose. Buttons
 * are created through a Zenject factory and remembered with their data, so the next redraw can
 * unhook and destroy them.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Services;
using Common;
using Services.Dialogs;
using Services.StuffObtainigService;
using Ui.Base;
using Ui.Common;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Dialogs
{
    [ViewDefinition("Ui/Windows/NpcDialog", "NpcDialogUI", UiLayer.Dialog)]
    public class DialogView : AView<DialogViewModel>
    {
        [SerializeField] private Image _npcImageLeft;
        [SerializeField] private Image _npcImageRight;

        [SerializeField] private UiTextLocalizerComponent _messageUiTextLocalizerComponent;

        [SerializeField] private HorizontalLayoutGroup _firstButtonsContainer;
        [SerializeField] private HorizontalLayoutGroup _secondButtonsContainer;
        
        [Inject] private ButtonView.Factory _buttonViewFactory;
        [Inject] private ImageManager _imageManager;
        [Inject] private ResourceProvider _resourceProvider;
        
        private const int MAX_BUTTONS_COUNT = 2;

        /// <summary>
        /// Pairs each created button with its data, so ClearButtons can remove the exact Pressed
        /// handler added in InstantiateElement.
        /// </summary>
        private List<KeyValuePair<ButtonView, DialogButtonData>> _buttons = new List<KeyValuePair<ButtonView, DialogButtonData>>();

        protected override void OnViewModelReady()
        {
            ViewModel.Close += Close;
            ViewModel.Redraw += Redraw;
            ViewModel.SetViewOptions((DialogViewOptions) ViewOptions);
        }

        private void ClearButtons()
        {
            foreach (var key in _buttons)
            {
                key.Key.ButtonClicked -= key.Value.Pressed;
                Destroy(key.Key.gameObject);
            }
            _buttons.Clear();
        }
        
        private void Redraw()
        {
            ClearButtons();

            (_npcImageLeft.sprite, _npcImageRight.sprite) = (ViewModel.NpcSprite, ViewModel.NpcSprite);
            _npcImageLeft.gameObject.SetActive(!ViewModel.IsNpcImageFlipped);
            _npcImageRight.gameObject.SetActive(ViewModel.IsNpcImageFlipped);

            _messageUiTextLocalizerComponent.SetKey(ViewModel.MessageTextKey);

            // Indices 0 and 1 go in the first row and 2 and 3 in the second. For example, with
            // three buttons both rows show and the second holds one; any button past index 3 is
            // not drawn.
            _firstButtonsContainer.gameObject.SetActive(ViewModel.Buttons.Count > 0);
            for (var i = 0; i < MAX_BUTTONS_COUNT; i++)
            {
                TryToCreateButtonByIndex(i, _firstButtonsContainer.gameObject.transform);
            }
                        
            _secondButtonsContainer.gameObject.SetActive(ViewModel.Buttons.Count > 2);
            for(var i = MAX_BUTTONS_COUNT; i < MAX_BUTTONS_COUNT*2; i++)
            {
                TryToCreateButtonByIndex(i, _secondButtonsContainer.gameObject.transform);
            }
        }


        private void TryToCreateButtonByIndex(int index, Transform container)
        {
            // ElementAtOrDefault yields null past the end, so indices beyond the list are skipped.
            if (ViewModel.Buttons.ElementAtOrDefault(index) != null)
            {
                InstantiateElement(ViewModel.Buttons[index], container);
            }
        }
        
        
        private void InstantiateElement(DialogButtonData dialogButtonData, Transform container)
        {
            // All dialog buttons borrow the background of the buy-for-resources obtainer; if none
            // is configured, the error is logged and the button is not created.
            var obtainerVisualizationData = _resourceProvider.ObtainersVisualizationData.FirstOrDefault(x => x.ObtainerType == ObtainerType.BuyForResources);

            if (obtainerVisualizationData == null)
            {
                Debug.LogError("obtainerVisualizationData");
                return;
            }
                   
            var buttonView =
                _buttonViewFactory.Create(new ButtonVisualizationData(obtainerVisualizationData.ButtonVisualizationData.BackgroundImage,
                    dialogButtonData.Text));

            buttonView.ButtonClicked += dialogButtonData.Pressed;
            buttonView.transform.SetParent(container);
            // SetParent keeps the world transform by default, so the local scale is reset to one
            // after reparenting.
            buttonView.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
            _buttons.Add(new KeyValuePair<ButtonView, DialogButtonData>(buttonView, dialogButtonData));
        }

        protected override void OnBeforeClose()
        {
            ViewModel.Redraw -= Redraw;
            ViewModel.Close -= Close;
        }
    }
}
