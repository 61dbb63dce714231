/*
 * Turns a start signal into a timed sequence of dance animation lists, and turns failed point hits
 * into an error animation event. Init must supply the animation lists, their timings and the error
 * animation name before the start signal fires, because StartInvoke reads Timing and
 * BaseAnimations directly. The constructor subscribes to the dance machine and the start signal
 * right away, and Dispose detaches both handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanceBattle.DanceMachine;
using DanceBattle.Signals;
using Utils;

namespace DanceBattle.Animations
{
    public class AnimationProvider : IAnimationProvider, IDisposable
    {
        private readonly StartSignal _startSignal;
        private readonly IDanceMachine _danceMachine;
        private readonly DefaultMonoBehaviour _defaultMonoBehaviour;
        private string _errorAnimation;

        public AnimationProvider(StartSignal startSignal,IDanceMachine danceMachine, DefaultMonoBehaviour defaultMonoBehaviour)
        {
            _startSignal = startSignal;
            _danceMachine = danceMachine;
            _defaultMonoBehaviour = defaultMonoBehaviour;
            Subscribe();
        }

        public List<List<string>> BaseAnimations { get; private set; }
        public List<int> Timing { get; private set; }

        public event Action<string> ErrorAnimationEvent = a => { };
        public event Action<List<string>> Start = a => { };

        public void Init(List<List<string>> baseAnimations, List<int> timing, string errorAnimation)
        {
            BaseAnimations = baseAnimations;
            Timing = timing;
            _errorAnimation = errorAnimation;
        }

        /// <summary>
        /// Schedules one Start call per Timing entry, each after the sum of the earlier entries
        /// divided by 1000 with integer division, then one final Start with an empty list. Example:
        /// Timing [2500, 3000] fires list 0 at 0, list 1 at 2 and the empty list at 3 + 2 = 5. An
        /// empty Timing list makes Last() throw.
        /// </summary>
        private void StartInvoke()
        {
            var fullTime = 0;
            
            for (var i = 0; i < Timing.Count; i++)
            {
                fullTime += i <= 0 ? 0 : Timing[i-1]/1000;
                // Copying i matters because the lambda would otherwise capture the single loop
                // variable and read its final value when it runs.
                var index = i;
                _defaultMonoBehaviour.StartExecuteAfterTime(fullTime, () =>
                {
                    Start.Invoke(BaseAnimations[index]);
                });
            }
            

            _defaultMonoBehaviour.StartExecuteAfterTime(Timing.Last()/1000 + fullTime, () =>
            {
                Start.Invoke(new List<string>());
            });
        }

        private void Subscribe()
        {
            _danceMachine.PointHitEvent += DanceMachineOnPointHitEvent;
            _startSignal.Listen(StartInvoke);
        }

        private void DanceMachineOnPointHitEvent(PointHitData pointHitData)
        {
            // Only unsuccessful points raise the error animation.
            if (pointHitData.DanceActionPointModel.Success)
            {
                return;
            }

            ErrorAnimationEvent.Invoke(_errorAnimation);
        }

        private void Unsubscribe()
        {
            _danceMachine.PointHitEvent -= DanceMachineOnPointHitEvent;
            _startSignal.Unlisten(StartInvoke);
        }

        public void Dispose()
        {
            Unsubscribe();
        }
    }
}
