/*
 * Plays a step-up or step-down sound each time the multiplier lower border changes. It does this
 * by comparing the new value with the last value it saw.
 */
using Newtonsoft.Json;
using Services.Sound;
using DanceBattle.Score;
using UnityEngine;
using Zenject;

namespace DanceBattle.SFX
{
    public class MultiplierLimitChangedSFXEventListener : ASFXEventListener
    {
        [SFXEventId]
        private const string MULTIPLIER_THRESHOLD_STEP_UP = "sfx_multiplier_step_up";

        [SFXEventId]
        private const string MULTIPLIER_THRESHOLD_STEP_DOWN = "sfx_multiplier_step_down";

        [Inject]
        private ScoreDataModel _scoreDataModel;

        /// <summary>
        /// Seeded in Subscribe, so the first change is compared against the real starting border
        /// rather than 0.
        /// </summary>
        private int _previousMultiplayerLowerBorder = 0;

        public override void Subscribe()
        {
            _previousMultiplayerLowerBorder = _scoreDataModel.CurrentMultiplayerLowerBorder.Value;
            _scoreDataModel.CurrentMultiplayerLowerBorder.Changed += CurrentMultiplayerLowerBorderOnChanged;
        }

        private void CurrentMultiplayerLowerBorderOnChanged(int currentMultiplayerLowerBorder)
        {
            // Any value that is not strictly greater plays the step-down id, including an equal
            // one. For example, a change from 2 to 1 plays step down.
            if (currentMultiplayerLowerBorder > _previousMultiplayerLowerBorder)
            {
                Play(MULTIPLIER_THRESHOLD_STEP_UP);
            }
            else
            {
                Play(MULTIPLIER_THRESHOLD_STEP_DOWN);
            }

            // Updated after playing, so the next change is compared against this value.
            _previousMultiplayerLowerBorder = currentMultiplayerLowerBorder;
        }

        public override void Unsubscribe()
        {
            _scoreDataModel.CurrentMultiplayerLowerBorder.Changed -= CurrentMultiplayerLowerBorderOnChanged;
        }
    }
}
