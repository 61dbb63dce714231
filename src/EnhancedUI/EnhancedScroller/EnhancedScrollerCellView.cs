/*
 * Delegate signatures for a cell view whose visibility has changed and for a cell view that is
 * about to be recycled.
 */
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
	public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);

	public delegate void CellViewWillRecycleDelegate(EnhancedScrollerCellView cellView);
}
