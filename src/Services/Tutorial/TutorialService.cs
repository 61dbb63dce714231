/*
 * Runs the tutorial's checkpoints in order. Init gives every checkpoint its step offset, picks the
 * saved checkpoint or the first one, and starts it now or once it becomes applicable. Each
 * completion moves to the next checkpoint and repeats that choice; after the last one, the
 * finished state is written and TutorialComplited fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Initialization;
using Services.Filesystem;
using UnityEngine;
using Zenject;

namespace Services.Tutorial
{
    /// <summary>
    /// Tutorial service controls flow execution
    /// </summary>
    public class TutorialService : IDisposable
    {
        [Inject] private FilesystemService _filesystemService;
        [Inject] TutorCheckpointData _tutorCheckpointData;

        /// <summary>
        /// Event occuring when all flow units completed
        /// </summary>
        public event Action TutorialComplited = () => { };

        /// <summary>
        /// True only at the last checkpoint once it is completed, or when no checkpoint was chosen
        /// and the list is empty. With three checkpoints, index 2 completed gives true, while index
        /// -1 gives false.
        /// </summary>
        public bool IsTutorialComplited => _currentIndex >= _checkpoints.Count - 1
            && (_currentIndex == -1 || _checkpoints[_currentIndex].IsCompleted);
        
        private List<Checkpoint> _checkpoints;

        /// <summary>
        /// -1 means no checkpoint is running; any other value is the index of the current one.
        /// </summary>
        private int _currentIndex = -1;

        private string _tutorStateFile;

        public void Init(IEnumerable<Checkpoint> checkpoints, string currentCheckpointId, string tutorStateFile, string tutorialType)
        {
            _tutorStateFile = tutorStateFile;
            _checkpoints = checkpoints.ToList();

            // Offsets are running sums of the step counts: counts 2, 3 and 1 give a total of 6 and
            // offsets 0, 2 and 5.
            var totalSteps = _checkpoints.Sum(it => it.StepsCount);
            int index = 0;
            foreach (var checkpoint in checkpoints)
            {
                checkpoint.SetIndexes(index, totalSteps);
                checkpoint.SetType(tutorialType);
                index += checkpoint.StepsCount;
            }
            
            // An empty id starts from the first checkpoint. An id that matches no checkpoint, or
            // an empty list, leaves the tutorial idle.
            var currentFlow = string.IsNullOrEmpty(currentCheckpointId)
                ? _checkpoints.FirstOrDefault()
                : _checkpoints.FirstOrDefault(it => it.Id == currentCheckpointId);

            if (currentFlow == null)
            {
                _currentIndex = -1;
                return;
            }

            _currentIndex = _checkpoints.IndexOf(currentFlow);

            // Only the checkpoint picked here has its requirements satisfied; later ones reached
            // in CheckpointOnCompleted do not.
            currentFlow.SatisfyRequirements();

            _checkpoints[_currentIndex].Initialize();

            if (_checkpoints[_currentIndex].Applicable.Value)
            {
                StartCheckpoint(_checkpoints[_currentIndex]);
            }
            else
            {
                // If it is not applicable yet, ApplicableOnChanged starts it once Applicable turns
                // true.
                _checkpoints[_currentIndex].Applicable.Changed += ApplicableOnChanged;
            }
        }

        public void SetTutorialState(TutorialState tutorialState)
        {
            var tutorialStateJson = tutorialState.ToString();
                    
            var serializedToJson = System.Text.Encoding.UTF8.GetBytes(tutorialStateJson);

            _filesystemService.WritePersistentFile(_tutorStateFile, serializedToJson, false);
        }

        private void StartCheckpoint(Checkpoint checkpoint)
        {
            checkpoint.Completed += CheckpointOnCompleted;
            checkpoint.Start();
        }

        private void CheckpointOnCompleted()
        {
            _checkpoints[_currentIndex].Completed -= CheckpointOnCompleted;

            if (_currentIndex >= _checkpoints.Count -1)
            {
                _filesystemService.WritePersistentFile(_tutorStateFile, TutorialState.Finished.ToString(), false);
                
                Debug.Log($"Tutorial completed");
                
                TutorialComplited();

                return;
            }
            
            _currentIndex += 1;

            _checkpoints[_currentIndex].Initialize();

            // Stores the new checkpoint id in the injected checkpoint data before the checkpoint
            // starts.
            _tutorCheckpointData.Checkpoint = _checkpoints[_currentIndex].Id;

            if (_checkpoints[_currentIndex].Applicable.Value)
            {
                StartCheckpoint(_checkpoints[_currentIndex]);
            }
            else
            {
                _checkpoints[_currentIndex].Applicable.Changed += ApplicableOnChanged;
            }
        }

        private void ApplicableOnChanged(bool value)
        {
            if (!value)
            {
                return;
            }
            
            // Unsubscribes before starting, so a later change to true cannot start the checkpoint
            // a second time.
            _checkpoints[_currentIndex].Applicable.Changed -= ApplicableOnChanged;

            StartCheckpoint(_checkpoints[_currentIndex]);
        }

        public void Dispose()
        {
            // Nothing to undo when no checkpoint was chosen or the current one has already
            // finished.
            if (_currentIndex == -1 || _checkpoints[_currentIndex].IsCompleted)
            {
                return;
            }
            
            _checkpoints[_currentIndex].Completed -= CheckpointOnCompleted;

            // An applicable checkpoint was started and is disposed; otherwise only the waiting
            // handler is removed.
            if (_checkpoints[_currentIndex].Applicable.Value)
            {
                _checkpoints[_currentIndex].Dispose();
            }
            else
            {
                _checkpoints[_currentIndex].Applicable.Changed -= ApplicableOnChanged;
            }
        }
    }
}
