// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller; src/EnhancedUI holds its delegates and
// IEnhancedScrollerDelegate), written from the game's calls: it asks its delegate for the cell
// count, sizes and views, shows the cells that fit its viewport at the scroll position, recycles the
// cell views that leave it, and tells the game as cells become visible or hidden.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier = "";
        [NonSerialized] public int cellIndex;
        [NonSerialized] public int dataIndex;
        [NonSerialized] public bool active;

    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum { Vertical, Horizontal }
        public enum TweenType { immediate, linear }
        public enum LoopJumpDirectionEnum { Closest, Up, Down }

        public ScrollDirectionEnum scrollDirection;
        public float spacing;
        public CellViewVisibilityChangedDelegate cellViewVisibilityChanged;
        public CellViewWillRecycleDelegate cellViewWillRecycle;
        public ScrollerScrolledDelegate scrollerScrolled;

        private readonly List<EnhancedScrollerCellView> _active = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> _recycled = new List<EnhancedScrollerCellView>();
        private readonly List<float> _offsets = new List<float>();
        private IEnhancedScrollerDelegate _delegate;
        private float _scrollPosition;

        public IEnhancedScrollerDelegate Delegate
        {
            get => _delegate;
            set => _delegate = value;
        }

        private float ViewportSize
        {
            get
            {
                var size = ((RectTransform)transform).rect.size;
                return scrollDirection == ScrollDirectionEnum.Vertical ? size.y : size.x;
            }
        }

        private float ContentSize => _offsets.Count == 0 ? 0f : _offsets.Last() + Size(_offsets.Count - 1);

        public float ScrollPosition
        {
            get => _scrollPosition;
            set
            {
                _scrollPosition = Mathf.Clamp(value, 0f, Math.Max(0f, ContentSize - ViewportSize));
                Refresh();
                // The Vector2 is always zero in this stub, whereas EnhancedScroller passes on the
                // value that its ScrollRect reported.
                scrollerScrolled?.Invoke(this, Vector2.zero, _scrollPosition);
            }
        }

        private float Size(int dataIndex) => _delegate.GetCellViewSize(this, dataIndex);

        /// <summary>Asks the delegate again for every cell and shows those at the scroll position (a factor of the content).</summary>
        public void ReloadData(float scrollPositionFactor = 0f)
        {
            foreach (var cell in _active.ToList()) Recycle(cell);
            _offsets.Clear();
            if (_delegate == null) return;
            var count = _delegate.GetNumberOfCells(this);
            var offset = 0f;
            for (var i = 0; i < count; i++)
            {
                _offsets.Add(offset);
                offset += Size(i) + spacing;
            }
            ScrollPosition = scrollPositionFactor * Math.Max(0f, ContentSize - ViewportSize);
        }

        /// <summary>A recycled view made from the same prefab, or a new copy of it.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            var cell = _recycled.FirstOrDefault(c => c.cellIdentifier == cellPrefab.cellIdentifier && c.name == cellPrefab.name);
            if (cell != null)
            {
                _recycled.Remove(cell);
                cell.gameObject.SetActive(true);
                return cell;
            }
            cell = Instantiate(cellPrefab, transform, false);
            cell.name = cellPrefab.name;
            return cell;
        }

        /// <summary>
        /// This stub ignores useSpacing, tweenType, tweenTime and loopJumpDirection: it always
        /// moves at once and calls jumpComplete straight away, even for an index out of range.
        /// EnhancedScroller can tween the jump and calls jumpComplete when the tween ends.
        /// </summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0f, Action jumpComplete = null, LoopJumpDirectionEnum loopJumpDirection = LoopJumpDirectionEnum.Closest)
        {
            if (dataIndex >= 0 && dataIndex < _offsets.Count)
            {
                ScrollPosition = _offsets[dataIndex] - scrollerOffset * ViewportSize + cellOffset * Size(dataIndex);
            }
            jumpComplete?.Invoke();
        }

        private void Refresh()
        {
            if (_delegate == null) return;
            var start = _scrollPosition;
            var end = _scrollPosition + ViewportSize;
            var visible = Enumerable.Range(0, _offsets.Count).Where(i => _offsets[i] < end && _offsets[i] + Size(i) > start).ToList();
            foreach (var cell in _active.Where(c => !visible.Contains(c.dataIndex)).ToList()) Recycle(cell);
            foreach (var index in visible.Where(i => _active.All(c => c.dataIndex != i)))
            {
                var cell = _delegate.GetCellView(this, index, index);
                cell.dataIndex = index;
                // Looping is not imitated, so cellIndex always equals dataIndex here; in a looping
                // EnhancedScroller the two differ.
                cell.cellIndex = index;
                cell.active = true;
                cell.transform.SetParent(transform, false);
                var position = _offsets[index] - _scrollPosition;
                ((RectTransform)cell.transform).anchoredPosition = scrollDirection == ScrollDirectionEnum.Vertical ? new Vector2(0f, -position) : new Vector2(position, 0f);
                _active.Add(cell);
                cellViewVisibilityChanged?.Invoke(cell);
            }
        }

        private void Recycle(EnhancedScrollerCellView cell)
        {
            cellViewWillRecycle?.Invoke(cell);
            _active.Remove(cell);
            cell.active = false;
            cellViewVisibilityChanged?.Invoke(cell);
            cell.gameObject.SetActive(false);
            _recycled.Add(cell);
        }
    }
}
