/*
 * Abstract base that adds constructors on top of BaseAbstractHHObservableCollection, with
 * lazyHandleItemChangedEvent defaulting to true, and exposes enumeration over the inner
 * _originalList.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace BeldeVel.Core.NETStandard.Extensions;

/// <summary>
/// A safe replacement for ObservableCollection. (Can be subscribed to from multiple threads)
/// </summary>
[DebuggerStepThrough]
public abstract class AbstractHHObservableCollection<T> : BaseAbstractHHObservableCollection<T>
{
   protected AbstractHHObservableCollection() : this(true)
   {
   }

   protected AbstractHHObservableCollection(bool lazyHandleItemChangedEvent) : base(lazyHandleItemChangedEvent)
   {
   }

   protected AbstractHHObservableCollection(bool lazyHandleItemChangedEvent, int capacity) : base(lazyHandleItemChangedEvent, capacity)
   {
   }

   /// <summary>
   /// Returns List's struct enumerator, so foreach over this type binds here and walks
   /// _originalList directly; changing the list mid-loop makes it throw InvalidOperationException.
   /// </summary>
   public List<T>.Enumerator GetEnumerator()
   {
      return _originalList.GetEnumerator();
   }
}
