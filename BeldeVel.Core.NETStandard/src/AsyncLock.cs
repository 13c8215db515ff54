/*
 * Provides a lock that callers can await. LockAsync waits on a semaphore with one slot and returns
 * a disposable whose Dispose frees the slot, so callers await it inside a using block. The lock is
 * not reentrant.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Src;

public sealed class AsyncLock
{
    private readonly Task<IDisposable> m_releaser;
    private readonly SemaphoreSlim m_semaphore = new(1, 1);

    public AsyncLock()
    {
        m_releaser = Task.FromResult((IDisposable) new Releaser(this));
    }

    public Task<IDisposable> LockAsync()
    {
        var wait = m_semaphore.WaitAsync();
        // When the slot was free right away, the cached completed task is returned, so no
        // continuation is created.
        return wait.IsCompleted ? m_releaser :
            wait.ContinueWith((_, state) => (IDisposable) state,
                m_releaser.Result, CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
    }

    private sealed class Releaser : IDisposable
    {
        private readonly AsyncLock m_toRelease;

        internal Releaser(AsyncLock toRelease) => m_toRelease = toRelease;

        public void Dispose() => m_toRelease.m_semaphore.Release();
    }
}
