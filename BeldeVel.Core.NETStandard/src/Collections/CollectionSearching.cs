/*
 * Binary searches over lists sorted in ascending order, finding the closest item, index or pair of
 * neighbours to a target. The comparer returns a signed distance: positive when the item lies
 * above the target, negative below, zero on a match. Its absolute value decides which neighbour is
 * nearer, and targets outside the list clamp to the first or last element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BeldeVel.Core.NETStandard.Collections;

public static class CollectionSearching
{
    /// <summary>
    /// Example: items 10, 20, 30, comparer item minus target, target 24. The ends give -14 and 6,
    /// so the search runs: mid 1 gives -4 and lo becomes 2; mid 2 gives 6 and hi becomes 1. The
    /// loop ends with hi just below the target and lo just above; distances 4 and 6 pick 20. When
    /// the two distances are equal, the lower item at hi wins.
    /// </summary>
    public static TItem BinarySearchClosest<TItem, TTarget>(IReadOnlyList<TItem> collection,
        Func<TItem, TTarget, double> comparer, TTarget value)
    {
        if (collection.Count == 0) return default;

        if (comparer(collection[0], value) >= 0) return collection[0];

        if (comparer(collection[collection.Count - 1], value) <= 0) return collection[collection.Count - 1];

        var lo = 0;
        var hi = collection.Count - 1;
        while (lo <= hi)
        {
            var mid = (hi + lo) / 2;
            var result = comparer(collection[mid], value);

            if (result > 0)
            {
                hi = mid - 1;
            }
            else if (result < 0)
            {
                lo = mid + 1;
            }
            else
            {
                return collection[mid];
            }
        }

        // The end checks above place the target strictly between the ends, so lo and hi are both
        // in range here.
        var loDiff = Math.Abs(comparer(collection[lo], value));
        var hiDiff = Math.Abs(comparer(collection[hi], value));

        return loDiff < hiDiff ? collection[lo] : collection[hi];
    }

    /// <summary>
    /// Variant for comparers that return null or NaN for items that cannot be compared. Those items
    /// are skipped, and the first and last comparable items act as the ends. Returns default when
    /// the list is empty or no item can be compared.
    /// </summary>
    public static TItem BinarySearchClosest<TItem, TTarget>(IReadOnlyList<TItem> collection,
        Func<TItem, TTarget, double?> comparer, TTarget value)
    {
        if (collection.Count == 0) return default;

        var lo = FindFirstValid(0, collection.Count - 1);
        if (lo == -1) return default;

        var hi = FindLastValid(collection.Count - 1, lo);

        TryCompare(lo, out var first);
        if (first >= 0) return collection[lo];

        TryCompare(hi, out var last);
        if (last <= 0) return collection[hi];

        while (lo <= hi)
        {
            var mid = (hi + lo) / 2;

            // Always search for a valid midpoint
            var validMid = FindFirstValid(mid, hi);
            if (validMid == -1)
            {
                hi = FindLastValid(mid - 1, lo);
                if (hi == -1) return collection[lo];
                continue;
            }

            TryCompare(validMid, out var result);

            if (result > 0)
            {
                // Steps to the nearest comparable item below or above, so lo and hi keep pointing
                // at comparable items.
                var prev = FindLastValid(validMid - 1, 0);
                if (prev == -1) return collection[lo];
                hi = prev;
            }
            else if (result < 0)
            {
                var next = FindFirstValid(validMid + 1, collection.Count - 1);
                if (next == -1) return collection[hi];
                lo = next;
            }
            else
            {
                return collection[validMid];
            }
        }

        TryCompare(lo, out var loDiff);
        TryCompare(hi, out var hiDiff);
        loDiff = Math.Abs(loDiff);
        hiDiff = Math.Abs(hiDiff);

        return loDiff < hiDiff ? collection[lo] : collection[hi];

        // Null and NaN count as not comparable; the zero stored in result is then ignored by
        // callers that check the return value.
        bool TryCompare(int i, out double result)
        {
            var comparison = comparer(collection[i], value);

            if (comparison is null or double.NaN)
            {
                result = 0;
                return false;
            }

            result = comparison.Value;
            return true;
        }

        int FindFirstValid(int start, int end)
        {
            for (var i = Math.Max(0, start); i <= end; i++)
            {
                if (TryCompare(i, out _))
                    return i;
            }

            return -1;
        }

        // Scans downward from start to the lower bound end, the reverse direction of
        // FindFirstValid.
        int FindLastValid(int start, int end)
        {
            for (var i = Math.Min(start, collection.Count - 1); i >= end; i--)
            {
                if (TryCompare(i, out _))
                    return i;
            }

            return -1;
        }
    }

    /// <summary>
    /// The same search as the first overload, returning the index instead; an empty list gives 0,
    /// the same as a result at the first index.
    /// </summary>
    public static int BinarySearchClosestIndex<TItem, TTarget>(IList<TItem> collection,
        Func<TItem, TTarget, double> comparer, TTarget value)
    {
        if (collection.Count == 0) return 0;

        if (comparer(collection[0], value) >= 0) return 0;

        if (comparer(collection[collection.Count - 1], value) <= 0) return collection.Count - 1;

        var lo = 0;
        var hi = collection.Count - 1;
        while (lo <= hi)
        {
            var mid = (hi + lo) / 2;
            var result = comparer(collection[mid], value);

            if (result > 0)
            {
                hi = mid - 1;
            }
            else if (result < 0)
            {
                lo = mid + 1;
            }
            else
            {
                return mid;
            }
        }

        var loDiff = Math.Abs(comparer(collection[lo], value));
        var hiDiff = Math.Abs(comparer(collection[hi], value));

        return loDiff < hiDiff ? lo : hi;
    }

    /// <summary>
    /// Returns the two items around the target, lower first; an exact match, or a target beyond an
    /// end, gives that one item twice. With 10, 20, 30 and target 24 the result is 20 and 30.
    /// </summary>
    public static Tuple<TItem, TItem> BinarySearchLowHighBoundsValues<TItem, TTarget>(IList<TItem> collection,
        Func<TItem, TTarget, double> comparer, TTarget value)
    {
        if (collection.Count == 0) return null;

        if (comparer(collection[0], value) >= 0) return new Tuple<TItem, TItem>(collection[0], collection[0]);

        if (comparer(collection[collection.Count - 1], value) <= 0)
            return new Tuple<TItem, TItem>(collection[collection.Count - 1], collection[collection.Count - 1]);

        var lo = 0;
        var hi = collection.Count - 1;
        while (lo <= hi)
        {
            var mid = (hi + lo) / 2;
            var result = comparer(collection[mid], value);

            if (result > 0)
            {
                hi = mid - 1;
            }
            else if (result < 0)
            {
                lo = mid + 1;
            }
            else
            {
                return new Tuple<TItem, TItem>(collection[mid], collection[mid]);
            }
        }

        var loDiff = Math.Abs(comparer(collection[lo], value));
        var hiDiff = Math.Abs(comparer(collection[hi], value));

        return lo < hi ? new Tuple<TItem, TItem>(collection[lo], collection[hi]) : new Tuple<TItem, TItem>(collection[hi], collection[lo]);
    }

    /// <summary>
    /// Index form of the bounds search: with 10, 20, 30 and target 24 it returns (1, 2); an empty
    /// list returns (0, 0).
    /// </summary>
    public static (int, int) BinarySearchLowHighBoundsIndexes<TItem, TTarget>(IList<TItem> collection,
        Func<TItem, TTarget, double> comparer, TTarget value)
    {
        if (collection.Count == 0) return default;

        if (comparer(collection[0], value) >= 0) return (0, 0);

        if (comparer(collection[collection.Count - 1], value) <= 0)
            return (collection.Count - 1, collection.Count - 1);

        var lo = 0;
        var hi = collection.Count - 1;
        while (lo <= hi)
        {
            var mid = (hi + lo) / 2;
            var result = comparer(collection[mid], value);

            if (result > 0)
            {
                hi = mid - 1;
            }
            else if (result < 0)
            {
                lo = mid + 1;
            }
            else
            {
                return (mid, mid);
            }
        }

        var loDiff = Math.Abs(comparer(collection[lo], value));
        var hiDiff = Math.Abs(comparer(collection[hi], value));

        return lo < hi ? (lo, hi) : (hi, lo);
    }
}
