/*
 * Writable property bag. The setters return bool, BeforePropertyChanged receives the name and the
 * new value and returns a bool, and Equals compares a stored value by property name.
 */
using System;

namespace BeldeVel.Core.NETStandard.DynamicWrappers;

public interface ITypeWrapper<T> : IReadOnlyTypeWrapper<T>
{
    bool SetPropertyValue(string aName, T aValue);

    bool SetInternalPropertyValue(string aName, T aValue);

    Func<string, T, bool> BeforePropertyChanged { get; set; }

    bool Equals(string aPropertyName, T aValue);

    bool InternalEquals(string aPropertyName, T aValue);
}
