/*
 * Plays an up or down sound when the score model's current multiplier changes, judged against the
 * previous multiplier value.
 */
using Services.Sound;
using DanceBattle.Score;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace DanceBattle.SFX
{
    public class MultipliyerSFXEventListener : ASFXEventListener
    {
        [SFXEventId]
        private const string MultiplierInc = "sfx_multiplier_up";

        [SFXEventId]
        private const string MultiplierDec = "sfx_multiplier_down";

        [Inject]
        private ScoreDataModel _scoreDataModel;

        private int _previousMulti;

        public override void Subscribe()
        {
            _previousMulti = _scoreDataModel.CurrentMulti.Value;
            _scoreDataModel.CurrentMulti.Changed += ComplexityMultiOnChanged;
        }

        private void ComplexityMultiOnChanged(int currentMulti)
        {
            // No sound plays while the stored previous value is 0, but the new value is still
            // recorded. So a change from 0 to 2 is silent, 2 to 3 plays up, and 3 to 3 or 3 to 2
            // plays down.
            if (_previousMulti != 0)
            {
                Play(_previousMulti >= currentMulti ? MultiplierDec : MultiplierInc);
            }

            _previousMulti = currentMulti;
        }

        public override void Unsubscribe()
        {
            _scoreDataModel.CurrentMulti.Changed -= ComplexityMultiOnChanged;
        }
    }
}
