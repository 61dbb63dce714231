/*
 * Plays one sound for each point hit whose action model reports success; unsuccessful hits play
 * nothing. It can share the dance machine's hit event with the dance action listener, so one hit
 * may sound in both.
 */
using DanceBattle.DanceMachine;
using Services.Sound;
using Newtonsoft.Json;
using Zenject;

namespace DanceBattle.SFX
{
    public class PointsGainedSFXEventListener : ASFXEventListener
    {
        [SFXEventId]
        private const string POINTS_GAINED_FOR_BASE_DANCE_ACTION = "sfx_points_gain_action";

        [Inject]
        private IDanceMachine _danceMachine;

        public override void Subscribe()
        {
            _danceMachine.PointHitEvent += DanceMachineOnPointHitEvent;
        }

        public override void Unsubscribe()
        {
            _danceMachine.PointHitEvent -= DanceMachineOnPointHitEvent;
        }

        private void DanceMachineOnPointHitEvent(PointHitData pointHitData)
        {
            // Reads DanceActionPointModel without a null check, so every hit event must carry that
            // model.
            if (pointHitData.DanceActionPointModel.Success)
            {
                Play(POINTS_GAINED_FOR_BASE_DANCE_ACTION);
            }
        }
    }
}
