/*
 * Runs a TCP listener that accepts clients, initializes each one through ServerClientInfo and
 * keeps the live ones in a dictionary keyed by client Id. Three one-shot timers drive the rest,
 * and each is re-armed at the end of its own callback. The monitor tick turns every client's
 * queued data into MessageReceived events and removes dead clients, the heartbeat tick sends a
 * constant or per-client message, and the stats tick logs traffic and connection counts once a
 * minute. SendData sends to all, one or several clients. StartServer must run before anything
 * happens, and StopServer sets a shared cancel flag that every loop and timer checks before
 * continuing.
 */
#nullable enable

using AsyncAwaitBestPractices;
using BeldeVel.Core.NETStandard.Logging;
using NLog;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using BeldeVel.Core.NETStandard.Async;

namespace BeldeVel.Core.NETStandard.Communication;

public class ServerSocket : IDisposable
{
    private static readonly ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();
    private static readonly MetricsLogger _metrics = LogManager.LogFactory.GetLogger<MetricsLogger>(nameof(MetricsLogger));
    
    public ServerSocketOptions SocketOptions { get; }

    public bool UseSsl => SocketOptions.UseSsl;
    public int PortNumber => SocketOptions.PortNumber;
    /// <summary>
    /// Delay in milliseconds between stats ticks, so each logged set of counters covers about one
    /// minute.
    /// </summary>
    private const int SOCKET_STATS_TIMER_INTERVAL = 60000;
    /// <summary>
    /// Set only by StopServer. The accept loop, client initialization and every timer callback
    /// check it, so nothing re-arms or registers after shutdown.
    /// </summary>
    private bool _cancel;
    private Timer? _heartbeatTimer;
    private Timer? _monitorTimer;
    private Timer? _socketStatsTimer;
    private TcpListener? _listener;
    /// <summary>
    /// Connection counters are incremented from initialization and monitor threads via Interlocked
    /// and reset to zero by each stats tick.
    /// </summary>
    private int _clientsSuccessfullyConnected;
    private int _clientConnectionsFailed;
    private int _clientsDisconnected;
    public event EventHandler<MessageReceivedEventArgs>? MessageReceived;
    public event AsyncEventHandler<MessageReceivedEventArgs>? MessageReceivedAsync;
    public event EventHandler<ClientDisconnectedEventArgs>? ClientDisconnected;
    public event EventHandler<ClientConnectedEventArgs>? ClientConnected;

    /// <summary>
    /// Registered clients keyed by ServerClientInfo.Id. Entries are added after a successful
    /// initialization and removed by the monitor tick or StopServer.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, ServerClientInfo> _connections = new();

    /// <summary>
    /// Caps client initializations in progress at 100. The accept loop waits on it, and each
    /// InitializeAndRegisterClientAsync releases it in its finally.
    /// </summary>
    private readonly SemaphoreSlim _clientInitializationSemaphore = new(100,100);

    // Constructor with constant heartbeat message configuration
    public ServerSocket(int portNumber, bool sendHeartbeat, int heartbeatInterval, Func<ReadOnlyMemory<byte>> getHeartBeatMessage,
        bool useSsl, IX509CertificateProvider? x509CertificateProvider)
    {
        // Without sendHeartbeat the heartbeat configuration is null, so StartServer creates no
        // heartbeat timer. Batch, queue and timer settings keep the defaults of
        // ServerSocketOptions.
        SocketOptions = new ServerSocketOptions
        {
            UseSsl = useSsl,
            Certificate = x509CertificateProvider?.GetCertificate(),
            PortNumber = portNumber,
            HeartbeatConfiguration = sendHeartbeat ? new HeartbeatConfiguration(heartbeatInterval, getHeartBeatMessage) : null
        };
    }
    public ServerSocket(int portNumber, bool sendHeartbeat, int heartbeatInterval, Func<ReadOnlyMemory<byte>> getHeartBeatMessage,
        bool useSsl, IX509CertificateProvider? x509CertificateProvider, int maxBatchSizeInBytes)
        : this(portNumber, sendHeartbeat, heartbeatInterval, getHeartBeatMessage, useSsl, x509CertificateProvider, maxBatchSizeInBytes, 0)
    {
    }
    public ServerSocket(int portNumber, bool sendHeartbeat, int heartbeatInterval, Func<ReadOnlyMemory<byte>> getHeartBeatMessage,
        bool useSsl, IX509CertificateProvider? x509CertificateProvider, int maxBatchSizeInBytes, ulong maxSendQueueSizeInBytes)
        : this(portNumber, sendHeartbeat, heartbeatInterval, getHeartBeatMessage, useSsl, x509CertificateProvider)
    {
        // Replaces the options built by the chained constructor, so this full set, including the
        // batch and send-queue limits, is what the instance keeps.
        SocketOptions = new ServerSocketOptions
        {
            UseSsl = useSsl,
            Certificate = x509CertificateProvider?.GetCertificate(),
            PortNumber = portNumber,
            HeartbeatConfiguration = sendHeartbeat ? new HeartbeatConfiguration(heartbeatInterval, getHeartBeatMessage) : null,
            MaxBatchSizeInBytes = maxBatchSizeInBytes,
            MaxSendQueueSizeInBytes = maxSendQueueSizeInBytes
        };
    }

