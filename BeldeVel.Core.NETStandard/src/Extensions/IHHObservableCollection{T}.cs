/*
 * Mutable generic observable list contract. On top of IList<T> it adds range add and remove,
 * predicate removal and manual event raising. The CollectionBuilder attribute lets collection
 * expressions create instances through the builder's Create method.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BeldeVel.Core.NETStandard.Extensions;

[CollectionBuilder(typeof(HHObservableCollectionBuilder), nameof(HHObservableCollectionBuilder.Create))]
public interface IHHObservableCollection<T> : IReadOnlyHHObservableCollection<T>, IHHObservableCollection, IList<T>
{
    /// <summary>
    /// Redeclared so that calls to the indexer, Count, Clear, RemoveAt, IndexOf and IsReadOnly
    /// through this interface are not ambiguous between IList&lt;T&gt;, IList and the read-only
    /// bases.
    /// </summary>
    T this[int index] { get; set; }

    int Count { get; }

    void Clear();

    void RemoveAt(int index);

    int IndexOf(T item);

    bool IsReadOnly { get; }

    void Add(T item, out int index);

    void AddRange(IEnumerable<T> items);

    /// <summary>
    /// A List argument binds to this overload rather than the IEnumerable one through normal
    /// overload resolution.
    /// </summary>
    void AddRange(List<T> items);

    void RemoveAll(Func<T, bool> predicate);

    void RemoveRange(IEnumerable<T> items);

    void RaiseBeforeCollectionChangedEvent(System.Collections.Specialized.NotifyCollectionChangedAction action);

    void RaiseResetEvent();

    void RaiseAddEvent(T itemAdded);
}
