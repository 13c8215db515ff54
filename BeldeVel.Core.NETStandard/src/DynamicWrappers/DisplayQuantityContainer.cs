/*
 * Pairs a display quantity, which is fixed once constructed, with optional decimal-place and
 * change-tolerance settings that stay editable.
 */
using System.Diagnostics;
using BeldeVel.Core.Units;

namespace BeldeVel.Core.NETStandard.DynamicWrappers;

/// <summary>
/// Debuggers step over these members rather than into them.
/// </summary>
[DebuggerStepThrough]
public class DisplayQuantityContainer
{
    public DisplayQuantityContainer(IDisplayQuantity displayQuantity, int? displayDecimalPlaces, double? changeTrackingTolerance)
    {
        DisplayQuantity = displayQuantity;
        DisplayDecimalPlaces = displayDecimalPlaces;
        ChangeTrackingTolerance = changeTrackingTolerance;
    }

    public DisplayQuantityContainer(double? value, eDimension dimension, string unitAbbreviation, int? displayDecimalPlaces, double? changeTrackingTolerance)
    {
        // Unlike the first constructor, this one builds the quantity itself through the helper,
        // from the given dimension, value and unit abbreviation.
        DisplayQuantity = BeldeVel.Core.NETStandard.Helpers.DisplayQuantity.From(dimension, value, unitAbbreviation);
        DisplayDecimalPlaces = displayDecimalPlaces;
        ChangeTrackingTolerance = changeTrackingTolerance;
    }

    public IDisplayQuantity DisplayQuantity { get; }

    /// <summary>
    /// Unlike the quantity, this setting and the tolerance below can be changed after construction.
    /// </summary>
    public int? DisplayDecimalPlaces { get; set; }

    public double? ChangeTrackingTolerance { get; set; }
}
