/*
 * Keeps observable lists for bound views in three forms: a sorted list that caches each item's
 * sort key in a parallel key list, sorted and unsorted filtered views that forward work to a
 * backing list built by GetBackingList, and a list that mirrors a source through a selector. In
 * the sorted list, _keys must stay index-aligned with _originalList, so every add, remove and
 * compaction changes both together. A key update in the sorted view goes first to its backing
 * sorted list with events suppressed, then to each filtered list that holds the item, and the view
 * then raises one Move itself. The mirror listens to the source's CollectionChanged, and to
 * ListItemChanged when property names are given, and turns each change into adds, inserts,
 * removals, replacements or a full rebuild.
 */
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using BeldeVel.Core.NETStandard.Helpers;
namespace BeldeVel.Core.NETStandard.Extensions
{
[global::System.Diagnostics.DebuggerStepThroughAttribute]

public class SortedHHObservableCollection<TKey, TValue> : AbstractHHObservableCollection<TValue>, ISortedHHObservableCollection<TKey, TValue>
{
	/// <summary>
	/// Runs once per added or updated item; its results are cached in _keys so comparisons need not
	/// call it again.
	/// </summary>
	readonly Func<TValue, TKey> _getSortKey;
	readonly IComparer<TKey> _comparer;
	/// <summary>
	/// Index i holds the key of _originalList[i]; every change to the item list must make the same
	/// change here.
	/// </summary>
	protected readonly List<TKey> _keys = [];

	public SortedHHObservableCollection(Func<TValue, TKey> getSortKey, IComparer<TKey> comparer)
	{
		_getSortKey = getSortKey;
		_comparer = comparer;
	}

	/// <summary>
	/// OrderBy is stable, so items with equal keys keep their incoming order; keys 3,1,2 give the
	/// batch order 1,2,3, and the keys are appended in that same order before the items are passed
	/// to base.AddRange.
	/// </summary>
	protected override void OrderAndAddItemsInternal(List<TValue> items)
	{
		var sortedItems = items.OrderBy(_getSortKey, _comparer).ToList();
		_keys.AddRange(sortedItems.Select(_getSortKey));
		base.AddRange(sortedItems);
	}

	/// <summary>
	/// Removes only the cached key; the caller is responsible for removing the item at the same
	/// index.
	/// </summary>
	protected override void RemoveSortKey(int index)
	{
		_keys.RemoveAt(index);
	}

	public override void Add(TValue item)
	{
		Add(item, out _);
	}

	/// <summary>
	/// index reports the position that the sorted insert chose; callers cannot choose it.
	/// </summary>
	public override void Add(TValue item, out int index)
	{
		AddSortedInternal(item, out index);
	}

	public override void AddRange(List<TValue> items)
	{
		AddRangeSortedInternal(items);
	}

	/// <summary>
	/// Keys are cleared together with the items so the two lists never differ in length.
	/// </summary>
	public override void Clear()
	{
		_keys.Clear();
		base.Clear();
	}

	/// <summary>
	/// An item's position is set by its key, so inserting at an arbitrary index would break the
	/// order; this always throws.
	/// </summary>
	public override void Insert(int index, TValue item)
	{
		throw new NotSupportedException("Inserting not possible in a sorted list");
	}

	public void HandleKeyUpdated(TValue updatedItem)
	{
		HandleKeyUpdated(updatedItem, true);
	}

	/// <summary>
	/// Callers compare the two indexes to detect a move; passing false lets a wrapping view raise
	/// its own event, as SortedViewedHHObservableCollection does.
	/// </summary>
	public (int OriginalIndex, int NewIndex) HandleKeyUpdated(TValue updatedItem, bool raiseCollectionChanged)
	{
		return HandleKeyUpdatedInternal(updatedItem, raiseCollectionChanged);
	}

	protected override int AddItemToListInSortedPosition(TValue item)
	{
		// Both lists are passed so the helper can place the item and its key at matching indexes.
		return HHObservableCollectionHelpers.AddItemToListInSortedPosition(item, _getSortKey, _comparer, _originalList, _keys);
	}

