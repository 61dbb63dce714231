/*
 * Wraps a Conversation for display, reading interlocutor details and message text each time they
 * are asked for, and passing conversation changes on as view-model events. The constructor runs
 * the unviewed-count handler once and then subscribes to the conversation's count and message
 * events, so later outside subscribers only see later changes. Each added message raises
 * MessageChanged with the newest text from the other party, worked out again from the message
 * list. Click and GetPrivateMessages raise events that carry this instance, and the Unsubcribe
 * methods reset those events to empty handlers. Equality and hashing go by interlocutor id.
 */
using System;
using Map.Objects.Characters;
using Services;
using Services.ChatService;
using UnityEngine;
using System.Linq;

namespace Ui.ChatMessage
{
    public class ConversationViewModel
    {
        public ConversationViewModel(Conversation conversation,
            ICharacterAvatarImageProvider characterAvatarImageProvider, CharacterStateService characterStateService)
        {
            Conversation = conversation;
            CharacterAvatarImageProvider = characterAvatarImageProvider;
            CharacterStateService = characterStateService;

            // At this point the event still holds only its empty handler, so this first call
            // reaches no outside subscriber.
            UnviewedChatMessagesCountOnChanged(conversation.UnviewedChatMessagesCount.Value);

            conversation.UnviewedChatMessagesCount.Changed += UnviewedChatMessagesCountOnChanged;
            conversation.MessageAdded += ConversationOnMessageAdded;
        }

        /// <summary>
        /// Each event starts with an empty handler so it can be raised without a null check; the
        /// Unsubcribe methods put that empty handler back.
        /// </summary>
        public event Action<string> MessageChanged = a => { };
        public event Action<int> UnviewedChatMessagesCountChanged = a => { };
        public event Action<ConversationViewModel, Vector3> Clicked = (a, b) => { };
        public event Action<ConversationViewModel> GetPrivateMessagesButtonClicked = a => { };

        public ICharacterAvatarImageProvider CharacterAvatarImageProvider { get; private set; }
        public CharacterStateService CharacterStateService { get; private set; }

        public int Id => Conversation.Interlocutor.Id;
        public Sprite Avatar => CharacterAvatarImageProvider.GetAvatar(Conversation.Interlocutor.Id);
        /// <summary>
        /// A gender of 1 maps to enum value 1; any other value, such as 0 or 2, maps to 0.
        /// </summary>
        public CharacterGender Gender => (CharacterGender) (Conversation.Interlocutor.Gender == 1 ? 1 : 0);
        public bool OnlineStatus => Conversation.Interlocutor.OnlineStatus.Value;
        public string Name => Conversation.Interlocutor.Name.Value;

        public string Message
        {
            get
            {
                var messageText = string.Empty;
                // Picks the newest message whose interlocutor is not the current character. If the
                // conversation is empty or holds only the character's own messages, the text stays
                // empty.
                var chatMessage = Conversation.Messages.LastOrDefault(x => x.Interlocutor.Id != CharacterStateService.CharacterId);

                if (chatMessage != null)
                {
                    messageText = chatMessage.Text;
                }
                
                return messageText;
            }
        }

        public int Level => Conversation.Interlocutor.Level.Value;
        public DateTime SendedDate
        {
            get
            {
                // An empty conversation reports the current local time rather than a default date.
                var lastMessageDate = DateTime.Now;

                if (Conversation.Messages.Any())
                {
                    // Takes the last message whoever sent it, unlike Message, which skips the
                    // current character's own messages.
                    lastMessageDate = Conversation.Messages.Last().SendedDate;
                }

                return lastMessageDate;
            }
        }

        public Interlocutor Interlocutor => Conversation.Interlocutor;
        public int UnviewedChatMessagesCount => Conversation.UnviewedChatMessagesCount.Value;
        public Conversation Conversation { get; private set; }

        public override bool Equals(object obj)
        {
            var model = (ConversationViewModel) obj;
            if (model == null)
            {
                return false;
            }

            // Two view models are equal when they share an interlocutor id, matching GetHashCode,
            // so one conversation partner maps to one entry in hashed collections.
            return model.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public void UnsubcribeFromGetPrivateMessagesButtonClick()
        {
            // Replaces the whole invocation list with an empty handler, dropping every subscriber
            // at once.
            GetPrivateMessagesButtonClicked = a => { };
        }

        public void GetPrivateMessages()
        {
            GetPrivateMessagesButtonClicked(this);
        }

        public void Click(Vector3 position)
        {
            Clicked(this, position);
        }

        public void UnsubcribeFromClick()
        {
            Clicked = (a, b) => { };
        }

        private void UnviewedChatMessagesCountOnChanged(int unviewedChatMessagesCount)
        {
            UnviewedChatMessagesCountChanged(unviewedChatMessagesCount);
        }

        private void ConversationOnMessageAdded(Services.ChatService.ChatMessage chatMessage)
        {
            // The added message is ignored and Message is worked out again, so a message sent by
            // the current character leaves the shown text on the other party's last message.
            MessageChanged(Message);
        }
    }
}
