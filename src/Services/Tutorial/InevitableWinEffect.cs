/*
 * A tutorial effect that makes the player win the last dance action. When the round's StartSignal
 * fires, it schedules turning off the swipe input agent just before that action. A little after
 * the action, it fires InputSignal with that action's id and turns the agent back on. OnEffect
 * must run before StartSignal fires, because it works out the times and starts listening.
 */
using System.Linq;
using DanceBattle.Dancers;
using DanceBattle.Signals;
using ModestTree;
using Newtonsoft.Json;
using UnityEngine;
using Utils;
using Zenject;

namespace Services.Tutorial
{
	public class InevitableWinEffect : AEffect
	{
		[JsonProperty("delta_delimiter")]
		private float _deltaDelimiter;
		
		private float _fackeActionTime;
		private float _blockInputTime;

		private DanceBattle.TimeLine.DataModel.DanceActionPointModel _point;
		private NewInputAgent _swipeInputAgent;

		private PlayerDancer _playerDancer;
		private InputSignal _inputSignal;
		private StartSignal _startSignal;
		private DefaultMonoBehaviour _defaultMonoBehaviour;

		[Inject]
		private void OnInject(PlayerDancer playerDancer, InputSignal inputSignal, StartSignal startSignal, DefaultMonoBehaviour defaultMonoBehaviour)
		{
			_playerDancer = playerDancer;
			_inputSignal = inputSignal;
			_startSignal = startSignal;
			_defaultMonoBehaviour = defaultMonoBehaviour;

			// The input agent is looked up once, at injection time, so it must already be in the
			// scene then.
			_swipeInputAgent = Object.FindObjectOfType<NewInputAgent>();
		}
		
		protected override void OnEffect()
		{
			// Last throws if the timeline has no points.
			_point = _playerDancer.TimeLineModel.Points.Last();

			float actionTime = _playerDancer.IntervalCalculator.GetStartTime(_point.DanceActionPointData.Time);
			_blockInputTime = actionTime - 10f;
			// For example, actionTime = 5000, Delta = 200 and a delimiter of 4 give a block time
			// of 4990 and a fake action time of 5000 + 50 + 1 = 5051.
			_fackeActionTime = actionTime + _playerDancer.TimeLineModel.Delta / _deltaDelimiter + 1f;

			_startSignal.Listen(ScheduleFantomAction);
			_startSignal.Listen(ScheduleInputBlock);
		}

		/// <summary>
		/// Only stops listening for StartSignal. Callbacks that were already scheduled still run.
		/// </summary>
		protected override void OnDestroy()
		{
			_startSignal.Unlisten(ScheduleFantomAction);
			_startSignal.Unlisten(ScheduleInputBlock);
		}

		private void ScheduleInputBlock()
		{
			// The stored times are divided by 1000 before scheduling, so 4990 becomes 4.99.
			_defaultMonoBehaviour.StartExecuteAfterTime(_blockInputTime / 1000f, () => { _swipeInputAgent.gameObject.SetActive(false); });
		}

		private void ScheduleFantomAction()
		{
			_defaultMonoBehaviour.StartExecuteAfterTime(_fackeActionTime / 1000f, () =>
			{
				_inputSignal.Fire(_point.DanceBattleActionDefinition.Id, 0);
				_swipeInputAgent.gameObject.SetActive(true);
			});
		}
	}
}
