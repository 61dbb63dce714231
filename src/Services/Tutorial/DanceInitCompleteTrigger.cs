/*
 * A tutorial condition that starts false and turns true for good once InitReadySignal fires.
 * Disposing stops listening.
 */
using DanceBattle.Signals;
using Utils;
using Zenject;

namespace Services.Tutorial
{
	public class DanceInitCompleteTrigger : ATutorialCondition
	{
		[Inject] private InitReadySignal _initReadySignal;

		public override void Dispose()
		{
			_initReadySignal.Unlisten(OnDanceInitComplete);
		}

		public override void Initialize()
		{
			Available = new ObservedValue<bool>(false);
			_initReadySignal.Listen(OnDanceInitComplete);
		}

		private void OnDanceInitComplete()
		{
			Available.Value = true;
		}
	}
}
