/*
 * Collects value ranges for plot axes. MinMax tracks a single range, and MinMaxResult keeps one
 * range for X and one for each Y axis key, fed from raw values or from an axis's absolute limits.
 * SetMinMaxXY then widens any range that holds a single value, so no axis ends up with a span of
 * zero.
 */
using System.Collections.Generic;

namespace BeldeVel.Core.NETStandard.Graphing;

public class MinMax
{
    public MinMax()
    {
        // The inverted starting bounds make the first Add set both bounds, and IsValid stays false
        // until a value is added.
        Min = double.MaxValue;
        Max = double.MinValue;
    }

    public double Min { get; private set; }

    public double Max { get; private set; }

    public bool IsValid => Min < double.MaxValue && Max > double.MinValue;

    public void Add(double value)
    {
        if (value < Min) Min = value;
        if (value > Max) Max = value;
    }

    public void ForceSafeBounds()
    {
        // Only a range of zero width changes: 0 gives [0, 1], 5 gives [4, 6] and -5 gives [-6,
        // -4].
        if (Min != Max) return;

        if (Min == 0)
        {
            Min = 0;
            Max = 1;
        }
        else if (Min < 0)
        {
            Min *= 1.2;
            Max *= 0.8;
        }
        else
        {
            Min *= 0.8;
            Max *= 1.2;
        }
    }
}


public class MinMaxResult
{
    public MinMax X { get; } = new();
    public Dictionary<string, MinMax> Y { get; } = new();

    public void UpdateX(double value)
    {
        UpdateValue(value, X);
    }

    public void UpdateX(OxyPlot.Axes.Axis xaxis)
    {
        UpdateX(xaxis.AbsoluteMaximum, xaxis.AbsoluteMinimum);
    }

    public void UpdateX(double axisAbsoluteMaximum, double axisAbsoluteMinimum)
    {
        UpdateValue(axisAbsoluteMinimum, X);
        UpdateValue(axisAbsoluteMaximum, X);
    }

    public void UpdateY(double value)
    {
        UpdateY(value, "yAxis");
    }

    public void UpdateY(double value, string name)
    {
        // Throws KeyNotFoundException unless the key was first added through the UpdateY overload
        // that takes an axis key; UpdateY(double) uses the key "yAxis".
        UpdateValue(value, Y[name]);
    }

    public void UpdateY(OxyPlot.Axes.Axis yaxis)
    {
        UpdateY(yaxis.Key, yaxis.AbsoluteMaximum, yaxis.AbsoluteMinimum);
    }

    public void UpdateY(string axisKey, double axisAbsoluteMaximum, double axisAbsoluteMinimum)
    {
        if (!Y.ContainsKey(axisKey)) Y.Add(axisKey, new MinMax());

        UpdateValue(axisAbsoluteMinimum, Y[axisKey]);
        UpdateValue(axisAbsoluteMaximum, Y[axisKey]);
    }

    private static void UpdateValue(double value, MinMax minMax)
    {
        minMax.Add(value);
    }


    public void SetMinMaxXY()
    {
        X.ForceSafeBounds();
        foreach (var minMax in Y) minMax.Value.ForceSafeBounds();
    }
}
