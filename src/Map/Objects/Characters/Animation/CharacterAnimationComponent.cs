/*
 * Plays a character's Spine animations on every skeleton in Skeletons, in step with its view
 * model. Walking starts a looping walk, stopping freezes the tracks, and requested animations run
 * as start, repeated main and end segments. Three delayed callbacks follow one-shot animations: a
 * random idle after the animation plus a wait, the looping idle_plain animation once the animation
 * ends, and the view model's AnimationComplete when notification was asked for. Animation names
 * come from the animation service per gender, name and current direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services.Animations;
using Spine;
using Spine.Unity;
using Utils;
using Zenject;
using AnimationState = Spine.AnimationState;
using Random = System.Random;

namespace Map.Objects.Characters.Animation
{
    public class CharacterAnimationComponent : UnityEngine.MonoBehaviour
    {
        public List<SkeletonAnimation> Skeletons;

        [Inject] private ACharacterViewModel    _viewModel;
        [Inject] private AnimationService       _animationService;

        [UnityEngine.SerializeField] private float _idleAnimationWaitTime   = 5f;

        private readonly DelayedCallback _idleTimer                 = new DelayedCallback();
        private readonly DelayedCallback _permanentTimer            = new DelayedCallback();
        private readonly DelayedCallback _completeNotificationTimer = new DelayedCallback();

        /// <summary>
        /// Shared by all instances.
        /// </summary>
        private static Random                _random = new Random();
        /// <summary>
        /// Recent idle picks, at most MaxIdleRepeat long.
        /// </summary>
        private        Queue<string> _idleAnimationsPlayed = new Queue<string>();

        private const int MaxIdleRepeat = 2;

        /// <summary>
        /// Plays a random idle once without notifying and without touching the idle history.
        /// </summary>
        public void Reset()
        {
            PlaySimpleAnimations(false,GetRandomIdleAnimation());
        }
        
        /// <summary>
        /// Runs after injection; RunIdle(0) schedules an idle with no delay.
        /// </summary>
        [Inject]
        private void OnPostInject()
        {
            SubscribeAnimations();
            RunIdle(0);
        }

        private void SubscribeAnimations()
        {
            _viewModel.IsWalking.Changed    += OnWalking;
            _viewModel.AnimationRequired    += ViewModelOnAnimationRequired;
            _viewModel.StopAnimationRequired += Stop;
        }

        private void ViewModelOnAnimationRequired(string id, int iterations)
        {
            PlayComplexAnimation(id, iterations, true);
        }

        private void UnsubscribeAnimations()
        {
            _viewModel.IsWalking.Changed     -= OnWalking;
            _viewModel.AnimationRequired     -= ViewModelOnAnimationRequired;
            _viewModel.StopAnimationRequired -= Stop;
        }

        /// <summary>
        /// Starts the looping walk for the direction current at that moment; only IsWalking changes
        /// are handled here, not turns.
        /// </summary>
        private void OnWalking(bool walking)
        {
            if (walking)
                PlaySimpleAnimations(false,
                                     _animationService.GetAnimation(_viewModel.Gender, "motion_walking", _viewModel.Direction).Main);
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// Builds the list from the service's Start, Main and End, skipping null parts and
        /// repeating Main iterations times; e.g. all three parts with 3 iterations give Start,
        /// Main, Main, Main, End, while 0 iterations drop Main.
        /// </summary>
        private void PlayComplexAnimation(string name, int iterations, bool notify)
        {
            var animations = _animationService.GetAnimation(_viewModel.Gender, name, _viewModel.Direction);

            var played = new List<string>();

            if (animations.Start != null)
            {
                played.Add(animations.Start);
            }

            if (animations.Main != null)
                for (var i = 0; i < iterations; i++)
                    played.Add(animations.Main);

            if (animations.End != null)
            {
                played.Add(animations.End);
            }

            // With nothing to play, AnimationComplete is still scheduled with no delay when
            // notification was requested.
            if (played.Count == 0)
            {
                if (notify)
                    NotifyWhenAnimationComplete(0);
                return;
            }

            PlaySimpleAnimations(notify, played.ToArray());
        }

        private void PlaySimpleAnimations(bool notifyWhenComplete, params string[] animationNames)
        {
            // A new animation supersedes a pending switch to the permanent loop.
            _permanentTimer.Stop();

            // A single animation other than the permanent loop cancels the pending idle; playing
            // the permanent loop keeps it.
            if (animationNames.Length == 1 && animationNames[0] != GetMainPermanentAnimation())
            {
                _idleTimer.Stop();
            }

            // Only a lone walk or idle_plain main animation loops; sequences never loop.
            var looped = animationNames.Length == 1 && IsLooped(animationNames[0]);

            var durations = new List<float>();
            // Every skeleton is rewound and gets the same queue on track 0: the first name is set
            // and the rest are appended with no delay, and their durations are summed.
            foreach (var variational in Skeletons)
            {
                TrackEntry currentTrackEntry       = variational.state.GetCurrent(0);
                if(currentTrackEntry != null)
                    currentTrackEntry.TrackTime = 0f;
                var trackEntry = variational.state.SetAnimation(0, animationNames[0], looped);

                trackEntry.End += delegate(TrackEntry entry)
                {
                    entry.TrackTime = 0f;
                };

                var animationTime = trackEntry.Animation.Duration;
                for (var i = 1; i < animationNames.Length; i++)
                {
                    var name   = animationNames[i];
                    var entry = variational.state.AddAnimation(0, name, false, 0);
                    animationTime += entry.Animation.Duration;
                    entry.End += delegate(TrackEntry e)
                    {
                        entry.TrackTime = 0f;
                    };
                }

                if (!looped)
                {
                    durations.Add(animationTime);
                }

                // Resumes playback that Stop froze with a zero time scale.
                variational.state.TimeScale = 1;
            }

            // Timers use the longest skeleton total; e.g. totals of 1.2 s and 1.5 s with the
            // default 5 s wait switch to the permanent loop at 1.5 s, play an idle at 6.5 s and
            // notify at 1.5 s.
            if (!looped)
            {
                var maxDuration = durations.Max();
                RunIdle(maxDuration + _idleAnimationWaitTime);
                RunPermanent(maxDuration);
                if(notifyWhenComplete)
                    NotifyWhenAnimationComplete(maxDuration);
            }
        }

        /// <summary>
        /// True when the name equals the current direction's main animation of motion_walking or
        /// idle_plain.
        /// </summary>
        private bool IsLooped(string simpleAnimationName)
        {
            return new List<string>() {"motion_walking", "idle_plain"}.Any(n =>
                                                                               _animationService.GetAnimation(
                                                                                                     _viewModel.Gender,
                                                                                                     n,
                                                                                                     _viewModel.Direction)
                                                                                                 .Main ==
                                                                               simpleAnimationName);
        }

        /// <summary>
        /// Freezes each skeleton with its current track rewound, then schedules the permanent loop
        /// with no delay and an idle after the wait; playing the loop restores the time scale.
        /// </summary>
        private void Stop()
        {
            foreach (var variational in Skeletons)
            {
                variational.state.TimeScale = 0f;
                var trackEntry       = variational.state.GetCurrent(0);
                trackEntry.TrackTime = 0f;
            }

            RunIdle(_idleAnimationWaitTime);
            RunPermanent();
        }

        private void RunPermanent(float time = 0)
        {
            _permanentTimer.Start(() => PlaySimpleAnimations(false, GetMainPermanentAnimation()), time);
        }

        private void NotifyWhenAnimationComplete(float time)
        {
            _completeNotificationTimer.Start(_viewModel.AnimationComplete, time);
        }

        private void RunIdle(float time)
        {
            _idleTimer.Start(() =>
                                 PlaySimpleAnimations(false, IdleAnimationName),
                             time);
        }

        /// <summary>
        /// Picks a random idle and records it. Once the history holds MaxIdleRepeat entries, a pick
        /// replaces the oldest only if some entry differs from it; e.g. history [a, a] with pick a
        /// stays as is. The pick is returned in every case.
        /// </summary>
        private string IdleAnimationName
        {
            get
            {
                var animationName = GetRandomIdleAnimation();
                if (_idleAnimationsPlayed.Count == MaxIdleRepeat)
                {
                    var notForceIdle = _idleAnimationsPlayed.Any(it => it != animationName);
                    if (notForceIdle)
                    {
                        _idleAnimationsPlayed.Dequeue();
                        _idleAnimationsPlayed.Enqueue(animationName);
                        return animationName;
                    }

                    return animationName;
                }
                else
                {
                    _idleAnimationsPlayed.Enqueue(animationName);
                    return animationName;
                }
            }
        }

        private void OnDestroy()
        {
            UnsubscribeAnimations();
        }

        private string GetMainPermanentAnimation()
        {
            return _animationService
                  .GetAnimation(_viewModel.Gender, "idle_plain", _viewModel.Direction)
                  .Main;
        }

        /// <summary>
        /// Chooses uniformly among the view model's idle names and maps the choice to its main
        /// animation for the current gender and direction; with no names, idles[0] throws.
        /// </summary>
        private string GetRandomIdleAnimation()
        {
            var idles      = _viewModel.IdleAnimations.ToList();
            var randomId   = _random.Next(0, idles.Count);
            var idle       = idles[randomId];
            var animations = _animationService.GetAnimation(_viewModel.Gender, idle, _viewModel.Direction);
            return animations.Main;
        }
    }
}
