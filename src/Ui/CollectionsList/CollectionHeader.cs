/*
 * Scroller cell that shows a CollectionItemModelHeader's text and redraws it whenever that text
 * changes. UnsetData must be called before the cell is rebound, or the old header keeps its
 * handler.
 */
namespace Ui.CollectionsList
{
    using EnhancedUI.EnhancedScroller;
    using TMPro;
    using UnityEngine;

    public class CollectionHeader : EnhancedScrollerCellView, ICollectionViewItem
    {
        private CollectionItemModelHeader _collectionItemModelHeader;

        [SerializeField] private TextMeshProUGUI _header;

        public void SetData(CollectionItemModel collectionItemModel)
        {
            // Any model that is not a CollectionItemModelHeader throws InvalidCastException here.
            _collectionItemModelHeader = (CollectionItemModelHeader) collectionItemModel;

            _collectionItemModelHeader.Header.Changed += HeaderOnChanged;
            HeaderOnChanged(_collectionItemModelHeader.Header.Value);
        }

        private void HeaderOnChanged(string header)
        {
            _header.text = _collectionItemModelHeader.Header.Value;
        }

        public void UnsetData()
        {
            _collectionItemModelHeader.Header.Changed -= HeaderOnChanged;
        }
    }
}
