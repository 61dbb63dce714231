/*
 * Holds a character's id, avatar URI, name and gender, built either from explicit values or from a
 * server character state. In both constructors a gender code of 1 becomes Male and any other
 * value, such as 0 or 2, becomes Female. Only Name can be changed after construction.
 */
using Services.Network.Responses;

namespace Map.Objects.Characters
{
    public class CharacterStatsModel
    {
        public CharacterStatsModel(int id, string avatarUri, string name, int gender)
        {
            Id = id;
            AvatarUri = avatarUri;
            Name = name;
            Gender = gender == 1
                ? CharacterGender.Male
                : CharacterGender.Female;
        }

        public CharacterStatsModel(GetCharacterStateResponse.CharacterState rawState)
        {
            Id = rawState.cid;
            AvatarUri = rawState.avatar;
            Name = rawState.name;
            Gender = rawState.sex == 1
                ? CharacterGender.Male
                : CharacterGender.Female;
        }

        public int Id { get; private set; }
        public string AvatarUri { get; private set; }
        public string Name { get; set; }
        public CharacterGender Gender { get; private set; }
    }
}
