/*
 * Shares one PropertyChangedEventArgs per property name through a process-wide singleton, so
 * raising a change notification doesn't allocate each time. Entries are never removed.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BeldeVel.Core.NETStandard.Src;

public sealed class PropertyChangedEventArgsCache
{
    public static PropertyChangedEventArgsCache Instance { get; } = new();

    private readonly Dictionary<string, PropertyChangedEventArgs> _cache = new();

    private PropertyChangedEventArgsCache()
    {
    }

    public PropertyChangedEventArgs Get(string propertyName)
    {
        // Locked because Get may be called from several threads at once.
        lock (_cache)
        {
            if (_cache.TryGetValue(propertyName, out var args)) return args;
            args = new PropertyChangedEventArgs(propertyName);
            _cache.Add(propertyName, args);

            return args;
        }
    }
}
