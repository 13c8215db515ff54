/*
 * Non-generic list view of the collection. Redeclaring the indexer, Count and IndexOf settles the
 * ambiguity between IList and the read-only base.
 */
using System.Collections;

namespace BeldeVel.Core.NETStandard.Extensions;

public interface IHHObservableCollection : IReadOnlyHHObservableCollection, IList
{
    object this[int index] { get; }

    int Count { get; }

    int IndexOf(object value);
}
