/*
 * Marks a gap between dance action points; it adds no members.
 */
namespace DanceBattle.TimeLine.Ui.DanceActionPointButton
{
    public class EmptySpaceViewModel : ATimeLineItemViewModel
    {
        
    }
}
