/*
 * Lap and day times as text and back. Seconds are written as [h:]mm:ss[.fff], cut (not rounded)
 * to the given decimal places; hours are written when asked for or when the time reaches an hour.
 */
using System.Globalization;

namespace BeldeVel.Core.NETStandard.Helpers;

public static class LapTimeStrings
{
    /// <summary>
    /// A negative time gives "-" before it when allowNegative is set, and 0 otherwise. padHours
    /// writes hours with two digits.
    /// </summary>
    public static string ConvertSecondsToTruncatedStringTimeFormat(double seconds, bool showHours = false, CultureInfo? culture = null,
        int decimalPlaces = 3, bool allowNegative = true, bool padHours = false)
    {
        culture ??= CultureInfo.CurrentCulture;
        var sign = seconds < 0 && allowNegative ? "-" : "";
        seconds = seconds < 0 ? (allowNegative ? -seconds : 0) : seconds;
        var scale = Math.Pow(10, decimalPlaces);
        var ticks = (long)Math.Floor(Math.Round(seconds * scale, 6));
        var fraction = ticks % (long)scale;
        var wholeSeconds = ticks / (long)scale;
        var hours = wholeSeconds / 3600;
        var minutes = wholeSeconds / 60 % 60;
        var text = showHours || hours > 0
            ? $"{hours.ToString(padHours ? "00" : "0")}:{minutes:00}:{wholeSeconds % 60:00}"
            : $"{minutes}:{wholeSeconds % 60:00}";
        if (decimalPlaces > 0)
            text += culture.NumberFormat.NumberDecimalSeparator + fraction.ToString(new string('0', decimalPlaces));
        return sign + text;
    }

    /// <summary>
    /// Reads [-][[h:]m:]s[.f] with a '.' decimal point; null when the text is no time.
    /// </summary>
    public static double? ConvertTimeStringToDouble(string time)
    {
        var text = time.Trim();
        var negative = text.StartsWith("-");
        double total = 0;
        foreach (var part in text.TrimStart('-').Split(':'))
        {
            if (!double.TryParse(part, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var value))
                return null;
            total = total * 60 + value;
        }

        return negative ? -total : total;
    }
}
