/*
 * Base view model for timeline items, holding a settable width.
 */
namespace DanceBattle.TimeLine.Ui.DanceActionPointButton
{
    public class ATimeLineItemViewModel
    {
        public float Width { get; set; }
    }
}
