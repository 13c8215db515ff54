/*
 * Slows callers down per client ID. Each call counts against a fixed time window, and once the
 * count passes the free allowance, the action first waits a delay that grows linearly with the
 * excess, up to a ceiling. Per-client state lives in one concurrent dictionary. It is created on
 * first use and removed by a background sweep once the client has been idle longer than the
 * cooldown.
 */
using System.Collections.Concurrent;

namespace BeldeVel.Core.NETStandard.Helpers;

public class BackoffThrottler
{
    private readonly ConcurrentDictionary<string, ClientState> _clients = new();

    private readonly int _freeRequests;
    private readonly TimeSpan _window;
    private readonly TimeSpan _baseDelay;
    private readonly TimeSpan _maxDelay;
    private readonly TimeSpan _cooldown;

    public BackoffThrottler(
        int freeRequests,
        TimeSpan window,
        TimeSpan baseDelay,
        TimeSpan maxDelay,
        TimeSpan cooldown)
    {
        _freeRequests = freeRequests;
        _window = window;
        _baseDelay = baseDelay;
        _maxDelay = maxDelay;
        _cooldown = cooldown;

        // The sweep starts fire-and-forget and loops forever, so it runs for the rest of the
        // process.
        _ = Task.Run(ExpireClientsLoop);
    }

    public async Task ExecuteAsync(
        string clientId,
        Func<Task> action)
    {
        if (string.IsNullOrWhiteSpace(clientId))
        {
            throw new ArgumentException("Client ID cannot be null or empty", nameof(clientId));
        }

        var client = _clients.GetOrAdd(clientId, _ => new ClientState());

        client.UpdateLastSeen();
        // The request is counted before the delay is worked out, so it includes itself: with 5
        // free requests, the sixth in a window is the first one delayed.
        client.IncrementRequestCount(_window);

        var delay = CalculateDelay(client);

        if (delay > TimeSpan.Zero)
        {
            await Task.Delay(delay);
        }

        // The action runs only after any delay, and an exception from the action reaches the
        // caller.
        await action();
    }

    private TimeSpan CalculateDelay(ClientState client)
    {
        if (client.RequestCount <= _freeRequests)
        {
            return TimeSpan.Zero;
        }

        var exceeded = client.RequestCount - _freeRequests;

        // Example: with 5 free requests and a 200 ms base, the 7th request waits 2 × 200 = 400 ms;
        // the 20th would wait 3 s, clipped to the maximum if that is lower.
        TimeSpan delay = TimeSpan.FromTicks(_baseDelay.Ticks * exceeded);

        if (delay > _maxDelay)
        {
            delay = _maxDelay;
        }

        return delay;
    }

    private async Task ExpireClientsLoop()
    {
        while (true)
        {
            foreach (var kvp in _clients)
            {
                // ConcurrentDictionary allows entries to be removed while it is being enumerated.
                if (DateTime.UtcNow - kvp.Value.LastSeen > _cooldown)
                {
                    _clients.TryRemove(kvp.Key, out _);
                }
            }

            await Task.Delay(TimeSpan.FromMinutes(5));
        }
    }

    private class ClientState
    {
        private int _requestCount;
        private DateTime _windowStart;
        private readonly object _sync = new();

        public int RequestCount => Interlocked.CompareExchange(ref _requestCount, 0, 0);

        public void IncrementRequestCount(TimeSpan window)
        {
            var now = DateTime.UtcNow;
            // _windowStart begins at DateTime.MinValue, so the first call always opens a window.
            // After that, a call arriving more than one window after the start resets the count to
            // zero before counting itself.
            lock (_sync)
            {
                if (now - _windowStart > window)
                {
                    _windowStart = now;
                    Interlocked.Exchange(ref _requestCount, 0);
                }
                Interlocked.Increment(ref _requestCount);
            }
        }

        public void UpdateLastSeen()
        {
            LastSeen = DateTime.UtcNow;
        }

        public DateTime LastSeen { get; private set; } = DateTime.UtcNow;
    }
}
