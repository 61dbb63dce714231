using System;

namespace Mellemex.EventLog.Utils.Time {
    internal class LocalTimestampProvider : ITimestampProvider {

        public int Get()
        {
            // Whole seconds since the Unix epoch in UTC, truncated to int.
            return (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }
    }
}
