/*
 * Read-only adapter over one participant entry of an event participants response. It exposes the
 * nested character fields under display names, along with the services an EventParticipantView
 * needs to draw the entry. Every property reads the stored entry when it is accessed rather than
 * copying values in the constructor.
 */
using Map.Objects.Characters;
using Services;
using Services.Network.Responses;
using Ui.Base;

namespace Ui.ChatMessage
{
    public class EventParticipantViewModel : AViewModel
    {
        private readonly GetEventParticipantsResponse.EventParticipant _eventParticipant;

        public EventParticipantViewModel(GetEventParticipantsResponse.EventParticipant eventParticipant,
            ICharacterAvatarImageProvider characterAvatarImageProvider,
            CharacterStateService characterStateService, UiManager uiManager)
        {
            CharacterAvatarImageProvider = characterAvatarImageProvider;
            CharacterStateService = characterStateService;
            UIManager = uiManager;
            _eventParticipant = eventParticipant;
        }

        public ICharacterAvatarImageProvider CharacterAvatarImageProvider { get; private set; }
        public CharacterStateService CharacterStateService { get; private set; }
        public UiManager UIManager { get; private set; }

        public int Id => _eventParticipant.character.cid;
        public string AvatarUri => _eventParticipant.character.avatar;
        /// <summary>
        /// A sex of 1 maps to enum value 1 and every other value to 0, the same mapping
        /// ConversationViewModel uses.
        /// </summary>
        public CharacterGender Gender => (CharacterGender)(_eventParticipant.character.sex == 1 ? 1 : 0);
        public bool OnlineStatus => _eventParticipant.character.online;
        public string Name => _eventParticipant.character.character_name;
        public string Message => _eventParticipant.character.message;
        public int Level => _eventParticipant.character.level;
        public int RatingPlace => _eventParticipant.rating;
        /// <summary>
        /// Passed through as received, so it is null whenever join_ts is null.
        /// </summary>
        public double? JoinDate => _eventParticipant.join_ts;

        /// <summary>
        /// Nothing to release on close, because this view model subscribes to nothing.
        /// </summary>
        protected override void OnBeforeViewClosed()
        {
        }
    }
}
