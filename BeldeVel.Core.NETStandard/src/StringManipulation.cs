/*
 * Builds numbered item names and sorts them in natural order. The GetSequentialName overloads
 * increment a run of digits in a name, and SetSequentialName puts in a given index.
 * GetSequentialNameFromList picks the next free number from existing names, and
 * SequentialNameComparer sorts runs of digits by their numeric value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BeldeVel.Core.NETStandard.Helper;

namespace BeldeVel.Core.NETStandard.Src;

public static class StringManipulation
{
    public static string GetSequentialName(string aName)
    {
        return GetSequentialName(aName, false);
    }

    public static string GetSequentialName(string aName, bool aReplaceLast)
    {
        if (string.IsNullOrEmpty(aName)) return "";
        
        
            var matches = Regex.Matches(aName, @"\d+");
            if (matches.Count > 0)
            {
                string value;
                int index;

                if (!aReplaceLast)
                {
                    value = matches[0].Value;
                    index = aName.IndexOf(value);
                }
                else
                {
                    value = matches[^1].Value;
                    index = aName.LastIndexOf(value);
                }

                var valueLength = value.Length;
                // A run of digits too large for int returns an empty string.
                if (!int.TryParse(value, out var iValue)) return "";
                var newValue = iValue + 1;
                // Keeps the original width with leading zeros but never truncates: "Item009" gives
                // "Item010", and "Item99" gives "Item100".
                var val = newValue.ToString().PadLeft(valueLength, '0');
                return aName.Remove(index, value.Length).Insert(index, val);
            }

            // A name with no digits gets a 1 appended, so "Item" becomes "Item1".
            return aName + "1";

    }

    public static string GetSequentialName(string aName, bool aReplaceLast, bool aValidateName)
    {
        var sequentialName = GetSequentialName(aName, aReplaceLast);

        if (!aValidateName) return sequentialName;
        // Falls back to "NewItem" when IsNameValid rejects the result.
        return !sequentialName.IsNameValid() ? "NewItem" : sequentialName;

    }


    public static string SetSequentialName(string aPreviousName, int anIndex)
    {
        try
        {
            if (aPreviousName == null) return "";

            var matches = Regex.Matches(aPreviousName, ".*?(\\d+).*?");
            if (matches.Count <= 0 || matches[0].Groups.Count <= 0) return "";
            var currentValue = matches[0].Groups[1].Value;
            // Replaces every occurrence of the first run of digits, so "Run2_v2" with index 5
            // becomes "Run5_v5". A name without digits gives an empty string.
            return aPreviousName.Replace(currentValue.ToString(), anIndex.ToString());
        }
        catch
        {
            return "";
        }
    }


    public static string GetSequentialNameFromList(string defaultName, IEnumerable<string> existingName)
    {
        return GetSequentialNameFromList(defaultName, existingName, -1);
    }

    public static string GetSequentialNameFromList(string defaultName, IEnumerable<string> existingNames, int padding)
    {
        // Only names that contain defaultName count; null entries are skipped.
        var filteredNames = existingNames.Where(x => x?.Contains(defaultName) ?? false).ToList();
        var numbersAsString = new List<string>();
        var numbers = new List<int>();

        foreach (var name in filteredNames)
        {
            // Takes the first run of digits anywhere in each name, including digits inside
            // defaultName.
            var match = Regex.Match(name, @"\d+");
            if (match.Success && int.TryParse(match.Value, out var number))
            {
                numbersAsString.Add(match.Value);
                numbers.Add(number);
            }
        }

        if (padding < 0) 
            padding = numbersAsString.OrderByDescending(s => s.Length).FirstOrDefault()?.Length ?? 1;

        string value;
        // Example: with defaultName "Item" and existing names "Item", "Item03" and "Item7", the
        // maximum is 7 and the padding is 2, so the result is "Item08". If the matching names have
        // no numbers, the result is "Item1" at the default padding. If no name matches, the result
        // is "Item" unchanged.
        if (numbersAsString.Any())
            value = (numbers.Max() + 1).ToString().PadLeft(padding, '0');
        else if (filteredNames.Any())
            value = 1.ToString().PadLeft(padding, '0');
        else
            value = string.Empty;

        return defaultName + value;
    }


}

public class SequentialNameComparer : IComparer<string>
{
    private static readonly Regex _numericPattern = new(@"[\d]+", RegexOptions.Compiled);

    private static SequentialNameComparer _instance;

    public static SequentialNameComparer Instance 
    { 
        get 
        { 
            if (_instance == null)
            {
                _instance = new SequentialNameComparer();
            }
            return _instance; 
        } 
    }

    /// <summary>
    /// A null sorts after any string.
    /// </summary>
    public int Compare(string input1, string input2)
    {
        if (input1 == null && input2 == null)
        {
            return 0;
        }
        else if (input1 == null)
        {
            return 1;
        }
        else if (input2 == null)
        {
            return -1;
        }

        // Pads each run of digits to ten characters, so "Item2" sorts before "Item10"; runs longer
        // than ten digits are left as they are.
        string pad(Match match) => match.Value.PadLeft(10, '0');

        var s1 = _numericPattern.Replace(input1, pad);
        var s2 = _numericPattern.Replace(input2, pad);
        return string.Compare(s1, s2);
    }
}
