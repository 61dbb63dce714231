/*
 * Renders one scroller row of collection cells from a bundle model, filling the cell slots in
 * order and hiding slots beyond the bundle's item count, so 4 slots with 1 item leave three
 * hidden; UnsetData clears every slot when the row is recycled.
 */
namespace Ui.CollectionsList
{
    using System.Collections.Generic;
    using EnhancedUI.EnhancedScroller;
    using UnityEngine;
    
    public class CollectionItemViewBundle : EnhancedScrollerCellView, ICollectionViewItem
    {
        [SerializeField] private CollectionItemView[] _cells;
        
        public void SetData(CollectionItemModel collectionItemModel)
        {
            List<CollectionItemViewData> items = (collectionItemModel as CollectionItemModelBundle).items;
            
            for (int i = 0; i < _cells.Length; i++)
            {
                _cells[i].SetData(i >= items.Count ? null : items[i]);
            }
        }

        public void UnsetData()
        {
            for (int i = 0; i < _cells.Length; i++)
            {
                _cells[i].UnsetData();
            }
        }
    }
}
