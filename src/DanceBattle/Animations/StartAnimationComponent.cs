/*
 * Holds a timeline on its evaluated current frame after injection and plays it once when the
 * init-ready signal fires.
 */
using DanceBattle.Signals;
using UnityEngine;
using UnityEngine.Playables;
using Zenject;

namespace DanceBattle.Animations
{
    [RequireComponent(typeof(PlayableDirector))]
    public class StartAnimationComponent : MonoBehaviour
    {
        private InitReadySignal _initReadySignal;
        private PlayableDirector _playableDirector;

        [Inject]
        private void Construct(InitReadySignal initReadySignal)
        {
            _initReadySignal = initReadySignal;
            _initReadySignal.Listen(InitListener);

            _playableDirector = GetComponent<PlayableDirector>();
            // Evaluate applies the timeline's current frame without starting playback.
            _playableDirector.Evaluate();
        }

        private void InitListener()
        {
            // Unlistening first makes the timeline play only on the first signal.
            _initReadySignal.Unlisten(InitListener);
            GetComponent<PlayableDirector>().Play();
        }
    }
}
