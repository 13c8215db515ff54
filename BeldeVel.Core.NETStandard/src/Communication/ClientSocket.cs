/*
 * Keeps one TCP connection to a host and port, receives data into a shared buffer and re-raises
 * each read as decoded and re-encoded bytes. ConnectToSocket connects, arms a one-shot heartbeat
 * timer and starts an asynchronous receive; each completed read re-arms the timer and starts the
 * next receive. If the timer fires with no read in progress, or the server closes the stream,
 * ConnectionTimeout tears the socket down and builds a new one. HandleErrorFromServer does the
 * same, limited by a count of repeated identical messages. The flags _myIsDisconnected,
 * _myIsConnectionTimedOut and _myIsReceivingData are shared by the timer thread, receive callbacks
 * and callers to decide whether a callback may still touch the socket.
 */
using NLog;

using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Text;

using BeldeVel.Core.NETStandard.Logging;

namespace BeldeVel.Core.NETStandard.Communication
{

    public class ClientSocket : IClientSocket
    {
        #region Member Variables

        /// <summary>
        /// Set by EndConnection and cleared again before a reconnect; while set, receive callbacks
        /// skip EndReceive and no new receive is started.
        /// </summary>
        bool _myIsDisconnected;
        /// <summary>
        /// Set before a timeout or server-error teardown so the aborted receive callback of the old
        /// socket ignores its failure; cleared only after a reconnect succeeds.
        /// </summary>
        bool _myIsConnectionTimedOut;
        /// <summary>
        /// Guards _myConnectionStatus and the shutdown and close sequence in EndConnection.
        /// </summary>
        readonly object _myLockObject = new();
        readonly bool _myTrimWhiteSpace;
        private readonly Encoding _socketEncoding = Encoding.UTF8;
        /// <summary>
        /// Shared by every receive and zeroed after each one, so the NUL trimming in OnDataReceived
        /// strips the unused tail.
        /// </summary>
        private readonly byte[] _receiveBuffer = new byte[2000000];
        private readonly SocketConnectionInformation _mySocketConnectionInformation;
        protected Socket? _myDataClientSocket;
        
        private eSocketConnectionStatus _myConnectionStatus = eSocketConnectionStatus.NotConnected;

        /// <summary>
        /// Heartbeat period in milliseconds; zero or less disables the timer entirely.
        /// </summary>
        private readonly int _myTimeoutDuration;

        private Timer? _myHeartbeatTimer;

        private AsyncCallback? _receiveCallback;
        private IAsyncResult? _myAsyncResult;
        private string _lastErrorMessage = string.Empty;
        /// <summary>
        /// Zero means no limit on reconnects after repeated identical server errors.
        /// </summary>
        private readonly int _myErrorRetryAttempts = 0;
        /// <summary>
        /// Number of consecutive calls to HandleErrorFromServer with the same message as
        /// _lastErrorMessage.
        /// </summary>
        private int _sameErrorCount = 0;

        /// <summary>
        /// True while a receive callback runs, so ConnectionTimeout does not tear down a socket
        /// mid-read.
        /// </summary>
        private bool _myIsReceivingData;
        #endregion
        private static readonly ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();
        /// <summary>
        /// Handle received data event.
        /// Implement in Client
        /// </summary>
        /// <param name="anData"></param>
        public event EventHandler<ReadOnlyMemory<byte>>? HandleDataReceived;

        /// <summary>
        /// Event to notify that connection was completed.
        /// </summary>
        public event EventHandler<EventArgs>? SocketConnectionCompleted;

        /// <summary>
        /// Formatted by SocketConnectionInformation.ToString, so it reads "host:port", or just the
        /// host when the port is not positive.
        /// </summary>
        public string ID => _mySocketConnectionInformation.ToString();
        #region IClientSocketBase Members

        public virtual eSocketConnectionStatus ConnectionStatus
        {
            get
            {
                var connectionStatus = eSocketConnectionStatus.NotConnected;
                lock (_myLockObject)
                {
                    connectionStatus = _myConnectionStatus;
                }
                return connectionStatus;
               
            }
            set
            {
                // Compared before the lock is taken, so an event is raised only when the assigned
                // value differs from the stored one.
                var equal = _myConnectionStatus == value;
                lock (_myLockObject)
                {
                    _myConnectionStatus = value;
                }

                if (!equal)
                {
                    // The event carries the value read back through the getter, not the assigned
                    // one.
                    ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(ConnectionStatus, _mySocketConnectionInformation.ToString(), "<PROTOCOL NAME HERE>"));
                }
            }
        }

