/*
 * Copies the span's items, in order, into a new HHObservableCollection and returns it typed as
 * IHHObservableCollection.
 */
using System;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class HHObservableCollectionBuilder
{
   public static IHHObservableCollection<T> Create<T>(ReadOnlySpan<T> items)
   {
      HHObservableCollection<T> collection = [];

      foreach (var item in items)
      {
         collection.Add(item);
      }

      return collection;
   }
}
