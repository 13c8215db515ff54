/*
 * Holds one shared pattern that formats and parses instants as UTC text with six fraction digits.
 */
using NodaTime.Text;
using System.Globalization;

namespace BeldeVel.Core.Helpers
{
    public static class HHInstantPatterns
    {
        public static InstantPattern HhDbPattern = InstantPattern.Create("uuuu'-'MM'-'dd'T'HH':'mm':'ss.ffffff'Z'", CultureInfo.InvariantCulture);
    }

    

}
