/*
 * A tutorial effect that blocks the round scheduler from starting a round. The same Lock instance
 * is used to unblock it on destroy.
 */
using DanceBattle.RoundScheduler;
using Utils.Locker;
using Zenject;

namespace Services.Tutorial.Dances
{
	public class DanceBlockRoundStartEffect : AEffect
	{
		[Inject] private RoundScheduler _roundScheduler;
		private Lock _lock = new Lock();
		
		protected override void OnEffect()
		{
			_roundScheduler.BlockStart(_lock);
		}

		protected override void OnDestroy()
		{
			_roundScheduler.UnblockStart(_lock);
		}
	}
}
