/*
 * Formats numbers with no decimals and spaces between thousands, so 1234567 becomes "1 234 567".
 * The float overload rounds to a whole number first.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class UtilsHelper
{
    static NumberFormatInfo info = new NumberFormatInfo() { NumberGroupSeparator = " " };
    public static string NumberWithSpaces(int number)
    {
        return number.ToString("n0", info);
    }
    public static string NumberWithSpaces(float number)
    {
        return number.ToString("n0", info);
    }
}
