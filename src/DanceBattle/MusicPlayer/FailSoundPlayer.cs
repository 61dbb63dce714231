/*
 * Whenever the dance machine reports a point that was not a success, plays the configured fail
 * sound from the DanceSounds category. The constructor subscribes, so a missed point can trigger
 * the sound as soon as the player exists.
 */
using DanceBattle.DanceMachine;
using Services.Sound;
using Zenject;

namespace DanceBattle.MusicPlayer
{
    public class FailSoundPlayer
    {
        private readonly ISoundManager _soundManager;
        private readonly IDanceMachine _danceMachine;
        private string _failSoundName;


        [Inject]
        public FailSoundPlayer(ISoundManager soundManager, IDanceMachine danceMachine)
        {
            _soundManager = soundManager;
            _danceMachine = danceMachine;

            _danceMachine.PointHitEvent += DanceMachineOnPointHitEvent;
        }

        /// <summary>
        /// Call this before the first missed point; until then the sound name passed to Play is
        /// null.
        /// </summary>
        public void Init(string failSound)
        {
            _failSoundName = failSound;
        }

        private void DanceMachineOnPointHitEvent(PointHitData pointHitData)
        {
            if (pointHitData.DanceActionPointModel.Success)
                return;

            _soundManager.Play(SoundType.DanceSounds, _failSoundName, "CharactersSounds", false, ".ogg");
        }
    }
}
