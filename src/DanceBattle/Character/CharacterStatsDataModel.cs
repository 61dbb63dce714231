/*
 * Holds a character's level and name as observable values, starting at -1 and an empty string
 * until Init sets both.
 */
using Utils;

namespace DanceBattle.Character
{
    public class CharacterStatsDataModel
    {
        public CharacterStatsDataModel()
        {
            Level = new ObservedValue<int>(-1);
            Name = new ObservedValue<string>(string.Empty);
        }

        public ObservedValue<int> Level { get; private set; }
        public ObservedValue<string> Name { get; private set; }

        public void Init(int level, string name)
        {
            Level.Value = level;
            Name.Value = name;
        }
    }
}
