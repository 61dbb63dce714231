/*
 * Case-insensitive enum parsing by name, and cutting a string to at most maxLength characters,
 * leaving null or empty unchanged.
 */
using System;

public static class StringExtension
{
    public static T ToEnum<T>(this string value)
    {
        return (T) Enum.Parse(typeof(T), value, true);
    }

    public static string Truncate(this string value, int maxLength)
    {
        if (string.IsNullOrEmpty(value))
            return value;
        return value.Length <= maxLength ? value : value.Substring(0, maxLength); 
    }
}