    // New constructor with optional heartbeat configuration (constant or client-dependent)
    public ServerSocket(int portNumber, HeartbeatConfiguration? heartbeatConfiguration,
        bool useSsl, IX509CertificateProvider? x509CertificateProvider, int maxBatchSizeInBytes)
    {
        SocketOptions = new ServerSocketOptions
        {
            UseSsl = useSsl,
            Certificate = x509CertificateProvider?.GetCertificate(),
            MaxBatchSizeInBytes = maxBatchSizeInBytes,
            PortNumber = portNumber,
            HeartbeatConfiguration = heartbeatConfiguration
        };
    }
    
    // New constructor with optional heartbeat configuration (constant or client-dependent)
    public ServerSocket(int portNumber, HeartbeatConfiguration? heartbeatConfiguration,
        bool useSsl, IX509CertificateProvider? x509CertificateProvider, int maxBatchSizeInBytes, int sendTimerInterval, int monitorClientsTimerInterval)
        :this(portNumber, heartbeatConfiguration, useSsl, x509CertificateProvider, maxBatchSizeInBytes)

    {
        // Replaces the options from the chained constructor to add the send and monitor timer
        // intervals; MaxSendQueueSizeInBytes keeps its default here.
        SocketOptions = new ServerSocketOptions
        {
            UseSsl = useSsl,
            Certificate = x509CertificateProvider?.GetCertificate(),
            MaxBatchSizeInBytes = maxBatchSizeInBytes,
            PortNumber = portNumber,
            HeartbeatConfiguration = heartbeatConfiguration,
            SendTimerInterval = sendTimerInterval,
            MonitorClientsTimerInterval = monitorClientsTimerInterval
        };
    }

    /// <summary>
    /// Returns false without starting anything when SSL is requested but no certificate was
    /// provided. Any exception while creating timers or starting the listener is logged at Debug
    /// level and also yields false. Every timer has period Timeout.Infinite, so each fires once and
    /// its callback schedules the next tick.
    /// </summary>
    public bool StartServer()
    {
        try
        {
            if (SocketOptions.UseSsl && SocketOptions.Certificate == null)
            { 
                return false;
            }

            _socketStatsTimer = new Timer(HandleSocketStatsTimer, null, SOCKET_STATS_TIMER_INTERVAL, Timeout.Infinite);
            // Timer to monitor clients
            _monitorTimer = new Timer(HandleMonitorTimerTick, null, SocketOptions.MonitorClientsTimerInterval, Timeout.Infinite);
            if (SocketOptions.HeartbeatConfiguration != null)
            {
                // Created disarmed and then armed with the configured interval, so the first
                // heartbeat goes out one interval after start.
                _heartbeatTimer = new Timer(SendHeartbeatMessages, null, Timeout.Infinite, Timeout.Infinite);
                _heartbeatTimer.Change(SocketOptions.HeartbeatConfiguration.Interval, Timeout.Infinite);
            }

            // Listens on all local interfaces.
            _listener = new TcpListener(IPAddress.Any, SocketOptions.PortNumber);
            _listener.Start();

            // Start async client listening
            ListenForClientAsync().SafeFireAndForget(e =>
            {
                _logger.Error(e, "{EventId}", "Unhandled exception in ListenForClientAsync");
            });

            return true;
        }
        catch (Exception ex)
        {
            _logger.Debug(ex, "{193CBA7C-7F3B-4584-8300-AA6F70CCDC5F}","Error in StartServer on port {PortNumber}", SocketOptions.PortNumber);
            _heartbeatTimer?.Dispose();
            _monitorTimer?.Dispose();
            _socketStatsTimer?.Dispose();
            return false;
        }
    }