	/// <summary>
	/// The key at the same index is dropped after the base removal, keeping _keys aligned.
	/// </summary>
	protected override void OnItemRemovedFromOriginalList(int index)
	{
		base.OnItemRemovedFromOriginalList(index);
		_keys.RemoveAt(index);
	}

	/// <summary>
	/// Computes the key once; returns true only when the new key means the item must move,
	/// otherwise refreshes any stale cached key in place and reports no move.
	/// </summary>
	protected override bool WouldIndexOrKeyChange(TValue updatedItem, int indexOfItem)
	{
		var keyOfUpdatedItem = _getSortKey(updatedItem);

		if (HHObservableCollectionHelpers.WouldIndexChange(keyOfUpdatedItem, indexOfItem, _comparer, _originalList, _getSortKey))
		{
			return true;
		}

		// When neither the index nor the cached key changes, nothing needs updating.
		if (!HHObservableCollectionHelpers.WouldKeyChange(keyOfUpdatedItem, indexOfItem, _comparer, _keys))
		{
			return false;
		}

		HHObservableCollectionHelpers.UpdateSortKey(keyOfUpdatedItem, indexOfItem, _keys);

		// We already know that the index is not changing
		return false;
	}

	/// <summary>
	/// Removes all matches in one compacting pass and raises a single Reset instead of one event
	/// per item. Example: A,B,C,D with B and D matching: the first match is at 1, so targetIndex is
	/// 1; C (source 2) moves to 1 along with its key, and targetIndex becomes 2; D is skipped;
	/// RemoveRange(2, 2) trims the tail, leaving A,C.
	/// </summary>
	public override void RemoveAll(Func<TValue, bool> predicate)
	{
		if (predicate == null)
		{
			throw new ArgumentNullException(nameof(predicate));
		}

		// The count is read before any change; the loop bounds and trim length depend on it.
		var numListItems = _originalList.Count;
		if (numListItems == 0)
		{
			return;
		}

		// Find the first item to remove.
		var indexOfFirstItemToRemove = -1;
		for (var i = 0; i < numListItems; i++)
		{
			if (predicate(_originalList[i]))
			{
				indexOfFirstItemToRemove = i;
				break;
			}
		}

		// If no item matches, we have nothing to do.
		if (indexOfFirstItemToRemove == -1)
		{
			return;
		}

		// The before-event fires only after a match is found, so a call that matches nothing
		// raises no events.
		if (RaiseCollectionChangedEvents)
		{
			RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
		}

		// We remove the first element as we already know it needs removing (via its index).
		RemoveNotifyPropertyChangedHandler(_originalList[indexOfFirstItemToRemove]);

		// We gonna move elements in the target list. This is the target spot for the next element. 
		var targetIndex = indexOfFirstItemToRemove;

		// We know which spot to start checking the subsequent items. We know that the spot of indexToSkip should be empty, so starting at 0 or indexToSkip would be the same here
		for (var sourceIndex = indexOfFirstItemToRemove + 1; sourceIndex < numListItems; sourceIndex++)
		{
			var itemToCheck = _originalList[sourceIndex];
			if (predicate(itemToCheck))
			{
				// Every removed item loses its change handler; items that stay keep theirs even
				// when they shift forward.
				RemoveNotifyPropertyChangedHandler(itemToCheck);
			}
			else
			{
				// Check if we already had some items to remove -> if so, we need to move this element forwards
				if (targetIndex != sourceIndex)
				{
					// Move the non-matching item to the front
					_originalList[targetIndex] = itemToCheck;
					// Move key of that element forwards too 
					_keys[targetIndex] = _keys[sourceIndex];
				}

				// Increment the index of the non-matching items, as we encountered a non-matching item
				targetIndex++;
			}
		}

		// Instead of usign RemoveAt several times, we can now safely (via the order of the items) Remove the range of items that are now at the end, and don't match to perform a range remove. 
		if (targetIndex < numListItems)
		{
			// Keys are trimmed by the same range, keeping them aligned with the compacted items.
			_originalList.RemoveRange(targetIndex, numListItems - targetIndex);
			_keys.RemoveRange(targetIndex, numListItems - targetIndex);
		}

		// Count and indexer notifications are raised even when collection-changed events are
		// turned off.
		OnCountPropertyChanged();
		OnIndexerPropertyChanged();

		if (RaiseCollectionChangedEvents)
		{
			// Reset is used because any number of items shifted at once.
			RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<TValue>(NotifyCollectionChangedAction.Reset));
		}
	}
}
[global::System.Diagnostics.DebuggerStepThroughAttribute]

