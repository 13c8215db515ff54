/*
 * Converts between System.Drawing colours and "#RRGGBB" text, picks black or white text for a
 * background, generates darker random colours and maps a number onto a green-to-red scale. The
 * string overloads go through GetColourFromHTMLString and GetHTMLOfColour. Text that fails to
 * parse therefore becomes Transparent and is then handled as having no background.
 */
using System.Drawing;
using System.Text.RegularExpressions;

namespace BeldeVel.Core.NETStandard.Helpers;

public static partial class ColourFunctionsNetStandard
{
    /// <summary>
    /// Matches "#" followed by exactly 3, 4, 6 or 8 hex digits in either case, with nothing else in
    /// the string.
    /// </summary>
#if NET
    [GeneratedRegex(@"^#(?:(?:[\da-f]{3}){1,2}|(?:[\da-f]{4}){1,2})$", RegexOptions.IgnoreCase)]
    private static partial Regex HtmlColourStringValidationRegex();
#else
    private static readonly Regex _htmlColourStringValidationRegex = new(@"^#(?:(?:[\da-f]{3}){1,2}|(?:[\da-f]{4}){1,2})$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static Regex HtmlColourStringValidationRegex() => _htmlColourStringValidationRegex;
#endif
    
    public static bool IsStringValidColour(string colour)
    {
        // The parser below takes only the 6- and 8-digit forms, so "#fff" matches here but parses
        // to Transparent.
        return HtmlColourStringValidationRegex().IsMatch(colour);
    }

    /// <summary>
    /// Alpha is not written: a half-transparent red still gives "#FF0000".
    /// </summary>
    public static string GetHTMLOfColour(Color c)
    {
        var r = c.R.ToString("X2");
        var g = c.G.ToString("X2");
        var b = c.B.ToString("X2");
        return $"#{r}{g}{b}";
    }

    public static Color GetColourFromHTMLString(string aString)
    {
        if (string.IsNullOrWhiteSpace(aString))
        {
            return Color.Transparent;
        }

        aString = aString.Trim();

        if (!aString.StartsWith("#"))
        {
            return Color.Transparent;
        }

        var hex = aString[1..];

        if (hex.Length != 6 && hex.Length != 8)
        {
            return Color.Transparent;
        }

        foreach (var c in hex)
        {
            if (!Uri.IsHexDigit(c))
            {
                return Color.Transparent;
            }
        }

        try
        {
            var offset = 0;
            var alpha = 255;
            // The trimmed string still holds the '#', so a length of 9 means eight digits with
            // alpha first: "#80FF0000" reads alpha 128, red 255, green 0, blue 0.
            if (aString.Length > 7)
            {
                alpha = Convert.ToInt32(aString.Substring(1, 2), 16);
                offset = 2;
            }

            var red = Convert.ToInt32(aString.Substring(offset + 1, 2), 16);
            var green = Convert.ToInt32(aString.Substring(offset + 3, 2), 16);
            var blue = Convert.ToInt32(aString.Substring(offset + 5, 2), 16);

            return Color.FromArgb(alpha, red, green, blue);
        }
        catch (Exception)
        {
            return Color.Transparent;
        }
    }
    
    public static String GetTextColor(string color)
    {
        if (string.IsNullOrEmpty(color))
        {
            return "#000000";
        }
        
        // Unparseable text becomes Transparent, whose alpha of 0 picks black, so empty and invalid
        // input both return "#000000".
        return GetHTMLOfColour(GetTextColor(GetColourFromHTMLString(color)));
    }

    public static Color GetTextColor(Color aBackColor)
    {
        if (aBackColor.A == 0)
        {
            return Color.Black;
        }

        //Counting the perceptive luminance - human eye favors green color...      
        var threshold = 180;

        // Weighted luminance; white is chosen when it is 75 or less. Pure blue (0,0,255) gives 29,
        // so white text; pure red gives 76, so black.
        var delta = Convert.ToInt32((aBackColor.R * 0.299) + (aBackColor.G * 0.587) + (aBackColor.B * 0.114));

        return ((255 - delta) >= threshold) ? Color.White : Color.Black;
    }

    public static Color GetRandomColour()
    {
        var c = new Color();
        int red = 0;
        int blue = 0;
        int green = 0;
        // GetBrightness is HSL lightness from 0 to 1, so channels are redrawn until it is 0.65 or
        // lower. Alpha is always 255.
        do
        {
             red = RandomNumberGenerator.GetRandomNumber(0, 256);
             blue = RandomNumberGenerator.GetRandomNumber(0, 256);
             green = RandomNumberGenerator.GetRandomNumber(0, 256);
            c = Color.FromArgb(red, blue, green);
        } while (c.GetBrightness() > 0.65); //ensure the generated colours aren't really bright
        return c;
    }

    public static string GetRandomHTMLColour()
    {
        return GetHTMLOfColour(GetRandomColour());
    }
    
    public static string GetRGBCommaStringFromColour(Color aColour)
    {
        // Example: red gives "255,0,0"; alpha is left out.
        return aColour.R + "," + aColour.G + "," + aColour.B;
    }

    /// <summary>
    /// Values beyond the green bound are green (0,230,0) and values beyond the red bound are red
    /// (230,0,0). In between, one channel stays at 230 while the other rises linearly, meeting at
    /// yellow (230,230,0) at the midpoint. Either bound may be the larger.
    /// </summary>
    public static Color GetGreenRedColourScaleValue(double aGreenValue,
        double aRedValue,
        double aValue)

    {
        double lowerBound = Math.Min(aGreenValue, aRedValue);
        double upperBound = Math.Max(aGreenValue, aRedValue);

        if (aValue < lowerBound)
        {
            if (aGreenValue < aRedValue)
            {
                return Color.FromArgb(255, 0, 230, 0);
            }
            else
            {
                return Color.FromArgb(255, 230, 0, 0);
            }
        }
        else if (aValue > upperBound)
        {
            if (aGreenValue > aRedValue)
            {
                return Color.FromArgb(255, 0, 230, 0);
            }
            else
            {
                return Color.FromArgb(255, 230, 0, 0);
            }
        }


        // Example with green 0 and red 100: mid is 50. A value of 25 gives red 230 × 25/50 = 115,
        // so (115,230,0). A value of 75 gives green 230 × (75−100)/(50−100) = 115, so (230,115,0).
        var mid = aGreenValue - ((aGreenValue - aRedValue) / 2);
        double colourOffset = 0;
        if (aValue > mid)
        {
            var diffAboveMid = aValue - Math.Max(aGreenValue, aRedValue);
            var fullRange = mid - Math.Max(aGreenValue, aRedValue);
            colourOffset = 0 + (230 * (diffAboveMid / fullRange));
            if (aGreenValue < aRedValue)
            {
                return Color.FromArgb(255, 230, (int)colourOffset, 0);
            }
            else
            {
                return Color.FromArgb(255, (int)colourOffset, 230, 0);
            }
        }
        else
        {
            var diffBelowMid = aValue - Math.Min(aGreenValue, aRedValue);
            var fullRange = mid - Math.Min(aGreenValue, aRedValue);
            colourOffset = 0 + (230 * (diffBelowMid / fullRange));
            if (aGreenValue > aRedValue)
            {
                return Color.FromArgb(255, 230, (int)colourOffset, 0);
            }
            else
            {
                return Color.FromArgb(255, (int)colourOffset, 230, 0);
            }
        }
    }
}
