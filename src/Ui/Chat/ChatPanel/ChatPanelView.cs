/*
 * Shows the messages of one chat flow as a scrolling list of message views, driven by
 * ChatPanelViewModel. SetViewOptions hands the options to the view model and asks it for content.
 * The view model's ContentChanged event rebuilds the whole list, and its MessageReceived event
 * appends one view. Messages from the current character use their own prefab, while other players'
 * messages get a click handler that asks the view model for a context menu. When the options name
 * a target message, every instance is highlighted and a coroutine scrolls to that message after
 * layout; a quotes window can fill the input field, and at most fifty message views are kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Zenject;
using Ui.Mainscreen;
using Ui.ActionMenu;
using Ui.Quotes;
using Ui.ChatMessage;
using Map.Objects.Characters;
using Ui.Menu;
using Ui.Chat;
using Ui.Profile;
using Services.Location;
using Ui.Base;

namespace Ui.Chat.ChatPanel
{
    [ViewDefinition("Ui/Panels/Social_Chat/ChatPanel", "social")]
    public sealed class ChatPanelView : AView<ChatPanelViewModel>, IClosable
    {
        [SerializeField] private TMP_InputField _chatMessageTextMeshProInputField;
        [SerializeField] private ScrollRect _scrollView;
        [SerializeField] private RectTransform _emptyContentMessageContainer;
        [SerializeField] private ChatMessageView _chatMessageViewPrefab;
        [SerializeField] private ChatMessageView _myChatMessageViewPrefab; 

        [Inject] private CharacterStateService _characterStateService;
        [Inject] private UiManager _uiManager;
        [Inject] private DiContainer _diContainer;

        /// <summary>
        /// Mirrors whether the panel is enabled; OnEnable sets it true and OnDisable sets it false.
        /// </summary>
        public readonly ObservedValue<bool> Enabled = new ObservedValue<bool>(false);
        public ObservedValue<int> NotificationsCount = new ObservedValue<int>(0);
        public ChatPanelViewOptions _viewOptions;

        private QuotesView _quotesView;

        private List<ChatMessageView> _chatMessageViewInstances = new List<ChatMessageView>();
        /// <summary>
        /// Cap enforced in InstantiateElement, which destroys the oldest views first.
        /// </summary>
        private const int MaxAllowedChatMessagesInstancesCount = 50;

        private Coroutine _focusingOnTargetedChatMessageCoroutine = null;
        /// <summary>
        /// Focus routine created by CreateContent but not yet started; it waits here while the
        /// panel is inactive until OnEnable starts it, so one rebuild scrolls only once.
        /// </summary>
        private IEnumerator _focusingOnTargetedChatMessageIEnumerator = null;
        private ChatMessageView _targetedChatMessageViewInstance;

        public event Action<ChatMessageViewModel> MessageReceived = delegate { };
        public event Action BackButtonClicked = delegate { };

        /// <summary>
        /// Subscriptions added here are removed in OnBeforeClose, which also closes any open quotes
        /// window.
        /// </summary>
        protected override void OnViewModelReady()
        {
            ViewModel.ContentChanged += OnContentChanged;
            ViewModel.MessageReceived += OnMessageReceived;
        }

        protected override void OnBeforeClose()
        {
            ViewModel.ContentChanged -= OnContentChanged;
            ViewModel.MessageReceived -= OnMessageReceived;

            if (_quotesView != null)
            {
                _quotesView.Close();
                _quotesView = null;
            }
        }

        /// <summary>
        /// Keeps the current flow when the new options carry none, and also when they carry a
        /// target message, so in that case only the message changes. With a target message the
        /// input field is filled with the sender's name before the view model stores the options
        /// and reloads content, which leads to OnContentChanged.
        /// </summary>
        public void SetViewOptions(ChatPanelViewOptions viewOptions)
        {
            if (viewOptions.MessageFlow == null)
            {
                viewOptions = new ChatPanelViewOptions(_viewOptions.MessageFlow, viewOptions.ChatMessage);
            }

            if(viewOptions.ChatMessage != null)
            {
                viewOptions = new ChatPanelViewOptions(_viewOptions.MessageFlow, viewOptions.ChatMessage);
            }

            _viewOptions = viewOptions;

            if (_viewOptions != null && _viewOptions.ChatMessage != null)
            {
                _chatMessageTextMeshProInputField.text = _viewOptions.ChatMessage.Interlocutor.Name.Value;
            }

            ViewModel.SetViewOptions(_viewOptions);
            ViewModel.GetContent();
        }

        private void OnEnable()
        {
            StartCoroutine(_chatMessageTextMeshProInputField.CarriageCorrection());
            TryToStartFocusingOnTargetedChatMessageCoroutine();
            Enabled.Value = true;
        }

        private void OnDisable()
        {
            StopCoroutine(_chatMessageTextMeshProInputField.CarriageCorrection());
            TryToStopFocusingOnTargetedChatMessageCoroutine();
            Enabled.Value = false;
        }

        /// <summary>
        /// Opens at most one quotes window; later clicks do nothing until a quote is chosen or the
        /// panel closes.
        /// </summary>
        public void OnQuotesButtonClick()
        {
            if (_quotesView == null)
            {
                _quotesView = _uiManager.Show<QuotesView>(null);
                _quotesView.QuoteSelected += OnQuoteSelected;
            }
        }

        /// <summary>
        /// The view model ignores empty text; the field is cleared either way.
        /// </summary>
        public void OnSendMessageButtonClick()
        {
            ViewModel.SendChatMessage(_chatMessageTextMeshProInputField.text);
            _chatMessageTextMeshProInputField.text = string.Empty;
        }

        public void OnBackButtonClick()
        {
            BackButtonClicked();
        }

        /// <summary>
        /// Any press on an interactable element removes highlighting from every message view,
        /// ending the target highlight set by CreateContent.
        /// </summary>
        public void OnInteractableElementPointerDown()
        {
            ChangeTargetedChatMessageHighlighting(false);
        }

        private void InstantiateElement(ChatMessageViewModel viewModel)
        {
            ChatMessageView obj = null;

            // Messages sent by the current character use the own-message prefab and get no click
            // handler.
            if(viewModel.Interlocutor.Id == _characterStateService.CharacterId)
            {
                obj = _myChatMessageViewPrefab;
            }
            else
            {
                viewModel.UnsubcribeFromClick();
                viewModel.Clicked += OnShowMenuButtonClicked;
                obj = _chatMessageViewPrefab;
            }

            // Trims from the front, where the oldest view sits: with 50 instances the first is
            // destroyed and removed, leaving 49, and the new view brings the count back to 50.
            while (_chatMessageViewInstances.Count >= MaxAllowedChatMessagesInstancesCount)
            {
                Destroy(_chatMessageViewInstances.First().gameObject);
                _chatMessageViewInstances.Remove(_chatMessageViewInstances.First());
            }

            var newView = Instantiate(obj);

            // Injection runs before SetViewModel, so the new view's injected fields are filled
            // when it binds.
            _diContainer.InjectGameObject(newView.gameObject);
            newView.gameObject.transform.SetParent(_scrollView.content.transform);
            // Each new view becomes the first child of the content, so the newest message sits at
            // the start of the layout.
            newView.gameObject.transform.SetAsFirstSibling();
            // SetParent keeps world scale by default, which can change localScale, so it is reset
            // to one.
            newView.gameObject.transform.localScale = Vector3.one;
            newView.SetViewModel(viewModel);

            _chatMessageViewInstances.Add(newView);
        }

        private void OnShowMenuButtonClicked(ChatMessageViewModel viewModel, Vector3 position)
        {
            // Passes the viewport as the container for the menu.
            ViewModel.ProcessClick(viewModel, position, _scrollView.viewport);
        }

        private void OnQuoteSelected(Quote quote)
        {
            _quotesView.QuoteSelected -= OnQuoteSelected;

            _chatMessageTextMeshProInputField.text = quote.Text;

            if (_quotesView != null)
            {
                _quotesView.Close();
                _quotesView = null;
            }
        }

        private void OnContentChanged(List<ChatMessageViewModel> viewModels)
        {
            // A content change always replaces the whole list rather than updating it in place.
            ClearContent();
            CreateContent(viewModels);
        }

        private void ClearContent()
        {
            _chatMessageViewInstances.Clear();
            _scrollView.content.ClearChildren();
        }

        private void CreateContent(List<ChatMessageViewModel> viewModels)
        {
            // The placeholder shows only for an empty list; a later received message hides it in
            // OnMessageReceived.
            _emptyContentMessageContainer.gameObject.SetActive(viewModels.Count == 0);

            foreach (var viewModel in viewModels)
            {
                InstantiateElement(viewModel);
            }

            foreach (var instance in _chatMessageViewInstances)
            {
                instance.Highlighted = false;
            }

            if (_viewOptions != null && _viewOptions.ChatMessage != null)
            {
                // The target is matched by send date; with no match it is null and the focus
                // routine does nothing.
                _targetedChatMessageViewInstance = _chatMessageViewInstances.FirstOrDefault(x => x.ViewModel.SendedDate == _viewOptions.ChatMessage.SendedDate);

                _focusingOnTargetedChatMessageIEnumerator = FocusingOnTargetedChatMessage();

                // An inactive panel cannot start coroutines, so the routine stays pending until
                // OnEnable.
                if (gameObject.activeInHierarchy)
                {
                    TryToStartFocusingOnTargetedChatMessageCoroutine();
                }

                // Highlights every instance, not only the target.
                ChangeTargetedChatMessageHighlighting(true);

                // Drops the target message so later refreshes of the same flow neither refocus nor
                // rehighlight.
                _viewOptions = new ChatPanelViewOptions(_viewOptions.MessageFlow);
            }
        }

        IEnumerator FocusingOnTargetedChatMessage()
        {
            // Waits for end of frame so the layout group has positioned the new views before they
            // are measured.
            yield return new WaitForEndOfFrame();

            if (_targetedChatMessageViewInstance != null)
            {
                // Scrolls so the target's bottom edge plus spacing meets the viewport's bottom.
                // For example, an item at y = -400, a viewport 300 high, an item 80 high and
                // spacing 10 give 400 - 300 + 80 + 10 = 190 as the content's y.
                var minimalScrollviewOffset = -_targetedChatMessageViewInstance.gameObject.GetComponent<RectTransform>().anchoredPosition.y - _scrollView.viewport.gameObject.GetComponent<RectTransform>().GetHeight() + _targetedChatMessageViewInstance.gameObject.GetComponent<RectTransform>().GetHeight() + _scrollView.content.GetComponent<VerticalLayoutGroup>().spacing;
                _scrollView.content.GetComponent<RectTransform>().anchoredPosition = new Vector2(_scrollView.content.GetComponent<RectTransform>().anchoredPosition.x, minimalScrollviewOffset);
            }
        }

        private void ChangeTargetedChatMessageHighlighting(bool highlighted)
        {
            foreach (var instance in _chatMessageViewInstances)
            {
                instance.Highlighted = highlighted;
            }
        }

        /// <summary>
        /// A live message only appends one view, trimming to the cap, and then forwards the event
        /// to the panel's own listeners.
        /// </summary>
        private void OnMessageReceived(ChatMessageViewModel viewModel)
        {
            _emptyContentMessageContainer.gameObject.SetActive(false);
            InstantiateElement(viewModel);

            MessageReceived(viewModel);
        }

        private void TryToStartFocusingOnTargetedChatMessageCoroutine()
        {
            if (_focusingOnTargetedChatMessageIEnumerator != null)
            {
                // The enumerator is cleared after starting because an enumerator can run only
                // once.
                _focusingOnTargetedChatMessageCoroutine = StartCoroutine(_focusingOnTargetedChatMessageIEnumerator);
                _focusingOnTargetedChatMessageIEnumerator = null;
            }
        }

        private void TryToStopFocusingOnTargetedChatMessageCoroutine()
        {
            if (_focusingOnTargetedChatMessageCoroutine != null)
            {
                StopCoroutine(_focusingOnTargetedChatMessageCoroutine);
                _focusingOnTargetedChatMessageCoroutine = null;
            }
        }
    }
}
