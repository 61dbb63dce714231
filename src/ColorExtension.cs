/*
 * Converts between Unity colors and six-digit RRGGBB hex strings, always ignoring alpha.
 */
using System.Globalization;
using UnityEngine;

public static class ColorExtension
{
    public static string ToHex(this Color32 color)
    {
        // Each channel becomes two uppercase hex digits and alpha is dropped; for example,
        // (255,128,0) becomes "FF8000".
        var hex = $"{color.r:X2}{color.g:X2}{color.b:X2}";
        return hex;
    }

    public static Color FromHex(this string hex)
    {
        // Reads the first six characters as three pairs with no '#' prefix, and the result is
        // always fully opaque.
        var r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        var g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        var b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    public static Color From0XHex(this string hexString)
    {
        // Base-16 parsing also accepts a leading 0x. Bits 16–23 hold red, 8–15 green and 0–7 blue,
        // so "0xFF8000" gives r 255, g 128, b 0.
        int hex = System.Convert.ToInt32(hexString, 16);
 
        byte b = (byte)((hex >> 0) & 0xFF);
        byte g = (byte)((hex >> 8) & 0xFF);
        byte r = (byte)((hex >> 16) & 0xFF);
    
        return new Color(r / 255f, g / 255f, b / 255f, 1);
    }
}
