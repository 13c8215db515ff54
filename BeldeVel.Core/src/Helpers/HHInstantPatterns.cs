/*
 * Defines the invariant UTC timestamp text: the first pattern always writes six fractional digits
 * and the second reads zero to seven, so formatted values parse back.
 */
using System.Globalization;
using NodaTime.Text;

namespace BeldeVel.Core.Helpers;

public static class HHInstantPatterns
{
    public static readonly InstantPattern HhDbPattern = InstantPattern.Create("uuuu'-'MM'-'dd'T'HH':'mm':'ss.ffffff'Z'", CultureInfo.InvariantCulture);

    public static readonly InstantPattern HhDbPatternVariableDecimalSeconds = InstantPattern.Create("uuuu'-'MM'-'dd'T'HH':'mm':'ss.FFFFFFF'Z'", CultureInfo.InvariantCulture);
}
