/*
 * Gives a server-aligned clock. Sync records a server time together with the local clock reading,
 * and GetTime adds the local time elapsed since then. GetTime throws until Sync has run.
 */
using System;

namespace Utils.Time
{
    public sealed class ServerSyncedTimeProvider : ITimeProvider
    {
        private double _serverTime;
        private double _clientTime;

        private DefaultTimeProvider _defaultProvider;

        public ServerSyncedTimeProvider()
        {
            _serverTime = 0;
            _clientTime = 0;

            _defaultProvider = new DefaultTimeProvider();
        }

        public double GetTime()
        {
            if (_clientTime == 0) throw new System.Exception("Time has not been set!");

            // For example, after syncing to server time 5000 at local 1000, a local reading of
            // 1250 gives 5250.
            return _defaultProvider.GetTime() - _clientTime + _serverTime;
        }

        public void Sync(double serverTime)
        {
            _serverTime = serverTime;
            _clientTime = _defaultProvider.GetTime();
        }
    }
}
