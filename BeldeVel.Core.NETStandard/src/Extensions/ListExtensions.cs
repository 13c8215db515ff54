/*
 * Deletes every element that matches the predicate. The matches are first copied with ToList, so
 * the list is not changed while Where is enumerating it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class ListExtensions
{
   public static void RemoveAll<T>(this IList<T> list, Func<T, bool> predicate)
   {
      foreach (var item in list.Where(predicate).ToList())
      {
         list.Remove(item);
      }
   }
}
