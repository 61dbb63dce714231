/*
 * Decides when a character's speech bubble should appear, using local chat traffic and the
 * character menu signals. After injection it subscribes to local chat messages and to the menu
 * opened and closed signals, and OnDestroy must be called to remove those subscriptions. A local
 * message from this model's character raises ShowBubbleRequired unless the menu is open for that
 * same character. Opening any character menu raises HideBubbleRequired. The latest local message
 * is kept so that a long press can open local chat at it.
 */
using System;
using Assets.Scripts.Services;
using Map.Objects.Characters;
using UnityEngine;
using Utils;
using Zenject;
using Object = UnityEngine.Object;
using Services.ChatService;
using Ui.Chat;

namespace Ui.Notificators
{
    public abstract class ACharacterNotificatorViewModel
    {
        [Inject]
        private ChatService _chatService;
        [Inject]
        private ACharacterViewModel _targetedPlayerCharacterViewModel;
        [Inject]
        private UiManager _uiManager;
        [Inject]
        private Services.CharacterStatsService _сharacterStatsService;
        [Inject]
        private Services.CharacterStateService _characterStateService;
        [Inject]
        private Services.CharacterMenuOpenedSignal _characterMenuOpenedSignal;
        [Inject]
        private Services.CharacterMenuClosedSignal _characterMenuClosedSignal;

        /// <summary>
        /// Holds the last local message from any sender, not only this character, because it is
        /// stored before the sender check.
        /// </summary>
        private Services.ChatService.ChatMessage _chatMessage;

        /// <summary>
        /// Set by the opened signal and cleared by the closed signal.
        /// </summary>
        public PlayerCharacterViewModel TargetedPlayerCharacterViewModelForCharacterMenu;

        public ObservedValue<bool> Show = new ObservedValue<bool>(false);

        public event Action<string, string> ShowBubbleRequired = (a, b) => { };
        public event Action HideBubbleRequired = () => { };

        public bool IsCharacterMenuOpened
        {
            get
            {
                bool isCharacterMenuOpened = false;
                // True only when a menu is open and it belongs to this model's character.
                if (TargetedPlayerCharacterViewModelForCharacterMenu != null && TargetedPlayerCharacterViewModelForCharacterMenu.Id == _targetedPlayerCharacterViewModel.Id)
                {
                    isCharacterMenuOpened = true;
                }
                return isCharacterMenuOpened;
            }
        }

        [Inject]
        private void OnPostInject()
        {
            // These subscriptions are removed in the virtual OnDestroy, which the view's OnDestroy
            // calls.
            _chatService.Local.MessageAdded += LocalOnMessageAdded;
            _characterMenuOpenedSignal += CharacterMenuOpenedSignal;
            _characterMenuClosedSignal += CharacterMenuClosedSignal;
        }

        private void LocalOnMessageAdded(Services.ChatService.ChatMessage chatMessage)
        {
            _chatMessage = chatMessage;
            // Messages from other characters only update _chatMessage.
            if (chatMessage.Interlocutor.Id == _targetedPlayerCharacterViewModel.Id && !IsCharacterMenuOpened)
            {
                ShowBubbleRequired(chatMessage.Interlocutor.Name.Value, chatMessage.Text);
            }
        }

        public void LongPressEventTrigger()
        {
            // _chatMessage is still null if no local message has arrived since injection.
            _uiManager.ShowChat(new ChatViewOptions(ChatType.Local, null, string.Empty, _chatMessage));
        }

        public virtual void OnDestroy()
        {
            _chatService.Local.MessageAdded -= LocalOnMessageAdded;
            _characterMenuOpenedSignal -= CharacterMenuOpenedSignal;
            _characterMenuClosedSignal -= CharacterMenuClosedSignal;
        }

        private void CharacterMenuOpenedSignal(PlayerCharacterViewModel playerCharacterViewModel)
        {
            TargetedPlayerCharacterViewModelForCharacterMenu = playerCharacterViewModel;
            // The bubble hides whichever character's menu was opened.
            HideBubbleRequired();
        }

        private void CharacterMenuClosedSignal(PlayerCharacterViewModel playerCharacterViewModel)
        {
            // Any close clears it, whichever character's menu closed.
            TargetedPlayerCharacterViewModelForCharacterMenu = null;
        }
    }
}
