/*
 * Debounces actions: each call cancels the pending one and starts a new delay. When calls come
 * closer together than the delay, only the last one runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Src;

public class DelayedExecutor : IDisposable
{
    private readonly TimeSpan _delay;
    private CancellationTokenSource? _cancellationTokenSource;

    public DelayedExecutor(TimeSpan delay)
    {
        _delay = delay;
    }

    public void ExecuteWithDelay(Action action)
    {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
        Task.Delay(_delay, _cancellationTokenSource.Token).ContinueWith(t =>
        {
            // A cancelled delay completes as canceled, and the continuation then skips the action.
            if (!t.IsCanceled) action();
        });
    }

    public void ExecuteWithDelayAsync(Func<Task> action)
    {
        _cancellationTokenSource?.Cancel();
        var cancellationTokenSource = _cancellationTokenSource = new CancellationTokenSource();
        Task.Run(async () =>
        {
            // Task.Delay throws TaskCanceledException when a later call cancels it; the exception
            // is caught so the superseded action just ends.
            try
            {
                await Task.Delay(_delay, cancellationTokenSource.Token).ConfigureAwait(false);
                if (!cancellationTokenSource.IsCancellationRequested) await action().ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
            }
        });
    }

    public void Dispose()
    {
        _cancellationTokenSource?.Dispose();
    }
}
