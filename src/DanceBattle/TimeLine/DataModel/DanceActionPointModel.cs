/*
 * Runtime state of one timeline point: its data, the action definition looked up by the point's
 * Id, and the outcome of its interaction. ApplyAction and Fail set the outcome and raise
 * InteractionActionPerformed.
 */
using System;
using Services.Definitions;
using Zenject;

namespace DanceBattle.TimeLine.DataModel
{
    public class DanceActionPointModel
    {
        /// <summary>
        /// Zenject factory: the point data is passed to Create, and DefinitionService is injected.
        /// </summary>
        public class Factory : PlaceholderFactory<DanceActionPointData, DanceActionPointModel>
        {
        }
        
        public readonly DanceActionPointData DanceActionPointData;
        public readonly DanceBattleActionDefinition DanceBattleActionDefinition;
        
        public event Action<DanceActionPointModel> InteractionActionPerformed = _ => {};

        public DanceActionPointModel(DefinitionService definitionService, DanceActionPointData danceActionPointData)
        {
            DanceActionPointData = danceActionPointData;
            DanceBattleActionDefinition = definitionService.GetDanceBattleActionDefinition(danceActionPointData.Id);
        }

        public bool InteractedAtLeastOnce { get; private set; }
        public bool Success { get; private set; }

        public void ApplyAction(string actionId)
        {
            // Only the first action counts; later calls return without changing Success or raising
            // the event.
            if (InteractedAtLeastOnce)
                return;
            
            InteractedAtLeastOnce = true;
            // Succeeds only when the performed action id equals the point's id.
            Success = actionId == DanceActionPointData.Id;
            
            InteractionActionPerformed.Invoke(this);
        }

        /// <summary>
        /// Unlike ApplyAction, this runs even after an interaction, setting Success to false and
        /// raising the event again.
        /// </summary>
        public void Fail()
        {
            InteractedAtLeastOnce = true;
            Success = false;
            
            InteractionActionPerformed.Invoke(this);
        }
    }
}
