/*
 * Completes once the player's character body gains or loses a body part item. Both events share
 * one handler, and Destroy unhooks that same handler so a finished step stops reacting.
 */
using Skinning.BodyParts;
using Zenject;

namespace Services.Tutorial
{
    public class AppearenceChangedExpectation : AExpectation
    {

        [Inject] private CharacterStateService _characterStateService;
        
        public override void Init()
        {
            _characterStateService.MyCharacterViewModel.Body.ItemApplied += BodyOnItemApplied;
            _characterStateService.MyCharacterViewModel.Body.ItemRemoved += BodyOnItemApplied;
        }

        /// <summary>
        /// The body part passed in is ignored, so any change counts.
        /// </summary>
        private void BodyOnItemApplied(BodyPartModel bodyPartModel)
        {
            Complete();
        }

        public override void Destroy()
        {
            _characterStateService.MyCharacterViewModel.Body.ItemApplied -= BodyOnItemApplied;
            _characterStateService.MyCharacterViewModel.Body.ItemRemoved -= BodyOnItemApplied;
        }
    }
}
