/*
 * Wraps one chat message for display. The sender name, the avatar and whether the message is the
 * player's own come from the message's interlocutor and the injected services. The text can be
 * swapped for a replacement and swapped back, and each swap raises MessageChanged. Clicks go
 * through a private delegate behind the Clicked event, so UnsubcribeFromClick can drop every
 * handler at once. IsProcessing is a flag the model only stores; callers set and clear it around
 * their work on the message.
 */
using System;
using Services;
using Services.ChatService;
using Ui.Base;
using UnityEngine;

namespace Ui.ChatMessage
{
    /// <summary>
    /// One chat message as shown: its sender, its text (or a translation in its place) and a
    /// click that opens the message's menu.
    /// </summary>
    public class ChatMessageViewModel : AViewModel
    {
        private readonly Services.ChatService.ChatMessage _chatMessage;
        private string _replacement;

        /// <summary>
        /// Starts as an empty handler, so Click can invoke it without a null check.
        /// </summary>
        private Action<ChatMessageViewModel, Vector3> _clicked = (viewModel, position) => { };

        public event Action<ChatMessageViewModel, Vector3> Clicked
        {
            add { _clicked += value; }
            remove { _clicked -= value; }
        }

        public event Action MessageChanged = () => { };

        protected ChatMessageViewModel()
        {
        }

        public ChatMessageViewModel(Services.ChatService.ChatMessage chatMessage, ICharacterAvatarImageProvider characterAvatarImageProvider,
            CharacterStateService characterStateService)
        {
            _chatMessage = chatMessage;
            CharacterAvatarImageProvider = characterAvatarImageProvider;
            CharacterStateService = characterStateService;
        }

        public ICharacterAvatarImageProvider CharacterAvatarImageProvider { get; private set; }
        public CharacterStateService CharacterStateService { get; private set; }

        public Interlocutor Interlocutor => _chatMessage.Interlocutor;
        public string Name => Interlocutor.Name.Value;
        public DateTime SendedDate => _chatMessage.SendedDate;
        public Sprite Avatar => CharacterAvatarImageProvider.GetAvatar(Interlocutor.Id);
        /// <summary>
        /// Compares ids, not names, so only the player's own character counts as mine.
        /// </summary>
        public bool IsMine => Interlocutor.Id == CharacterStateService.CharacterId;

        /// <summary>
        /// The text shown: the translation while one replaces the original.
        /// </summary>
        public string Message => _replacement ?? _chatMessage.Text;

        public bool IsReplaced => _replacement != null;
        public bool IsProcessing { get; private set; }

        public void Click(Vector3 position)
        {
            _clicked(this, position);
        }

        public void UnsubcribeFromClick()
        {
            // Replaces the whole delegate instead of removing handlers one by one, so every
            // subscriber is dropped, whoever added it.
            _clicked = (viewModel, position) => { };
        }

        public void StartProcessing()
        {
            IsProcessing = true;
        }

        public void FinishProcessing()
        {
            IsProcessing = false;
        }

        /// <summary>
        /// A null message acts like RestoreMessage: Message falls back to the original and
        /// IsReplaced turns false.
        /// </summary>
        public void ReplaceMessage(string message)
        {
            _replacement = message;
            MessageChanged();
        }

        public void RestoreMessage()
        {
            _replacement = null;
            MessageChanged();
        }
    }
}
