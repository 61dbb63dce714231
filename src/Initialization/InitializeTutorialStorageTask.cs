/*
 * Initialization step that reads the saved tutorial state from a persistent file and, unless the
 * tutorial is finished, fetches tutorial checkpoint configs into the tutorial storage before
 * completing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DanceBattle.DataRefreshers.Networking.DataGetters.TutorialDataGetter;
using Services;
using Services.Filesystem;
using Services.Tutorial;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitializeTutorialStorageTask : InitializeTask
    {
        [Inject] TutorialStorage _tutorialStorage;
        [Inject] ITutorialDataGetter _tutorialDataGetter;
        [Inject] private FilesystemService _filesystemService;

        protected override void OnStart()
        {
            var file = _filesystemService.ReadPersistentFile("tutor_state.json");
            var jsonString = Encoding.UTF8.GetString(file);
            // The file content must be a name or number of a TutorialState value; anything else
            // makes Enum.Parse throw.
            var tutorialState = (TutorialState)Enum.Parse(typeof(TutorialState), jsonString);

            // No configs are fetched when finished, so TutorialConfigs is left unset in that case.
            if (tutorialState == TutorialState.Finished)
            {
                InvokeCompleted();
                return;
            }
            _tutorialDataGetter.Data += TutorialDataGetterOnData;
            _tutorialDataGetter.SetParams();
        }

        void TutorialDataGetterOnData(Dictionary<string, List<Checkpoint>> tutorialConfigs)
        {
            _tutorialStorage.TutorialConfigs = tutorialConfigs;
            InvokeCompleted();
        }
    }
}
