/*
 * Builds a fixed snapshot of a character state for LobbyParticipantView. The constructor copies
 * the id, name, level, avatar and sex once, so later changes to the response object do not show up
 * here. Online status and status text are set to constant values rather than read from the
 * response.
 */
using Map.Objects.Characters;
using Services;
using Services.Network.Responses;
using Ui.Base;

namespace Ui.ChatMessage
{
    public class LobbyParticipantViewModel : AViewModel
    {
        public LobbyParticipantViewModel(GetCharacterStateResponse.CharacterState characterState,
            ICharacterAvatarImageProvider characterAvatarImageProvider,
            CharacterStateService characterStateService, UiManager uiManager)
        {
            CharacterAvatarImageProvider = characterAvatarImageProvider;
            CharacterStateService = characterStateService;
            UIManager = uiManager;
            
            Id = characterState.cid;
            // Every lobby participant is shown as online.
            OnlineStatus = true;
            Name = characterState.name;
            // The level is read from the level field of the nested level object.
            Level = characterState.level.level;
            AvatarUri = characterState.avatar;
            // Sex is cast straight to the enum, so its value passes through unchanged, unlike the
            // 1-or-0 mapping in the other view models.
            Gender = (CharacterGender)characterState.sex;
            Status = string.Empty;
        }

        public ICharacterAvatarImageProvider CharacterAvatarImageProvider { get; private set; }
        public CharacterStateService CharacterStateService { get; private set; }
        public UiManager UIManager { get; private set; }

        public int Id { get; private set; }
        public string AvatarUri { get; private set; }
        public CharacterGender Gender { get; private set; }
        public bool OnlineStatus { get; private set; }
        public string Name { get; private set; }
        public int Level { get; private set; }
        public string Status { get; private set; }

        /// <summary>
        /// Nothing to release on close, because this view model subscribes to nothing.
        /// </summary>
        protected override void OnBeforeViewClosed()
        {
        }
    }
}
