/*
 * Keeps one TLS connection to a fixed host and port, raises each received chunk as an event and
 * reconnects on its own. ConnectToSocket opens the TCP and TLS streams, arms a one-shot heartbeat
 * timer and starts a chain of reads. Each completed read passes a copy of the bytes to
 * HandleDataReceived, re-arms the timer and starts the next read. If no data arrives in time, or
 * the peer closes, ConnectionTimeout tears down and tries one reconnect; HandleErrorFromServer
 * does the same for server errors, with a cap on repeats. The disconnected and timed-out flags are
 * shared by the timer thread, the read callback and callers, and they stop the read chain during a
 * teardown.
 */
using System.Net.Security;
using System.Net.Sockets;
using BeldeVel.Core.NETStandard.Logging;

namespace BeldeVel.Core.NETStandard.Communication;

public class SslTcpClient : IClientSocket, IClientSocketBase
{
    /// <summary>
    /// Guards myConnectionStatus and the teardown in EndConnection; the boolean flags are read and
    /// written without it.
    /// </summary>
    private readonly object myLockObject = new();
    /// <summary>
    /// Set by EndConnection and cleared before each reconnect attempt; while true, the timer
    /// callback and the server-error handler return early and the read callback starts no new read.
    /// </summary>
    private bool myIsDisconnected;
    /// <summary>
    /// Set when a timeout or server error begins and cleared only after a successful reconnect;
    /// while true, completed reads are not ended and no new read is started.
    /// </summary>
    private bool myIsConnectionTimedOut;
    private readonly SocketConnectionInformation mySocketConnectionInformation;
    private TcpClient myTcpClient;
    private SslStream mySslStream;
    private eSocketConnectionStatus myConnectionStatus;
    /// <summary>
    /// Heartbeat period in milliseconds; zero or less means no timer is created and
    /// ResetHeartbeatTimer does nothing.
    /// </summary>
    private readonly int myTimeoutDuration;
    /// <summary>
    /// Maximum number of reconnects after the same server error message repeats; zero or less means
    /// no cap.
    /// </summary>
    private readonly int myErrorRetryAttempts;
    private Timer myHeartbeatTimer;
    private AsyncCallback receiveCallback;
    private IAsyncResult myAsyncResult;
    /// <summary>
    /// One receive buffer shared by every read; only one read is outstanding at a time, and each
    /// chunk is copied out before the next read is started.
    /// </summary>
    private readonly byte[] receiveBuffer = new byte[200000];
    /// <summary>
    /// Together with sameErrorCount, tracks the last server error text and how many times in a row
    /// it came, for the retry cap in HandleErrorFromServer.
    /// </summary>
    private string lastErrorMessage = string.Empty;
    private int sameErrorCount;

    private static readonly ExtendedLogger _logger = NLog.LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();

    public string ID => mySocketConnectionInformation.ToString();

    public event EventHandler<ReadOnlyMemory<byte>> HandleDataReceived;
    public event EventHandler<EventArgs> SocketConnectionCompleted;

    public SslTcpClient(SocketConnectionInformation aSocketConnectionInformation, int aTimeoutDuration,
        int aErrorRetryAttempts)
    {
        mySocketConnectionInformation = aSocketConnectionInformation;
        myTimeoutDuration = aTimeoutDuration;
        myErrorRetryAttempts = aErrorRetryAttempts;
    }

    /// <summary>
    /// Heartbeat timer callback, also called from OnDataReceived when the peer closes the stream.
    /// It returns at once if the client is already disconnected or a received chunk is being
    /// handled; otherwise it marks the connection as timed out, so the read callback stops.
    /// </summary>
    private void ConnectionTimeout(object state)
    {
        _logger.TraceExt("{C5B241F2-F706-4616-A844-72403324FB44}", "Connection timed out.");

        if (myIsDisconnected || myIsReceivingData)
        {
            return;
        }

        myIsConnectionTimedOut = true;
        EndConnection(true);
        ConnectionStatus = eSocketConnectionStatus.TimedOut;

        // Cleared before reconnecting so that the disconnected flag does not stop the new
        // connection's read chain.
        myIsDisconnected = false;
        if (!CreateConnection(mySocketConnectionInformation.Host, mySocketConnectionInformation.Port))
        {
            _logger.TraceExt("{6CBCA339-F7EF-441D-80CD-32C35E2709BA}", "Failed to reconnect after time out.");

            // When the reconnect fails, the timer is re-armed so that the next timeout period
            // tries again.
            ConnectionStatus = eSocketConnectionStatus.TimeOutRetryFailed;
            _logger.TraceExt("{5DE61485-B95D-4DD9-A77E-3FAA3A0F37A6}", "Reset heartbeat timer.");
            ResetHeartbeatTimer();
        }
        else
        {
            _logger.TraceExt("{8BCBA13E-8B22-4621-B371-67A0DA50BA0E}", "Reconnected successfully after time out.");

            myIsConnectionTimedOut = false;
            _logger.TraceExt("{765C846A-B3DF-4E05-942B-40987427A6E0}", "Reset heartbeat timer.");
            ResetHeartbeatTimer();

            // Restarts the read chain on the new stream before listeners are told that the
            // connection is back.
            WaitForData();
            SocketConnectionCompleted?.Invoke(this, new EventArgs());
        }
    }

