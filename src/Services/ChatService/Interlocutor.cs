/*
 * Describes a chat partner. The initial data arrives through a Zenject placeholder factory and is
 * read in the inject method. Name, level and online state are observable values that later updates
 * change in place, so views bound to them redraw. Id, gender and avatar are set once. On creation
 * the character is also registered with the stats service.
 */
using Map.Objects.Characters;
using Utils;
using Zenject;

namespace Services.ChatService
{
    /// <summary>
    /// The other side of a chat message or conversation; name, level and online state follow the
    /// newest data the server sent.
    /// </summary>
    public class Interlocutor
    {
        /// <summary>
        /// Carries the fields the factory passes in, plus the stats service needed for that
        /// registration.
        /// </summary>
        public class InterlocutorInitialData
        {
            public InterlocutorInitialData(int id, string name, int level, int gender, bool onlineStatus, string avatarUri,
                CharacterStatsService characterStatsService)
            {
                Id = id;
                Name = name;
                Level = level;
                Gender = gender;
                OnlineStatus = onlineStatus;
                AvatarUri = avatarUri;
                CharacterStatsService = characterStatsService;
            }

            public int Id { get; private set; }
            public string Name { get; private set; }
            public int Level { get; private set; }
            public int Gender { get; private set; }
            public bool OnlineStatus { get; private set; }
            public string AvatarUri { get; private set; }
            public CharacterStatsService CharacterStatsService { get; private set; }
        }

        /// <summary>
        /// Its argument reaches Init below through injection.
        /// </summary>
        public class Factory : PlaceholderFactory<InterlocutorInitialData, Interlocutor>
        {
        }

        public int Id { get; private set; }
        public ObservedValue<string> Name { get; private set; }
        public ObservedValue<int> Level { get; private set; }
        public int Gender { get; private set; }
        public ObservedValue<bool> OnlineStatus { get; private set; }
        public string AvatarUri { get; private set; }

        /// <summary>
        /// Runs when the factory creates the object, before the object is returned.
        /// </summary>
        [Inject]
        private void Init(InterlocutorInitialData data)
        {
            Id = data.Id;
            Name = new ObservedValue<string>(data.Name);
            Level = new ObservedValue<int>(data.Level);
            Gender = data.Gender;
            OnlineStatus = new ObservedValue<bool>(data.OnlineStatus);
            AvatarUri = data.AvatarUri;
            // Known to the stats service, so the avatar provider can find this character's avatar.
            data.CharacterStatsService.AddCharacter(new CharacterStatsModel(Id, AvatarUri, data.Name, Gender));
        }

        /// <summary>
        /// Sets the observable values rather than replacing them, so subscribers keep their
        /// subscriptions. The data's id is not checked against this one.
        /// </summary>
        public void Update(InterlocutorInitialData data)
        {
            Name.Value = data.Name;
            Level.Value = data.Level;
            OnlineStatus.Value = data.OnlineStatus;
        }
    }
}
