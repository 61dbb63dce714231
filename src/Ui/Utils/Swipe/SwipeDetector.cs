/*
 * Turns one drag gesture into swipe callbacks by comparing the end pointer position with the start
 * position against a threshold on each axis.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ui.Utils.Swipe
{
	public class SwipeDetector : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public Action LeftSwipe = () => { };
		public Action RightSwipe = () => { };
		public Action UpSwipe = () => { };
		public Action DownSwipe = () => { };
		public float SwipeResistanceX = 100f;
		public float SwipeResistanceY = 100f;

		private Vector2 _position;

		public void OnBeginDrag(PointerEventData eventData)
		{
			_position = eventData.position;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			// The four checks are independent. A drag of (150, -120) with the default thresholds
			// of 100 fires both DownSwipe and RightSwipe.
			var direction = eventData.position - _position;

			if (direction.y > SwipeResistanceY) {
				UpSwipe();
			}

			if (direction.y < -SwipeResistanceY) {
				DownSwipe();
			}

			if (direction.x > SwipeResistanceX) {
				RightSwipe();
			}

			if (direction.x < -SwipeResistanceX) {
				LeftSwipe();
			}
		}

		/// <summary>
		/// Left empty on purpose: Unity only sends begin-drag and end-drag events to handlers that
		/// also implement IDragHandler.
		/// </summary>
		public void OnDrag(PointerEventData eventData)
		{
		}
	}
}
