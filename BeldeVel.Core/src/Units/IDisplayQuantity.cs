/*
 * Describes a quantity of one eDimension that is held as a nullable base-unit value and shown in a
 * chosen display unit; ToStringInvariant writes BaseUnitValue for it.
 */
using System;
using System.ComponentModel;

namespace BeldeVel.Core.Units;

public interface IDisplayQuantity : INotifyPropertyChanged, IComparable
{
    eDimension Dimension { get; }
    double? BaseUnitValue { get; set; }
    string DisplayUnit { get; set; }
    double? DisplayUnitValue { get; set; }
    double? this[string unit] { get; set; }

    bool SetDisplayUnitValue(double? newDisplayUnitValue);
    bool SetBaseUnitValue(double? newBaseUnitValue);
    IDisplayQuantity Clone();
    bool Equals(object? obj);
    bool Equals(double? newValue, bool isDisplayUnitValue);
    double? GetAsUnit(string unit);
    int GetHashCode();
    string ToString();
}
