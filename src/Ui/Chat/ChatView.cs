/*
 * Drives the chat panel from its view model. Tab buttons ask the view model to show a chat type,
 * and the view redraws on the view model's Changed event. When the view model holds a message
 * flow, the panel shows that flow. When it holds none, the conversations list is shown instead and
 * rebuilt from the conversations content. Opening and closing only toggle the body, so the view
 * and its subscriptions live on between uses.
 */
using System.Collections.Generic;
using Ui.Base;
using Ui.Chat.ChatPanel;
using Ui.ChatMessage;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Chat
{
    /// <summary>
    /// The chat panel at the side of the screen: tabs for the global chat, the location chat and
    /// the conversations, the messages of the chosen one, and the list of conversations. It is
    /// made once and slides in and out.
    /// </summary>
    [ViewDefinition("Ui/Panels/Social_Chat/Chat", "chat")]
    public class ChatView : AView<ChatViewModel>
    {
        [SerializeField] private RectTransform _body;
        [SerializeField] private ChatPanelView _chatPanelView;
        [SerializeField] private Button _globalButton;
        [SerializeField] private Button _localButton;
        [SerializeField] private Button _conversationsButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private RectTransform _conversationsContainer;
        [SerializeField] private Button _conversationButtonPrefab;

        private readonly List<GameObject> _conversationButtons = new List<GameObject>();
        private ChatViewOptions _viewOptions;

        public ChatOpeningMode OpeningMode { get; private set; }

        /// <summary>
        /// Runs once the view model is set. The options the view was opened with are applied last,
        /// so the first Show comes after Redraw is subscribed.
        /// </summary>
        protected override void OnViewModelReady()
        {
            _globalButton.onClick.AddListener(() => ViewModel.Show(ChatType.Global));
            _localButton.onClick.AddListener(() => ViewModel.Show(ChatType.Local));
            _conversationsButton.onClick.AddListener(() => ViewModel.Show(new ChatViewOptions(ChatType.Conversations)));
            _closeButton.onClick.AddListener(Hide);
            // The prefab stays in the scene, hidden, and serves only as a template for the cloned
            // buttons.
            _conversationButtonPrefab.gameObject.SetActive(false);
            ViewModel.Changed += Redraw;
            ViewModel.Conversations.ContentChanged += OnConversationsChanged;
            // The cast gives null for options of another type, and Show is then called with null.
            SetViewOptions(ViewOptions as ChatViewOptions);
        }

        protected override void OnBeforeClose()
        {
            ViewModel.Changed -= Redraw;
            ViewModel.Conversations.ContentChanged -= OnConversationsChanged;
        }

        /// <summary>
        /// Also reopens the body, so calling it while closed both shows the panel and switches to
        /// the requested chat.
        /// </summary>
        public void SetViewOptions(ChatViewOptions viewOptions)
        {
            OpeningMode = ChatOpeningMode.Opened;
            _body.gameObject.SetActive(true);
            _viewOptions = viewOptions;
            ViewModel.Show(viewOptions);
            // A message in the options is put into the input field, found among inactive children
            // too, ready to send.
            if (viewOptions != null && !string.IsNullOrEmpty(viewOptions.Message))
            {
                _chatPanelView.GetComponentInChildren<TMPro.TMP_InputField>(true).text = viewOptions.Message;
            }
        }

        /// <summary>
        /// Only the body is hidden; the view stays subscribed.
        /// </summary>
        private void Hide()
        {
            OpeningMode = ChatOpeningMode.Closed;
            _body.gameObject.SetActive(false);
        }

        private void Redraw()
        {
            var flow = ViewModel.MessageFlow;
            // A null flow means the conversations tab is chosen.
            _chatPanelView.gameObject.SetActive(flow != null);
            _conversationsContainer.gameObject.SetActive(flow == null);
            if (flow != null)
            {
                // The chat message from the stored options is passed to the panel on every redraw.
                _chatPanelView.SetViewOptions(new ChatPanelViewOptions(flow, _viewOptions != null ? _viewOptions.ChatMessage : null));
            }
            else
            {
                OnConversationsChanged(ViewModel.Conversations.Content);
            }
        }

        private void OnConversationsChanged(List<ConversationViewModel> conversations)
        {
            // The old buttons are destroyed before the rebuild, so the list never holds two
            // buttons for one conversation.
            _conversationButtons.ForEach(Destroy);
            _conversationButtons.Clear();
            foreach (var conversation in conversations)
            {
                var button = Instantiate(_conversationButtonPrefab, _conversationsContainer, false);
                button.name = "Conversation_" + conversation.Id;
                button.gameObject.SetActive(true);
                var text = button.GetComponentInChildren<Text>(true);
                if (text != null)
                {
                    // Example: a conversation with a name, a last message and 3 unviewed messages
                    // shows as "name: message (3)".
                    text.text = string.Format("{0}: {1} ({2})", conversation.Name, conversation.Message, conversation.UnviewedChatMessagesCount);
                }

                // A copy made in each iteration, so each button opens its own conversation.
                var opened = conversation.Conversation;
                button.onClick.AddListener(() => ViewModel.OpenConversation(opened));
                _conversationButtons.Add(button.gameObject);
            }
        }
    }
}
