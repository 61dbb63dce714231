/*
 * Decides which tutorial checkpoints the tutorial service starts with. A persisted state of
 * Finished, or a tutorial type with no config in the tutorial storage, gives the service an empty
 * checkpoint list and an empty config key. Otherwise the matching config's checkpoints are
 * injected through the container and passed on with the config key. Each branch ends by completing
 * the task within OnStart.
 */
using System.Linq;
using Services;
using Services.Filesystem;
using Services.Tutorial;
using UnityEngine;
using Utils.Task;
using Zenject;

namespace Initialization
{
    /// <summary>
    /// Carries the checkpoint value bound in the container; every branch passes it to the tutorial
    /// service unchanged.
    /// </summary>
    public class TutorCheckpointData
    {
        public string Checkpoint;
    }
    
    public class InitTutorialServiceTask : InitializeTask
    {
        [Inject]  private TutorCheckpointData _tutorCheckpointData;
        [Inject] private TutorialService _tutorialService;
        [Inject] private DiContainer _diContainer;
        [Inject] private FilesystemService _filesystemService;
        [Inject] private TutorialStorage _tutorialStorage;
        
        private readonly string _tutorStateFile;
        private readonly string _tutorialType;
        private readonly string _checkpointFile;

        /// <summary>
        /// The strings are supplied when the task is built, so the same class can serve different
        /// tutorial types and state files.
        /// </summary>
        public InitTutorialServiceTask(string tutorStateFile, string tutorialType, string checkpointFile)
        {
            _tutorStateFile = tutorStateFile;
            _tutorialType = tutorialType;
            _checkpointFile = checkpointFile;
        }

        protected override void OnStart()
        {
            if (_filesystemService.PersistentFileExists(_tutorStateFile))
            {
                var data = _filesystemService.ReadPersistentFile(_tutorStateFile);
                var state = System.Text.Encoding.UTF8.GetString(data);
                // The file must hold a TutorialState member name, as written by ToString; other
                // text makes Enum.Parse throw.
                var tutorialState = (TutorialState) System.Enum.Parse(typeof(TutorialState), state);
                if (tutorialState == TutorialState.Finished)
                {
                    // A finished tutorial is given no checkpoints, the same result as the
                    // missing-config branch below.
                    _tutorialService.Init(new System.Collections.Generic.List<Checkpoint>(),_tutorCheckpointData.Checkpoint,
                        _tutorStateFile, string.Empty);
                    InvokeCompleted();
                    return;
                }
            }

            // With no config for this type the task logs an error and completes with an empty
            // checkpoint list, so no steps run.
            if (_tutorialStorage.TutorialConfigs.All(x => x.Key != _tutorialType))
            {
                Debug.LogError(string.Format("[InitTutorialServiceTask] No configs specified for {0} key.", _tutorialType));
                _tutorialService.Init(new System.Collections.Generic.List<Checkpoint>(),_tutorCheckpointData.Checkpoint,
                    _tutorStateFile, string.Empty);
                InvokeCompleted();
                return;
            }
            var config = _tutorialStorage.TutorialConfigs.FirstOrDefault(x => x.Key == _tutorialType);
            // Each checkpoint in the config has its injected members filled from the container
            // before the service receives the list.
            config.Value.ForEach(_diContainer.Inject);
            _tutorialService.Init(config.Value, _tutorCheckpointData.Checkpoint,
                _tutorStateFile, config.Key);
            InvokeCompleted();
        }
    }
}
