/*
 * Caches one Interlocutor per character id. It is created through the factory the first time and
 * the cached one is updated on later requests, so every chat shows the same object for a
 * character. Me builds its data from the player's current stats each time it is read.
 */
using System.Collections.Generic;
using Services.Network.Responses;
using Zenject;

namespace Services.ChatService
{
    /// <summary>
    /// One Interlocutor per character id, shared by every chat; Me is the player.
    /// </summary>
    public class InterloctursStorage
    {
        [Inject] private Interlocutor.Factory _factory;
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private CharacterStatsService _characterStatsService;

        private readonly Dictionary<int, Interlocutor> _interlocutors = new Dictionary<int, Interlocutor>();

        public Interlocutor Me
        {
            get
            {
                var stats = _characterStateService.CharacterStatsModel;
                // Going through Get means each read refreshes the player's cached entry. The
                // player is always marked online, and the gender enum is passed as its number.
                return Get(new Interlocutor.InterlocutorInitialData(stats.Id, stats.Name, stats.Level, (int) stats.Gender, true,
                    stats.AvatarUri, _characterStatsService));
            }
        }

        public Interlocutor Get(GetChatMessagesResponse.CharacterInfo character)
        {
            return Get(new Interlocutor.InterlocutorInitialData(character.cid, character.character_name, character.level, character.sex,
                character.online, character.avatar, _characterStatsService));
        }

        public Interlocutor Get(Interlocutor.InterlocutorInitialData data)
        {
            Interlocutor interlocutor;
            // An existing entry takes only the new name, level and online state, through Update;
            // its gender and avatar stay as they were when it was created.
            if (_interlocutors.TryGetValue(data.Id, out interlocutor))
            {
                interlocutor.Update(data);
                return interlocutor;
            }

            interlocutor = _factory.Create(data);
            _interlocutors[data.Id] = interlocutor;
            return interlocutor;
        }
    }
}
