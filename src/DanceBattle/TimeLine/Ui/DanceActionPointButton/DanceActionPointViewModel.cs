/*
 * Adapts a DanceActionPointModel and the debug-HUD signal into observable values for the point's
 * cell view. The model's interaction event sets DanceActionPointState to Succeeded or Failed, and
 * the signal's value is copied into ShowDebugHud. The other properties read straight from the
 * model's data and action definition.
 */
using DanceBattle.Signals;
using DanceBattle.TimeLine.DataModel;
using UnityEngine;
using Utils;

namespace DanceBattle.TimeLine.Ui.DanceActionPointButton
{
    public class DanceActionPointViewModel : ATimeLineItemViewModel
    {
        private DanceActionPointModel _danceActionPointModel;
        private ShowDebugHUDSignal _showDebugHudSignal;
        
        public ObservedValue<bool> ShowDebugHud = new ObservedValue<bool>(false);
        /// <summary>
        /// The enum is reached through its namespace because this field's name hides the type.
        /// </summary>
        public ObservedValue<DanceActionPointState> DanceActionPointState = new ObservedValue<DanceActionPointState>(Ui.DanceActionPointButton.DanceActionPointState.Default);
        
        public DanceActionPointViewModel(DanceActionPointModel danceActionPointModel, ShowDebugHUDSignal showDebugHudSignal)
        {
            _danceActionPointModel = danceActionPointModel;
            _showDebugHudSignal = showDebugHudSignal;

            _danceActionPointModel.InteractionActionPerformed += DanceActionPointModelOnInteractionActionPerformed;
            _showDebugHudSignal.Listen(ShowDebugHudSignalHandler);
        }

        /// <summary>
        /// Drops the last four characters of the icon name, so "jump.png" gives "jump". An icon
        /// name shorter than four characters throws.
        /// </summary>
        public string SpriteName =>
            _danceActionPointModel.DanceBattleActionDefinition.Icon.Substring(0,
                _danceActionPointModel.DanceBattleActionDefinition.Icon.Length - 4);

        public Color Color => _danceActionPointModel.DanceBattleActionDefinition.Color.FromHex();
        public string Id => _danceActionPointModel.DanceActionPointData.Id;
        public int Time => _danceActionPointModel.DanceActionPointData.Time;

        private void DanceActionPointModelOnInteractionActionPerformed(DanceActionPointModel danceActionPointModel)
        {
            DanceActionPointState danceActionPointState;
            // Reflects Success as it stands after the interaction, so a later Fail call changes
            // the state to Failed.
            if (danceActionPointModel.Success)
            {
                danceActionPointState = Ui.DanceActionPointButton.DanceActionPointState.Succeeded;
            }
            else
            {
                danceActionPointState = Ui.DanceActionPointButton.DanceActionPointState.Failed;
            }

            DanceActionPointState.Value = danceActionPointState;
        }
        
        private void ShowDebugHudSignalHandler(bool showDebugHud)
        {
            ShowDebugHud.Value = showDebugHud;
        }
    }
}
