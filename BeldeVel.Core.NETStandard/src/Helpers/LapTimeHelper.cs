/*
 * Turns a boxed time value into seconds as a nullable double. A double passes through and a
 * non-blank string is parsed by LapTimeStrings. Null, a whitespace-only string or any other type
 * gives null.
 */
using System.Diagnostics.Contracts;

namespace BeldeVel.Core.NETStandard.Helpers;

public static class LapTimeHelper
{
    public static double? ConvertTimeToDouble(object? aTimeValue)
    {
        if (aTimeValue == null)
        {
            return default(double?);
        }

        double? returnValue = null;

        if (aTimeValue.GetType() == typeof(double))
        {
            returnValue = (double) aTimeValue;
        }
        else if (aTimeValue.GetType() == typeof(double?))
        {
            var aTimeValueAsDouble = (double?) aTimeValue;
            if (aTimeValueAsDouble != null)
            {
                aTimeValueAsDouble = ((double?) aTimeValue)!.Value;
                returnValue = aTimeValueAsDouble.Value;
            }
        }
        else if (aTimeValue.GetType() == typeof(string) && !string.IsNullOrWhiteSpace((string) aTimeValue))
        {
            returnValue = LapTimeStrings.ConvertTimeStringToDouble((string) aTimeValue);
        }

        return returnValue;
    }
}