public class SortedViewedHHObservableCollection<SortKeyType, FilterKeyType, ListItemType> : AbstractViewedHHObservableCollection<FilterKeyType, ListItemType>, ISortedViewedHHObservableCollection<SortKeyType,FilterKeyType, ListItemType>
{
	protected Func<ListItemType, SortKeyType> _getSortKey;
	protected IComparer<SortKeyType> _comparer;

	/// <summary>
	/// GetBackingList reads _getSortKey and _comparer, so they are assigned before
	/// InitializeBackingList.
	/// </summary>
	public SortedViewedHHObservableCollection(Func<ListItemType, SortKeyType> getSortKey, IComparer<SortKeyType> comparer)
	{
		_getSortKey = getSortKey;
		_comparer = comparer;
		InitializeBackingList();
	}

	/// <summary>
	/// The cast holds because GetBackingList always returns a SortedHHObservableCollection; the
	/// backing list reorders itself without raising events so that this view raises the only Move.
	/// </summary>
	public virtual void HandleKeyUpdated(ListItemType updatedItem)
	{
		// Update sortkeys in all collections
		var (originalIndex, newIndex) = ((SortedHHObservableCollection<SortKeyType, ListItemType>)(object)_backingList).HandleKeyUpdated(updatedItem, false);
		// When the index is unchanged, any new key has already been stored in place, so no event
		// is raised, but the filtered lists still refresh their cached keys.
		if (originalIndex != newIndex && RaiseCollectionChangedEvents)
		{ 	
			RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Move);
		}

		// Update sort keys in filtered collections
		using (_lockObject.EnterScope())
		{
			// This clone is intentional, as SortedRawViewNotOptimized should be able to remove list items from other indexes.
			foreach (var filteredList in _filteredLists.ToArray())
			{
				var filteredCollectionToSort = filteredList.Value.Collection;
				// Only filtered lists that contain the item are re-sorted; the single-argument
				// overload raises each list's own events.
				if (filteredCollectionToSort.Contains(updatedItem))
				{
					((SortedHHObservableCollection<SortKeyType, ListItemType>)(object)filteredCollectionToSort).HandleKeyUpdated(updatedItem);
				}
			}
		}

		if (originalIndex != newIndex && RaiseCollectionChangedEvents)
		{
			// The event reports the indexes from the backing list, not from any filtered list.
			RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<ListItemType>(NotifyCollectionChangedAction.Move, updatedItem, newIndex, originalIndex));
		}
	}

	protected override IHHObservableCollection<ListItemType> GetBackingList()
	{
		// The casts in HandleKeyUpdated depend on this list being sorted.
		return new SortedHHObservableCollection<SortKeyType, ListItemType>(_getSortKey, _comparer);
	}

	/// <summary>
	/// Added items are forwarded to every filtered list, using a snapshot taken under the lock.
	/// </summary>
	protected override void HandleCollectionChangedAdd(HHNotifyCollectionChangedEventArgs<ListItemType> hhEventArgs)
	{
		using (_lockObject.EnterScope())
		{
			// This clone is intentional, as SortedRawViewNotOptimized should be able to remove list items from other indexes.
			foreach (var filteredList in _filteredLists.Values.ToArray())
			{
				filteredList.HandleItemsAddedToMainList(hhEventArgs.HHNewItems);
			}
		}
	}
}
[global::System.Diagnostics.DebuggerStepThroughAttribute]

public class SynchronizedHHObservableCollection<TSource, TTarget> : HHObservableCollection<TTarget>, IDisposable
{
	/// <summary>
	/// Non-null from construction until Dispose, which sets both fields to null.
	/// </summary>
	[DisallowNull] private IReadOnlyHHObservableCollection<TSource>? _source;
	[DisallowNull] private Func<TSource, TTarget>? _selector;

