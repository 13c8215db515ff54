/*
 * Dynamic property bag keyed by string names, with values of type T, that raises both
 * PropertyChanged and AfterPropertyChanged. Each property has a public and an internal getter, and
 * a handler can subscribe to value changes. Despite the ReadOnly name, it declares AddProperty and
 * RemoveProperty.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BeldeVel.Core.NETStandard.DynamicWrappers;

public interface IReadOnlyTypeWrapper<T> : INotifyPropertyChanged, IAfterNotifyPropertyChanged
{
    IEnumerable<string> GetAllPropertyNames();

    T GetPropertyValue(string aPropertyName);

    T GetInternalPropertyValue(string aPropertyName);

    void AddProperty(string aName, T aValue);

    void AddProperties(IDictionary<string, T> propertiesToAdd);

    bool ContainsProperty(string name);

    void RemoveProperty(string name);

    IEnumerable<T> Values { get; }

    void SubscribeToTypeWrapperValueChangedNotifications(ITypeWrapperValueChangedHandler typeWrapperValueChangedHandler);
}
