/*
 * Three display states for a dance action point: default, succeeded and failed.
 */
namespace DanceBattle.TimeLine.Ui.DanceActionPointButton
{
    public enum DanceActionPointState
    {
        Default,
        Succeeded,
        Failed
    }
}
