/*
 * Turns the Spine walk loop on track 0 on or off when the public IsWalking flag changes.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace DanceBattle.Components
{
    public class WalkAnimationComponent : MonoBehaviour
    {
        private SkeletonAnimation _skeletonAnimation;
        public bool IsWalking;
        private bool _lastIsWalking;

        private void Awake()
        {
            _skeletonAnimation = GetComponent<SkeletonAnimation>();
        }

        private void Update()
        {
            // Comparing with the last seen value acts only on changes, so the animation isn't
            // re-queued every frame; stopping mixes to empty over one second.
            if(_lastIsWalking != IsWalking)
            {
                _lastIsWalking = IsWalking;
                if (IsWalking)
                {
                    _skeletonAnimation.state.AddAnimation(0,"motion_walking",true,0f);
                }
                else
                {
                    _skeletonAnimation.state.SetEmptyAnimation(0,1f);
                }
            }
        }
    }
}
