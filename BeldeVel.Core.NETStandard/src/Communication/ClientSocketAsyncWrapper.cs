/*
 * Wraps one IClientSocketAsync connection, turns its raw bytes into TMessage objects on
 * ReceiveQueue, and reconnects when the link drops. Reconnect requests from any source go into a
 * one-slot channel. A single background loop drains that channel, disconnecting and then
 * connecting again, so only one reset runs at a time. Connect, disconnect and send share one
 * semaphore, so the socket is never replaced during a send. When a connected socket reports a
 * drop, the wrapper waits for ReceiveQueue to drain and then requests a reset, unless
 * DisconnectAsync asked for the drop. Start makes the first connection.
 */
using AsyncAwaitBestPractices;

using BeldeVel.Core.NETStandard.Async;
using BeldeVel.Core.NETStandard.Extensions;


using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Communication
{

    public class ClientSocketAsyncWrapper<TMessage>:
        ClientSocket2WrapperBase<TMessage>,
        IClientSocketWrapper<TMessage>
    {
        /// <summary>
        /// SemaphoreSlim is not reentrant, so ConnectAsync, DisconnectAsync and SendDataAsync must
        /// not call one another while holding it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private readonly ClientSocket2WrapperInitializationObject<TMessage> _initObject;
        /// <summary>
        /// With capacity one and DropWrite, further writes are discarded while a request is
        /// waiting. A burst of failures from status changes, bad messages and failed connects
        /// therefore collapses into one reconnect.
        /// </summary>
        private readonly Channel<object> _resetConnectionQueue = Channel.CreateBounded<object>(new BoundedChannelOptions(1)
        {
            SingleWriter = false,
            SingleReader = true,
            FullMode = BoundedChannelFullMode.DropWrite
        });

        public event EventHandler<ConnectionStatusChangedEventArgs>? ConnectionStatusChanged;

        public event AsyncEventHandler<EventArgs> FlushAfterDisconnect;

        public event AsyncEventHandler<EventArgs> SocketConnected;

        public eSocketConnectionStatus ConnectionStatus => _socket?.ConnectionStatus ?? eSocketConnectionStatus.NotConnected;

        /// <summary>
        /// DisconnectAsync sets this before taking the lock, so the NotConnected event raised
        /// during teardown does not queue a reconnect. It is cleared only after ConnectAsync has
        /// tried to connect.
        /// </summary>
        private bool _requestDisconnect;

        /// <summary>
        /// Created by ConnectAsync and cleared by DisconnectAsync, always under _semaphore, with
        /// its handlers attached and detached alongside.
        /// </summary>
        private IClientSocketAsync? _socket;

        public ClientSocketAsyncWrapper(ClientSocket2WrapperInitializationObject<TMessage> initObject) : base(initObject)
        {
            _initObject = initObject;
            // Starts the loop that carries out every reset; its task is not kept.
            StartChannelReader(_resetConnectionQueue.Reader);
        }

        /// <summary>
        /// Each item read means one reset: disconnect the current socket, only logging errors, then
        /// connect again. The loop leaves only when the channel reports it is closed.
        /// </summary>
        private async ValueTask StartChannelReader(ChannelReader<object> reader)
        {
            while (true)
            {
                try
                {
                    await reader.ReadAsync();
                }
                catch (ChannelClosedException e)
                {
                    _logger.Error(e, "{452D7B01-B586-4E4F-A3DB-B9BEB658D474}", "Closed channel");
                    break;
                }
                try
                {
                    await DisconnectAsync().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    _logger.Debug(e, "{BEDBB058-A3F8-4EB2-853B-14727CDD2A5C}", "Error disconnecting socket");
                }
                await ConnectAsync()
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// If this first attempt fails, ConnectAsync posts a reset, so retries continue through the
        /// reader loop about every two seconds.
        /// </summary>
        public void Start() => ConnectAsync().SafeFireAndForget();

        /// <summary>
        /// Acts only when _isConnected actually changes. Example: a server-side drop from Connected
        /// with _requestDisconnect false flushes, marks the wrapper disconnected and posts a reset.
        /// The same drop during DisconnectAsync skips the reset. Connecting, or a repeated
        /// Connected, only gets forwarded to subscribers.
        /// </summary>
        private async Task _socket_ConnectionStatusChanged(object? sender, ConnectionStatusChangedEventArgs e)
        {
            if (_isConnected && e.ConnectionStatus != eSocketConnectionStatus.Connected)
            {
                // This runs before _isConnected is cleared, so the handler does not return until
                // ReceiveQueue has emptied.
                await FlushAsync().ConfigureAwait(false);
                _isConnected = false;

                if (!_requestDisconnect)
                {
                    await ResetSocketConnectionAsync()
                        .ConfigureAwait(false);
                }
            }
            else if (!_isConnected && e.ConnectionStatus == eSocketConnectionStatus.Connected)
            {
                SocketConnected?.Invoke(this, EventArgs.Empty);
                _isConnected = true;
            }

            ConnectionStatusChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The receive buffer keeps partial data between chunks. The loop takes out every complete
        /// frame now available and awaits each one before reading the next, so messages stay in
        /// order.
        /// </summary>
        private async Task _socket_HandleDataReceived(object? sender, ReadOnlyMemory<byte> e)
        {
            _receiveBuffer.ReceiveData(e);

            while (_receiveBuffer.TryReadMessage(out IReadOnlyMemoryOwner<byte>? data))
            {
                // The frame's memory is disposed after processing, so ProcessMessage must not hold
                // on to item beyond its await.
                using (data)
                {
                    await ProcessMessage(data.Memory);
                }

            }
        }

        private async Task ProcessMessage(ReadOnlyMemory<byte> item)
        {
            // Frames that equal the heartbeat byte for byte are dropped before deserialising.
            if (item.Span.SequenceEqual(_heartbeatMessage.Span))
            {
                return;
            }

            TMessage? message = _messageSerializer.Deserialize(item);
            // When the flag is off, a null result is still enqueued.
            if (_resetConnectionIfMessageDeserializationFailure &&
                (message is null))
            {
                _logger.ErrorExt("{F0644A59-B415-457B-B243-61B63C07F346}", "Unable to parse message string as IMessage: {Item}", System.Text.Encoding.UTF8.GetString(item.Span));
                // This only queues the request; the caller's loop still processes the remaining
                // frames of the current chunk.
                await ResetSocketConnectionAsync().ConfigureAwait(false);
                return;
            }

            ReceiveQueue.Enqueue(message);


        }

        public async Task ResetSocketConnectionAsync()
        {
            // With one slot and DropWrite, this completes at once even when a reset is already
            // pending, so callers never wait for the reader loop.
            await _resetConnectionQueue.Writer.WriteAsync(new object())
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Polls once a second after discarding buffered partial data. With an empty queue it
        /// returns after about 1 s; with a queue that takes 2.5 s to drain, it returns after about
        /// 3 s.
        /// </summary>
        private async Task FlushAsync()
        {
            // Give it 1 second and then wait for queue to empty.
            _receiveBuffer.Clear();
            await Task.Delay(1000).ConfigureAwait(false);
            while (!ReceiveQueue.IsEmpty)
            {
                await Task.Delay(1000).ConfigureAwait(false);
            }

            FlushAfterDisconnect?.Invoke(this, EventArgs.Empty);
        }

        public async Task DisconnectAsync()
        {
            _requestDisconnect = true;

            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                if (_socket != null)
                {
                    // This is awaited before unsubscribing, so the NotConnected event still
                    // reaches the handler and _isConnected is reset.
                    await _socket.EndConnectionAsync().ConfigureAwait(false);
                    _socket.ConnectionStatusChanged -= _socket_ConnectionStatusChanged;
                    _socket.HandleDataReceived -= _socket_HandleDataReceived;
                    _socket = null;
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Reuses the existing socket if there is one; otherwise it builds one from the init
        /// object's connection details and timeout.
        /// </summary>
        private async Task ConnectAsync()
        {
            await _semaphore
                    .WaitAsync()
                    .ConfigureAwait(false);
            try
            {
                if (_socket is null)
                {
                    _socket = new ClientSocketAsync(_initObject.SocketConnectionInformation, _initObject.TimeoutDuration);
                    _socket.ConnectionStatusChanged += _socket_ConnectionStatusChanged;
                    _socket.HandleDataReceived += _socket_HandleDataReceived;
                }

                // On failure it waits two seconds while still holding the semaphore, then posts a
                // reset. The reader loop acts on it once this method releases the lock.
                if (!(await _socket.ConnectToSocketAsync().ConfigureAwait(false)))
                {
                    await Task.Delay(2000);
                    await ResetSocketConnectionAsync()
                        .ConfigureAwait(false);
                }

                // Cleared whether or not the connect succeeded, so later drops trigger reconnects
                // again.
                _requestDisconnect = false;

            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Only the async members are supported; these synchronous interface members always throw.
        /// </summary>
        public void SendData(TMessage input)
        {
            throw new NotSupportedException();
        }

        public void Disconnect()
        {
            throw new NotSupportedException();
        }

        public void ResetSocketConnection()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Serialises outside the lock, using the receive buffer's delimiter. When no socket
        /// exists, the message is not sent. The serialised memory is disposed when the method ends.
        /// </summary>
        public async Task SendDataAsync(TMessage input)
        {
            using IReadOnlyMemoryOwner<byte> memoryOwner = _messageSerializer.Serialize(input, _receiveBuffer.Delimiter);
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                if (_socket is not null)
                {
                    await _socket.SendDataAsync(memoryOwner.Memory).ConfigureAwait(false);
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
