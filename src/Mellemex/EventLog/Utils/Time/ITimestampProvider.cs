/*
 * Returns a timestamp as an integer, whose unit depends on the implementation.
 */
namespace Mellemex.EventLog.Utils.Time
{
    public interface ITimestampProvider
    {
        int Get();
    }
}
