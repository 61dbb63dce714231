/*
 * A tutorial condition that starts false and turns true once FinishViewShownSignal fires. It stays
 * true after that.
 */
using DanceBattle.RoundResults;
using DanceBattle.Signals;
using UnityEngine;
using Utils;
using Zenject;

namespace Services.Tutorial
{
	public class FinishViewShowTrigger : ATutorialCondition
	{
		[Inject] private FinishViewShownSignal _viewShownSignal;
		[Inject] private DefaultMonoBehaviour _defaultMonoBehaviour;
		[Inject] private RoundResultsDataStorage _roundResultsDataStorage;

		public override void Dispose()
		{
			_viewShownSignal.Unlisten(OnBattleFinished);
		}

		public override void Initialize()
		{
			Available = new ObservedValue<bool>(false);
			_viewShownSignal.Listen(OnBattleFinished);
		}

		/// <summary>
		/// Nothing here sets the value back to false, so one showing is enough.
		/// </summary>
		private void OnBattleFinished()
		{
			Available.Value = true;
		}
	}
}