    /// <summary>
    /// Adds up the send and receive counters reported by each registered client and finds the
    /// client with the largest send queue. The strict comparison keeps the first client seen at
    /// that size, and if every queue is zero the logged id stays an empty string.
    /// </summary>
    private void HandleSocketStatsTimer(object? state)
    {
        if (_cancel)
        {
            return;
        }
        
        long sendBytesPerMinute = 0;
        long receiveBytesPerMinute = 0;
        string idWithMaxQueueSize = "";
        ulong maxQueueSizePerClient = 0;
        foreach (var connection in _connections.Values)
        {
            var results = connection.GetSendReceiveCounters();
            sendBytesPerMinute += results.sendCounter;
            receiveBytesPerMinute += results.receiveCounter;
            if (results.maxRecordedSendQueueSizeInBytes > maxQueueSizePerClient)
            {
                 maxQueueSizePerClient = results.maxRecordedSendQueueSizeInBytes;
                 idWithMaxQueueSize = connection.Id.ToString();
            }
        }
        
        _logger.DebugExt("{9494AF57-F764-4222-90C2-09FB9C493ECA}","Port {PortNumber}: Send: {SendCounter} bytes/min; Receive {ReceiveCounter} bytes/min", SocketOptions.PortNumber, sendBytesPerMinute, receiveBytesPerMinute);
        _logger.DebugExt("{87DAC5F3-1132-457F-B44F-DA1FC64D42CA}","Max queue length observed {MaxQueueLength} for client {MaxQueueLengthClientId}", maxQueueSizePerClient, idWithMaxQueueSize);

        // Exchange reads and zeroes each counter in one atomic step, so an increment from another
        // thread lands in either this tick or the next and is never lost. For example, three
        // connects since the last tick emit 3 and leave 0.
        var connectedTemp = Interlocked.Exchange(ref _clientsSuccessfullyConnected, 0);
        var failedTemp = Interlocked.Exchange(ref _clientConnectionsFailed, 0);
        var disconnectedTemp = Interlocked.Exchange(ref _clientsDisconnected, 0);
        
        _metrics.CustomMetric("ServerSocketClientsConnected", new Dictionary<string, object>()
        {
            { "IntegerValue", connectedTemp }, { "StringValue", SocketOptions.PortNumber.ToString() }
        });
        
          _metrics.CustomMetric("ServerSocketClientConnectionsFailed", new Dictionary<string, object>()
        {
            { "IntegerValue", failedTemp }, { "StringValue", SocketOptions.PortNumber.ToString() }
        });
          
          _metrics.CustomMetric("ServerSocketClientsDisconnected", new Dictionary<string, object>()
        {
            { "IntegerValue", disconnectedTemp }, { "StringValue", SocketOptions.PortNumber.ToString() }
        });
        
        
        
        // Re-armed only after logging, so the next tick starts a full interval after this one
        // finished.
        _socketStatsTimer?.Change(SOCKET_STATS_TIMER_INTERVAL, Timeout.Infinite);
    }

    /// <summary>
    /// Sends to every client; a null owner is ignored. Each client gets its own Clone and the sends
    /// run one after another. A failing client is logged without stopping the rest, and the
    /// original owner is always disposed in finally.
    /// </summary>
    public async Task SendData(IReadOnlyMemoryOwner<byte>? memoryOwner)
    {
        if (memoryOwner == null)
        {
            return;
        }

        try
        {
            foreach (var connection in _connections)
            {
                try
                {
                    await connection.Value.SendData(memoryOwner.Clone());
                }
                catch (Exception e)
                {
                    _logger.Error(e, "{3EF48719-4EE9-4CD7-9868-80B6889D21B7}", "Error in SendData: {IpAddress}", connection.Value.IpAddress);
                }
            }
        }
        finally
        {
            memoryOwner.Dispose();
        }
    }

