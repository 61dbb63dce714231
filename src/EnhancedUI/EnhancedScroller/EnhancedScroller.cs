/*
 * Declares the callback signatures for scroll position, scrolling-state and tweening-state
 * changes, and the delegate interface that a scroller queries for its cells.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
	public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPosition);
	public delegate void ScrollerScrollingChangedDelegate(EnhancedScroller scroller, bool scrolling);
	public delegate void ScrollerTweeningChangedDelegate(EnhancedScroller scroller, bool tweening);

	/// <summary>
	/// A scroller asks this for the cell count, the size of each cell by data index, and the view
	/// for a given data and cell index.
	/// </summary>
	public interface IEnhancedScrollerDelegate
	{
		int GetNumberOfCells(EnhancedScroller scroller);
		float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
		EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
	}
}
