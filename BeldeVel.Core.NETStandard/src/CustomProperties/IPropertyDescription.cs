/*
 * Description of a custom property with a dimension, a unit and a default value held as text.
 * Display decimals and change-tracking tolerance are nullable, so null means they are not set.
 */
using BeldeVel.Core.Enums;
using BeldeVel.Core.Units;

namespace BeldeVel.Core.NETStandard.CustomProperties;

public interface IPropertyDescription : IBasePropertyDescription
{
    eDimension Dimension { get; }

    string Unit { get; }

    int? DisplayDecimalPlaces { get; }

    string DefaultValue { get; }

    double? ChangeTrackingTolerance { get; }
}
