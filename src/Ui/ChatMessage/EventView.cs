/*
 * Draws one event card and manages whether it is expanded. SetViewModel calls UnsubcribeFromRedraw
 * on the view model, then subscribes Redraw and the new-label handler and draws once; OnDestroy
 * removes those two handlers. Clicking the card raises Clicked, toggles the opened state and, when
 * the card opens, marks the event as viewed. Toggling shows or hides the join button and raises
 * OpenedStateChanged. Pressing join disables the button and swaps its sprite before passing the
 * press on to the view model.
 */
using System;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Ui.Department;
using Ui.EventCreate;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.ChatMessage
{
    public class EventView : MonoBehaviour
    {
        [SerializeField] private Image _iconImage;
        [SerializeField] private Text _requiredLevelText;

        [SerializeField] private RectTransform _requiredStatContainer;
        [SerializeField] private Image _requiredStatIcon;
        [SerializeField] private Text _requiredStatCountText;

        [SerializeField] private UiTextLocalizerComponent _typeTextLocalizerComponent;
        [SerializeField] private Text _nameText;

        [SerializeField] private Text _capacityText;
        [SerializeField] private UiTextLocalizerComponent _timerHeaderTextLocalizerComponent;

        [SerializeField] private TimeBarView _timeBarView;
        [SerializeField] private RectTransform _labelNew;

        [SerializeField] private RectTransform _joinEventButtonContainer;
        [SerializeField] private Button _joinEventButton;
        [SerializeField] private Image _joinEventButtonBackGroundImage;
        [SerializeField] private UiTextLocalizerComponent _joinEventButtonUiTextLocalizerComponent;
        [SerializeField] private Sprite _unactiveButtonSprite;

        public EventViewModel ViewModel = null;

        private bool _isInOpenedState = false;

        public event Action<EventView, bool> OpenedStateChanged = (a, b) => { };
        public event Action<EventView> Clicked = a => { };

        public Transform JoinEventButtonTransform => _joinEventButton.transform;

        public bool IsInOpenedState
        {
            get => _isInOpenedState;
            // Every assignment shows or hides the join container and raises OpenedStateChanged,
            // even when the value is unchanged.
            set
            {
                _isInOpenedState = value;
               _joinEventButtonContainer.gameObject.SetActive(_isInOpenedState);
                OpenedStateChanged(this, _isInOpenedState);
            }
        }

        public void SetViewModel(EventViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel must be not null");
            }

            ViewModel = viewModel;
            
            viewModel.UnsubcribeFromRedraw();
            ViewModel.NeedRedraw += Redraw;
            ViewModel.IsNewChanged += OnIsNewChanged;

            Redraw();
        }

        private void OnIsNewChanged(bool isNew)
        {
            // The argument is ignored and IsNew is read from the view model again.
            _labelNew.gameObject.SetActive(ViewModel.IsNew);
        }

        private void Redraw()
        {
            _iconImage.sprite = ViewModel.Icon;
            // Sets the text directly instead of through a localization key, unlike the timer
            // header and join button below.
            _typeTextLocalizerComponent.gameObject.GetComponent<Text>().text = ViewModel.EventTypeName;
            _requiredLevelText.text = ViewModel.RequiredLevel.ToString();

            _requiredStatIcon.sprite = ViewModel.RequiredStatIcon;
            _requiredStatCountText.text = ViewModel.RequiredStatCount.ToString();

            if (ViewModel.RequiredStatCount == 0)
            {
                _requiredStatContainer.gameObject.SetActive(false);
            }

            _nameText.text = ViewModel.Name;
            _nameText.TruncateText();

            // For example, 3 current and 10 maximum shows as "3/10".
            _capacityText.text = ViewModel.CurrentCapacity + "/" + ViewModel.MaxCapacity;

            _timerHeaderTextLocalizerComponent.SetKey(ViewModel.TimerHeaderLocalizationKey);

            // A new TimeBarViewModel is built on every redraw from the view model's timer date and
            // duration.
            _timeBarView.SetViewModel(new TimeBarViewModel(ViewModel.TimerDateTime, ViewModel.Duration, true, true));

            _labelNew.gameObject.SetActive(ViewModel.IsNew);
            
            // The price is assigned before SetKey so that it is already in place when the key is
            // applied.
            _joinEventButtonUiTextLocalizerComponent.OutputObjects = new object[] {ViewModel.JoinPrice};
            _joinEventButtonUiTextLocalizerComponent.SetKey("events_button_join");
        }

        public void OnJoinEventButtonClick()
        {
            // The button is disabled before the view model is notified, and nothing in this class
            // turns it back on.
            _joinEventButton.interactable = false;
            _joinEventButtonBackGroundImage.sprite = _unactiveButtonSprite;
            ViewModel.JoinEventButtonClicked();
        }

        public void OnEventButtonClick()
        {
            Clicked(this);
            // Clicked is raised before the state flips, so its handlers still see the old
            // IsInOpenedState.
            IsInOpenedState = !IsInOpenedState;

            if (IsInOpenedState)
            {
                // Only opening marks the event as viewed; closing does nothing more.
                ViewModel.MarkAsViewed();
            }
        }

        private void OnDestroy()
        {
            // ViewModel is null when SetViewModel never ran, and then no handlers were attached.
            if (ViewModel != null)
            {
                ViewModel.NeedRedraw -= Redraw;
                ViewModel.IsNewChanged -= OnIsNewChanged;
            }
        }
    }
}
