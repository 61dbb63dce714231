/*
 * Turns each hit or miss reported by the dance machine into changes to the score and the combo
 * multiplier in the shared ScoreDataModel. A hit adds points scaled by the current, charisma,
 * complexity and timing multipliers, then raises the multiplier, capped at the last tier's Limit.
 * A miss lowers the multiplier by its tier's Decrease, but not below the previous tier's Limit. A
 * first miss that sits exactly on a tier Limit costs nothing. After either case, the tier's lower
 * border is updated and TestEvent is raised. Initialize subscribes and Dispose unsubscribes.
 */
using System;
using System.Linq;
using DanceBattle.DanceMachine;
using UnityEngine;
using Zenject;

namespace DanceBattle.Score
{
    public class ScoreCalculator : IInitializable, IDisposable
    {
        private readonly ScoreDataModel _scoreDataModel;
        private readonly IDanceMachine _danceMachine;
        private readonly IntervalCalculator _intervalCalculator;
        private readonly global::Services.Definitions.DefinitionService _definitionService;
        
        /// <summary>
        /// True when the previous point was a miss. It lets consecutive misses at a tier Limit
        /// lower the multiplier.
        /// </summary>
        private bool _failed;
        
        public ScoreCalculator(ScoreDataModel scoreDataModel, IDanceMachine danceMachine, IntervalCalculator intervalCalculator, global::Services.Definitions.DefinitionService definitionService)
        {
            _scoreDataModel = scoreDataModel;
            _danceMachine = danceMachine;
            _intervalCalculator = intervalCalculator;
            _definitionService = definitionService;
        }
        /// <summary>
        /// Raised after each hit or miss is scored, with the score as it stands then; the dance
        /// test's logger records it.
        /// </summary>
        public event Action<DanceBattle.Test.TestDanceLogger.TestData> TestEvent = _ => { };

        public void Initialize()
        {
            _danceMachine.PointHitEvent += DanceMachineOnPointHitEvent;
        }


        public void Dispose()
        {
            _danceMachine.PointHitEvent -= DanceMachineOnPointHitEvent;
        }

        private void DanceMachineOnPointHitEvent(PointHitData pointHitData)
        {
            var currentMulti = _scoreDataModel.CurrentMulti.Value;
            if (pointHitData.DanceActionPointModel.Success)
            {
                // Scored with the multiplier from before this hit's increase. For example, 10
                // points × 3 × 1.5 charisma × 1 complexity × 0.9 timing is 40.5, which is floored
                // to 40.
                _scoreDataModel.Score.Value +=
                    Mathf.FloorToInt(pointHitData.DanceActionPointModel.DanceBattleActionDefinition.Points *
                                     currentMulti *
                                     _scoreDataModel.CharismaMulti * 
                                     _scoreDataModel.ComplexityMulti.Value *
                                     pointHitData.IntervalData.Multiplyer);

                currentMulti += (int) pointHitData.DanceActionPointModel.DanceBattleActionDefinition.Multiplier;

                // Caps at the Limit of the last entry in Multi.
                if (currentMulti > _definitionService.Multi.Last().Limit)
                {
                    currentMulti = _definitionService.Multi.Last().Limit;
                }

                _failed = false;
            }
            else
            {
                var t = 0;

                // Finds the first tier whose Limit is at least currentMulti. For example, with
                // Limits 5, 10 and 20, a multiplier of 7 gives t = 1.
                for (; t < _definitionService.Multi[t].Limit; ++t)
                {
                    if (_definitionService.Multi[t].Limit >= currentMulti) break;
                }

                // Continuing that example, 7 is not equal to 10, so 7 minus a Decrease of 4 gives
                // 3, which is raised to the previous Limit of 5. A multiplier of exactly 10 after
                // a hit is left unchanged; a second miss in a row then lowers it.
                if (currentMulti != _definitionService.Multi[t].Limit || _failed)
                {
                    currentMulti -= _definitionService.Multi[t].Decrease;
                    if (t != 0 && currentMulti < _definitionService.Multi[t - 1].Limit)
                        currentMulti = _definitionService.Multi[t - 1].Limit;
                }

                _failed = true;
            }

            // Written on every point, even when the value did not change.
            _scoreDataModel.SetMulti(currentMulti);

            // Takes the largest Limit that does not exceed the new multiplier.
            var currentMultiplayerLowerBorder = GetCurrentMultiplayerLowerBorderForMultiplier(currentMulti);
            // Only written when the border differs, so it changes only when the multiplier crosses
            // into another tier.
            if (currentMultiplayerLowerBorder != _scoreDataModel.CurrentMultiplayerLowerBorder.Value)
            {
                _scoreDataModel.SetCurrentMultiplayerLowerBorder(currentMultiplayerLowerBorder);
            }

            TestEvent(new DanceBattle.Test.TestDanceLogger.TestData(pointHitData, _scoreDataModel, _intervalCalculator));
        }

        /// <summary>
        /// Walks Multi in order and stops at the first Limit above the multiplier. It returns 0
        /// when the multiplier is below the first Limit. For example, with Limits 5, 10 and 20, a
        /// multiplier of 12 gives 10 and a multiplier of 3 gives 0.
        /// </summary>
        private int GetCurrentMultiplayerLowerBorderForMultiplier(int currentMulticator)
        {
            var currentMultiplayerLowerBorder = 0;
            foreach (var multiplierDefinition in _definitionService.Multi)
            {
                if (multiplierDefinition.Limit <= currentMulticator)
                {
                    currentMultiplayerLowerBorder = multiplierDefinition.Limit;
                }
                else
                {
                    break;
                }
            }
            return currentMultiplayerLowerBorder;
        }
    }
}
