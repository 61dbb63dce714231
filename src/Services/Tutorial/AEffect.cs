/*
 * Base class for tutorial effects that are read from JSON. Apply runs OnEffect at once, or after
 * the "delay" value through a DelayedCallback, and Destroy undoes it.
 */
using Newtonsoft.Json;
using Utils;

namespace Services.Tutorial
{
	public abstract class AEffect
	{
		[JsonProperty("delay")] private int _delay;

		private DelayedCallback _delayedCallback;

		protected abstract void OnEffect();
		
		protected abstract void OnDestroy();

		public void Apply()
		{
			if (_delay != 0)
			{
				_delayedCallback = new DelayedCallback();
				_delayedCallback.Start(OnEffect, _delay);
			}
			else
				OnEffect();
		}

		public void Destroy()
		{
			// When a delayed callback has started, OnEffect is treated as done and gets undone.
			// Otherwise the pending callback is only stopped, and OnDestroy is not called.
			if (_delayedCallback != null)
			{
				if (_delayedCallback.Started)
					OnDestroy();
				else 
					_delayedCallback.Stop();
			}
			else
				OnDestroy();
		}
	}
}
