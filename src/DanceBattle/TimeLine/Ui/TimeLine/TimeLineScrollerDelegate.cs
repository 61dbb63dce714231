/*
 * Drives the main timeline scroller. It tells EnhancedScroller how many cells there are and how
 * wide each is, and picks a point or gap prefab by view model type. It binds or unbinds view
 * models as cells appear and disappear. Init must run before the scroller asks for cells, because
 * every callback reads the stored list.
 */
using System.Collections.Generic;
using DanceBattle.TimeLine.Ui.DanceActionPointButton;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

namespace DanceBattle.TimeLine.Ui.TimeLine
{
    public class TimeLineScrollerDelegate : MonoBehaviour, IEnhancedScrollerDelegate
    {
        public EnhancedScroller Scroller;
        public EnhancedScrollerCellView DanceActionPointButtonViewPrefab;
        public EnhancedScrollerCellView EmptyPointButtonViewPrefab;

        private List<ATimeLineItemViewModel> _data = default;
            
        
        public void Init(List <ATimeLineItemViewModel> data)
        {
            Scroller.Delegate = this;
            _data = data;
            
            Scroller.cellViewVisibilityChanged += OnVisibilityChanged;
            // Init reloads at once, so cells are created and bound as soon as data arrives.
            Scroller.ReloadData();
        }
        
        public void ReloadData(List <ATimeLineItemViewModel> data)
        {
            _data = data;
            Scroller.ReloadData();
        }
        
        private void OnVisibilityChanged(EnhancedScrollerCellView cellview)
        {
            // Each cell prefab must implement ITimeLineViewItem, or the cast throws. Active cells
            // get the view model at their data index, and inactive ones release it.
            if (cellview.active)
            {
                ((ITimeLineViewItem)cellview).SetData(_data[cellview.dataIndex]);
            }
            else
            {
                ((ITimeLineViewItem)cellview).UnsetData();
            }
        }
        
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            if (_data == null)
            {
                return 0;
            }
            // The count is already an integer, so rounding up returns _data.Count unchanged.
            return Mathf.CeilToInt(_data.Count);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return _data[dataIndex].Width;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            ITimeLineViewItem cellView = null;
            
            // The prefab is chosen by the runtime type of the view model. A type that matches
            // neither check yields null.
            if (_data[dataIndex] is DanceActionPointViewModel)
            {
                cellView = scroller.GetCellView(DanceActionPointButtonViewPrefab) as DanceActionPointView;
            }

            if (_data[dataIndex] is EmptySpaceViewModel)
            {
                cellView = scroller.GetCellView(EmptyPointButtonViewPrefab) as EmptySpaceView;
            }

            return (EnhancedScrollerCellView) cellView;
        }
    }
}
