/*
 * Handles talk-to-NPC stages: a finished NPC talk whose NPC id is among the stage targets is
 * reported as InteractNpc through ActionPerformed, which still checks Active and location.
 * Subscribes after injection and unsubscribes in Clean.
 */
using Services.Dialogs;
using Services.Network;
using Services.Quests.Data;
using Zenject;

namespace Services.Quests.StageCheckers
{
    [StrageCheckerActionType(ActionType.TYPE_INTERACT_NPC)]
    public class TalkToNpcChecker : AStageChecker
    {
        [Inject] private DialogEngine _dialogEngine;

        public TalkToNpcChecker(System.Collections.Generic.List<string> data, string locationType) : base(data, locationType)
        {
        }

        protected override void OnPostInject()
        {
            _dialogEngine.TalkedToNpc += DialogEngineOnTalkedToNpc;
        }

        private void DialogEngineOnTalkedToNpc(string npcId)
        {
            if(!Data.Contains(npcId))
                return;
            
            ActionPerformed(NetworkService.ClientActions.InteractNpc, npcId);
        }

        public override void Clean()
        {
            _dialogEngine.TalkedToNpc -= DialogEngineOnTalkedToNpc;
        }
    }
}