	/// <summary>
	/// Matches a source item against a target item; when set, it is used instead of re-running the
	/// selector to find the target.
	/// </summary>
	private readonly Func<TSource, TTarget, bool>? _equalityComparer;
	/// <summary>
	/// A HashSet gives fast name lookups; when it is null or empty, ListItemChanged is never
	/// subscribed.
	/// </summary>
	private readonly HashSet<string>? _sourcePropertiesToNotifyOn;
	private readonly bool _discardNullItems;
	/// <summary>
	/// Called on each target item that leaves the list, whether by removal, replacement, reset or
	/// disposal.
	/// </summary>
	private Action<TTarget>? _itemDispose;

	public SynchronizedHHObservableCollection(IReadOnlyHHObservableCollection<TSource> source, Func<TSource, TTarget> selector)
				: this(source, selector, null, null, null)
	{

	}

	public SynchronizedHHObservableCollection(IReadOnlyHHObservableCollection<TSource> source, Func<TSource, TTarget> selector, Func<TSource, TTarget, bool>? equalityComparer, Action<TTarget>? itemDispose, IEnumerable<string>? sourcePropertiesToNotifyOn) : this(source, selector, equalityComparer, itemDispose, sourcePropertiesToNotifyOn, false)
	{
	}

	/// <summary>
	/// Fields are set first, Initialize fills the list from the current source, and only then are
	/// events subscribed, so no source change is handled against a half-built list.
	/// </summary>
	public SynchronizedHHObservableCollection(IReadOnlyHHObservableCollection<TSource> source, Func<TSource, TTarget> selector, Func<TSource, TTarget, bool>? equalityComparer, Action<TTarget>? itemDispose, IEnumerable<string>? sourcePropertiesToNotifyOn, bool discardNullItems) {
		_source = source;
		_selector = selector;
		_equalityComparer = equalityComparer;
		_itemDispose = itemDispose;
		_sourcePropertiesToNotifyOn = sourcePropertiesToNotifyOn?.ToHashSet();
		_discardNullItems = discardNullItems;

		Initialize();
		_source.CollectionChanged += _source_CollectionChanged;

		// The null-forgiving access in _source_ListItemChanged relies on this condition, because
		// the handler is attached only when names exist.
		if (_sourcePropertiesToNotifyOn?.Any() == true)
		{
			_source.ListItemChanged += _source_ListItemChanged;
		}
	}

	private void Initialize()
	{
		if (_discardNullItems)
		{
			// Items the selector maps to null are left out, so target indexes can differ from
			// source indexes.
			AddRange(_source.Select(_selector).Where(x => x != null)!);
		} else
		{
			AddRange(_source.Select(_selector));
		}
		
	}

	#region Property Changed

	/// <summary>
	/// Changes to property names that were not listed are ignored.
	/// </summary>
	private void _source_ListItemChanged(object? sender, ListItemChangedEventArgs e)
	{
		if (!_sourcePropertiesToNotifyOn!.Contains(e.PropertyName))
		{
			return;
		}

		// Handle IsNull target selectors (that is if _discardNullItems is true)
		if (_discardNullItems)
		{
			ListItemChangedDiscardNullItems(e);
		} else
		{
			ListItemChangedWithNullItems(e);
		}
	}

	private void ListItemChangedDiscardNullItems(ListItemChangedEventArgs e)
	{
		// A null projection means the item no longer belongs in the list, so the whole list is
		// reconciled with the source.
		var newItem = _selector!((TSource)e.ChangedItem);
		// Target element does not exist
		if (newItem == null)
		{
			RemoveItems();

			return;
		}

		var indexOfUpdatedItem = -1;
		// Without a comparer, IndexOf finds the target only if the selector returns an item equal
		// to the one already stored.
		if (_equalityComparer != null) {
			// Try to find the element by equality comparer
			indexOfUpdatedItem = _originalList.FindIndex(x => _equalityComparer((TSource)e.ChangedItem, x));
		} else
		{
			// Try to find the index of the new instance within the list
			indexOfUpdatedItem = _originalList.IndexOf(newItem);
		}

		// Element does not already exist in target
		if (indexOfUpdatedItem < 0) {
			// If Target is empty, add new element
			if (_originalList.Count == 0)
			{
				Add(newItem);
				return;
			}

			// Replace existing elements by potentially adding new elements and removing obsolete other elements
			RemoveItems();

			// The position is recomputed from the source, because earlier source items may have
			// null projections.
			var newIndex = GetInsertIndex((TSource)e.ChangedItem);
			Insert(newIndex, newItem);
			return;
		}

		var originalObject = _originalList[indexOfUpdatedItem];


		if (RaiseCollectionChangedEvents)
		{
			RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Replace);
		}

