using BeldeVel.Core.Units;
using System;
using System.ComponentModel;

namespace BeldeVel.Core.Units
{
    public interface IDisplayQuantity : INotifyPropertyChanged, IComparable
    {
        double? BaseUnitValue { get; set; }

        eDimension Dimension { get; }

        /// <summary>
        /// Gets or sets the string repesentation of the display unit. Settings this property may result slow execution in newly used units
        /// because the display unit needs to be constructed it.
        /// </summary>
        string DisplayUnit { get; set; }

        double? DisplayUnitValue { get; set; }

        /// <summary>
        /// Gets or sets the value from the display unit value specified by the unit parameter
        /// </summary>
        /// <param name="unit">The string representation of the unit to convert to.</param>
        /// <returns>Returns the display unit value or throws an exception if an error occurs.</returns>
        double? this[string unit] { get; set; }

        IDisplayQuantity Clone();

        bool Equals(object obj);

        bool Equals(double? newValue, bool isDisplayUnitValue);

        /// <summary>
        /// Gets the value of the unit specified by the unit parameter
        /// </summary>
        /// <param name="unit">The string representation of the unit to convert to.</param>
        /// <returns>Returns a nullable double with the unit value value or throws an exception if an error occurs.</returns>
        double? GetAsUnit(string unit);

        int GetHashCode();

        bool SetBaseUnitValue(double? newBaseUnitValue);

        bool SetDisplayUnitValue(double? newDisplayUnitValue);

        string ToString();

    }
}
