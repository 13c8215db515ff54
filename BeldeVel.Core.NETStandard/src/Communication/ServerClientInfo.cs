/*
 * Serves one accepted TCP client of a socket server. InitializeClientAsync must run first: it
 * records the remote address, wraps the stream in TLS when configured, and starts the writer loop.
 * AwaitData starts a read loop that appends received bytes to a locked queue, which GetQueuedData
 * drains. SendData puts messages on a channel whose single reader sends them through a throttled
 * or unthrottled sender, while an atomic byte count of queued data can make senders wait for room.
 * Stop cancels the shared token, closes the stream and client, and completes the channel, which
 * ends both loops.
 */
using AsyncAwaitBestPractices;
using BeldeVel.Core.NETStandard.Logging;
using NLog;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Communication
{
    internal class ServerClientInfo : IDisposable
    {
        /// <summary>
        /// Bytes sent and received since the last GetSendReceiveCounters call, updated atomically
        /// because the loops run alongside other callers.
        /// </summary>
        private long _sendCounter = 0L;
        private long _receiveCounter = 0L;
        /// <summary>
        /// Highest queued byte count seen since the last counter reset.
        /// </summary>
        private ulong _maxRecordedSendQueueSizeInBytes = 0ul;
        private static readonly ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();
        private readonly string _timeCreateServerClientInfo;
        private string _timeAcceptClient = null;
        private readonly string _idString;
        public Guid Id { get; }
        private readonly ServerSocketOptions _options;
        private readonly IThrottledSender _throttledSender;
        private TcpClient _client = null;
        private System.IO.Stream _stream = null;
        public bool IsConnected => _client?.Connected == true;
        public string IpAddress { get; private set; } = string.Empty;
        private readonly Lock _dataQueueLock = new();
        /// <summary>
        /// Received bytes wait here until GetQueuedData takes them; the read loop and that caller
        /// share it under _dataQueueLock.
        /// </summary>
        private readonly Queue<byte> _dataQueue = new();
        /// <summary>
        /// Reused for every read; only the read loop touches it.
        /// </summary>
        private readonly byte[] _buffer = new byte[8192];
        /// <summary>
        /// One token for the read loop, the writer loop and pending sends; cancelling it in Stop
        /// ends all of them.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new();
        /// <summary>
        /// Any number of SendData callers may write, and only WriteMessagesToStream reads.
        /// </summary>
        private readonly Channel<IReadOnlyMemoryOwner<byte>> _sendChannel;
        /// <summary>
        /// Created only when a queue limit is set; without one it stays null and only the direct
        /// send path is taken.
        /// </summary>
        private readonly SemaphoreSlim _sendOrderLock;
        private bool _isAuthenticated = false;
        /// <summary>
        /// Bytes written into the channel but not yet taken by the writer loop.
        /// </summary>
        private long _sendQueueSizeInBytes = 0L;
        public ulong SendQueueSizeInBytes => (ulong)Interlocked.Read(in _sendQueueSizeInBytes);

        public ServerClientInfo(ServerSocketOptions options)
        {
            _options = options;
            // The default of -1, and any value up to zero, selects the sender without throttling.
            if (options.MaxBatchSizeInBytes > 0)
                _throttledSender = new ThrottledSender(options);
            else
                _throttledSender = new NoThrottledSender();
            if (options.MaxSendQueueSizeInBytes > 0)
                _sendOrderLock = new SemaphoreSlim(1, 1);
            Id = Guid.NewGuid();
            _idString = Id.ToString();
            _timeCreateServerClientInfo = DateTime.UtcNow.ToString("O");
            _sendChannel = Channel.CreateUnbounded<IReadOnlyMemoryOwner<byte>>(new UnboundedChannelOptions
            {
                SingleReader = true,
                SingleWriter = false
            });
            _logger.DebugExt("{E23C5480-5A88-4433-BEE4-9B2469C5457C}", "Creating ServerClientInfo: {Guid}", Id);
        }

        /// <summary>
        /// Returns false and closes the connection when the client is null or not connected, or
        /// when the TLS handshake fails; on success it starts the writer loop.
        /// </summary>
        public async Task<bool> InitializeClientAsync(TcpClient client)
        {
            _timeAcceptClient = DateTime.UtcNow.ToString("O");
            _logger.DebugExt("{0C8D90B5-3568-438D-8E34-33EB3D58C360}", "Starting InitializeClientAsync: {Guid}", Id);
            _client = client;
            if (_client == null || !_client.Connected)
            {
                _logger.DebugExt("{3E2C1F6D-6C4D-4D7C-8F1E-2D3B4A5C6D7E}", "Invalid client state in socket server: {Guid}", Id);
                CloseConnection();
                return false;
            }
            IpAddress = ((System.Net.IPEndPoint)_client.Client.RemoteEndPoint).Address.ToString();

            if (_options.UseSsl)
            {
                // Passing false means closing the SslStream also closes the underlying network
                // stream.
                _stream = new SslStream(_client.GetStream(), false);
                try
                {
                    _logger.DebugExt("{BA0D4862-0A5A-42E6-A5AA-C277202B283C}", "Before AuthenticateAsServerAsync: {IpAddress} {Guid}", IpAddress, Id);
                    // The handshake is cancelled after 30000 ms, and that cancellation lands in
                    // the catch below, which closes the connection.
                    using var cts = new CancellationTokenSource(30000); // 30 second timeout
#if NET
                    await ((SslStream)_stream).AuthenticateAsServerAsync(new SslServerAuthenticationOptions
                    {
                        ServerCertificate = _options.Certificate,
                        ClientCertificateRequired = false,
                        EnabledSslProtocols = SslProtocols.None, //.None means the OS chooses the protocol (usually TLS 1.2 or 1.3)
                        CertificateRevocationCheckMode = X509RevocationMode.NoCheck
                    }, cts.Token);
#else
                    await ((SslStream)_stream).AuthenticateAsServerAsync(_options.Certificate, false, SslProtocols.None, false).WaitAsync(cts.Token);
#endif
                    _logger.DebugExt("{6F16C2B6-7FCC-41AD-9E5F-CD461FF5D383}", "After AuthenticateAsServerAsync: {IpAddress} {Guid}", IpAddress, Id);
                    // Set before the writer loop starts, which refuses to run on a TLS connection
                    // without it.
                    _isAuthenticated = true;
                }
                catch (Exception ex)
                {
                    _logger.Debug(ex, "{0770B916-F232-4939-AA26-351B752A08E2}", "Error authenticating SSL Client: {IpAddress} {Guid}", IpAddress, Id);

                    CloseConnection();
                    return false;
                }
            }
            else
            {
                _stream = _client.GetStream();
            }

            // Started only once _stream is set and, with TLS, the handshake has finished, so the
            // loop never writes to a missing stream.
            WriteMessagesToStream().SafeFireAndForget();

            return true;
        }

        /// <summary>
        /// Meant to be called after InitializeClientAsync returned true; before that _stream is
        /// null and the read loop closes the connection at once.
        /// </summary>
        public void AwaitData()
        {
            var task = ReadDataAsync();
            Action<Exception> action = null;
            bool continueOnCapturedContext = false;
            task.SafeFireAndForget(action, continueOnCapturedContext);
        }

        private async Task ReadDataAsync()
        {
            try
            {
                while (!_cancellationTokenSource.IsCancellationRequested)
                {
                    if (_stream == null || !_stream.CanRead)
                    {
                        _logger.DebugExt("{235A2B33-B7F9-4D63-AB45-CBB8814C9FF2}", "Invalid client state in socket server: {IpAddress} {InfoId}", IpAddress, Id);
                        CloseConnection();
                        return;
                    }

                    // A result of zero means the peer closed its side, which the else branch
                    // handles.
                    var length = await _stream.ReadAsync(_buffer.AsMemory(), _cancellationTokenSource.Token);
                    if (length > 0)
                    {
                        using (_dataQueueLock.EnterScope())
                        {
                            // Only the first length bytes are copied; the rest of _buffer still
                            // holds bytes from earlier reads.
                            for (int i = 0; i < length; i++)
                            {
                                _dataQueue.Enqueue(_buffer[i]);
                            }
                        }

                        // Reads of 100 and 50 bytes make the counter 150 until the next counter
                        // reset.
                        Interlocked.Add(ref _receiveCounter, length);

                    }
                    else
                    {
                        _logger.DebugExt("{7AC9C45F-4D90-4DC6-8883-B2D043267E3B}", "Read length <= 0 in socket server: {IpAddress} {InfoId}", IpAddress, Id);
                        CloseConnection();
                        return;
                    }
                }
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is ObjectDisposedException)
            {
                // ignored
            }
            catch (Exception ex)
            {
                _logger.Debug(ex, "{33BD23CC-5898-454C-897C-4D4609ACB37E}", "Error in ReadDataAsync {IpAddress} {InfoId}", IpAddress, Id);
                CloseConnection();
                return;
            }
        }

        /// <summary>
        /// Copies every byte received so far into a rented array and empties the queue. The array
        /// may be longer than dataLength, so the returned owner records the real length; an empty
        /// queue gives a length of zero. The caller owns the result and must dispose it.
        /// </summary>
        public IReadOnlyMemoryOwner<byte> GetQueuedData()
        {
            using (_dataQueueLock.EnterScope())
            {
                var dataLength = _dataQueue.Count;
                var pooledBuffer = ArrayPool<byte>.Shared.Rent(dataLength);
                _dataQueue.CopyTo(pooledBuffer, 0);
                _dataQueue.Clear();
                // Releases the queue's grown storage so a burst of data is not kept allocated
                // afterwards.
                _dataQueue.TrimExcess();

                return new PooledMemoryOwner<byte>(pooledBuffer, dataLength);
            }
        }

        /// <summary>
        /// Runs until the token is cancelled or Stop completes the channel; each message is
        /// disposed after it is sent, even if sending throws.
        /// </summary>
        private async Task WriteMessagesToStream()
        {
            if (_options.UseSsl && !_isAuthenticated)
            {
                _logger.DebugExt("{B59D6C75-F2A0-4CCF-AFDB-8CD90A6C9343}", "Connection is not authenticated: {IpAddress} {Guid}", IpAddress, Id);
                CloseConnection();
                return;
            }

            try
            {
                await foreach (var memoryOwner in _sendChannel.Reader.ReadAllAsync(_cancellationTokenSource.Token))
                {
                    using (memoryOwner)
                    {
                        // The count drops when a message leaves the channel, before it is sent, so
                        // the size check only counts messages still waiting.
                        Interlocked.Add(ref _sendQueueSizeInBytes, -memoryOwner.Memory.Length);
                        _logger.TraceExt("{D5610743-1621-4864-A3DD-61A9960BC45C}", "Message length {DataLength}", memoryOwner.Memory.Length);
                        await _throttledSender.SendThrottledAsync(_stream, memoryOwner.Memory, _cancellationTokenSource.Token);
                        // Counted only after the send has finished, so a failed send adds nothing.
                        Interlocked.Add(ref _sendCounter, memoryOwner.Memory.Length);
                    }
                }
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is ObjectDisposedException)
            {
                // ignored
            }
            catch (Exception ex)
            {
                _logger.Debug(ex, "{5DBB330E-51EC-4355-91F7-681B2905C32D}", "Error in WriteMessagesToStream {Id} - {IpAddress} - disconnecting the client", Id, IpAddress);
                CloseConnection();
            }
        }

        /// <summary>
        /// Takes ownership of memoryOwner: it is disposed here once stopped, by SendDataInternal if
        /// the write is cancelled, or by the writer loop after sending.
        /// </summary>
        public async Task SendData(IReadOnlyMemoryOwner<byte> memoryOwner)
        {
            if (_cancellationTokenSource.IsCancellationRequested)
            {
                memoryOwner.Dispose();
                return;
            }
            // HasMaxSendQueueSize is true when MaxSendQueueSizeInBytes is zero, so the unlimited
            // case writes straight to the channel and any non-zero limit takes the waiting path.
            if (HasMaxSendQueueSize() == true)
            {
                await SendDataInternal(memoryOwner);
            }
            else
            {
                await SendDataInternalWithSizeCheck(memoryOwner);
            }
        }

        private bool HasMaxSendQueueSize()
        {
            return _options.MaxSendQueueSizeInBytes == 0L;
        }

        private async Task SendDataInternalWithSizeCheck(IReadOnlyMemoryOwner<byte> memoryOwner)
        {
            // Only one sender waits at a time, so messages keep their order while the queue is
            // full.
            try
            {
                await _sendOrderLock.WaitAsync(_cancellationTokenSource.Token);
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is ObjectDisposedException)
            {
                memoryOwner.Dispose();
                return;
            }
            try
            {
                // we check if the queue is full to make sure the memoryOwner is dropped when the connection is lost while waiting for the queue to get some space.
                var currentQueueSize = (ulong)Interlocked.Read(in _sendQueueSizeInBytes);
                // With a limit of 1000, 900 bytes queued and a 200-byte message, 1100 exceeds the
                // limit and the loop waits; once the queue drops to 700, 900 fits. An empty queue
                // always admits the message, even one larger than the limit.
                while (currentQueueSize > 0 && (ulong)((long)currentQueueSize + memoryOwner.Memory.Length) > _options.MaxSendQueueSizeInBytes)
                {
                    // If the queue is full, wait until there's space available.
                    await Task.Delay(100, _cancellationTokenSource.Token); // wait for 100ms
                    currentQueueSize = (ulong)Interlocked.Read(in _sendQueueSizeInBytes);
                }
                await SendDataInternal(memoryOwner);
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is ObjectDisposedException)
            {
                memoryOwner.Dispose();
            }
            finally
            {
                try
                {
                    _sendOrderLock.Release();
                }
                catch (ObjectDisposedException)
                {
                    // ignore
                }
            }
        }

        private async Task SendDataInternal(IReadOnlyMemoryOwner<byte> memoryOwner)
        {
            try
            {
                // The count is raised before the write so the writer loop, which may take the
                // message at once, never subtracts bytes that were not yet added.
                Interlocked.Add(ref _sendQueueSizeInBytes, memoryOwner.Memory.Length);
                await _sendChannel.Writer.WriteAsync(memoryOwner, _cancellationTokenSource.Token);
                // The peak is taken after the write, so it includes this message unless the writer
                // loop has already taken it.
                var currentSendQueueSizeInBytes = (ulong)Interlocked.Read(in _sendQueueSizeInBytes);
                var maxRecordedSendQueueSizeInBytes = Interlocked.Read(in _maxRecordedSendQueueSizeInBytes);
                while (currentSendQueueSizeInBytes > maxRecordedSendQueueSizeInBytes
                    && Interlocked.CompareExchange(ref _maxRecordedSendQueueSizeInBytes, currentSendQueueSizeInBytes, maxRecordedSendQueueSizeInBytes) != maxRecordedSendQueueSizeInBytes)
                {
                    maxRecordedSendQueueSizeInBytes = Interlocked.Read(in _maxRecordedSendQueueSizeInBytes);
                }
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is ChannelClosedException)
            {
                // This exception can occur when the cancellation token is triggered (when the connection is lost, for example).
                Interlocked.Add(ref _sendQueueSizeInBytes, -memoryOwner.Memory.Length);
                memoryOwner.Dispose();
            }
        }

        /// <summary>
        /// Each call returns the totals since the previous call and resets them to zero.
        /// </summary>
        public (long sendCounter, long receiveCounter, ulong maxRecordedSendQueueSizeInBytes) GetSendReceiveCounters()
        {
            var sendCounter = Interlocked.Exchange(ref _sendCounter, 0L);
            var receiveCounter = Interlocked.Exchange(ref _receiveCounter, 0L);
            var maxRecordedSendQueueSizeInBytes = Interlocked.Exchange(ref _maxRecordedSendQueueSizeInBytes, 0ul);

            return (sendCounter, receiveCounter, maxRecordedSendQueueSizeInBytes);
        }

        public void CloseConnection()
        {
            _logger.DebugExt("{C693A791-509D-40BC-9C41-0FE247C7167B}", "Closing connection ServerClientInfo: {IpAddress} {Guid}", IpAddress, Id);
            Stop();
        }

        public void Stop()
        {
            // IsCancellationRequested can still be read after the source is disposed, so a second
            // Stop or Dispose returns here.
            if (_cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }
            else
            {
                try
                {
                    // Cancelling first makes the loops and waiting senders stop before the stream
                    // they use is closed.
                    _cancellationTokenSource.Cancel();
                }
                catch (ObjectDisposedException)
                {
                    // ignore
                }
            }

            try
            {
                _stream?.Close();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "{7A086544-8035-40B9-A088-FDFAE3E18C3D}", "Error closing Stream in CloseConnection: {IpAddress} {Guid}", IpAddress, Id);
            }

            try
            {
                _client?.Close();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "{77C8BA06-DECC-47B4-9F4E-82F116D25CC0}", "Error closing TcpClient in CloseConnection: {IpAddress} {Guid}", IpAddress, Id);
            }
            // Completing the writer makes later channel writes throw ChannelClosedException, which
            // SendDataInternal handles by disposing the message.
            _sendChannel.Writer.TryComplete();
            _sendOrderLock?.Dispose();
            _cancellationTokenSource.Dispose();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
