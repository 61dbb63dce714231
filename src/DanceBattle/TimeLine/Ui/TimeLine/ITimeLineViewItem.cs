/*
 * Binds a timeline view item to a view model with SetData and releases it again with UnsetData.
 */
using DanceBattle.TimeLine.Ui.DanceActionPointButton;

namespace DanceBattle.TimeLine.Ui.TimeLine
{
    public interface ITimeLineViewItem
    {
        void SetData(ATimeLineItemViewModel data);
        void UnsetData();
    }
}
