/*
 * Plays a crowd sound when the score model's multiplier lower border changes. The event id comes
 * from a JSON table keyed by the border value as a string.
 */
using Services.Sound;
using System.Collections.Generic;
using System.Linq;
using DanceBattle.Score;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace DanceBattle.SFX
{
    public class CrowdReactionSFXEventListener : ASFXEventListener
    {
        /// <summary>
        /// These ids are listed for Validate only. The handler plays whatever id the table gives,
        /// not these constants directly.
        /// </summary>
        [SFXEventId]
        private const string MULTIPLIER_1_LIMIT_PASSED = "sfx_crowd_1";
        [SFXEventId]
        private const string MULTIPLIER_2_LIMIT_PASSED = "sfx_crowd_2";
        [SFXEventId]
        private const string MULTIPLIER_3_LIMIT_PASSED = "sfx_crowd_3";
        [SFXEventId]
        private const string MULTIPLIER_4_LIMIT_PASSED = "sfx_crowd_4";
        [SFXEventId]
        private const string MULTIPLIER_5_LIMIT_PASSED = "sfx_crowd_5";

        [Inject]
        private ScoreDataModel _scoreDataModel;

        /// <summary>
        /// Keys are border values written as decimal text, such as "2". Values are event ids, which
        /// Play then looks up again in EventSounds.
        /// </summary>
        [JsonProperty("multiplierToEvent")]
        private Dictionary<string, string> _multiplierToEvent = new Dictionary<string, string>();

        public override void Subscribe()
        {
            _scoreDataModel.CurrentMultiplayerLowerBorder.Changed += CurrentMultiplayerLowerBorderOnChanged;
        }

        private void CurrentMultiplayerLowerBorderOnChanged(int currentMultiplayerLowerBorder)
        {
            //check whether audio for current multiplayer lower border exist
            if (_multiplierToEvent.All(x => x.Key != currentMultiplayerLowerBorder.ToString()))
            {
                // A border with no table entry is logged and skipped, so Play never receives a
                // missing id from this handler.
                Debug.LogErrorFormat("[MultiplierLimitChangedSFXEventListener] No SFXName was found for multiplier lower border: {0}.",
                    currentMultiplayerLowerBorder.ToString());
                return;
            }

            //find audio for current multiplayer lower border and play it
            var pair = _multiplierToEvent.FirstOrDefault(x => x.Key == currentMultiplayerLowerBorder.ToString());
            // There are two lookups: border to event id here, then event id to sound name inside
            // Play. For example, if border 3 maps to sfx_crowd_3, the sound configured for
            // sfx_crowd_3 plays.
            Play(pair.Value);
        }

        public override void Unsubscribe()
        {
            _scoreDataModel.CurrentMultiplayerLowerBorder.Changed -= CurrentMultiplayerLowerBorderOnChanged;
        }
    }
}
