/*
 * Handles read-message stages: when a chat message arrives from a participant of the event the
 * player is currently in, it tells the server the messages from that sender were read. It calls
 * ReadMessages directly, not ActionPerformed, so neither Active nor the location type gates it,
 * and Data is not checked.
 */
using Services.ChatService;
using Services.Events;
using Services.Network;
using Services.Quests.Data;
using Zenject;

namespace Services.Quests.StageCheckers
{
    [StrageCheckerActionType(ActionType.READ_MESSAGE)]
    public class ChatMessageReceivedChecker : AStageChecker
    {
        [Inject] private ChatService.ChatService _chatService;
        [Inject] private EventManager   _eventamManager;
        [Inject] private INetworkService _networkService;

        public ChatMessageReceivedChecker(System.Collections.Generic.List<string> data, string locationType) : base(data, locationType)
        {
        }

        protected override void OnPostInject()
        {
            _chatService.ConversationsStorage.MessageReceived += ConversationsStorageOnMessageReceived;
        }

        private void ConversationsStorageOnMessageReceived(int sender)
        {
            // Senders are matched by character id against the current event's participants;
            // outside an event nothing is sent.
            if (!_eventamManager.InEvent || _eventamManager.EventParticipants.FindIndex(it => it.character.cid == sender) < 0)
                return;

            _networkService.ReadMessages(sender);
        }

        public override void Clean()
        {
            _chatService.ConversationsStorage.MessageReceived -= ConversationsStorageOnMessageReceived;
        }
    }
}
