/*
 * When initialization completes and the shared scene-init data flags a dropped dance session, this
 * shows a dance-battle-end reward window. The window carries only the rating reduction.
 */
using Ui;
using Ui.Reward;

namespace Installers
{
    public class DanceSessinonDropHandler : IInitCompleteHandler
    {
        private ZeroSceneInitQueueData _sceneInitQueueData;
        private UiManager _uiManager;

        public DanceSessinonDropHandler(ZeroSceneInitQueueData sceneInitQueueData, UiManager uiManager)
        {
            _sceneInitQueueData = sceneInitQueueData;
            _uiManager = uiManager;
        }

        public void HandleInitComplete()
        {            
            if (_sceneInitQueueData.DanceSessionDropped)
            {
                // The drop is shown once; later returns to Main don't show it again.
                _sceneInitQueueData.DanceSessionDropped = false;
                // Only rating is set; the other reward fields keep their default values.
                var rewards = new Services.Network.Responses.MultiplayerService.CharacterLevelChangedResponse.Rewards
                {
                    rating = _sceneInitQueueData.RatingReduced
                };
                _uiManager.ShowWindow<RewardView>(new RewardViewOptions(rewards, RewardType.DanceBattleEnd));
            }
        }
    }
}
