// Provides common tools for performing N-dimensional linear interpolation or
// extrapolation

using System;

namespace BeldeVel.Core.NETStandard.Helpers;

//------------------------------------------------------------------------------
// class NDInterpolationArgumentException
//------------------------------------------------------------------------------
public class NDInterpolationArgumentException(string message) : ArgumentException(message);

//------------------------------------------------------------------------------
// class NDInterpolation
//------------------------------------------------------------------------------
public static class NDInterpolation
{
#region double Interpolate(ReadOnlySpan<double> point, ReadOnlySpan<double[]> axes, ReadOnlySpan<double> values, bool extrapolate)
    /// <summary>
    /// Interpolation is always on here, and the single extrapolate flag applies to every dimension,
    /// passed on as one-element spans.
    /// </summary>
    public static double Interpolate(ReadOnlySpan<double> point, ReadOnlySpan<double[]> axes, ReadOnlySpan<double> values, bool extrapolate = false)
    {
        ReadOnlySpan<bool> interpolate = [true];
        return Interpolate(point, axes, values, interpolate, new ReadOnlySpan<bool>(new[] { extrapolate }));
    }
#endregion

#region double Interpolate(ReadOnlySpan<double> point, ReadOnlySpan<double[]> axes, ReadOnlySpan<double> values, bool interpolate, bool extrapolate)
    /// <summary>
    /// Passes one interpolate and one extrapolate flag that the general overload applies to all
    /// dimensions.
    /// </summary>
    public static double Interpolate(ReadOnlySpan<double> point, ReadOnlySpan<double[]> axes, ReadOnlySpan<double> values, bool interpolate, bool extrapolate)
    {
        return Interpolate(point, axes, values, new ReadOnlySpan<bool>(new[] { interpolate }), new ReadOnlySpan<bool>(new[] { extrapolate }));
    }
#endregion

#region double Interpolate(ReadOnlySpan<double> point, ReadOnlySpan<double[]> axes, ReadOnlySpan<double> values, ReadOnlySpan<bool> interpolate, ReadOnlySpan<bool> extrapolate)
    /// <summary>
    /// Validates the table, finds each coordinate's bracketing segment and fraction t, then blends
    /// the 2^n surrounding grid values. values is row-major with the last axis varying fastest, so
    /// for axes of lengths 3 and 4 the entry at indices (i, j) is values[i * 4 + j].
    /// </summary>
    public static double Interpolate(ReadOnlySpan<double> point, ReadOnlySpan<double[]> axes, ReadOnlySpan<double> values, ReadOnlySpan<bool> interpolate, ReadOnlySpan<bool> extrapolate)
    {
        int numberOfDimensions = axes.Length;
        if (numberOfDimensions <= 0) { throw new NDInterpolationArgumentException("Must have at least one dimension."); }
        if (point.Length != numberOfDimensions) { throw new NDInterpolationArgumentException("Input point must provide a value for each axis in the lookup table."); }
        // Settings are per dimension only when both spans have one entry per axis; otherwise both
        // must have length 1 and that single pair is used for every axis.
        bool duplicateSettingsOnEachDimension = true;
        if (interpolate.Length == numberOfDimensions && interpolate.Length == extrapolate.Length)
        {
            duplicateSettingsOnEachDimension = false;
        }
        else if (interpolate.Length == 1 && extrapolate.Length == 1)
        {
        }
        else
        {
            throw new NDInterpolationArgumentException("Interpolation/extrapolation parameters must be length 1 or match the number of dimensions.");
        }

        // validate axes and compute per-axis lengths
        int[] axisLengths = new int[numberOfDimensions];
        for (int dimension = 0; dimension < numberOfDimensions; dimension++)
        {
            double[] axis = axes[dimension];
            if (axis == null || axis.Length < 2) { throw new NDInterpolationArgumentException($"Axis {dimension} must have length >= 2."); }
            axisLengths[dimension] = axis.Length;
        }

        // expected flattened size
        long expected = 1L;
        // Accumulated in a long so a large product of lengths does not wrap before the comparison.
        for (int dim = 0; dim < numberOfDimensions; dim++) { expected *= axisLengths[dim]; }
        if (values.Length != expected) { throw new NDInterpolationArgumentException("Values length must equal the product of axis lengths."); }

        // ensure strictly increasing axes
        for (int dim = 0; dim < numberOfDimensions; dim++)
        {
            double[] axis = axes[dim];
            for (int i = 1; i < axis.Length; i++)
            {
                // Written as !(a > b) so equal, decreasing and NaN neighbours all fail.
                if (!(axis[i] > axis[i - 1])) { throw new NDInterpolationArgumentException($"Axis {dim} must be strictly increasing."); }
            }
        }

        // strides and interval data
        int[] stride = CalculateStrides(axisLengths);
        int[] baseIndex = new int[numberOfDimensions];
        double[] t = new double[numberOfDimensions];
        for (int dimension = 0; dimension < numberOfDimensions; dimension++)
        {
            if (duplicateSettingsOnEachDimension)
            {
                FindBracket(axes[dimension], point[dimension], out baseIndex[dimension], out t[dimension], interpolate[0], extrapolate[0]);
            }
            else
            {
                FindBracket(axes[dimension], point[dimension], out baseIndex[dimension], out t[dimension], interpolate[dimension], extrapolate[dimension]);
            }
        }

        // multilinear interpolation over hypercube
        double result = 0.0;
        int corners = 1 << numberOfDimensions; // 2^n
        // Each bit of mask picks the lower (0) or upper (1) grid point on one axis, so 3
        // dimensions give 8 corners. A corner's weight is the product of t or 1 - t per axis: for
        // t = [0.25, 0.5], mask 1 (upper on axis 0 only) weighs 0.25 * 0.5 = 0.125.
        for (int mask = 0; mask < corners; mask++)
        {
            double weight = 1.0;
            int flatIndex = 0;
            for (int dimension = 0; dimension < numberOfDimensions; dimension++)
            {
                bool upper = (mask >> dimension & 1) != 0;
                weight *= upper ? t[dimension] : 1.0 - t[dimension];
                int index = upper ? baseIndex[dimension] + 1 : baseIndex[dimension];
                flatIndex += index * stride[dimension];
            }
            // The weights sum to 1; with extrapolation some are negative.
            if (weight != 0.0) { result += weight * values[flatIndex]; }
        }

        return result;
    }
#endregion

#region int[] CalculateStrides(int[] axisLengths)
    /// <summary>
    /// The last axis has stride 1 and each earlier one is the product of all later lengths, e.g.
    /// lengths [3, 4, 5] give [20, 5, 1]. At least one length is required; Interpolate rejects zero
    /// dimensions before calling.
    /// </summary>
    public static int[] CalculateStrides(int[] axisLengths)
    {
        int numberOfDimensions = axisLengths.Length;
        int[] stride = new int[numberOfDimensions];
        stride[numberOfDimensions - 1] = 1;
        for (int dimension = numberOfDimensions - 2; dimension >= 0; dimension--)
        {
            stride[dimension] = stride[dimension + 1] * axisLengths[dimension + 1];
        }
        return stride;
    }
#endregion

#region int[] GetNDIndexFromFlatIndex(int[] stride, int flatIndex)
    /// <summary>
    /// Reverses the stride mapping by dividing from the outermost axis inward and keeping the
    /// remainder, e.g. strides [4, 1] and flat index 9 give [2, 1].
    /// </summary>
    public static int[] GetNDIndexFromFlatIndex(int[] stride, int flatIndex)
    {
        int[] ndIndex = new int[stride.Length];
        for (int dimension = 0; dimension < stride.Length; dimension++)
        {
            ndIndex[dimension] = flatIndex / stride[dimension];
            flatIndex %= stride[dimension];
        }
        return ndIndex;
    }
#endregion

/// <summary>
/// Sets lo to the lower index of the segment to use and t to x's fraction along it, 0 at axis[lo]
/// and 1 at axis[lo + 1]. With axis [0, 10, 20], x = 15 gives lo = 1, t = 0.5. Outside the range, t
/// is clamped to 0 or 1 unless extrapolate is set; then the end segment is extended, so x = 25
/// gives lo = 1, t = 1.5. With interpolate false t is 0, taking the lower grid point.
/// </summary>
private static void FindBracket(ReadOnlySpan<double> axis, double x, out int lo, out double t, bool interpolate, bool extrapolate)
{
    int n = axis.Length;

    // Right edge is a special case: return last segment, t=1
    if (x == axis[n - 1])
    {
        lo = n - 2;
        double span1 = axis[n - 1] - axis[n - 2];
        t = span1 == 0.0 ? 1.0 : 1.0;
        return;
    }

    // Standard case: find bracket using upper bound
    int hi = UpperBound(axis, x);

    // Handle left edge and out-of-range cases
    if (hi == 0)
    {
        // hi == 0 means x < axis[0], so the first segment is used.
        lo = 0;
        if (!extrapolate)
        {
            t = 0.0;
            return;
        }
    }
    else if (hi >= n)
    {
        // hi >= n means x > axis[n - 1], since equality was handled above, so the last segment is
        // used.
        lo = n - 2;
        if (!extrapolate)
        {
            t = 1.0;
            return;
        }
    }
    else
    {
        lo = hi - 1;
    }

    double span = axis[lo + 1] - axis[lo];
    // Checked after the edge cases, so with interpolate false a clamped right edge still keeps t =
    // 1 and the last point.
    if (span == 0.0 || !interpolate)
    {
        t = 0.0;
        return;
    }
    else
    {
        t = (x - axis[lo]) / span;
    }
}

    // Returns index of the first element greater than x in a strictly
    // increasing slice axis (like upper_bound). If x == last element, returns
    // Length. Otherwise defined normal behavior.
    private static int UpperBound(ReadOnlySpan<double> axis, double x)
    {
        // left and right narrow so entries before left are <= x and entries from right on are > x;
        // with [0, 10, 20], x = 10 returns 2 and x = -5 returns 0.
        int left = 0;
        int right = axis.Length;

        while (left < right)
        {
            int mid = left + (right - left) / 2;

            if (x < axis[mid]) { right = mid; }
            else { left = mid + 1; }
        }

        return left;
    }

}
