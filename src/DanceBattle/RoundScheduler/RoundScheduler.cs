/*
 * Lays out one round's timeline as delayed signal firings on a shared MonoBehaviour: start,
 * countdown, round timer shown, round timer hidden, result shown and round finished. While any
 * lock is held, Schedule stores the timeline instead of running it. UnblockStart removes a lock
 * and, at the end of the frame, runs the stored timeline if no locks remain. Only the most recent
 * stored timeline is kept.
 */
using System.Collections;
using DanceBattle.Signals;
using UnityEngine;
using Utils;
using Utils.Locker;

namespace DanceBattle.RoundScheduler
{
    public class RoundScheduler
    {
        private readonly StartSignal _startSignal;
        private readonly ShowRoundTimerSignal _showRoundTimerSignal;
        private readonly StartCountDownTimerSignal _startCountDownTimerSignal;
        private readonly ShowRoundResultSignal _showRoundResultSignal;
        private readonly RoundFinishedSignal _roundFinishedSignal;
        private readonly DefaultMonoBehaviour _defaultMonoBehaviour;
        private System.Action _action;

        /// <summary>
        /// Holds the locks added by BlockStart and removed by UnblockStart. While it reports
        /// locked, Schedule defers the timeline.
        /// </summary>
        private readonly Locker _locker = new Locker();

        public RoundScheduler(StartSignal startSignal, ShowRoundTimerSignal showRoundTimerSignal, StartCountDownTimerSignal startCountDownTimerSignal, ShowRoundResultSignal showRoundResultSignal, RoundFinishedSignal roundFinishedSignal,
            DefaultMonoBehaviour defaultMonoBehaviour)
        {
            _startSignal = startSignal;
            _showRoundTimerSignal = showRoundTimerSignal;
            _startCountDownTimerSignal = startCountDownTimerSignal;
            _showRoundResultSignal = showRoundResultSignal;
            _roundFinishedSignal = roundFinishedSignal;
            _defaultMonoBehaviour = defaultMonoBehaviour;
        }


        /// <summary>
        /// Every delay is counted from the moment the timeline runs. For example, with beforeRound
        /// 1, introTime 3, beforeBrgin 2, duringTime 20, endingTime 2 and afterEnd 1, the events
        /// fire at these times: start at 1, countdown at 2, timer shown at 4, timer hidden at 19,
        /// result at 20 and finished at 21.
        /// </summary>
        public void Schedule(float beforeRound, float introTime, float endingTime, float duringTime, float beforeBrgin,
            float afterEnd)
        {
            // A deferred round uses a short fixed lead-in, so it starts soon after the last lock
            // is released.
            if (_locker.IsLocked)
            {
                beforeRound = 0.2f;
            }

            System.Action action = () =>
            {
                _defaultMonoBehaviour.StartExecuteAfterTime(beforeRound, () => { _startSignal.Fire(); });

                _defaultMonoBehaviour.StartExecuteAfterTime(beforeRound + introTime - beforeBrgin,
                    () => { _startCountDownTimerSignal.Fire(); });

                _defaultMonoBehaviour.StartExecuteAfterTime(beforeRound + introTime,
                    () => { _showRoundTimerSignal.Fire(true); });

                _defaultMonoBehaviour.StartExecuteAfterTime(beforeRound + duringTime - endingTime,
                    () => { _showRoundTimerSignal.Fire(false); });

                _defaultMonoBehaviour.StartExecuteAfterTime(
                    beforeRound + duringTime - endingTime + afterEnd,
                    () => { _showRoundResultSignal.Fire(); });

                _defaultMonoBehaviour.StartExecuteAfterTime(beforeRound + duringTime,
                    () => { _roundFinishedSignal.Fire(); });
            };

            // A second call while locked replaces the timeline stored by the first call.
            if (_locker.IsLocked)
            {
                _action = action;
            }
            else
            {
                action();
            }
        }

        public void BlockStart(Lock locker)
        {
            _locker.AddLock(locker);
        }

        public void UnblockStart(Lock locker)
        {
            _locker.RemoveLock(locker);

            // Checking at the end of the frame means locks added later in the same frame still
            // hold the start back.
            _defaultMonoBehaviour.StartCoroutine(WaitForEndOfFrame());
        }

        private IEnumerator WaitForEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            
            if (!_locker.IsLocked && _action != null)
            {
                _action();
                // Cleared after running, so later unblocks do not replay the same timeline.
                _action = null;
            }
        }
    }
}
