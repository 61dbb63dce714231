/*
 * Holds the points and rating place for CharacterInfoPreviewView, both fixed at construction; its
 * close hook does nothing.
 */
using Ui.Base;

namespace Ui.CharacterInfo
{
    public class CharacterInfoPreviewViewModel : AViewModel
    {
        public CharacterInfoPreviewViewModel(int points, int ratingPlace)
        {
            Points = points;
            RatingPlace = ratingPlace;
        }

        public int Points { get; private set; }
        
        public int RatingPlace { get; private set; }

        protected override void OnBeforeViewClosed()
        {
            
        }
    }
}
