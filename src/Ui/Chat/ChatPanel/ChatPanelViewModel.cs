/*
 * Turns the messages of a MessageFlow into ChatMessageViewModels for the chat panel and reports
 * them through two events: ContentChanged carries the whole rebuilt list, and MessageReceived
 * carries one appended message. SetViewOptions must run before GetContent or SendChatMessage,
 * since both read the flow from the stored options, and it moves the flow subscriptions from the
 * old flow to the new one. Flow events keep Content current: an added message is appended, and a
 * refresh request rebuilds the list. ProcessClick builds the context menu for another player's
 * message, with whisper, profile and visit actions plus translate or show-original.
 */
using System.Collections.Generic;
using Services;
using Services.ChatService;
using Services.Localization;
using Services.Network;
using Ui.Base;
using Ui.ChatMessage;
using Ui.Mainscreen;
using Ui.Menu;
using Ui.Profile;
using Utils;
using Utils.Network;
using Zenject;
using UnityEngine;
using Services.Dialogs;
using Assets.Scripts.Utils;
using Ui.Chat;
using Services.Location;
using System;
using static Ui.Menu.ListMenuViewOptions;
using static Services.Location.LocationService;

namespace Ui.Chat.ChatPanel
{
    public class ChatPanelViewModel : AViewModel
    {
        public event Action<List<ChatMessageViewModel>> ContentChanged = delegate { };
        public event Action<ChatMessageViewModel> MessageReceived = delegate { };

        [Inject] private CharacterStateService _characterStateService;
        [Inject] private ICharacterAvatarImageProvider _characterAvatarImageProvider;
        [Inject] private UiManager _uiManager;
        [Inject] private ContextMessageManager _contextMessageManager;
        [Inject] private Services.ChatService.ChatService _chatService;
        [Inject] private LocationService _locationService;
        [Inject] private NetworkService _networkService;
        [Inject] private ILocalizationService _localizationService;
        [Inject] private CharacterStatsService _characterStatsService;

        public List<ChatMessageViewModel> Content { get; protected set; } = new List<ChatMessageViewModel>();
        /// <summary>
        /// Reads through the stored options, so it throws if no options were set.
        /// </summary>
        public MessageFlow MessageFlow => _viewOptions.MessageFlow;

        private ChatPanelViewOptions _viewOptions;

        protected override void OnPostInject()
        {
        }

        /// <summary>
        /// Unsubscribes from the current flow when view options with a MessageFlow were set.
        /// </summary>
        protected override void OnBeforeViewClosed()
        {
            if (_viewOptions == null || _viewOptions.MessageFlow == null)
            {
                return;
            }

            MessageFlow.MessageAdded -= OnMessageAdded;
            MessageFlow.RefreshNeeded -= OnRefreshNeeded;
        }

        public void SetViewOptions(ChatPanelViewOptions viewOptions)
        {
            // Unsubscribing first means that setting options twice never doubles the handlers.
            if (_viewOptions != null && _viewOptions.MessageFlow != null)
            {
                MessageFlow.MessageAdded -= OnMessageAdded;
                MessageFlow.RefreshNeeded -= OnRefreshNeeded;
            }

            _viewOptions = viewOptions;

            if (_viewOptions != null && _viewOptions.MessageFlow != null)
            {
                MessageFlow.MessageAdded += OnMessageAdded;
                MessageFlow.RefreshNeeded += OnRefreshNeeded;
            }
        }

        public void GetContent()
        {
            // Content is replaced even when no flow is set, but ContentChanged is raised only when
            // a flow exists.
            Content = new List<ChatMessageViewModel>();

            if (_viewOptions == null || _viewOptions.MessageFlow == null)
            {
                return;
            }
            
            foreach (var chatMessage in MessageFlow.Messages)
            {
                var chatMessageViewModel = new ChatMessageViewModel(chatMessage, _characterAvatarImageProvider, _characterStateService);
                Content.Add(chatMessageViewModel);
            }

            ContentChanged(Content);
        }

        public void SendChatMessage(string message)
        {
            // Null or empty text is dropped without touching the flow.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            MessageFlow.WriteMessage(message);
        }

