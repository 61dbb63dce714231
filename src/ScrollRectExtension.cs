/*
 * A coroutine that waits until the frame ends, then resets the content position to zero if the
 * content is narrower than the viewport.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class ScrollRectExtension
{
	public static IEnumerator NormalizeContentPosition( this ScrollRect scrollRect )
	{
		yield return new WaitForEndOfFrame();
		if ( scrollRect.content.GetWidth() < scrollRect.viewport.GetWidth() )
		{
			scrollRect.content.anchoredPosition = Vector3.zero;
		}
	}
}
