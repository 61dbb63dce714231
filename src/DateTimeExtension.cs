using System;

/// <summary>
/// Unix timestamps in seconds, as the server sends them, to and from DateTime; the dates are local
/// time, to be compared with DateTime.Now.
/// </summary>
public static class DateTimeExtension
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static DateTime ToDateTime(this double unixTime)
    {
        return UnixEpoch.AddSeconds(unixTime).ToLocalTime();
    }

    public static DateTime ToDateTime(this long unixTime)
    {
        return ((double) unixTime).ToDateTime();
    }

    public static double ToUnixTime(this DateTime dateTime)
    {
        return (dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
    }
}
