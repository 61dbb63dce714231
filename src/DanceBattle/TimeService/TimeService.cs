using System;
using DanceBattle.Signals;
using UnityEngine;
using Zenject;

namespace DanceBattle.TimeService
{
    /// <summary>
    /// The round's clock in milliseconds: it starts at zero with the round's start, when the music
    /// starts, runs with the frame time, and stops when the round finishes.
    /// </summary>
    public class TimeService : ITimeService, IInitializable, ITickable, IDisposable
    {
        private readonly StartSignal _startSignal;
        private readonly RoundFinishedSignal _roundFinishedSignal;
        private double _milliseconds;
        private bool _running;

        public TimeService(StartSignal startSignal, RoundFinishedSignal roundFinishedSignal)
        {
            _startSignal = startSignal;
            _roundFinishedSignal = roundFinishedSignal;
        }

        public int CurrentTime => (int) _milliseconds;

        public void Initialize()
        {
            _startSignal.Listen(OnStart);
            _roundFinishedSignal.Listen(OnRoundFinished);
        }

        public void Dispose()
        {
            _startSignal.Unlisten(OnStart);
            _roundFinishedSignal.Unlisten(OnRoundFinished);
        }

        public void Tick()
        {
            if (_running)
            {
                _milliseconds += Time.deltaTime * 1000.0;
            }
        }

        /// <summary>
        /// Sets the clock to a time known to be right, such as where the music is.
        /// </summary>
        public void Correct(int milliseconds)
        {
            _milliseconds = milliseconds;
        }

        private void OnStart()
        {
            _milliseconds = 0;
            _running = true;
        }

        private void OnRoundFinished()
        {
            _running = false;
        }
    }
}
