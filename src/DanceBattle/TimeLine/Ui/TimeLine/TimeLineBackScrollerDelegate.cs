/*
 * Feeds the background strip of the timeline to an EnhancedScroller. Each cell is one fixed-size
 * segment whose width comes from its view model. Every cell reuses the same prefab and receives no
 * data.
 */
using System.Collections.Generic;
using DanceBattle.TimeLine.Ui.DanceActionPointButton;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

namespace DanceBattle.TimeLine.Ui.TimeLine
{
    public class TimeLineBackScrollerDelegate : MonoBehaviour, IEnhancedScrollerDelegate
    {
        public EnhancedScroller Scroller;
        public EnhancedScrollerCellView DanceActionPointSecondView;

        private List<ATimeLineItemViewModel> _data = default;
            
        
        public void Init(List <ATimeLineItemViewModel> data)
        {
            // Init sets the delegate and data but does not reload. Callers follow it with
            // ReloadData, as TimeLineView does.
            Scroller.Delegate = this;
            _data = data;
            Scroller.cellViewVisibilityChanged += OnVisibilityChanged;
        }
        
        public void ReloadData(List <ATimeLineItemViewModel> data)
        {
            _data = data;
            Scroller.ReloadData();
        }
        
        private void OnVisibilityChanged(EnhancedScrollerCellView cellview)
        {
        }
        
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            if (_data == null)
            {
                // Before any data is set, the scroller sees zero cells rather than a null
                // reference.
                return 0;
            }
            return _data.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // dataIndex must be within the current list, or the indexer throws.
            return _data[dataIndex].Width;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The same prefab is used for every index, and nothing is bound to the returned view.
            EnhancedScrollerCellView cellView = scroller.GetCellView(DanceActionPointSecondView);
            return cellView;
        }
    }
}