    /// <summary>
    /// Returns false with status ConnectionFailedToInitiate if the TCP or TLS setup fails; no timer
    /// is armed in that case.
    /// </summary>
    public virtual bool ConnectToSocket()
    {
        ConnectionStatus = eSocketConnectionStatus.Connecting;
        if (CreateConnection(mySocketConnectionInformation.Host, mySocketConnectionInformation.Port))
        {
            if (myHeartbeatTimer == null)
            {
                if (myTimeoutDuration > 0)
                {
                    // One-shot timer: the period of -1 turns off repeats, so it fires only if
                    // nothing re-arms it within myTimeoutDuration ms.
                    myHeartbeatTimer = new Timer(ConnectionTimeout, null, myTimeoutDuration, -1);
                }
            }
            else
            {
                _logger.TraceExt("{C6A74FB5-1851-4F63-9B60-8871D49E636C}", "Reset heartbeat timer.");
                ResetHeartbeatTimer();
            }

            myIsDisconnected = false;
            WaitForData();
            SocketConnectionCompleted?.Invoke(this, new EventArgs());
            return true;
        }

        return false;
    }

    /// <summary>
    /// Any failure while connecting or during the TLS handshake gives false and status
    /// ConnectionFailedToInitiate. The status becomes Connected once TCP is up, before the
    /// handshake has run.
    /// </summary>
    private bool CreateConnection(string aHost, int aPort)
    {
        try
        {
            myTcpClient = new TcpClient(aHost, aPort);
            // Blocks the calling thread for 1.5 s on every attempt, including reconnects that run
            // on the timer thread.
            Thread.Sleep(1500);
            ConnectionStatus = eSocketConnectionStatus.Connected;
            // The validation callback accepts the server certificate only when there are no policy
            // errors, and the handshake checks the certificate against aHost.
            mySslStream = new SslStream(myTcpClient.GetStream(), false,
                (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None, null);
            try
            {
                mySslStream.AuthenticateAsClient(aHost);
            }
            catch (Exception)
            {
                myTcpClient.Close();
                ConnectionStatus = eSocketConnectionStatus.ConnectionFailedToInitiate;
                return false;
            }
        }
        catch (SocketException)
        {
            ConnectionStatus = eSocketConnectionStatus.ConnectionFailedToInitiate;
            return false;
        }
        catch (Exception)
        {
            ConnectionStatus = eSocketConnectionStatus.ConnectionFailedToInitiate;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Works like ConnectionTimeout but for an error that the server reported, and its status
    /// events carry the message.
    /// </summary>
    public virtual void HandleErrorFromServer(string aMessage)
    {
        _logger.DebugExt("{EAACFD76-B5B5-478A-AD84-F477BB14D096}", "Connection error from server: " + aMessage);

        myIsConnectionTimedOut = true;
        if (myIsDisconnected)
        {
            return;
        }

        EndConnection();

        // The field is written directly rather than through the ConnectionStatus setter, so only
        // the event below, which includes the server message, is raised.
        lock (myLockObject)
        {
            myConnectionStatus = eSocketConnectionStatus.ErrorFromServer;
        }

        ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(
            eSocketConnectionStatus.ErrorFromServer,
            mySocketConnectionInformation.ToString(), "<PROTOCOL NAME HERE>", aMessage));

        // Counts consecutive reports of the same message, and a different message restarts the
        // count at 1. Example: with myErrorRetryAttempts 3, the fourth identical message in a row
        // makes the count 4, which exceeds 3, so no reconnect is tried.
        if (aMessage != lastErrorMessage)
        {
            lastErrorMessage = aMessage;
            sameErrorCount = 1;
        }
        else
        {
            sameErrorCount++;
        }

        myIsDisconnected = false;
        // When the cap is exceeded, the || short-circuits and CreateConnection is not called.
        if ((myErrorRetryAttempts > 0 && sameErrorCount > myErrorRetryAttempts) ||
            !CreateConnection(mySocketConnectionInformation.Host, mySocketConnectionInformation.Port))
        {
            _logger.DebugExt("{C836C523-C454-49E3-ACD5-0C5050DF1A20}",
                "Failed to reconnect after error from server.");

            _logger.TraceExt("{2F524822-FBAA-4EFB-B74D-F9C36381EED7}", "Reset heartbeat timer.");
            ResetHeartbeatTimer();

            lock (myLockObject)
            {
                myConnectionStatus = eSocketConnectionStatus.ErrorFromServerRetryFailed;
            }

            ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(
                eSocketConnectionStatus.ErrorFromServerRetryFailed,
                mySocketConnectionInformation.ToString(), "<PROTOCOL NAME HERE>", aMessage));
        }
        else
        {
            _logger.DebugExt("{F63937A7-EA88-4F09-BB15-739F221CF90D}",
                "Reconnected successfully after error from server.");

            myIsConnectionTimedOut = false;
            _logger.TraceExt("{9C31DC88-5CB3-4DB0-98D4-CC44264FE8FD}", "Reset heartbeat timer.");
            ResetHeartbeatTimer();

            WaitForData();
            SocketConnectionCompleted?.Invoke(this, new EventArgs());
        }
    }

    public virtual void EndConnection()
    {
        EndConnection(false);
    }

    /// <summary>
    /// Marks the client disconnected and sets status NotConnected without raising
    /// ConnectionStatusChanged. The streams are closed also when the TCP client no longer reports a
    /// connection, and close errors are logged and swallowed.
    /// </summary>
    protected virtual void EndConnection(bool anEndFromTimeout)
    {
        lock (myLockObject)
        {
            myIsDisconnected = true;

            if (myTcpClient != null)
            {
                try
                {
                    mySslStream?.Close();
                    myTcpClient.Close();
                }
                catch (Exception e)
                {
                    _logger.Debug(e, "{CFC56A4F-1F43-4827-AEF4-D9573AF6C448}",
                        "Error shutting down the socket");
                }
            }


            myConnectionStatus = eSocketConnectionStatus.NotConnected;
        }
    }

    /// <summary>
    /// Decides whether a read failure comes from a local teardown. Any failure while disconnected
    /// or timed out counts, as does an OperationAborted socket error anywhere in the
    /// inner-exception chain.
    /// </summary>
    private bool IsAbortedRead(Exception ex)
    {
        if (myIsDisconnected || myIsConnectionTimedOut)
        {
            return true;
        }

        for (var current = ex; current is not null; current = current.InnerException)
        {
            if (current is SocketException socketException &&
                socketException.SocketErrorCode == SocketError.OperationAborted)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Starts one asynchronous read into receiveBuffer, reusing a callback delegate created once.
    /// If the read cannot start, the error is logged and the read chain stays stopped until a
    /// reconnect restarts it.
    /// </summary>
    private void WaitForData()
    {
        receiveCallback ??= OnDataReceived;
        try
        {
            myAsyncResult = mySslStream.BeginRead(receiveBuffer, 0, receiveBuffer.Length, receiveCallback, null);
        }
        catch (Exception e)
        {
            _logger.Debug(e, "{CB64C650-83AA-413F-9075-429A61FFC987}", "Error in WaitForData");
        }
    }

    private bool myIsReceivingData;

    private void OnDataReceived(IAsyncResult asyncResult)
    {
        // While this is true, ConnectionTimeout does not tear the connection down, so a timer that
        // fires during the callback does not close the stream under the handler.
        myIsReceivingData = true;
        var iRx = 0;
        try
        {
            // During a teardown the read is not ended; iRx stays 0, and an empty array goes to the
            // handler below.
            if (!(myIsDisconnected || myIsConnectionTimedOut))
            {
                iRx = mySslStream.EndRead(asyncResult);

                // connection closed by the other side
                if (iRx <= 0)
                {
                    _logger.WarnExt("{78D2D1D0-B970-4220-A698-98092B3E8306}", "iRx <= 0");
                    // Cleared first, or ConnectionTimeout would return without reconnecting.
                    myIsReceivingData = false;
                    ConnectionTimeout(null);
                    return;
                }
            }
        }
        catch (SocketException ex)
        {
            myIsReceivingData = false;
            if (ex.SocketErrorCode == SocketError.OperationAborted)
            {
                // Ignore aborted reads caused by local shutdown.
                _logger.Debug(ex, "{6B7133DA-1AD5-45FD-8750-B5D6EF4AB4D5}", "Aborted socket read ignored");
                return;
            }

            // Other failures only set the status; no new read is started, so the connection stays
            // idle until the heartbeat timer fires.
            ConnectionStatus = eSocketConnectionStatus.ConnectionFailedOnDataReceive;
            _logger.Debug(ex, "{6B7133DA-1AD5-45FD-8750-B5D6EF4AB4D5}", "Socket exception");
            return;
        }
        catch (Exception ex)
        {
            myIsReceivingData = false;

            if (IsAbortedRead(ex))
            {
                _logger.Debug(ex, "{CCE8B15F-FB14-4A01-94EA-6C5D3BD8BCF2}",
                    "Receive error during disconnect ignored");
                return;
            }

            ConnectionStatus = eSocketConnectionStatus.ConnectionFailedOnDataReceive;
            _logger.Debug(ex, "{CCE8B15F-FB14-4A01-94EA-6C5D3BD8BCF2}", "General socket exception");
            return;
        }

        try
        {
            if (iRx > receiveBuffer.Length)
            {
                _logger.WarnExt("{8F015A72-9D68-4C06-990D-0A195ED98B99}", "iRx is too big: " + iRx);
            }

            // Copies exactly iRx bytes into a new array, so handlers keep valid data after the
            // shared buffer is cleared and reused.
            byte[] receivedBytes = new byte[iRx];
            Array.Copy(receiveBuffer, receivedBytes, iRx);
            Array.Clear(receiveBuffer, 0, receiveBuffer.Length);

            HandleDataReceived?.Invoke(this, receivedBytes);
        }
        catch (Exception ex)
        {
            _logger.Debug(ex, "{4CBD591B-4B75-4D6A-AED7-5188194A3ED4}", "Error receiving socket data");
        }

        myIsReceivingData = false;

        try
        {
            // Only a live connection re-arms the heartbeat and starts the next read, which keeps
            // the chain to one outstanding read.
            if (!(myIsDisconnected || myIsConnectionTimedOut))
            {
                _logger.TraceExt("{78C71C60-8E58-4CD4-B582-88DAF83C16ED}", "Reset heartbeat timer.");

                ResetHeartbeatTimer();
                WaitForData();
            }
        }
        catch (Exception ex)
        {
            _logger.Debug(ex, "{66483773-EE0E-493D-99C3-5E7834DA39EE}", "Error waiting for data");
        }
    }

    /// <summary>
    /// Needs myHeartbeatTimer to exist whenever myTimeoutDuration is positive; ConnectToSocket
    /// creates it on its first successful connect.
    /// </summary>
    private void ResetHeartbeatTimer()
    {
        if (myTimeoutDuration > 0)
        {
            myHeartbeatTimer.Change(myTimeoutDuration, -1);
        }
    }

    /// <summary>
    /// Writes and flushes synchronously on the caller's thread. The return value is always 0, and
    /// exceptions from the stream propagate.
    /// </summary>
    public int SendData(ReadOnlyMemory<byte> aDataToSend)
    {
        mySslStream.Write(aDataToSend.Span);
        mySslStream.Flush();
        return 0;
    }

    public virtual eSocketConnectionStatus ConnectionStatus
    {
        get
        {
            eSocketConnectionStatus currentConnectionStatus = eSocketConnectionStatus.NotConnected;
            lock (myLockObject)
            {
                currentConnectionStatus = myConnectionStatus;
            }

            return currentConnectionStatus;
        }
        set
        {
            // The event fires only when the new value differs from the stored one, and this
            // comparison is made before the lock is taken.
            var statusIsChanged = myConnectionStatus == value;
            lock (myLockObject)
            {
                myConnectionStatus = value;
            }

            if (!statusIsChanged)
            {
                ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(ConnectionStatus,
                    mySocketConnectionInformation.ToString(), "<PROTOCOL NAME HERE>"));
            }
        }
    }

    /// <summary>
    /// Gets fired when the connection status changes.
    /// </summary>
    public event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;
}
