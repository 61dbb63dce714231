/*
 * Returns the current UTC time as milliseconds since the Unix epoch, as a double that can hold
 * fractions of a millisecond.
 */
using System;

namespace Utils.Time
{
    public sealed class DefaultTimeProvider : ITimeProvider
    {
        public double GetTime()
        {
            DateTime now = DateTime.UtcNow;
            var utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            TimeSpan diff = now.Subtract(utc);
            return diff.TotalMilliseconds;
        }
    }
}
