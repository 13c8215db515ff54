/*
 * Turns a value into text that does not depend on the current culture, picking the form by runtime
 * type in the order tested: null and non-finite doubles give null, instants use the database
 * pattern, booleans become 1 or 0, quantities give their base-unit value, and enums give their
 * number.
 */
using System;
using System.Globalization;
using BeldeVel.Core.Units;

namespace BeldeVel.Core.Helpers
{
    public static class PropertyHelper
    {
        public static string ToStringInvariant(this object obj)
        {
            if (obj is null)
            {
                return null;
            }
            if (obj is double d)
            {
                // Infinity and NaN give null rather than text, the same result as a null input.
                if(double.IsInfinity(d) || double.IsNaN(d))
                {
                    return null;
                }
                return d.ToString(CultureInfo.InvariantCulture);
            }
            if (obj is NodaTime.Instant instant)
            {
                return InstantToStringInvariant(instant);
            }
            if (obj is bool b)
            {
                return b ? "1" : "0";
            }
            if (obj is IDisplayQuantity quantity)
            {
                // BaseUnitValue goes back through this method, so its own type picks the format.
                return quantity.BaseUnitValue.ToStringInvariant();
            }
            if (obj is DateTime time)
            {
                return time.ToString("yyyy-MM-dd HH:mm:ss.ffffff");
            }
            if (obj is Enum e)
            {
                return ((int)(object)e).ToString();
            }
            if(obj is TimeSpan span)
            {
                //timespans are not used, so this line is never really hit
                return span.ToString(@"c", CultureInfo.InvariantCulture);
            }
            return obj.ToString();
        }

        public static string InstantToStringInvariant(NodaTime.Instant instant)
        {
            return HHInstantPatterns.HhDbPattern.Format(instant);
        }

    }
}
