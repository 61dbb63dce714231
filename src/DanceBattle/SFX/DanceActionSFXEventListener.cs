/*
 * Plays one sound for each dance point the machine reports. A hit with no interval data plays a
 * fixed miss sound. Otherwise the hit interval's id is mapped through a JSON table to an event id.
 */
using DanceBattle.DanceMachine;
using Newtonsoft.Json;
using Services.Sound;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace DanceBattle.SFX
{
    public class DanceActionSFXEventListener : ASFXEventListener
    {
        /// <summary>
        /// Only the miss constant is played directly. The others exist so that Validate accepts
        /// those ids as EventSounds keys.
        /// </summary>
        [SFXEventId]
        private const string DANCE_ACTION_WASNT_PERFORMED = "sfx_action_miss";
        [SFXEventId]
        private const string DANCE_ACTION_WAS_PERFORMED_WRONG_OR_TOO_LATE_OR_TOO_EARLY = "sfx_action_wrong";
        [SFXEventId]
        private const string DANCE_ACTION_WAS_PERFORMED_WITH_NORMAL_ACCURACY = "sfx_action_accuracy_1";
        [SFXEventId]
        private const string DANCE_ACTION_WAS_PERFORMED_WITH_GOOD_OR_EXCELLENT_ACCURACY = "sfx_action_accuracy_2";
        [SFXEventId]
        private const string DANCE_ACTION_WAS_PERFORMED_WITH_PERFECT_ACCURACY = "sfx_action_accuracy_3";
        
        [Inject]
        private IDanceMachine _danceMachine;
        
        /// <summary>
        /// Maps interval ids to event ids. Play then maps each event id to a sound name.
        /// </summary>
        [JsonProperty("danceActionIdSFXNames")]
        private Dictionary<string, string> _danceActionIdSFXNames = new Dictionary<string, string>();
        
        public override void Subscribe()
        {
            _danceMachine.PointHitEvent += DanceMachineOnPointHitEvent;
        }

        public override void Unsubscribe()
        {
            _danceMachine.PointHitEvent -= DanceMachineOnPointHitEvent;
        }

        /// <summary>
        /// Calling Subscribe twice without Unsubscribe attaches this handler twice, so every hit
        /// plays its sound twice.
        /// </summary>
        private void DanceMachineOnPointHitEvent(PointHitData pointHitData)
        {
            //we dont have any data about action that was performed
            if (pointHitData.IntervalData == null)
            {
                // Returns early because the table lookup below dereferences IntervalData.
                Play(DANCE_ACTION_WASNT_PERFORMED);
                return;
            }
            
            //check whether audio for current dance action exists
            if (_danceActionIdSFXNames.All(x => x.Key != pointHitData.IntervalData.Id))
            {
                // An unknown interval id is logged and skipped, so Play is not called with a
                // missing id.
                Debug.LogErrorFormat("[DanceActionSFXEventListener] No SFXName was found for dance action interval with id: {0}.", 
                    pointHitData.IntervalData.Id);
                return;
            }
            
            //find audio for current dance action and play it
            var pair = _danceActionIdSFXNames.FirstOrDefault(x => x.Key == pointHitData.IntervalData.Id);
            Play(pair.Value);
        }
    }
}
