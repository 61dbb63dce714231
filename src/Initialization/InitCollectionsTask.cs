/*
 * Startup task that passes the ids of collected collections from the loaded character state to the
 * collections service.
 */
using System.Linq;
using Services.CollectionsService;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitCollectionsTask : InitializeTask
    {
        [Inject] private CollectionsService _collectionsService;

        /// <summary>
        /// Supplied by the constructor, and its CharacterState must already be filled when this
        /// task starts.
        /// </summary>
        private readonly InitMyCharacterTask _initMyCharacterTask;

        public InitCollectionsTask(InitMyCharacterTask initMyCharacterTask)
        {
            _initMyCharacterTask = initMyCharacterTask;
        }

        protected override void OnStart()
        {
            // Entries whose Collected flag is false are dropped, so the service starts with only
            // the collected ids.
            _collectionsService.Init(
                _initMyCharacterTask.CharacterState.Collections
                    .Where(it => it.Collected)
                    .Select(it => it.Id)
                    .ToList());

            InvokeCompleted();
        }
    }
}
