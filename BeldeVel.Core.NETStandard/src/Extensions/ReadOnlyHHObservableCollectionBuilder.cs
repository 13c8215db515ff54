/*
 * Copies the span's items, in order, into a new HHObservableCollection and returns it typed only
 * as IReadOnlyHHObservableCollection.
 */
using System;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class ReadOnlyHHObservableCollectionBuilder
{
   public static IReadOnlyHHObservableCollection<T> Create<T>(ReadOnlySpan<T> items)
   {
      HHObservableCollection<T> collection = [];
      foreach (var item in items)
      {
         collection.Add(item);
      }

      return collection;
   }
}
