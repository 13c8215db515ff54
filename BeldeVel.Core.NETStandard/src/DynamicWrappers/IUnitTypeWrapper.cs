/*
 * Property bag of nullable doubles that also records, for each property, a dimension, a unit,
 * display decimals and a change-tracking tolerance, so values can be read as display quantities.
 */
using System.Collections.Generic;
using BeldeVel.Core.Units;

namespace BeldeVel.Core.NETStandard.DynamicWrappers;

public interface IUnitTypeWrapper : ITypeWrapper<double?>
{
    /// <summary>
    /// Registers the value together with its dimension, unit abbreviation, decimals and tolerance
    /// in one step; the nullable ones may be null.
    /// </summary>
    void AddProperty(string aName, double? aValue, eDimension dimension, string aUnitAbbreviation, int? displayDecimalPlaces, double? changeTrackingTolerance);

    void AddProperties(IDictionary<string, DisplayQuantityContainer> propertiesToAdd);

    void UpdateDisplayUnit(string name, string unitAbbreviation);

    IDisplayQuantity GetDisplayQuantity(string propertyName);

    double? GetPropertyValueUnrounded(string propertyName);

    int? GetNumberOfDecimalPlaces(string propertyName);

    double? GetChangeTrackingTolerance(string propertyName);

    /// <summary>
    /// Changes the decimals, the tolerance and the display unit of one property in a single call.
    /// </summary>
    void UpdateChangeTracking(string propertyName, int? displayDecimalPlaces, double? changeTrackingTolerance, string newDisplayUnit);
}
