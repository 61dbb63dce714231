/*
 * Shows the city map and binds each configured location button to a view model chosen by its
 * location type. A short press on a button is reported to the view model with that button's map
 * element. While the map is dragged, the buttons' bubbles are hidden, and they are shown again
 * when the drag ends. Closing is driven by the view model's CloseRequired event, and OnBeforeClose
 * undoes each subscription made in OnViewModelReady. To restrict input, DisableControlsExcept
 * turns off long-press triggers that are not allowed, and EnableControls turns back on exactly
 * those it turned off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Ui;
using Services.Stats;
using Ui.Base;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Ui.MetaMap {
    [ViewDefinition("Ui/CityMap/Default", "citymap")]
    public class MetaMapView : AView<MetaMapViewModel> {
        [Serializable]
        public class LocationButtonData {
            public LocationButtonView LocationButtonView;
            public string LoctionType;
            public MapElement MapElement;
        }

        [SerializeField]
        private List<LocationButtonData> _locationButtons;

        [SerializeField]
        private DraggableObject _draggableObject;

        /// <summary>
        /// Keeps each button's short-press handler so OnBeforeClose can remove the same delegate
        /// instance. Two entries sharing one LocationButtonView would make Dictionary.Add throw.
        /// </summary>
        private readonly Dictionary<LocationButtonView, UnityAction> _buttonClickHandlers = new Dictionary<LocationButtonView, UnityAction>();
        private List<LongPressEventTrigger> _buttons;
        /// <summary>
        /// Holds the triggers switched off by DisableControlsExcept, so EnableControls re-enables
        /// only those and leaves the others as they were.
        /// </summary>
        private readonly List<LongPressEventTrigger> _disabledbButtons = new List<LongPressEventTrigger>();

        protected override void OnViewModelReady() {
            ViewModel.CloseRequired += Close;
            foreach (var locationButtonData in _locationButtons) {
                var viewModel = ViewModel.GetLocationButtonViewModel(locationButtonData.LoctionType);
                locationButtonData.LocationButtonView.SetViewModel(viewModel);

                var data = locationButtonData;
                UnityAction onShortPressHandler = () => ViewModel.MapElementClicked(data.MapElement);
                locationButtonData.LocationButtonView.LongPressEventTrigger.OnShortPress.AddListener(onShortPressHandler);
                _buttonClickHandlers.Add(locationButtonData.LocationButtonView, onShortPressHandler);
            }

            _draggableObject.BeginDrag += OnBeginDrag;
            _draggableObject.EndDrag += OnEndDrag;
        }

        private void OnBeginDrag(PointerEventData pointerEventData) {
            foreach (var locationButtonData in _locationButtons) {
                if (locationButtonData.LocationButtonView.BubbleView != null) {
                    locationButtonData.LocationButtonView.BubbleView.gameObject.SetActive(false);
                }
            }
        }

        private void OnEndDrag(PointerEventData pointerEventData) {
            foreach (var locationButtonData in _locationButtons) {
                if (locationButtonData.LocationButtonView.BubbleView != null) {
                    locationButtonData.LocationButtonView.BubbleView.gameObject.SetActive(true);
                }
            }
        }

        protected override void OnBeforeClose() {
            ViewModel.CloseRequired -= Close;

            foreach (var buttonClickHandlerPair in _buttonClickHandlers) {
                buttonClickHandlerPair.Key.LongPressEventTrigger.OnShortPress.RemoveListener(buttonClickHandlerPair.Value);
            }
            _buttonClickHandlers.Clear();

            _draggableObject.BeginDrag -= OnBeginDrag;
            _draggableObject.EndDrag -= OnEndDrag;
        }

        protected override void InitSubElements() {
            // The true argument includes inactive children, so _buttons also holds triggers on
            // hidden objects.
            UiElements = GetComponentsInChildren<UiEelement>(true).ToList();
            _buttons = GetComponentsInChildren<LongPressEventTrigger>(true).ToList();
        }

        public override void EnableControls() {
            _disabledbButtons.ForEach(it => it.enabled = true);
            _disabledbButtons.Clear();

            AllowedButtonIds = null;
        }

        public override void DisableControlsExcept(List<string> allowedElements) {
            foreach (var button in _buttons) {
                var uiElementButton = button.GetComponent<UiElementButton>();

                // A trigger stays enabled only when it also carries a UiElementButton whose Id is
                // in the list. Triggers without one are always disabled.
                if (uiElementButton != null && allowedElements.Contains(uiElementButton.Id)) {
                    continue;
                }
                _disabledbButtons.Add(button);
                button.enabled = false;
            }
        }
    }
}
