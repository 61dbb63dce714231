/*
 * A tutorial condition that is true if the player has already come back from a dance battle, and
 * turns true later when a dance result is set.
 */
using DanceBattle.Services;
using Utils;
using Zenject;

namespace Services.Tutorial
{
	public class HaveDancedAtLeastOnceForThisSession : ATutorialCondition
	{
		[Inject] private DanceBattleResultData _danceBattleResultData;
		
		public override void Initialize()
		{
			// The starting value is read once here. Later it only changes through the
			// DanceResultSet event.
			Available = new ObservedValue<bool>(_danceBattleResultData.ReturnedFromDanceBattle);
			_danceBattleResultData.DanceResultSet += DanceBattleResultDataOnDanceResultSet;
		}

		public override void Dispose()
		{
			_danceBattleResultData.DanceResultSet -= DanceBattleResultDataOnDanceResultSet;
		}
		
		private void DanceBattleResultDataOnDanceResultSet()
		{
			Available.Value = true;
		}
	}
}
