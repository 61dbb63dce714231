/*
 * Holds a bar's timing: its start, its duration and the time left, which the view lowers each
 * second. The TimeLeft setter either restarts the timer or raises TimeIsOver once time goes below
 * zero.
 */
using System;
using UnityEngine;

namespace Ui.Department
{
    public class TimeBarViewModel
    {
        public event Action TimeIsOver = delegate { };

        public TimeBarViewModel(DateTime startDateTime, TimeSpan duration, bool reversed = false,
            bool withDelayedStart = false, bool restartTimerWhenReachedLimit = false)
        {
            // These are set before TimeLeft because its setter reads RestartTimerWhenReachedLimit
            // and Duration; a time that has already expired raises TimeIsOver here, before anyone
            // can subscribe.
            RestartTimerWhenReachedLimit = restartTimerWhenReachedLimit;
            StartDateTime = startDateTime;
            Duration = duration;
            Reversed = reversed;
            WithDelayedStart = withDelayedStart;
            TimeLeft = startDateTime + duration - DateTime.Now;
        }

        public DateTime StartDateTime { get; private set; }

        public TimeSpan Duration { get; private set; }

        private TimeSpan _timeLeft;

        public TimeSpan TimeLeft
        {
            get => _timeLeft;
            set
            {
                _timeLeft = value;
                // A restarting timer starts over with the whole duration once it runs out.
                if (RestartTimerWhenReachedLimit && _timeLeft.TotalSeconds <= 0)
                {
                    _timeLeft = Duration;
                }

                // After a restart TimeLeft equals Duration, so a restarting timer never raises
                // this.
                if (_timeLeft.TotalSeconds < 0)
                {
                    TimeIsOver();
                }
            }
        }

        public bool Reversed { get; private set; }

        public bool WithDelayedStart { get; private set; }

        public bool RestartTimerWhenReachedLimit { get; private set; }
    }
}
