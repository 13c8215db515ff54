/*
 * Covariant read-only view: because T is declared out, a collection of a derived type can be used
 * where one of its base type is expected. Its LINQ-style methods are interface members, so calls
 * through this interface bind to them instead of to the System.Linq extension methods.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BeldeVel.Core.NETStandard.Extensions;

[CollectionBuilder(typeof(ReadOnlyHHObservableCollectionBuilder), nameof(ReadOnlyHHObservableCollectionBuilder.Create))]
public interface IReadOnlyHHObservableCollection<out T> : IReadOnlyHHObservableCollection, IReadOnlyList<T>
{
    event EventHandler AfterCollectionChanged;

    T this[int index] { get; }

    /// <summary>
    /// The new modifier hides the inherited Count members, so a Count call through this interface
    /// resolves to a single member.
    /// </summary>
    new int Count { get; }

    IEnumerable<TResult> Select<TResult>(Func<T, TResult> selector);

    IEnumerable<T> Where(Func<T, bool> predicate);

    bool Any(Func<T, bool> predicate);

    bool Any();

    bool All(Func<T, bool> predicate);

    T First(Func<T, bool> predicate);

    T First();

    T FirstOrDefault(Func<T, bool> predicate);

    T FirstOrDefault();

    T Single(Func<T, bool> predicate);

    T Single();

    T SingleOrDefault(Func<T, bool> predicate);

    T SingleOrDefault();

    T Last(Func<T, bool> predicate);

    T Last();

    T LastOrDefault(Func<T, bool> predicate);

    T LastOrDefault();

    int FindIndex(Predicate<T> match);
}
