/*
 * Reports expiry once more than 360 seconds have passed since the last Reset. Before any Reset it
 * never reports expiry.
 */
using System;

namespace DanceBattle.Services
{
    public class DanceCooldownService
    {
        private const int MaxSeconds = 360;

        private bool _inited;
        private DateTime _initialTime;

        public bool IsExpired =>
            _inited && (DateTime.Now - _initialTime).TotalSeconds > MaxSeconds;

        public void Reset()
        {
            _inited = true;
            _initialTime = DateTime.Now;
        }
    }
}
