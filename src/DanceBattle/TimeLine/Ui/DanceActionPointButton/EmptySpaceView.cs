/*
 * Shows an empty gap cell in the timeline scroller. The scroller delegate binds it through SetData
 * when the cell becomes visible and unbinds it through UnsetData when it is hidden. Its subscribe
 * hooks hold no work yet.
 */
using DanceBattle.TimeLine.Ui.TimeLine;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

namespace DanceBattle.TimeLine.Ui.DanceActionPointButton
{
    public class EmptySpaceView : EnhancedScrollerCellView, ITimeLineViewItem
    {
        public EmptySpaceViewModel EmptySpaceViewModel { get; private set; }
        
        public void SetData(ATimeLineItemViewModel aTimeLineItemViewModel)
        {
            // The cast throws InvalidCastException if the scroller passes any other view model
            // type.
            EmptySpaceViewModel = (EmptySpaceViewModel) aTimeLineItemViewModel;
            Subscribe();
        }


        public void UnsetData()
        {
            Unsubscribe();
        }
        
        private void OnDestroy()
        {
            Unsubscribe();
        }

        private void Subscribe()
        {
            
        }

        private void Unsubscribe()
        {
            
        }
    }
}
