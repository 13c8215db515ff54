/*
 * Turns values into culture-independent text and parses timestamp text back. ToStringInvariant
 * chooses a form by runtime type, tested in order: null and non-finite doubles give null, instants
 * and zoned times become UTC text, booleans become 1 or 0, quantities give their base-unit value,
 * enums give their number and time spans use the constant format.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using BeldeVel.Core.Units;
using NodaTime;
using NodaTime.Text;

namespace BeldeVel.Core.Helpers;

[DebuggerStepThrough]
public static class PropertyHelper
{
    public static string? ToStringInvariant(this object? obj)
    {
        if (obj == null)
        {
            return null;
        }
        else if (obj is double d)
        {
            if (double.IsInfinity(d) || double.IsNaN(d))
            {
                return null;
            }
            return d.ToString(CultureInfo.InvariantCulture);
        }
        else if (obj is Instant instant)
        {
            return InstantToStringInvariant(instant);
        }
        else if (obj is ZonedDateTime zonedDateTime)
        {
            return InstantToStringInvariant(zonedDateTime.ToInstant());
        }
        else if (obj is bool b)
        {
            return (b ? "1" : "0");
        }
        else if (obj is IDisplayQuantity quantity)
        {
            return quantity.BaseUnitValue.ToStringInvariant();
        }
        else if (obj is DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
        }
        else if (obj is Enum)
        {
            return Convert.ToString(Convert.ChangeType(obj, Enum.GetUnderlyingType(obj.GetType())), CultureInfo.InvariantCulture);
        }
        else if (obj is TimeSpan timeSpan)
        {
            return timeSpan.ToString("c");
        }
        else
        {
            return Convert.ToString(obj, CultureInfo.InvariantCulture);
        }
    }

    public static string? InstantToStringInvariant(Instant instant)
    {
        return HHInstantPatterns.HhDbPattern.Format(instant);
    }

    /// <summary>
    /// Tries the database pattern first and then NodaTime's extended ISO pattern, truncating either
    /// result to microseconds, e.g. a fraction of .1234567 becomes .123456. If both fail, reading
    /// Value of the failed result throws.
    /// </summary>
    public static Instant StringToInstantInvariant(string value)
    {
        var parseResultWithVariableSeconds = HHInstantPatterns.HhDbPatternVariableDecimalSeconds.Parse(value);

        if (parseResultWithVariableSeconds.Success)
        {
            return TruncateToMicroseconds(parseResultWithVariableSeconds.Value);
        }

        var extendedIsoParseResult = InstantPattern.ExtendedIso.Parse(value);

        if (extendedIsoParseResult.Success)
        {
            return TruncateToMicroseconds(extendedIsoParseResult.Value);             // for Mongo
        }

        // fail
        return parseResultWithVariableSeconds.Value;
    }

    /// <summary>
    /// Subtracting the remainder modulo 10 of the 100-nanosecond ticks drops sub-microsecond
    /// digits; before 1970 the remainder is negative, so the instant moves toward zero.
    /// </summary>
    private static Instant TruncateToMicroseconds(Instant instant)
    {
        var ticks = instant.ToUnixTimeTicks();
        var result = Instant.FromUnixTimeTicks(ticks - ticks % 10);

        return result;
    }
}
