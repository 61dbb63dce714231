/*
 * Completes once the player's character gains or loses a cloth item. Both events share one
 * handler, and Destroy unhooks that same handler so a finished step stops reacting.
 */
using Skinning.Clothes;
using Zenject;

namespace Services.Tutorial
{
    public class ClothesChangedExpectation : AExpectation
    {

        [Inject] private CharacterStateService _characterStateService;
        
        public override void Init()
        {
            _characterStateService.MyCharacterViewModel.Clothes.ItemApplied += ClothesOnItemApplied;
            _characterStateService.MyCharacterViewModel.Clothes.ItemRemoved += ClothesOnItemApplied;
        }

        /// <summary>
        /// The cloth passed in is ignored, so any change counts.
        /// </summary>
        private void ClothesOnItemApplied(ClothModel clothModel)
        {
            Complete();
        }

        public override void Destroy()
        {
            _characterStateService.MyCharacterViewModel.Clothes.ItemApplied -= ClothesOnItemApplied;
            _characterStateService.MyCharacterViewModel.Clothes.ItemRemoved -= ClothesOnItemApplied;
        }
    }
}