		// The old target is disposed and detached before removal, then the new one goes to a
		// freshly computed index, which can differ from the old one; the event reports only the
		// new index.
		_itemDispose?.Invoke(originalObject);
		RemoveNotifyPropertyChangedHandler(originalObject);

		_originalList.RemoveAt(indexOfUpdatedItem);
		var insertIndex = GetInsertIndex((TSource)e.ChangedItem);
		_originalList.Insert(insertIndex, newItem);

		AddNotifyPropertyChangedHandler(newItem);

		if (RaiseCollectionChangedEvents)
		{
			RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<TTarget>(NotifyCollectionChangedAction.Replace, newItem, originalObject, insertIndex));
		}

	}

	/// <summary>
	/// Re-projects the whole source without nulls and removes every target item not in that set,
	/// disposing each one after Remove; Except uses the default equality of TTarget.
	/// </summary>
	private void RemoveItems()
	{
		var newValues = _source.Select(_selector).Where(x => x != null).ToList();
		var removedItems = this.Cast<TTarget>().Except(newValues!).ToList();

		foreach (var removedItem in removedItems)
		{
			Remove(removedItem);
			_itemDispose?.Invoke(removedItem);
		}
	}
	/// <summary>
	/// Counts the non-null projections before the item. Example: source a,b,c where b maps to null;
	/// for c (source index 2), a counts and b does not, so the result is 1. A missing item goes to
	/// the end.
	/// </summary>
	private int GetInsertIndex(TSource newItem) {
		var index = _source.IndexOf(newItem);
		if (index < 0) // Item is not contained, and thus not inserted
		{
			return Count; // Insert at the end
		}

		// We need to search the target elements, as they may not be the same number
		var insertIndex = 0;
		// The selector runs again for every earlier source item, so the cost grows with the item's
		// position.
		for (var i = 0; i < index; i++) {
			// Get the target element of the item at the same index in the source
			var sourceItem = _source[i];
			var targetItem = _selector!(sourceItem);

			// If the targetItem is not null (it shouldn't business rules should catch null values), we have passed one valid item
			if (targetItem != null)
			{
				insertIndex++;
			}
		}

		return insertIndex;
	}

	/// <summary>
	/// Without a comparer, the source index is used as the target index, which holds only while
	/// every source item has exactly one target.
	/// </summary>
	private void ListItemChangedWithNullItems(ListItemChangedEventArgs e)
	{
		int index;
		if (_equalityComparer != null)
		{
			index = _originalList.FindIndex(x => _equalityComparer((TSource)e.ChangedItem, x));
		} else
		{
			index = _source.IndexOf((TSource)e.ChangedItem);
		}

		if (index < 0)
		{
			return;
		}

		TTarget oldValue = _originalList[index];


		if (RaiseCollectionChangedEvents)
		{
			RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Replace);
		}

		// Null old values are never passed to the dispose action.
		if (oldValue is not null)
		{
			_itemDispose?.Invoke(oldValue);
		}

		RemoveNotifyPropertyChangedHandler(oldValue);

		// The replacement keeps the same index, so there is no reordering in this mode.
		_originalList.RemoveAt(index);
		var newValue = _selector!((TSource)e.ChangedItem);
		if (_equalityComparer != null)
		{
			newValue = _selector((TSource)e.ChangedItem);
		}

		_originalList.Insert(index, newValue);
		AddNotifyPropertyChangedHandler(newValue);

		if (RaiseCollectionChangedEvents)
		{
			RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<TTarget>(NotifyCollectionChangedAction.Replace, newValue, oldValue, index));
		}
	}
	#endregion

	#region Collection Changed

	/// <summary>
	/// The mode fixed at construction decides how every source change is handled.
	/// </summary>
	private void _source_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
	{
		if (_discardNullItems)
		{
			HandleCollectionChangedWithDiscardNullItems(e);
		} else
		{
			HandleCollectionChangedDefault(e);
		}
	}

	private void HandleCollectionChangedDefault(NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Reset:
			{
				// A Filter-flavoured Reset carries the new items, which are projected and added;
				// any other Reset rebuilds the whole list.
				if (e is HHNotifyCollectionChangedEventArgs<TSource> hhEventArgs && hhEventArgs.HHNotifyCollectionChangedAction == HHNotifyCollectionChangedAction.Filter)
				{
					for (int i = 0; i < hhEventArgs.HHNewItems.Count; i++)
					{
						if (hhEventArgs.HHNewStartingIndex == -1)
						{
							Add(_selector!(hhEventArgs.HHNewItems[i]));
						} else
						{
							Insert(hhEventArgs.HHNewStartingIndex + i, _selector!(hhEventArgs.HHNewItems[i]));
						}
					}
				} else
				{
					HandleResetList();
				}

				break;
			}
			case NotifyCollectionChangedAction.Add:
				for (int i = 0; i < e.NewItems!.Count; i++)
				{
					var addedItem = (TSource)e.NewItems[i]!;
					if (e.NewStartingIndex == -1)
					{
						Add(_selector!(addedItem));
					} else
					{
						// Consecutive items go to consecutive slots; a starting index of 3 with
						// two items uses 3 and 4.
						Insert(e.NewStartingIndex + i, _selector!(addedItem));
					}
				}

				break;
			case NotifyCollectionChangedAction.Remove:
				foreach (var oldItem in e.OldItems!)
				{
					TTarget? oldVariant;
					if (_equalityComparer != null)
					{
						// With a comparer, the stored target is found; without one, the selector
						// runs again and Remove only matches if it returns an equal value.
						oldVariant = _originalList.Find(x => _equalityComparer((TSource)oldItem, x));
					} else
					{
						oldVariant = _selector!((TSource)oldItem)!;
					}

					Remove(oldVariant!);
					_itemDispose?.Invoke(oldVariant!);
				}

				break;
			case NotifyCollectionChangedAction.Move:
				// Moves the target at the source's old index, which relies on source and target
				// indexes lining up.
				Move(this[e.OldStartingIndex], e.NewStartingIndex);
				break;
			// Replace and any other action rebuild the list.
			default:
				HandleResetList();
				break;
		}
	}

	private void HandleCollectionChangedWithDiscardNullItems(NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				if (e is HHNotifyCollectionChangedEventArgs<TSource> hhEventArgs && hhEventArgs.HHNotifyCollectionChangedAction == HHNotifyCollectionChangedAction.Filter)
				{
					foreach (var sourceElement in hhEventArgs.HHNewItems)
					{
						var targetElement = _selector!(sourceElement);
						// Only add non null elements if _discardNullItems
						if (targetElement != null)
						{
							if (hhEventArgs.HHNewStartingIndex == -1)
							{
								Add(targetElement);
							} else
							{
								// The event's index is ignored because target positions skip null
								// projections; GetInsertIndex recomputes the position.
								Insert(GetInsertIndex(sourceElement), targetElement);
							}
						}
					}
				} else
				{
					foreach (var addedItem in e.NewItems!)
					{
						var newItem = _selector!((TSource)addedItem);
						if (newItem != null)
						{
							if (e.NewStartingIndex == -1)
							{
								Add(newItem);
							} else
							{
								Insert(GetInsertIndex((TSource)addedItem), newItem);
							}
						}
					}
				}

				break;
			case NotifyCollectionChangedAction.Remove:
				foreach (var oldItem in e.OldItems!)
				{
					TTarget? oldVariant;
					if (_equalityComparer != null)
					{
						oldVariant = _originalList.Find(x => _equalityComparer((TSource)oldItem, x));
					} else
					{
						oldVariant = _selector!((TSource)oldItem);
					}

					// Null projections were never added, so there is nothing to remove or dispose.
					if (oldVariant != null)
					{
						//Remove item
						Remove(oldVariant);

						_itemDispose?.Invoke(oldVariant);
					}
				}
				break;
			// In this mode, Reset, Move and Replace all rebuild the list.
			case NotifyCollectionChangedAction.Reset:
			default:
				HandleResetList();
				break;
		}
	}

	/// <summary>
	/// The rebuild is wrapped in PrepareForManualReset and FinalizeManualReset; every current item
	/// is disposed before Clear, then the list is re-projected from the source.
	/// </summary>
	private void HandleResetList()
	{
		PrepareForManualReset();

		if (_itemDispose != null)
		{
			foreach (var listItem in this)
			{
				_itemDispose(listItem);
			}
		}

		Clear();

		if (_discardNullItems)
		{
			AddRange(_source!.Select(_selector!).Where(x => x != null)!);
		} else
		{
			AddRange(_source!.Select(_selector!));
		}


		FinalizeManualReset();
	}
	#endregion

	#region IDisposable

	//Implement IDisposable.
	public void Dispose()
	{
		// Suppressing finalization has no effect unless a subclass adds a finalizer.
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Unsubscribes from the source, disposes and clears the items, then nulls the fields; a second
	/// call finds _source and _itemDispose null and only clears an empty list.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (_source != null)
			{
				_source.ListItemChanged -= _source_ListItemChanged;
				_source.CollectionChanged -= _source_CollectionChanged;
			}

			if (_itemDispose != null)
			{
				foreach (var item in this)
				{
					_itemDispose(item);
				}
			}

			Clear();

			_source = null;
			_selector = null;
			_itemDispose = null;
		}

		
	}
	#endregion
}
[global::System.Diagnostics.DebuggerStepThroughAttribute]

