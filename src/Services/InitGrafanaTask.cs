/*
 * Two init-queue tasks give GrafanaService its level getter, one reading the character stats model
 * and the other the zero scene's initial state. Each task completes at once.
 */
using Utils.Task;

using Zenject;

namespace Services
{
    public class InitGrafanaMain : InitializeTask
    {
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private GrafanaService _grafanaService;

        protected override void OnStart()
        {
            _grafanaService.Init(() => _characterStateService.CharacterStatsModel.Level);
            InvokeCompleted();
        }
    }


    public class InitGrafanaZero : InitializeTask
    {
        [Inject] private Installers.ZeroSceneInitQueueData _sceneInitQueueData;
        [Inject] private GrafanaService _grafanaService;

        protected override void OnStart()
        {
            // While the zero scene has no initial character state yet, the level is reported as 1.
            _grafanaService.Init(() => _sceneInitQueueData.CharacterInitialState == null ? 1 : _sceneInitQueueData.CharacterInitialState.level.level);
            InvokeCompleted();
        }
    }
}
