/*
 * Scene entry point driven by Unity's Start. It gives the dialog service its canvas, then builds,
 * injects and starts the tutorial init task with its dance state and checkpoint files. It then
 * stops all sounds, disables multitouch and keeps the editor running in the background.
 * SceneDataProvider is initialized last.
 */
using DanceBattle.DanceMachine;
using DanceBattle.DataRefreshers;
using DanceBattle.RoundResults;
using DanceBattle.Services;
using Initialization;
using Services;
using Services.Sound;
using Services.Tutorial;
using UnityEngine;
using Utils;
using Zenject;

namespace DanceBattle.Installers
{
    public class Starter : MonoBehaviour
    {
        [SerializeField] private Canvas _dialogCanvas;
        
        [Inject] private SceneDataProvider _sceneDataProvider;
        [Inject] private DanceDialogService _danceDialogService;
        [Inject] private DiContainer _diContainer;
        [Inject] private ISoundManager _soundManager;

        void Start()
        {
            _danceDialogService.Init(_dialogCanvas);
            var initTutorialServiceTask = new InitTutorialServiceTask("dance_tutor_state.json", "dance", "dance_checkpoint.txt");
            // The task is created with new, so it gets its dependencies only through this Inject,
            // which must happen before Start.
            _diContainer.Inject(initTutorialServiceTask);
            initTutorialServiceTask.Start();
            
            _soundManager.StopAll();
            UnityEngine.Input.multiTouchEnabled = false;

            if (Application.isEditor)
            {
                Application.runInBackground = true;
            }
            
            _sceneDataProvider.Init();
        }
    }
}
