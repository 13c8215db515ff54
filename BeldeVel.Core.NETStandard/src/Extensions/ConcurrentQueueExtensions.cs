/*
 * Drains a concurrent queue into a list in dequeue order. Items enqueued during the drain may also
 * be included.
 */
using System.Collections.Concurrent;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class ConcurrentQueueExtensions
{
    public static List<T> ToListAndClear<T>(this ConcurrentQueue<T> queue)
    {
        var items = new List<T>(queue.Count);

        while (queue.TryDequeue(out T item))
        {
            items.Add(item);
        }

        return items;
    }
}
