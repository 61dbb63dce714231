/*
 * Holds one character's rating data for CharacterInfoView, all set in the constructor. Id picks
 * the avatar and drives the own-character check. The sign of RatingChangedNumber picks the arrow,
 * and zero hides it. RatingPlace picks the gradient.
 */
using Ui.Base;

namespace Ui.CharacterInfo
{
    public class CharacterInfoViewModel : AViewModel
    {
        public CharacterInfoViewModel(int id, string name, int level, int points, int ratingPlace, int ratingChangedNumber)
        {
            Id = id;
            Name = name;
            Level = level;
            Points = points;
            RatingPlace = ratingPlace;
            RatingChangedNumber = ratingChangedNumber;
        }

        public int Id { get; private set; }
        
        public string Name { get; private set; }

        public int Level { get; private set; }
        
        public int Points { get; private set; }

        public int RatingChangedNumber { get; private set; }
        
        public int RatingPlace { get; private set; }

        protected override void OnBeforeViewClosed()
        {
            
        }
    }
}