        public void ProcessClick(ChatMessageViewModel viewModel, Vector3 position, RectTransform containerRectTransform)
        {
            // Shifts the menu 10 units right of the click point.
            position.x += 10f;

            ListMenuViewOptions menuViewOptions = null;

            var buttons = new List<ButtonParameters>();
            // Checked both when the whisper button is built and when it is pressed; if it lists
            // the current character, the button turns gray and pressing it shows a notice instead
            // of opening a conversation.
            var hisIgnoreList = new List<int>();

            // A null viewModel fails this check, so no menu is shown.
            if (viewModel is ChatMessageViewModel chatMessageViewModel)
            {
                buttons.Add(new ButtonParameters(
                    hisIgnoreList.Contains(_characterStateService.CharacterId) ? ButtonColor.Gray : ButtonColor.Blue,
                    "tooltip_message_button_whisper",
                    () =>
                    {
                        if (hisIgnoreList.Contains(_characterStateService.CharacterId))
                        {
                            _contextMessageManager.ShowNeutral("notice_player_ignored");
                        }
                        else
                        {
                            // Looks up the conversation from a snapshot of the interlocutor's
                            // current id, name, level, gender, online status and avatar, then
                            // opens the chat on it.
                            var conversation = _chatService.ConversationsStorage.GetConversation(new Interlocutor.InterlocutorInitialData(
                            chatMessageViewModel.Interlocutor.Id,
                            chatMessageViewModel.Interlocutor.Name.Value,
                            chatMessageViewModel.Interlocutor.Level.Value,
                            chatMessageViewModel.Interlocutor.Gender,
                            chatMessageViewModel.Interlocutor.OnlineStatus.Value,
                            chatMessageViewModel.Interlocutor.AvatarUri,
                            _characterStatsService));
                            var chatViewOptions = new ChatViewOptions(ChatType.Conversations, conversation, string.Empty, null);

                            _uiManager.ShowChat(chatViewOptions);
                        }
                    }));
                buttons.Add(new ButtonParameters(ButtonColor.Blue, "tooltip_message_button_profile",
                    () =>
                    {
                        var characterViewOptions = new ProfileViewOptions(chatMessageViewModel.Interlocutor.Id);
                        _uiManager.ShowWindow<ProfileView>(characterViewOptions);
                    }));
                buttons.Add(new ButtonParameters(ButtonColor.Blue, "tooltip_message_button_visit",
                    () =>
                    {
                        // Moves the current character to the interlocutor's home location.
                        _locationService.SwitchLocation(
                            new LocationSpecifier(_locationService.LocationsList.Home, chatMessageViewModel.Interlocutor.Id), false);
                    }));

                // While a translation is running, neither translate nor show-original is offered;
                // a replaced message offers restoring the original, and any other message offers
                // translation.
                if (!chatMessageViewModel.IsProcessing)
                {
                    if (chatMessageViewModel.IsReplaced)
                    {
                        buttons.Add(new ButtonParameters(ButtonColor.Blue, "tooltip_message_button_show_original",
                            () =>
                            {
                                chatMessageViewModel.RestoreMessage();
                            }));
                    }
                    else
                    {
                        buttons.Add(new ButtonParameters(ButtonColor.Blue, "tooltip_message_button_translate",
                            () =>
                            {
                                chatMessageViewModel.StartProcessing();

                                // Translates into the ISO code of the current locale; processing
                                // is finished on completion whatever the result.
                                var task = _networkService.RequestTranslate(chatMessageViewModel.Message,
                                    _localizationService.GetIsoCodeOfLocale(_localizationService.CurrentLocale));
                                task.Completed += delegate (UrlLoader<TranslateResult> x)
                                {
                                    chatMessageViewModel.FinishProcessing();

                                    // Translation and error are checked separately, so a response
                                    // with both replaces the text and also logs.
                                    if (x.Response.Translation != null)
                                    {
                                        chatMessageViewModel.ReplaceMessage(x.Response.Translation);
                                    }
                                    if (x.Response.Error != null)
                                    {
                                        Debug.LogError("Translate Error: " + x.Response.Error);
                                    }
                                };
                            }));
                    }
                }

                // The menu is titled with the message's Name and attached to the given container.
                menuViewOptions = new ListMenuViewOptions(chatMessageViewModel.Name, buttons, containerRectTransform);
                _uiManager.ShowMenu<ListMenuView>(position, menuViewOptions);
            }
        }

        private void OnMessageAdded(Services.ChatService.ChatMessage chatMessage)
        {
            // Appends without raising ContentChanged, so the view adds one element instead of
            // rebuilding.
            var chatMessageViewModel = new ChatMessageViewModel(chatMessage, _characterAvatarImageProvider, _characterStateService);

            Content.Add(chatMessageViewModel);

            MessageReceived(chatMessageViewModel);
        }

        private void OnRefreshNeeded()
        {
            // Rebuilds every message view model from the flow and raises ContentChanged.
            GetContent();
        }
    }
}
