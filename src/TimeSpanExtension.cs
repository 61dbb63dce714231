/*
 * Formats a TimeSpan from localized templates with numbered placeholders, dropping leading units
 * that are zero. The short form picks an hours-and-minutes template from one whole minute up.
 */
using System;
using Services.Localization;

public static class TimeSpanExtension
{
    public static string ToStringWithTranslationAsTimer(this TimeSpan timeSpan, ILocalizationService localizationService)
    {
        var timeSpanString = localizationService.Translate("time_timer");
        // Each step fills a unit, or, when that unit's whole total is zero, cuts the template to
        // start at the next placeholder. For 2 h 5 m 3 s, the days part is cut off and {1}, {2},
        // {3} become 2, 5 and 3. The template must hold {0} to {3} in order.
        timeSpanString = Math.Truncate(timeSpan.TotalDays) > 0 ? timeSpanString.Replace("{0}", timeSpan.Days.ToString()) : timeSpanString.Substring(timeSpanString.IndexOf("{1}", StringComparison.Ordinal));
        timeSpanString = Math.Truncate(timeSpan.TotalHours) > 0 ? timeSpanString.Replace("{1}", timeSpan.Hours.ToString()) : timeSpanString.Substring(timeSpanString.IndexOf("{2}", StringComparison.Ordinal));
        timeSpanString = Math.Truncate(timeSpan.TotalMinutes) > 0 ? timeSpanString.Replace("{2}", timeSpan.Minutes.ToString()) : timeSpanString.Substring(timeSpanString.IndexOf("{3}", StringComparison.Ordinal));
        timeSpanString = Math.Truncate(timeSpan.TotalSeconds) >= 0 ? timeSpanString.Replace("{3}", timeSpan.Seconds.ToString()) : timeSpanString.Remove(timeSpanString.IndexOf("{3}", StringComparison.Ordinal));  
        return timeSpanString;
    }

    public static string ToStringWithTranslationAsShortTimer(this TimeSpan timeSpan, ILocalizationService localizationService)
    {
        var timeSpanString = string.Empty;
        timeSpanString = Math.Truncate(timeSpan.TotalMinutes) > 0 ? timeSpan.ToStringWithTranslationAsSort(localizationService) : timeSpan.ToStringWithTranslationAsTimer(localizationService);
        return timeSpanString;
    }

    public static string ToStringWithTranslationAsSort(this TimeSpan timeSpan, ILocalizationService localizationService)
    {
        var timeSpanString = localizationService.Translate("time_sort");
        // Hours include whole days: 1 day 3 h 20 m puts 27 in {0} and 20 in {1}.
        timeSpanString = timeSpan.Hours + timeSpan.Days*24 > 0 ? timeSpanString.Replace("{0}", (timeSpan.Hours + timeSpan.Days*24).ToString()) : timeSpanString.Substring(timeSpanString.IndexOf("{1}", StringComparison.Ordinal));
        timeSpanString = timeSpan.TotalMinutes >= 0 ? timeSpanString.Replace("{1}", timeSpan.Minutes.ToString()) : timeSpanString.Remove(timeSpanString.IndexOf("{1}", StringComparison.Ordinal));  
        return timeSpanString;
    }
}
