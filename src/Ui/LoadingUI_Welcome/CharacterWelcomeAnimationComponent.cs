/*
 * Plays the Spine animations listed in the inspector in a rotating order. Awake queues the whole
 * list once on track 0 and then subscribes. On each track-entry completion, Shuffle runs on the
 * list in place and the full list is appended to track 0 again, each entry non-looping with no
 * delay.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

namespace Ui.LoadingUI_Welcome
{
    public class CharacterWelcomeAnimationComponent : MonoBehaviour
    {
        private SkeletonAnimation _skeletonAnimation;
        [SerializeField] private List<string> _animationList;
        
        private void Awake()
        {
            _skeletonAnimation = GetComponent<SkeletonAnimation>();
            // Passing null fills the queue before the completion handler is attached. The handler
            // ignores its argument.
            StateOnComplete(null);
            _skeletonAnimation.state.Complete += StateOnComplete;
        }
        
        private void StateOnComplete(Spine.TrackEntry trackEntry)
        {
            _animationList.Shuffle<string>();
            foreach (string t in _animationList)
            {
                _skeletonAnimation.state.AddAnimation(0, t, false, 0f);
            }
        }

        private void OnDestroy()
        {
            _skeletonAnimation.state.Complete -= StateOnComplete;
        }
    }
}
