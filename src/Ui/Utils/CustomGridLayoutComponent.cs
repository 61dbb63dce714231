/*
 * Lays out child GameObjects on a grid with a fixed number of columns, and keeps attached and
 * active only the children whose rows fall inside a fractional start to end range of all rows.
 * AddChild only queues a child; Update moves queued children into the list, resizes the
 * RectTransform's height and reapplies the current range. SetActiveRange compares the new index
 * window with the one stored from its previous call, so it deactivates and detaches children that
 * left the window and positions and activates children that entered it. Clear destroys every child
 * and resets the window, and OnDestroy calls it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ui;


namespace Ui.Utils
{
    public sealed class CustomGridLayoutComponent : MonoBehaviour
    {
        [SerializeField]
        private float _cellWidth;

        [SerializeField]
        private float _cellHeight;

        [SerializeField]
        private float _horizontalGap;

        [SerializeField]
        private float _verticalGap;

        /// <summary>
        /// Keeping at least one column avoids a division by zero in RowCount and
        /// GetPositionForIndex.
        /// </summary>
        [SerializeField]
        [Range(1, 100)]
        private int _numColumns;

        private RectTransform _transform;
        /// <summary>
        /// The fractional range, between 0 and 1, that was last applied; Update reapplies it when
        /// new children arrive.
        /// </summary>
        private float _rangeStart;
        private float _rangeEnd;
        /// <summary>
        /// Child indices covered by the previous SetActiveRange, inclusive; they are compared with
        /// the new window to decide which children change.
        /// </summary>
        private int _firstIndex;
        private int _lastIndex;
        private List<GameObject> _children;
        private List<GameObject> _childrenToAdd;

        /// <summary>
        /// Counts a gap after every row, including the last. For example, 7 children in 3 columns
        /// make 3 rows, and with cellHeight 50 and verticalGap 10 the height is 180.
        /// </summary>
        public float Height
        {
            get { return RowCount * (_cellHeight + _verticalGap); }
        }

        public int RowCount
        {
            get
            {
                // Rounds up: 7 / 3 gives 2, and 2 * 3 < 7 raises it to 3.
                var count = _children.Count / _numColumns;
                if (count * _numColumns < _children.Count)
                {
                    ++count;
                }
                return count;
            }
        }

        public void AddChild(GameObject child)
        {
            // The child joins the layout only on the next Update.
            _childrenToAdd.Add(child);
        }

        public void SetActiveRange(float start, float end)
        {
            string msg;
            if (end < start)
            {
                msg = string.Format("start is less than end: {0} < {1}", start, end);
                throw new ArgumentException(msg);
            }

            if (start < 0.0f)
            {
                throw new ArgumentOutOfRangeException("start is less than zero");
            }

            if (end > 1.0f)
            {
                throw new ArgumentOutOfRangeException("start is greather than one");
            }

            _rangeStart = start;
            _rangeEnd = end;

            // For example, with 10 rows, 3 columns and a range of 0.2 to 0.5, the rows are 2 to 5,
            // so the indices are 6 to 17. A range end of 1.0 gives row 10, which is clamped to 9.
            var rowStart = (int)(RowCount * _rangeStart);
            var rowEnd = (int)(RowCount * _rangeEnd);

            if (rowEnd >= RowCount)
            {
                rowEnd = RowCount - 1;
            }

            var first = GetIndexForCoords(0, rowStart);
            var last = GetIndexForCoords(_numColumns - 1, rowEnd);

            // The last row may be partly filled, so the end is clamped to the final child.
            if (last >= _children.Count)
            {
                last = _children.Count - 1;
            }

            // With no children, last would be -1; it is raised to 0, and the loop below then stops
            // at once because 0 is not below Count.
            if (last < 0)
            {
                last = 0;
            }

            // Walks the union of the old and new windows, so children that dropped out are reached
            // as well as those that came in.
            var indexStart = Math.Min(_firstIndex, first);
            var indexEnd = Math.Max(_lastIndex, last);
            for (var i = indexStart; i <= indexEnd; ++i)
            {
                if (i >= _children.Count)
                {
                    break;
                }

                var child = _children[i];
                if (i < first || i > last)
                {
                    child.SetActive(false);
                    // Detaching moves the child to the scene root, so it no longer sits under the
                    // grid's RectTransform.
                    child.transform.SetParent(null);
                }

                if (i >= first && i <= last)
                {
                    // Only children that were outside the old window are placed. A one-index old
                    // window, such as the 0 to 0 start state, counts as unplaced, so all of its
                    // children are positioned again.
                    if (i < _firstIndex || i > _lastIndex || _firstIndex == _lastIndex)
                    {
                        var rect = (RectTransform)child.transform;
                        rect.SetParent(_transform);
                        rect.anchoredPosition = GetPositionForIndex(i);
                        child.SetActive(true);
                    }
                }
            }

            _firstIndex = first;
            _lastIndex = last;
        }

        public void Clear()
        {
            foreach (var child in _children)
            {
                // Destroy takes effect at the end of the frame, but the list is emptied right
                // away.
                GameObject.Destroy(child);
            }
            _children.Clear();
            _childrenToAdd.Clear();

            _firstIndex = 0;
            _lastIndex = 0;
            // Resets the range to the full 0 to 1. With the list empty, this only sets both
            // indices back to 0.
            SetActiveRange(0.0f, 1.0f);
        }

        private void Awake()
        {
            _transform = (RectTransform)gameObject.transform;
            _children = new List<GameObject>();
            _childrenToAdd = new List<GameObject>();
            _rangeStart = 0.0f;
            _rangeEnd = 1.0f;
            _firstIndex = 0;
            _lastIndex = 0;
        }

        private void Update()
        {
            if (_childrenToAdd.Count == 0)
            {
                return;
            }

            foreach (var child in _childrenToAdd)
            {
                _children.Add(child);
            }
            _childrenToAdd.Clear();

            // Grows the container so its height fits every row, including rows that are currently
            // inactive.
            _transform.sizeDelta = new Vector2(_transform.sizeDelta.x, Height);
            SetActiveRange(_rangeStart, _rangeEnd);
        }

        /// <summary>
        /// Anchored offset from the top-left, with rows going down. For example, index 7 in 3
        /// columns is row 2, column 1, so x = cellWidth + horizontalGap and y = -2 * (cellHeight +
        /// verticalGap).
        /// </summary>
        private Vector3 GetPositionForIndex(int index)
        {
            var row = index / _numColumns;
            var column = index - row * _numColumns;
            var x = column * (_cellWidth + _horizontalGap);
            var y = -row * (_cellHeight + _verticalGap);

            return new Vector3(x, y, 0.0f);
        }

        private int GetIndexForCoords(int column, int row)
        {
            // Row-major: index = column + row * columns.
            return column + row * _numColumns;
        }

        private void OnDestroy()
        {
            // Destroys every child as well, including children that are detached because they fall
            // outside the range.
            Clear();
        }
    }
}
