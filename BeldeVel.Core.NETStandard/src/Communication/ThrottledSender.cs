/*
 * Writes blocks of bytes to a stream, either straight through or with a simple rate limit.
 * ThrottledSender counts the bytes sent in a window of SendTimerInterval ms. Once a window's total
 * reaches MaxBatchSizeInBytes, that send waits one full interval before it writes.
 */
using System.Buffers;
using System.Buffers.Binary;
using System.Net.Sockets;

namespace BeldeVel.Core.NETStandard.Communication;

public class NoThrottledSender : IThrottledSender
{
    public async Task SendThrottledAsync(Stream stream, ReadOnlyMemory<byte> data, CancellationToken cancellationToken)
    {
        await stream.WriteAsync(data, cancellationToken);
        await stream.FlushAsync(cancellationToken);
    }
}

public class ThrottledSender : IThrottledSender
{
    private readonly int _maxBatchSizeInBytes;
    private readonly int _sendTimerInterval;
    private readonly Lock _lock = new();
    private long _currentBatchSize;
    private long _lastSendTimeStamp;

    public ThrottledSender(ServerSocketOptions options)
    {
        _maxBatchSizeInBytes = options.MaxBatchSizeInBytes;
        _sendTimerInterval = options.SendTimerInterval;
        // Set back by one interval so that the first send opens a fresh window.
        _lastSendTimeStamp = Environment.TickCount64 - _sendTimerInterval;
    }

    public async Task SendThrottledAsync(Stream stream, ReadOnlyMemory<byte> data, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var delayMs = 0;

        using (_lock.EnterScope())
        {
            var elapsed = Environment.TickCount64 - _lastSendTimeStamp;
            if (elapsed >= _sendTimerInterval)
            {
                _currentBatchSize = 0;
                _lastSendTimeStamp = Environment.TickCount64;
            }

            _currentBatchSize += data.Length;
            // Example: with a 1000-byte limit and a 100 ms interval, sends of 600 and 500 bytes
            // within 100 ms reach 1100, so the second waits 100 ms. A send that opens a new window
            // is never delayed, however large, because elapsed is then at least the interval.
            if (_currentBatchSize >= _maxBatchSizeInBytes && elapsed < _sendTimerInterval)
            {
                delayMs = _sendTimerInterval;
                _currentBatchSize = 0;
                _lastSendTimeStamp = Environment.TickCount64;
            }
        }

        // The wait happens outside the lock, so other senders are not blocked while this one
        // waits.
        if (delayMs > 0)
        {
            await Task.Delay(delayMs, cancellationToken);
        }

        await stream.WriteAsync(data, cancellationToken);
        await stream.FlushAsync(cancellationToken);
    }
}