    /// <summary>
    /// Passes memoryOwner to the client as it is, without cloning or disposing it here. Returns
    /// NoClientFound when the Id is not registered and UnknownFailure when the client's send
    /// throws.
    /// </summary>
    public async Task<eServerSocketSendResult> SendData(IReadOnlyMemoryOwner<byte> memoryOwner, Guid clientId)
    {
        if (!_connections.TryGetValue(clientId, out var client))
        {
            return eServerSocketSendResult.NoClientFound;
        }

        try
        {
            await client.SendData(memoryOwner);
            return eServerSocketSendResult.Success;
        }
        catch (Exception e)
        {
            _logger.Error(e, "{912839C4-6EA6-4ECA-A463-23455DC368D0}", "Error in SendData: {IpAddress}", client.IpAddress);
            return eServerSocketSendResult.UnknownFailure;
        }
    }

    /// <summary>
    /// Sends a Clone to each listed Id found in _connections and skips unknown Ids; a duplicated Id
    /// is sent to twice. The original owner is disposed in finally, even if enumerating clientIds
    /// throws.
    /// </summary>
    public async Task SendData(IReadOnlyMemoryOwner<byte> memoryOwner, IEnumerable<Guid> clientIds)
    {
        try
        {
            foreach (var clientId in clientIds)
            {
                if (_connections.TryGetValue(clientId, out var client))
                {
                    try
                    {
                        await client.SendData(memoryOwner.Clone());
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "{5AB04D21-74C6-48C4-8ED0-97062A8D1889}", "Error in SendData: {IpAddress}", client.IpAddress);
                    }
                }
            }
        }
        finally
        {
            memoryOwner.Dispose();
        }
    }

    /// <summary>
    /// Heartbeat timer callback. The configuration is non-null here because the timer is only
    /// created when one exists.
    /// </summary>
    private async void SendHeartbeatMessages(object? state)
    {
        if (_cancel)
        {
            return;
        }
        
        switch (SocketOptions.HeartbeatConfiguration!.HeartbeatMode)
        {
            case eHeartbeatMode.Constant:
                // In constant mode the same message instance is passed to every client. A null
                // message skips this round, but the timer is still re-armed.
                var message = SocketOptions.HeartbeatConfiguration.ConstantHeartbeatMessage;
                if (message != null)
                {
                    foreach (var item in _connections)
                    {
                        try
                        {
                            await item.Value.SendData(message);
                        }
                        catch (Exception e)
                        {
                            _logger.Error(e, "{6879C6EB-6B2D-46E0-B6F5-57B37836AA4C}", "Error sending heartbeat: {ItemIpAddress}", item.Value.IpAddress);
                        }
                    }
                }
                break;

            case eHeartbeatMode.ClientDependent:
                foreach (var item in _connections)
                {
                    try
                    {
                        // The delegate is called once per client Id. An empty result skips that
                        // client, and a throwing delegate is logged like a failed send.
                        var customMessage = SocketOptions.HeartbeatConfiguration.ClientDependentHeartbeat!.Invoke(item.Value.Id);
                        if (!customMessage.IsEmpty)
                        {
                            await item.Value.SendData(new ReadOnlyMemoryOwner<byte>(customMessage));
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "{0BBF787F-CFDD-4B62-BB4E-E4E910D82E9A}", "Error sending heartbeat: {ItemIpAddress}", item.Value.IpAddress);
                    }
                }
                break;
        }

        // Checked again because StopServer may have disposed the timer while the sends were
        // awaited.
        if (_cancel)
        {
            return;
        }
        
        _heartbeatTimer!.Change(SocketOptions.HeartbeatConfiguration.Interval, Timeout.Infinite);
    }

    /// <summary>
    /// Accepts connections until cancelled. Before starting each initialization it waits for a
    /// semaphore slot, so while 100 initializations are in progress no further accept happens until
    /// one finishes.
    /// </summary>
    private async Task ListenForClientAsync()
    {
        while (!_cancel)
        {
            var client = await _listener!.AcceptTcpClientAsync();

            if (_cancel)
            {
                // A connection accepted after shutdown began is closed instead of registered.
                client.Close();
                break;
            }

            // The initialization task is not awaited, so the loop goes back to accepting while the
            // client is set up.
            await _clientInitializationSemaphore.WaitAsync();
            // Handle each client connection in a separate task
            var _ = InitializeAndRegisterClientAsync(client);
        }
    }
    /// <summary>
    /// Initializes one accepted client and registers it; a failed initialization only counts toward
    /// the failure metric. The success flag keeps an already registered client open when a later
    /// step throws, since it stays in _connections. The semaphore slot is released on every path.
    /// </summary>
    private async Task InitializeAndRegisterClientAsync(TcpClient client)
    {
        var success = false;
        try
        {
            if (_cancel)
            {
                client?.Close();
                return;
            }

            var clientInfo = new ServerClientInfo(SocketOptions);
            var isInitialized = await clientInfo.InitializeClientAsync(client);

            if (!isInitialized)
            {
                Interlocked.Increment(ref _clientConnectionsFailed);
                return;
            }
            
            _connections.TryAdd(clientInfo.Id, clientInfo);
            success = true;
            Interlocked.Increment(ref _clientsSuccessfullyConnected);
            // Raised only after the client is in _connections, so a handler can already send to it
            // by Id.
            ClientConnected?.Invoke(this, new ClientConnectedEventArgs(clientInfo.Id, clientInfo.IpAddress));

            // Begin listening for data from this client
            clientInfo.AwaitData();
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "{9951C137-A21D-4139-81D2-21F32C25B554}", "Error in InitializeAndRegisterClient");

            if (!success)
            {
                client?.Close();
            }
        }
        finally
        {
            _clientInitializationSemaphore.Release();
        }
    }

    /// <summary>
    /// Monitor timer callback. For each client it drains the queued data, raises
    /// MessageReceived and then awaits MessageReceivedAsync, each with its own event args.
    /// Disconnected clients are collected and removed after the loop rather than during the
    /// enumeration.
    /// </summary>
    private async void HandleMonitorTimerTick(object? state)
    {
        if (_cancel)
        {
            return;
        }
        
        var lostConnections = new List<ServerClientInfo>();
        try
        {
            foreach (var item in _connections)
            {
                var client = item.Value;

                // Checked first, so what a lost client read before closing is delivered below.
                if (!client.IsConnected)
                {
                    lostConnections.Add(client);
                }

                // The owner is disposed at the end of this iteration, after both handlers
                // return, so a handler that keeps Message past its call holds memory whose
                // owner is already disposed.
                using var message = client.GetQueuedData();
                if (message.Memory.Length > 0)
                {
                    MessageReceived?.Invoke(this, new MessageReceivedEventArgs(client.Id, message.Memory, client.IpAddress));

                    if (MessageReceivedAsync != null)
                    {
                        await MessageReceivedAsync.Invoke(this, new MessageReceivedEventArgs(client.Id, message.Memory, client.IpAddress));
                    }
                }
            }

            if (lostConnections.Count > 0)
            {
                // Each lost client is counted, announced, removed from _connections and then
                // stopped, in that order.
                foreach (var connection in lostConnections)
                {
                    Interlocked.Increment(ref _clientsDisconnected);
                    ClientDisconnected?.Invoke(this, new ClientDisconnectedEventArgs(connection.Id, connection.IpAddress));
                    _connections.TryRemove(connection.Id, out _);
                    connection.Stop();
                }
            }
        }
        catch (Exception exception)
        {
            // An exception ends this tick's pass over the remaining clients, but it is caught, so
            // the timer is still re-armed below.
            _logger.Error(exception, "{C1BE49C4-41E0-4FEA-876C-5B663C655082}", "Error in monitor connections");
        }

        if (_cancel)
        {
            return;
        }
        
        _monitorTimer!.Change(SocketOptions.MonitorClientsTimerInterval, Timeout.Infinite);
    }

    /// <summary>
    /// Sets the cancel flag first so callbacks in flight stop re-arming. It then closes and clears
    /// all connections without raising ClientDisconnected, stops the listener, and disposes the
    /// timers and the semaphore.
    /// </summary>
    public void StopServer()
    {
        _cancel = true;
        foreach (var connection in _connections)
        {
            connection.Value.CloseConnection();
        }
        _connections.Clear();
        _listener?.Stop();

        _heartbeatTimer?.Dispose();
        _monitorTimer?.Dispose();
        _socketStatsTimer?.Dispose();
        _clientInitializationSemaphore?.Dispose();
    }

    /// <summary>
    /// Only closes the connection; unknown Ids are ignored. The entry leaves _connections, and
    /// ClientDisconnected is raised, only at a later monitor tick that finds IsConnected false.
    /// </summary>
    public void DisconnectClient(Guid clientId)
    {
        if (_connections.TryGetValue(clientId, out var client))
        {
            client.CloseConnection();
        }
    }

    /// <summary>
    /// Same as StopServer.
    /// </summary>
    public void Dispose()
    {
        StopServer();
    }
}