public class ViewedHHObservableCollection<TKey, TListItem> : AbstractViewedHHObservableCollection<TKey, TListItem>, IUnsortedViewedHHObservableCollection<TKey, TListItem>
{
	public ViewedHHObservableCollection()
	{
		// The backing list comes from GetBackingList, which returns a plain unsorted
		// HHObservableCollection.
		InitializeBackingList();
	}

	public bool Move(TListItem item, int index)
	{
		// Each member here forwards to the backing list through IUnsortedHHObservableCollection,
		// so the reordering and its events come from that list.
		return ((IUnsortedHHObservableCollection<TListItem>)(object)_backingList).Move(item, index);
	}

	public void Sort<T>(Func<TListItem, T> keySelector)
	{
		((IUnsortedHHObservableCollection<TListItem>)(object)_backingList).Sort(keySelector);
	}

	public void Sort<T, TKey2>(Func<TListItem, T> keySelector, Func<TListItem, TKey2> keySelector2)
	{
		((IUnsortedHHObservableCollection<TListItem>)(object)_backingList).Sort(keySelector, keySelector2);
	}

	public void Sort<TKey1, TKey2, TKey3>(Func<TListItem, TKey1> keySelector, Func<TListItem, TKey2> keySelector2, Func<TListItem, TKey3> keySelector3)
	{
		((IUnsortedHHObservableCollection<TListItem>)(object)_backingList).Sort(keySelector, keySelector2, keySelector3);
	}

	public void Sort<T>(Func<TListItem, T> keySelector, IComparer<T> comparer)
	{
		((IUnsortedHHObservableCollection<TListItem>)(object)_backingList).Sort(keySelector, comparer);
	}

	public bool Sort<T>(Func<TListItem, T> keySelector, IList<T> keys)
	{
		// Returns the backing list's result unchanged.
		return ((IUnsortedHHObservableCollection<TListItem>)(object)_backingList).Sort(keySelector, keys);
	}

	public void Swap(int indexA, int indexB)
	{
		((IUnsortedHHObservableCollection<TListItem>)(object)_backingList).Swap(indexA, indexB);
	}

	protected override IHHObservableCollection<TListItem> GetBackingList()
	{
		// Items keep the order in which they were added until they are moved, swapped or sorted
		// explicitly.
		return new HHObservableCollection<TListItem>();
	}
}
}
