/*
 * Plays the animation provider's dance and error animations on this object's Spine skeleton, using
 * track 0 for dance sequences and track 1 for error overlays.
 */
using System.Collections.Generic;
using DanceBattle.Animations;
using Services.Definitions;
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace DanceBattle.Components
{
    public class CharacterAnimationComponent : MonoBehaviour
    {
        private SkeletonAnimation _skeletonAnimation;
        public bool FailAnimationEnabled = true;

        [Inject]
        public IAnimationProvider AnimationProvider { get; private set; }

        private void Awake()
        {
            _skeletonAnimation = GetComponent<SkeletonAnimation>();
        }

        private void Start()
        {
            AnimationProvider.ErrorAnimationEvent += OnErrorAnimation;
            AnimationProvider.Start += StartDance;
        }

        private void OnDestroy()
        {
            AnimationProvider.ErrorAnimationEvent -= OnErrorAnimation;
            AnimationProvider.Start -= StartDance;
        }

        /// <summary>
        /// Clears track 0 at once, queues each animation to play after the one before, then mixes
        /// back to empty over 0.5; the empty list sent after the last round just clears track 0.
        /// </summary>
        private void StartDance(List<string> animations)
        {
            
            _skeletonAnimation.state.SetEmptyAnimation(0, 0f);
            foreach (var animation in animations)
            {
                _skeletonAnimation.state.AddAnimation(0, animation, false, 0f);
            }
            _skeletonAnimation.state.AddEmptyAnimation(0,0.5f,0f);
        }
        
        /// <summary>
        /// On track 1 this mixes in over 0.5, plays the error animation once, then mixes out over
        /// 0.2 after a 0.5 delay; setting FailAnimationEnabled to false skips it.
        /// </summary>
        private void OnErrorAnimation(string errorAnimation)
        {
            if (!FailAnimationEnabled)
            {
                return;
            }
            _skeletonAnimation.state.AddEmptyAnimation(1,0.5f, 0f);
            _skeletonAnimation.state.AddAnimation(1, errorAnimation, false, 0f);
            _skeletonAnimation.state.AddEmptyAnimation(1,0.2f,0.5f);
        }
        
    }
}
