/*
 * Plays one sound each time the round-finished signal fires, using Zenject's listen and unlisten.
 */
using DanceBattle.Signals;
using Services.Sound;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace DanceBattle.SFX
{
    public class RoundEndedSFXEventListener : ASFXEventListener
    {
        [SFXEventId]
        private const string ROUND_ENDED = "sfx_points_counting";

        [Inject]
        private RoundFinishedSignal _roundFinishedSignal;

        public override void Subscribe()
        {
            // Unsubscribe passes the same method group, so Unlisten removes exactly this handler.
            _roundFinishedSignal.Listen(RoundFinishedSignalHandler);
        }

        public override void Unsubscribe()
        {
            _roundFinishedSignal.Unlisten(RoundFinishedSignalHandler);
        }

        private void RoundFinishedSignalHandler()
        {
            Play(ROUND_ENDED);
        }
    }
}
