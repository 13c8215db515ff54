using System.Globalization;
using BeldeVel.Core.NETStandard.Extensions;

namespace BeldeVel.Core.NETStandard.Helpers;

/// <summary>
/// This class provides functions and tools for formatting visual output
/// </summary>
public static class FormatHelpers {

    /// <summary>
    /// Formats a timespan value with the passed format string, taking
    /// special consideration of custom format strings and otherwise working
    /// with standard TimeSpan format strings.
    /// </summary>
    public static string FormatDurationValue(double? value, string formatString) {
        return FormatDurationValue(value, formatString, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Formats a timespan value with the passed format string, taking
    /// special consideration of custom format strings and otherwise working
    /// with standard TimeSpan format strings.
    /// </summary>
    public static string FormatDurationValue(double? value, string formatString, CultureInfo culture) {

        if (!value.HasValue) {
            return "";
        }

        var specialFormat = ConvertSpecialFormats(formatString, value.Value, culture);

        if (specialFormat.Success) {
            return specialFormat.Result;
        }

        var asTimespan = TimeSpan.FromSeconds(((double) value).Clamp(TimeSpan.MinValue.TotalSeconds, TimeSpan.MaxValue.TotalSeconds));

        string valueAsString;

        try {
            valueAsString = asTimespan.ToString(formatString);
        }
        catch (Exception) {
            return asTimespan.ToString();
        }

        if (value < 0 && formatString?.Length > 1) {
            return $"-{valueAsString}";
        }

        return valueAsString;
    }

    public static ConvertSpecialFormatReturn ConvertSpecialFormats(
        string format, double value, CultureInfo culture) {
        if (format == "LapTime") {
            return new ConvertSpecialFormatReturn(true, LapTimeStrings.ConvertSecondsToTruncatedStringTimeFormat(value, culture: culture));
        }

        if (format == "DayTime") {
            return new ConvertSpecialFormatReturn(true, LapTimeStrings.ConvertSecondsToTruncatedStringTimeFormat(value, true, culture, 0, false, true));
        }

        if (format == "DayTimeAllowNegative") {
            return new ConvertSpecialFormatReturn(true, LapTimeStrings.ConvertSecondsToTruncatedStringTimeFormat(value, true, culture, 0, true, true));
        }

        return new ConvertSpecialFormatReturn(false, null);
    }

    public struct ConvertSpecialFormatReturn {
        public bool Success { get; }
        public string? Result { get; }

        public ConvertSpecialFormatReturn(bool success, string? result) {
            Success = success;
            Result = result;
        }
    }

}
