/*
 * A monitor-based reader-writer lock. The writing thread may re-enter the write lock and may also
 * take read locks without blocking. Readers wait only while another thread holds the write lock. A
 * writer waits until no other thread is writing and the reader count is zero. Waiting threads are
 * woken with PulseAll.
 */
namespace BeldeVel.Core.NETStandard.Extensions;

public class HHReaderWriterLock
{
    private readonly object _lock = new();
    private int _writerThreadId = -1;
    private int _writerRecursionCount;
    /// <summary>
    /// Counts every read lock still held, including those taken by the writing thread. A writer
    /// that takes a read lock and then leaves the write lock keeps other writers out until that
    /// read is released.
    /// </summary>
    private int _readers;

    public void EnterReadLock()
    {
        int currentThreadId = Environment.CurrentManagedThreadId;
        lock (_lock)
        {
            if (_writerThreadId == currentThreadId)
            {
                _readers++;

                return;
            }

            while (_writerThreadId != -1)
            {
                Monitor.Wait(_lock);
            }

            _readers++;
        }
    }

    public void ExitReadLock()
    {
        int currentThreadId = Environment.CurrentManagedThreadId;
        lock (_lock)
        {
            if (_readers == 0)
            {
                throw new SynchronizationLockException("Cannot exit a read lock without entering the lock first");
            }

            if (_writerThreadId == currentThreadId)
            {
                _readers--;

                return;
            }

            _readers--;
            if (_readers == 0)
            {
                // Notify writers that may be waiting for exclusive lock
                Monitor.PulseAll(_lock);
            }
        }
    }

    /// <summary>
    /// A thread holding only a read lock is not the writer, so it reaches the wait below, where its
    /// own read keeps the count above zero. It must release its reads before asking to write.
    /// </summary>
    public void EnterWriteLock()
    {
        int currentThreadId = Environment.CurrentManagedThreadId;
        lock (_lock)
        {
            if (_writerThreadId == currentThreadId)
            {
                _writerRecursionCount++;

                return;
            }

            // Either:
            //  1) A writer is already set
            //  2) One or more readers are still reading
            while (_writerThreadId != -1 || _readers > 0)
            {
                Monitor.Wait(_lock);
            }

            _writerThreadId = currentThreadId;
            _writerRecursionCount = 1;
        }
    }

    public void ExitWriteLock()
    {
        int currentThreadId = Environment.CurrentManagedThreadId;

        lock (_lock)
        {
            if (_writerThreadId != currentThreadId)
            {
                throw new SynchronizationLockException("Cannot exit write lock not held by thread");
            }

            // Example: entering twice sets the count to 2. The first exit leaves 1 and keeps
            // ownership, and the second clears the owner and wakes waiting readers and writers.
            _writerRecursionCount--;
            if (_writerRecursionCount == 0)
            {
                _writerThreadId = -1;
                Monitor.PulseAll(_lock);
            }
        }
    }
}
