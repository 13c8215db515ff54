/*
 * Holds items through weak references, so the collection never keeps them alive itself. Dead
 * entries are pruned only when the live items are read.
 */
using System.Collections.Generic;

namespace BeldeVel.Core.NETStandard.Src;

internal  sealed class WeakCollection<T> where T : class
{
    private readonly List<System.WeakReference<T>> _list = [];
    public List<T> GetLiveItems()
    {
        var result = new List<T>(_list.Count);
        
        var freeIndex = 0;
        for (var i = 0; i!= _list.Count; i++)
        {
            if (_list[i].TryGetTarget(out var item))
            {
                result.Add(item);
                // Compacts the list in place by moving each live entry down to freeIndex. For
                // example, [A, dead, B] yields [A, B] and the list shrinks to two entries.
                if (i != freeIndex) _list[freeIndex] = _list[i];
                freeIndex++;
            }
        }

        _list.RemoveRange(freeIndex, _list.Count - freeIndex);
        return result;
    }

    public void Add(T item)
    {
        _list.Add(new System.WeakReference<T>(item));
    }

    public bool Remove(T item)
    {
        for (var i = 0; i != _list.Count; i++)
        {
            // Matches by equality and removes only the first live entry that equals the given
            // item.
            if (!_list[i].TryGetTarget(out var itemI) || !EqualityComparer<T>.Default.Equals(itemI, item)) continue;
            _list.RemoveAt(i);
            return true;
        }

        return false;
    }
}
