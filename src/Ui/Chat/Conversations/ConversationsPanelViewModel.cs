/*
 * Mirrors the stored private conversations as a list of ConversationViewModel items for the panel.
 * OnPostInject subscribes to the storage's change event and builds the list once, so Content is
 * filled before a view reads it. Every change rebuilds the whole list and passes it to
 * ContentChanged, until the chat window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services;
using Services.ChatService;
using Ui.Base;
using Ui.ChatMessage;
using Zenject;

namespace Ui.Chat.Conversations
{
    /// <summary>
    /// The list of the player's private conversations, rebuilt when one is opened or closed.
    /// </summary>
    public class ConversationsPanelViewModel : AViewModel
    {
        [Inject] private ChatService _chatService;
        [Inject] private ICharacterAvatarImageProvider _characterAvatarImageProvider;
        [Inject] private CharacterStateService _characterStateService;

        public event Action<List<ConversationViewModel>> ContentChanged = content => { };

        public List<ConversationViewModel> Content { get; private set; } = new List<ConversationViewModel>();

        protected override void OnPostInject()
        {
            _chatService.ConversationsStorage.ConversationsChanged += Refresh;
            Refresh();
        }

        protected override void OnBeforeViewClosed()
        {
            _chatService.ConversationsStorage.ConversationsChanged -= Refresh;
        }

        private void Refresh()
        {
            // New item view models are built each time and none are reused, so a view must rebind
            // to every item.
            Content = _chatService.ConversationsStorage.Conversations
                .Select(it => new ConversationViewModel(it, _characterAvatarImageProvider, _characterStateService))
                .ToList();
            ContentChanged(Content);
        }
    }
}
