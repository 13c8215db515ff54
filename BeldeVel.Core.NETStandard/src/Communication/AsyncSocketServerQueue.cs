/*
 * Splits each client's incoming socket data into whole UTF-8 messages and releases them in batches
 * on a timer. Each received chunk goes into that client's buffer, and complete messages are queued
 * with the client id under a lock. Each timer tick drains the queue and raises AsyncQueueTimerTick
 * once per message.
 */
using System.Text;

namespace BeldeVel.Core.NETStandard.Communication;

public class AsyncSocketServerQueue
{
    private readonly Queue<Tuple<Guid, string>> _queue = new();
    private readonly object _lockObject = new object();
    private readonly System.Threading.Timer _timer;
    private readonly int _timerInterval;
    private readonly string _messageDelimiter;
    private readonly ServerSocket _serverSocket;
    private readonly Dictionary<Guid, StringReceiveBuffer> _stringReceiveBuffer = new ();

    public event EventHandler<AsyncQueueTimerTickEventArgs>? AsyncQueueTimerTick;

    public AsyncSocketServerQueue(int timerInterval, ServerSocket serverSocket, string messageDelimiter)
    {
        _timerInterval = timerInterval;
        // The timer fires once (period Infinite) and HandleTimerTick re-arms it, so ticks never
        // overlap and each interval starts when the previous tick ends.
        _timer = new System.Threading.Timer(HandleTimerTick, null, timerInterval, Timeout.Infinite);
        _serverSocket = serverSocket;
        _serverSocket.MessageReceived += _serverSocket_MessageReceived;
        _messageDelimiter = messageDelimiter;
    }

    private void _serverSocket_MessageReceived(object? sender, MessageReceivedEventArgs e)
    {
        // Buffers are created on first data from a client and kept, so a partial message carries
        // over to the next receive.
        if (!_stringReceiveBuffer.ContainsKey(e.ClientId))
        {
            _stringReceiveBuffer.Add(e.ClientId, new StringReceiveBuffer(_messageDelimiter));
        }

        _stringReceiveBuffer[e.ClientId].ReceiveData(e.Message);

        List<string> messages = new List<string>();
        // Repeats until no complete message is left, so one chunk can yield zero, one or several
        // messages.
        while (_stringReceiveBuffer[e.ClientId].TryReadMessage(out IReadOnlyMemoryOwner<byte> bytes))
        {
            string message = Encoding.UTF8.GetString(bytes.Memory.Span);
            bytes.Dispose();
            messages.Add(message);
        }

        AddRange(messages, e.ClientId);
    }

    public void Add(string item, Guid clientId)
    {
        lock (_lockObject)
        {
            _queue.Enqueue(new Tuple<Guid, string>(clientId, item));
        }
    }

    public void AddRange(IEnumerable<string> items, Guid clientId)
    {
        // An empty batch returns here without taking the lock.
        if (!items.Any())
        {
            return;
        }
        
        lock (_lockObject)
        {
            foreach (string item in items)
            {
                _queue.Enqueue(new Tuple<Guid, string>(clientId, item));
            }
        }
    }
    
    // This method is called by the timer delegate.
    private void HandleTimerTick(object? state)
    {
        List<Tuple<Guid, string>> contentsOfQueue;
        lock (_lockObject)
        {
            // Copies and clears the queue under the lock, then raises events outside it, so
            // handlers can call Add without blocking.
            contentsOfQueue = _queue.ToList();
            _queue.Clear();
        }

        foreach (Tuple<Guid, string> item in contentsOfQueue)
        {
            // Raises one event per message in queue order; with no subscribers the drained
            // messages are dropped.
            AsyncQueueTimerTick?.Invoke(this, new AsyncQueueTimerTickEventArgs(item.Item1, item.Item2));
        }

        _timer.Change(_timerInterval, Timeout.Infinite);
    }
}

public class AsyncQueueTimerTickEventArgs : EventArgs
{
    public Guid ClientId { get; }
    public string Data { get; }

    public AsyncQueueTimerTickEventArgs(Guid clientId, string data)
    {
        ClientId = clientId;
        Data = data;
    }
}
