/*
 * Initialization step that hands the interactions from the character's initial state in the
 * zero-scene queue data to the interaction initiation service, then completes at once.
 */
using Installers;
using Services.CharactersInteractions;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitInteractionInitiationServiceTask : InitializeTask
    {
        [Inject] InteractionsInitiationService _interactionsInitiationService;
        [Inject] ZeroSceneInitQueueData _zeroSceneInitQueueData;
        protected override void OnStart()
        {
            _interactionsInitiationService.Init(_zeroSceneInitQueueData.CharacterInitialState.Interactions);
            InvokeCompleted();
        }
    }
}
