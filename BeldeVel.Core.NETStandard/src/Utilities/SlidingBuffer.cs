/*
 * Keeps the newest items up to a fixed count: adding to a full buffer drops the oldest item.
 */
using System.Collections;
using System.Collections.Generic;

namespace BeldeVel.Core.NETStandard.Utilities;

public class SlidingBuffer<T> : IEnumerable<T>
{
    private readonly Queue<T> _queue;
    private readonly int _maxCount;

    public SlidingBuffer(int aMaxCount)
    {
        _maxCount = aMaxCount;
        _queue = new Queue<T>(aMaxCount);
    }

    public void Add(T anItem)
    {
        if (_queue.Count == _maxCount)
            _queue.Dequeue();
        _queue.Enqueue(anItem);
    }

    public void Clear() => _queue.Clear();

    public IEnumerator<T> GetEnumerator() => _queue.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