        public event EventHandler<ConnectionStatusChangedEventArgs>? ConnectionStatusChanged;

        #endregion

        #region Constructors

        public ClientSocket(SocketConnectionInformation aSocketConnectionInformation, int aTimeoutDuration, bool aTrimWhiteSpace, Encoding anEncoding)
        {
            _mySocketConnectionInformation = aSocketConnectionInformation;
            _myTimeoutDuration = aTimeoutDuration;
            _myTrimWhiteSpace = aTrimWhiteSpace;
            _socketEncoding = anEncoding;
            _myErrorRetryAttempts = 0;
        }

        public ClientSocket(SocketConnectionInformation aSocketConnectionInformation, int aTimeoutDuration, bool aTrimWhiteSpace, Encoding anEncoding, int aErrorRetryAttempts)
        {
            _mySocketConnectionInformation = aSocketConnectionInformation;
            _myTimeoutDuration = aTimeoutDuration;
            _myTrimWhiteSpace = aTrimWhiteSpace;
            _socketEncoding = anEncoding;
            _myErrorRetryAttempts = aErrorRetryAttempts;
        }

        #endregion

        #region IClientSocket Members

        /// <summary>
        /// Runs on the timer thread when no data arrives within the timeout, and directly from
        /// OnDataReceived when the server closes the stream.
        /// </summary>
        private void ConnectionTimeout(object? state)
        {
            _logger.TraceExt("{A217115E-A222-4B95-82B0-505B04E138A5}", "Connection timed out.");

            if (_myIsDisconnected || _myIsReceivingData)
            {
                return;
            }

            // Set before EndConnection so the receive callback that completes when the socket
            // closes is ignored.
            _myIsConnectionTimedOut = true;
            EndConnection(true);

            ConnectionStatus = eSocketConnectionStatus.TimedOut;
            // EndConnection leaves this true; it is cleared so the reconnect's receive loop can
            // run.
            _myIsDisconnected = false;

            if (!CreateConnection(_mySocketConnectionInformation.Host, _mySocketConnectionInformation.Port))
            {
                _logger.TraceExt("{25CE338C-43DF-4BAE-971C-DF86B28B6D0F}", "Failed to reconnect after time out.");
                ConnectionStatus = eSocketConnectionStatus.TimeOutRetryFailed;

                // Re-arming the timer after a failed reconnect makes this method try again one
                // period later, with _myIsConnectionTimedOut still set.
                _logger.TraceExt("{0F2C1D0D-3C27-4D3F-AEE9-2B1E1B7B2D99}", "Reset heartbeat timer.");
                ResetHeartbeatTimer();
            }
            else
            {
                _logger.TraceExt("{50336F85-3527-4A11-BAF0-76429AFD367D}", "Reconnected successfully after time out.");

                _myIsConnectionTimedOut = false;

                _logger.TraceExt("{9E2DB218-427B-4C4E-9982-E7CE839F2CAB}", "Reset heartbeat timer.");
                ResetHeartbeatTimer();

                WaitForData();

                SocketConnectionCompleted?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns false without arming the timer when the first connect fails; the status is then
        /// ConnectionFailedToInitiate.
        /// </summary>
        public virtual bool ConnectToSocket()
        {
            ConnectionStatus = eSocketConnectionStatus.Connecting;

            if (CreateConnection(_mySocketConnectionInformation.Host, _mySocketConnectionInformation.Port))
            {
                if (_myHeartbeatTimer == null)
                {
                    // The one-shot timer (period -1) fires once per arming and is re-armed by
                    // ResetHeartbeatTimer after each read.
                    if (_myTimeoutDuration > 0)
                    {
                        _myHeartbeatTimer = new Timer(ConnectionTimeout, null, _myTimeoutDuration, -1);
                    }
                }
                else
                {
                    _logger.TraceExt("{AAC649FA-29CC-4115-B011-9C7BABB80E0A}", "Reset heartbeat timer.");
                    ResetHeartbeatTimer();
                }
                _myIsDisconnected = false;
                _myIsConnectionTimedOut = false;

                WaitForData();

                SocketConnectionCompleted?.Invoke(this, new EventArgs());

                return true;
            }

            return false;
        }

        /// <summary>
        /// A new IPv4 socket replaces _myDataClientSocket on every call, so a reconnect never
        /// reuses a closed one.
        /// </summary>
        private bool CreateConnection(string aHost, int aPort)
        {
            _myDataClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                                  {
                                      SendTimeout = 4000
                                  };

            try
            {
                _myDataClientSocket.Connect(aHost, aPort);

                // The status becomes Connected only after this pause, so listeners see Connecting
                // for at least 1.5 seconds.
                Thread.Sleep(1500);

                ConnectionStatus = eSocketConnectionStatus.Connected;
            }
            catch (SocketException se)
            {
                _logger.TraceExt("{43725B48-1555-4396-88BD-D42CDAA12225}", "Connection failed: " + se.Message);
                _myDataClientSocket.Close();

                ConnectionStatus = eSocketConnectionStatus.ConnectionFailedToInitiate;

                return false;
            }
            catch (Exception ex)
            {
                _logger.TraceExt("{9C3E41F3-8B6D-4782-9E5F-755052F05EF8}", "Connection failed: " + ex.Message);
                _myDataClientSocket.Close();

                ConnectionStatus = eSocketConnectionStatus.ConnectionFailedToInitiate;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Raises ErrorFromServer with the message, then either reconnects or raises
        /// ErrorFromServerRetryFailed.
        /// </summary>
        public virtual void HandleErrorFromServer(string aMessage)
        {
            _logger.DebugExt("{EAACFD76-B5B5-478A-AD84-F477BB14D096}", "Connection error from server: " + aMessage);

            _myIsConnectionTimedOut = true;
            // A call that arrives after EndConnection does nothing beyond setting the timed-out
            // flag.
            if (_myIsDisconnected) return;

            EndConnection();

            lock (_myLockObject)
            {
                _myConnectionStatus = eSocketConnectionStatus.ErrorFromServer;
            }
            ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(eSocketConnectionStatus.ErrorFromServer, _mySocketConnectionInformation.ToString(), "<PROTOCOL NAME HERE>", aMessage));

            // A different message restarts the count at 1; the same message again increments it.
            if (aMessage != _lastErrorMessage)
            {
                _lastErrorMessage = aMessage;
                _sameErrorCount = 1;
            }
            else
            {
                _sameErrorCount += 1;
            }

            _myIsDisconnected = false;

            // With a limit of 3, the fourth identical message in a row gives a count of 4, which
            // is above 3, so CreateConnection is skipped and the retry is reported as failed; with
            // a limit of 0 a reconnect is always tried.
            if ((_myErrorRetryAttempts > 0 && _sameErrorCount > _myErrorRetryAttempts) || !CreateConnection(_mySocketConnectionInformation.Host, _mySocketConnectionInformation.Port))
            {
                _logger.DebugExt("{42FDC65F-8790-4F02-869E-18B176017F2D}", "Failed to reconnect after error from server.");

                _logger.TraceExt("{39D4D63D-E26F-4B68-A607-910EFE0DD8B4}", "Reset heartbeat timer.");
                ResetHeartbeatTimer();
                lock (_myLockObject)
                {
                    _myConnectionStatus = eSocketConnectionStatus.ErrorFromServerRetryFailed;
                }

                ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(eSocketConnectionStatus.ErrorFromServerRetryFailed, _mySocketConnectionInformation.ToString(), "<PROTOCOL NAME HERE>", aMessage));
            }
            else
            {
                _logger.DebugExt("{C836C523-C454-49E3-ACD5-0C5050DF1A20}", "Reconnected successfully after error from server.");
                _myIsConnectionTimedOut = false;

                _logger.TraceExt("{71C37B45-9F2D-4051-8D11-67136D0562D3}", "Reset heartbeat timer.");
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
        /// The parameter has no effect here; both overloads take the same path.
        /// </summary>
        protected virtual void EndConnection(bool anEndFromTimeout)
        {
            lock (_myLockObject)
            {
                _myIsDisconnected = true;

                // Shutdown is only tried on a connected socket, and its failure is logged so Close
                // still runs.
                if (_myDataClientSocket != null && _myDataClientSocket.Connected)
                {
                    try
                    {
                        _myDataClientSocket.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception ex)
                    {
                        _logger.Info(ex, "{CFC56A4F-1F43-4827-AEF4-D9573AF6C448}", "Error shutting down the socket");
                    }
                }
                _myDataClientSocket?.Close();

                _myConnectionStatus = eSocketConnectionStatus.NotConnected;
            }

            // Raised outside the lock and even when the status was already NotConnected, so
            // listeners may see repeated NotConnected events.
            ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(eSocketConnectionStatus.NotConnected, _mySocketConnectionInformation.ToString(), "<PROTOCOL NAME HERE>"));
        }

        #endregion

        #region Data

        /// <summary>
        /// Starts one asynchronous receive into the whole buffer; completion runs OnDataReceived,
        /// which calls this again to continue the loop.
        /// </summary>
        private void WaitForData()
        {
            _receiveCallback ??= new AsyncCallback(OnDataReceived);

            try
            {
                _myAsyncResult = _myDataClientSocket.BeginReceive(_receiveBuffer, 0, _receiveBuffer.Length, SocketFlags.None, _receiveCallback, _myDataClientSocket);
            }
            catch (Exception ex)
            {
                _logger.Debug(ex, "{CB64C650-83AA-413F-9075-429A61FFC987}", "Error in WaitForData");
            }
        }

        /// <summary>
        /// Completes a receive, raises HandleDataReceived, then re-arms the heartbeat and starts
        /// the next receive unless the connection was ended or timed out meanwhile.
        /// </summary>
        private void OnDataReceived(IAsyncResult asyncResult)
        {
            _myIsReceivingData = true;
            _logger.TraceExt("{A596DFD6-0CBE-405F-AE1A-92348B2195CC}", $"Entering OnDataRecevied {_myIsDisconnected} {_myIsConnectionTimedOut}");

            var iRx = 0;
            try
            {
                if (!_myIsDisconnected && !_myIsConnectionTimedOut)
                {
                    _logger.TraceExt("{977907FF-180A-402F-8568-557BFFA74253}", "Calling EndReceive");

                    iRx = _myDataClientSocket.EndReceive(asyncResult);

                    _logger.TraceExt("{B2CB2B42-AD1C-41ED-853A-4140553D158A}", "Done calling EndReceive");

                    // A read of zero bytes means the server closed the stream; the receiving flag
                    // is cleared first because ConnectionTimeout returns early while it is set.
                    if (iRx <= 0)
                    {
                        _logger.TraceExt("{EFCDB078-FD30-44F1-9485-C29D8B688305}", "iRx <= 0");

                        _myIsReceivingData = false;

                        ConnectionTimeout(null);
                        return;
                    }
                }
                else
                {
                    _myIsReceivingData = false;
                    try
                    {
                        (asyncResult.AsyncState as Socket)?.EndReceive(asyncResult);
                    }
                    catch (Exception ex)
                    {
                        _logger.Debug(ex, "{CCE8B15F-FB14-4A01-94EA-6C5D3BD8BCF2}", "Receive error during disconnect ignored");
                    }
                    return;
                }
            }
            catch (SocketException ex)
            {
                _myIsReceivingData = false;

                // Closing the socket aborts the pending receive with OperationAborted, which is
                // expected during teardown and changes no status.
                if (ex.SocketErrorCode == SocketError.OperationAborted)
                {
                    _logger.Debug(ex, "{6B7133DA-1AD5-45FD-8750-B5D6EF4AB4D5}", "Aborted socket read ignored");

                    return;
                }

                ConnectionStatus = eSocketConnectionStatus.ConnectionFailedOnDataReceive;
                _logger.Debug(ex, "{6B7133DA-1AD5-45FD-8750-B5D6EF4AB4D5}", "Socket exception");

                return;
            }
            catch (Exception ex)
            {
                _myIsReceivingData = false;

                // Other exceptions, such as one from a socket already closed, are ignored when
                // teardown is under way.
                if (_myIsDisconnected || _myIsConnectionTimedOut)
                {
                    _logger.Debug(ex, "{CCE8B15F-FB14-4A01-94EA-6C5D3BD8BCF2}", "Receive error during disconnect ignored");

                    return;
                }

                ConnectionStatus = eSocketConnectionStatus.ConnectionFailedOnDataReceive;
                _logger.Debug(ex, "{CCE8B15F-FB14-4A01-94EA-6C5D3BD8BCF2}", "General socket exception");

                return;
            }

            try
            {
                _logger.TraceExt("{49BE377F-3879-402A-B948-B7ACDE4AB600}", $"Received {iRx}");

                if (iRx > _receiveBuffer.Length)
                {
                    _logger.WarnExt("{8F015A72-9D68-4C06-990D-0A195ED98B99}", "iRx is too big: " + iRx);
                }

                _logger.TraceExt("{5812809B-1BBF-4DDE-9EFC-E2CC96AEB87C}", "Processing string");

                string receivedData;
                if (_myTrimWhiteSpace)
                {
                    // The whole buffer is decoded; with trimming, "  ABC\n" followed by zeros
                    // becomes "ABC", and without it only the zeros are removed, giving "  ABC\n".
                    receivedData = _socketEncoding.GetString(_receiveBuffer).Trim().Trim('\0').Trim();
                }
                else
                {
                    receivedData = _socketEncoding.GetString(_receiveBuffer).Trim('\0');
                }

                var data = new byte[iRx];
                Array.Copy(_receiveBuffer, data, iRx);
                // Zeroing the buffer keeps a shorter next read from carrying bytes of this one.
                Array.Clear(_receiveBuffer, 0, _receiveBuffer.Length);

                _logger.TraceExt("{195EFE31-AEA3-47A0-BB2C-BB1A06016AC9}", "Raising HandleDataReceived event");

                // Listeners receive the trimmed text encoded again with the same encoding, not the
                // raw bytes.
                HandleDataReceived?.Invoke(this, _socketEncoding.GetBytes(receivedData));
            }
            catch (Exception ex)
            {
                _logger.Debug(ex, "{4CBD591B-4B75-4D6A-AED7-5188194A3ED4}", "Error receiving socket data");
            }

            try
            {
                // Both checks are repeated because a listener or the timer may end the connection
                // while the event runs.
                if (!_myIsDisconnected && !_myIsConnectionTimedOut)
                {
                    _logger.TraceExt("{ABA8E54F-0C9E-4F2A-9985-CA76CA7E841B}", "Reset heartbeat timer after receiving data.");
                    ResetHeartbeatTimer();
                }

                _myIsReceivingData = false;

                if (!_myIsDisconnected && !_myIsConnectionTimedOut)
                {
                    _logger.TraceExt("{628A14C9-C36A-4493-A66F-C5096A1B1533}", "Waiting for data after receiving data.");
                    WaitForData();
                }
            }
            catch (Exception ex2)
            {
                _logger.Debug(ex2, "{66483773-EE0E-493D-99C3-5E7834DA39EE}", "Error waiting for data");
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Reschedules the one-shot timer to fire one full period from now, which is how any read
        /// postpones a timeout.
        /// </summary>
        private void ResetHeartbeatTimer()
        {
            if (_myTimeoutDuration > 0)
            {
                _myHeartbeatTimer.Change(_myTimeoutDuration, -1);
            }
        }

        #endregion

        #region Send

        /// <summary>
        /// Sends data to the remote host.
        /// </summary>
        /// <param name="aDataToSend"></param>
        /// <returns>number of bytes sent</returns>
        public int SendData(ReadOnlyMemory<byte> aDataToSend)
        {
            // Sends synchronously with the 4000 ms send timeout set in CreateConnection; any
            // exception, including one from no socket yet having been created, is logged and 0 is
            // returned.
            try
            {
                return _myDataClientSocket.Send(aDataToSend.Span);
            }
            catch (Exception ex)
            {
                _logger.Debug(ex, "{51F9184E-EB97-43B5-ADE7-96AB820599CF}", "Error sending data to server");
            }

            return 0;
        }

        #endregion
    }
}
