/*
 * Feeds a list of header and bundle models to an EnhancedScroller: it reports the row count and
 * row heights, picks a prefab by model type, and binds or unbinds row views as the scroller shows
 * or hides them.
 */
namespace Ui.CollectionsList
{
    using System.Collections.Generic;
    using EnhancedUI.EnhancedScroller;
    using UnityEngine;

    public class CollectionsScrollerDelegate : MonoBehaviour, IEnhancedScrollerDelegate
    {
        public EnhancedScroller scroller;
        public EnhancedScrollerCellView cellViewHeaderPrefab;
        public EnhancedScrollerCellView cellViewCellsPrefab;
        private List<CollectionItemModel> _data;

        /// <summary>
        /// Must run before ReloadData: it makes this object the scroller's delegate and subscribes
        /// to visibility changes once.
        /// </summary>
        public void Init(List<CollectionItemModel> data)
        {
            scroller.Delegate = this;

            _data = data;
            scroller.cellViewVisibilityChanged += OnVisibilityChanged;
            scroller.ReloadData();
        }

        public void ReloadData(List<CollectionItemModel> data)
        {
            _data = data;
            scroller.ReloadData();
        }

        /// <summary>
        /// A shown row is bound to the model at its data index; a hidden row drops its bindings so
        /// a recycled view carries nothing over.
        /// </summary>
        private void OnVisibilityChanged(EnhancedScrollerCellView cellview)
        {
            if (cellview.active)
            {
                (cellview as ICollectionViewItem).SetData(_data[cellview.dataIndex]);
            }
            else
            {
                (cellview as ICollectionViewItem).UnsetData();
            }
        }

        public int GetNumberOfCells (EnhancedScroller scroller)
        {
            return Mathf.CeilToInt(_data.Count);
        }
        
        /// <summary>
        /// Header rows are 30 units tall and bundle rows 300.
        /// </summary>
        public float GetCellViewSize (EnhancedScroller scroller, int dataIndex)
        {
            if (_data[dataIndex] is CollectionItemModelHeader)
                return 30.0f;
            return 300.0f;
        }
        
        public EnhancedScrollerCellView GetCellView (EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            ICollectionViewItem scrollerItemView = null;
            if (_data[dataIndex] is CollectionItemModelHeader)
            {
                scrollerItemView = scroller.GetCellView(cellViewHeaderPrefab) as CollectionHeader;
            }

            if (_data[dataIndex] is CollectionItemModelBundle)
            {
                scrollerItemView = scroller.GetCellView(cellViewCellsPrefab) as CollectionItemViewBundle;
            }

            return scrollerItemView as EnhancedScrollerCellView;
        }
    }
}
