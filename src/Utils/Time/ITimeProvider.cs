/*
 * Abstracts a time source whose GetTime returns the time as a double.
 */
namespace Utils.Time
{
    public interface ITimeProvider
    {
        double GetTime();
    }
}
