/*
 * Provides the current time as an integer through CurrentTime.
 */
using DanceBattle.DataRefreshers.Networking;

namespace DanceBattle.TimeService
{
    public interface ITimeService
    {
        int CurrentTime { get; }
    }
}
