/*
 * Five sample type labels, A through E, with the default values 0 to 4.
 */
namespace DanceBattle.DataRefreshers
{
    public enum SampleType
    {
        A,
        B,
        C,
        D,
        E
    }
}
