/*
 * Shows a character notifier while the player has an active quest target to interact with this
 * NPC. After injection, the character view model is cast to NpcViewModel and a quest target id is
 * built from the interact-NPC action and the NPC's base id. The initial state is read, and each
 * later state change updates Show until OnDestroy unsubscribes.
 */
using Map.Objects.Characters;
using Services.Quests;
using Zenject;

namespace Ui.Notificators
{
    public class NpcCharacterNotificatorViewModel : ACharacterNotificatorViewModel
    {
        [Inject] private ACharacterViewModel _aCharacterViewModel;
        [Inject] private QuestTargetMonitoringService _questTargetMonitoringService;

        private NpcViewModel _npcViewModel;
        private QuestTargetId _questTargetId;

        [Inject]
        private void OnPostInject()
        {
            _npcViewModel = (NpcViewModel)_aCharacterViewModel;

            _questTargetId = new QuestTargetId(Services.Quests.Data.ActionType.TYPE_INTERACT_NPC, _npcViewModel.BaseId);

            _questTargetMonitoringService.EventMapper.Subscribe(_questTargetId, Action);

            Show.Value = _questTargetMonitoringService.IsActive(_questTargetId);
        }

        private void Action(QuestTargetState questTargetState)
        {
            Show.Value = questTargetState.IsActive;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _questTargetMonitoringService.EventMapper.Unsubscribe(_questTargetId, Action);
        }
    }
}
