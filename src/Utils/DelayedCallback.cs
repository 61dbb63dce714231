/*
 * Runs a callback once after a delay, using a DOTween sequence made of an interval followed by a
 * callback. Calling Start again kills the pending sequence, so only the newest callback fires.
 */
using System;
using DG.Tweening;

namespace Utils
{
    public class DelayedCallback
    {
        public bool Started { get; private set; }
        private Sequence _sequence;

        public void Start(Action callback, float time)
        {
            if (_sequence != null)
            {
                _sequence.Kill();
            }

            _sequence = DOTween.Sequence();
            _sequence.AppendInterval(time);
            _sequence.AppendCallback(() =>
            {
                // Started turns true only when the callback actually runs, not when the sequence
                // is built.
                Started = true;
                callback();
            });
            _sequence.Play();
        }

        public void Stop()
        {
            if (_sequence == null)
            {
                return;
            }

            _sequence.Kill();
        }
    }
}
