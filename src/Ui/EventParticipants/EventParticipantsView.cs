/*
 * Shows the current event's details and participant list from an EventParticipantsViewModel. Join,
 * leave and end events are subscribed once the view model is ready and removed before closing, and
 * a leave or an end closes the window. Content and start events are tied to enable and disable
 * instead. Enabling fills the static header fields and then waits for the end of the frame to
 * build the list. Each rebuild clears the scroll content, resets the timer bar and counter, and
 * adds one injected row per participant in join order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ui.ActionMenu;
using Ui.Base;
using Ui.ChatMessage;
using Ui.Department;
using Ui.EventCreate;
using Ui.Mainscreen;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.EventParticipants
{
    [ViewDefinition("Ui/Windows/Events/EventParticipants", "social")]
    public sealed class EventParticipantsView : AView<EventParticipantsViewModel>, IClosable
    {
        #region Serialized fields

        [SerializeField]
        private UiTextLocalizerComponent _eventTypeTextLocalizerComponent;

        [SerializeField]
        private Image _iconImage;

        [SerializeField]
        private Text _requiredLevelText;

        [SerializeField]
        private Text _eventNameText;

        [SerializeField]
        private UiTextLocalizerComponent _timerHeaderTextLocalizerComponent;

        [SerializeField]
        private TimeBarView _timeBarView;

        [SerializeField]
        private Text _eventParticipantsCounterText;

        [SerializeField]
        private ScrollRect _eventParticipantsScrollView;

        [SerializeField]
        private Image _leaveButtonBackgroundImage;

        [SerializeField]
        private Sprite _leaveButtonEnabledBackgroundSprite;

        [SerializeField]
        private Sprite _leaveButtonDisabledBackgroundSprite;

        [SerializeField]
        private EventParticipantView _eventParticipantPrefab;

        #endregion

        #region Injected fields

        [Inject] private DiContainer _diContainer;

        [Inject] private ContextMessageManager _contextMessageManager;

        #endregion

        #region AView

        /// <summary>
        /// This pairs with OnBeforeClose, so these three handlers stay attached for the whole time
        /// the window is open, not only while it is enabled.
        /// </summary>
        protected override void OnViewModelReady()
        {
            ViewModel.EventJoined += OnEventJoined;
            ViewModel.CurrentEventLeft += OnCurrentEventLeft;
            ViewModel.CurrentEventEnded += OnCurrentEventEnded;
        }

        protected override void OnBeforeClose()
        {
            ViewModel.EventJoined -= OnEventJoined;
            ViewModel.CurrentEventLeft -= OnCurrentEventLeft;
            ViewModel.CurrentEventEnded -= OnCurrentEventEnded;
        }

        #endregion

        #region UnityMethods

        /// <summary>
        /// This reads ViewModel directly, so the view model must already be set when the object is
        /// enabled.
        /// </summary>
        private void OnEnable()
        {
            _eventTypeTextLocalizerComponent.gameObject.GetComponent<Text>().text = ViewModel.EventTypeName;
            _iconImage.sprite = ViewModel.Icon;
            _requiredLevelText.text = ViewModel.RequiredLevel.ToString();
            _eventNameText.text = ViewModel.EventName;
            _eventNameText.TruncateText();

            // The button stays clickable either way; the sprite only signals availability, and
            // OnLeaveButtonClick checks the flag again.
            if (ViewModel.CanLeaveCurrentEvent)
            {
                _leaveButtonBackgroundImage.sprite = _leaveButtonEnabledBackgroundSprite;
            }
            else
            {
                _leaveButtonBackgroundImage.sprite = _leaveButtonDisabledBackgroundSprite;
            }

            ViewModel.ContentChanged += OnContentChanged;
            ViewModel.CurrentEventStarted += OnCurrentEventStarted;
            // The first build of the list is deferred to the end of the frame rather than done
            // inside OnEnable.
            StartCoroutine(ShowContentOnNextFrame());
        }

        private void OnDisable()
        {
            ViewModel.ContentChanged -= OnContentChanged;
            ViewModel.CurrentEventStarted -= OnCurrentEventStarted;
        }

        #endregion

        #region Coroutines

        private IEnumerator ShowContentOnNextFrame()
        {
            yield return new WaitForEndOfFrame();
            OnContentChanged(ViewModel.Content);
        }

        #endregion

        #region Buttons

        public void OnLeaveButtonClick()
        {
            // When leaving is not allowed, a neutral notice is shown instead. After a successful
            // leave, closing is left to OnCurrentEventLeft, if the view model raises
            // CurrentEventLeft.
            if (!ViewModel.CanLeaveCurrentEvent)
            {
                _contextMessageManager.ShowNeutral("notice_event_leave_unavailable");
                return;
            }

            ViewModel.LeaveFromCurrentEvent();
        }

        public void OnInviteButtonClick()
        {
            Debug.Log("OnInviteButtonClick");
        }

        #endregion 

        #region Handlers 

        private void OnEventJoined(EventViewModel viewModel)
        {

        }

        private void OnCurrentEventLeft()
        {
            Close();
        }

        private void OnCurrentEventStarted(EventViewModel viewModel)
        {
            _timerHeaderTextLocalizerComponent.SetKey(ViewModel.TimerHeaderLocalizationKey);
            _timeBarView.SetViewModel(new TimeBarViewModel(ViewModel.TimerDateTime, ViewModel.Duration, restartTimerWhenReachedLimit: true));
        }

        private void OnCurrentEventEnded(EventViewModel viewModel)
        {
            Close();
        }

        /// <summary>
        /// The row is injected before SetViewModel so its dependencies exist when the view model is
        /// applied. Local scale is reset after reparenting because SetParent keeps world scale by
        /// default, which can change local scale under a scaled canvas.
        /// </summary>
        private void InstantiateElement(EventParticipantViewModel viewModel)
        {
            var element = Instantiate(_eventParticipantPrefab);
            _diContainer.InjectGameObject(element.gameObject);
            element.SetViewModel(viewModel);
            element.transform.SetParent(_eventParticipantsScrollView.content.transform);
            element.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        }

        /// <summary>
        /// Every change is a full rebuild: the existing rows are cleared and one row is created per
        /// item, with no attempt to match old rows to new ones.
        /// </summary>
        private void OnContentChanged(IEnumerable<EventParticipantViewModel> content)
        {
            ClearContent();
            CreateContent(content);
        }

        private void ClearContent()
        {
            // This stops any scroll momentum before the rows are removed, so the content is not
            // still moving while its size changes.
            _eventParticipantsScrollView.StopMovement();
            _eventParticipantsScrollView.content.GetComponent<RectTransform>().ClearChildren();
        }

        private void CreateContent(IEnumerable<EventParticipantViewModel> viewModels)
        {

            _timerHeaderTextLocalizerComponent.SetKey(ViewModel.TimerHeaderLocalizationKey);
            _timeBarView.SetViewModel(new TimeBarViewModel(ViewModel.TimerDateTime, ViewModel.Duration, restartTimerWhenReachedLimit: true));

            ViewModel.EventParticipantsCounterChanged += OnEventParticipantsCounterChanged;
            OnEventParticipantsCounterChanged(ViewModel.CurrentEventPlayersCount, ViewModel.CurrentEventMaxPlayersCount);

            // Rows are sorted by join date, earliest first. OrderBy is stable, so equal dates keep
            // their input order, and ToList evaluates the sequence once before the loop.
            viewModels = viewModels.OrderBy(eventParticipantViewModel => eventParticipantViewModel.JoinDate).ToList();

            foreach (var viewModel in viewModels)
            {
                InstantiateElement(viewModel);
            }
        }

        private void OnEventParticipantsCounterChanged(int currentPlayersCount, int maxPlayersCount)
        {
            // The counter is shown as current/max, so for example 3 and 10 give "3/10".
            _eventParticipantsCounterText.text = currentPlayersCount + "/" + maxPlayersCount;
        }

        #endregion
    }
}
