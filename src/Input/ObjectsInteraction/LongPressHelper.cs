/*
 * Raises a long-press on its target once a started press has lasted at least the threshold time.
 * The owner must call Update every frame. Each Start arms one trigger, and Cancel disarms it
 * before it fires.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Input.ObjectsInteraction
{
	public class LongPressHelper
	{
		private readonly ILongPressHandler _target;
		private readonly float _threshold;

		private PointerEventData _eventData;
		private bool _isTriggered;
		private float _startTime;

		public LongPressHelper(ILongPressHandler target, float threshold)
		{
			_threshold = threshold;
			_target = target;
		}

		public void Start(PointerEventData eventData)
		{
			_eventData = eventData;
			_isTriggered = false;
			_startTime = Time.time;
		}

		public void Cancel()
		{
			_eventData = null;
		}
		
		public void Update()
		{
			// Once triggered, nothing more fires until Start is called again.
			if (_eventData == null || _isTriggered)
				return;

			if (Time.time - _startTime < _threshold)
				return;

			_isTriggered = true;
			_target.OnLongPress(_eventData);
		}
	}
}
