/*
 * Owns one TCP connection. It opens the link directly or through an HTTP CONNECT proxy, can wrap
 * it in TLS, and then runs a background read loop that passes each received chunk to
 * HandleDataReceived. Every status change goes through TrySetConnectionStatus and raises
 * ConnectionStatusChanged, which is awaited, so subscribers run before the caller continues.
 * EndConnectionAsync is the single teardown path, reached from callers, from a failed send and
 * from the read loop. It detaches the token source, client and stream before closing them, so a
 * repeated call finds nothing left and raises no second event.
 */
using BeldeVel.Core.NETStandard.Async;
using BeldeVel.Core.NETStandard.Logging;

using System;
using System.Buffers;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using AsyncAwaitBestPractices;
namespace BeldeVel.Core.NETStandard.Communication
{
    public class ClientSocketAsync : ClientSocket2Base, IClientSocketAsync
    {
        /// <summary>
        /// Guards only the detach-and-close step. The status event is raised after release, so a
        /// handler that ends the connection again does not block on this lock.
        /// </summary>
        private readonly SemaphoreSlim _endConnectionSemaphore = new SemaphoreSlim(1, 1);
        public ClientSocketAsync(SocketConnectionInformation aSocketConnectionInformation, int aTimeoutDuration):
            base(aSocketConnectionInformation, aTimeoutDuration)
        { }

        public ClientSocketAsync(Func<SocketConnectionInformation> socketConnectionInformationFunc, int aTimeoutDuration):
            base(socketConnectionInformationFunc, aTimeoutDuration)
        { }

        /// <summary>
        /// Written by TrySetConnectionStatus and also directly by the proxy path, which raises no
        /// event of its own.
        /// </summary>
        public eSocketConnectionStatus ConnectionStatus { get; private set; }

        public event AsyncEventHandler<EventArgs> SocketConnectionCompleted;

        public event AsyncEventHandler<ConnectionStatusChangedEventArgs>? ConnectionStatusChanged;

        public event AsyncEventHandler<ReadOnlyMemory<byte>>? HandleDataReceived;

        /// <summary>
        /// Raises Connecting first. On success it starts the read loop without awaiting it and
        /// raises SocketConnectionCompleted. Connected has already been raised inside
        /// CreateConnectionAsync, before the loop exists.
        /// </summary>
        public virtual async Task<bool> ConnectToSocketAsync()
        {
            await SetConnectionStatusAsync(eSocketConnectionStatus.Connecting)
                .ConfigureAwait(false);
            if (await CreateConnectionAsync().ConfigureAwait(false))
            {
                WaitForDataAsync()
                    .SafeFireAndForget();
                SocketConnectionCompleted?.Invoke(this, EventArgs.Empty);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every failure leaves ConnectionStatus at ConnectionFailedToInitiate and returns false.
        /// On success, _tcpClientStream is either the raw network stream or the TLS stream wrapped
        /// around it, and the read loop and SendDataAsync both use it.
        /// </summary>
        protected virtual async Task<bool> CreateConnectionAsync()
        {
            RefreshSocketConnectionInformation();
            // Connect the client
            if (!(await ConnectClientAsync()))
            {
                await SetConnectionStatusAsync(eSocketConnectionStatus.ConnectionFailedToInitiate)
                    .ConfigureAwait(false);
                return false;
            }
            try
            {
                if (_useSsl)
                {
                    _logger.DebugExt("{5E58A308-0AFD-4E04-A667-EC693E376536}", "Connecting with SSL");
                    
                    if (!await GetSslStreamAsync()
                        .ConfigureAwait(false))
                    {
                        _tcpClient?.Close();
                        await SetConnectionStatusAsync(eSocketConnectionStatus.ConnectionFailedToInitiate)
                            .ConfigureAwait(false);
                        return false;
                    }
                }
                else
                {
                    _logger.DebugExt("{6243B602-B09E-4F4F-BD12-6C5A9F3DFB59}", "Connecting without SSL");
                    _tcpClientStream = _tcpClient.GetStream();
                }
                await SetConnectionStatusAsync(eSocketConnectionStatus.Connected)
                    .ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Any exception while setting up the stream closes the client before reporting
                // failure.
                _tcpClient?.Close();
                await SetConnectionStatusAsync(eSocketConnectionStatus.ConnectionFailedToInitiate).ConfigureAwait(false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The proxy path is synchronous and blocks the calling thread until the CONNECT response
        /// arrives.
        /// </summary>
        protected virtual async Task<bool> ConnectClientAsync()
        {
            if (_useProxy)
            {
                return ConnectClientThroughProxy();
            }
            
            return await ConnectClientWithoutProxyAsync();
        }


        private async Task<bool> ConnectClientWithoutProxyAsync()
        {
            // Direct Connect
            try
            {
                _logger.DebugExt("{67AC084F-1EE8-4EAF-A9F3-3C5D70C6EFE1}", "Connecting without a proxy server.");

                // A new TcpClient is created on each attempt. The token source cancels the connect
                // after the configured timeout, and that cancellation is caught below as a
                // failure.
                _tcpClient = new TcpClient();
                using CancellationTokenSource? cts = new CancellationTokenSource(GetTimeoutSeconds());
                await _tcpClient.ConnectAsync(_targetHost, _targetPort, cts.Token).ConfigureAwait(false);

                _logger.TraceExt("{1747D792-EE90-44F8-8CBE-AED075CECF3F}", "Connected without proxy server.");
                return true;
            }
            catch (Exception e)
            {
                _tcpClient?.Close();
                _logger.Debug(e, "{5B0FAAA1-58BD-4D17-9223-10E07A5CC2B2}", "Connecting client without proxy failed.");
                return false;
            }
        }

        /// <summary>
        /// Sends an HTTP CONNECT through WebProxy. It then reads the response stream's non-public
        /// _connection field, that object's _stream field and finally its Socket property. The
        /// tunnelled socket is wrapped in a TcpClient, so TLS and reads run over the tunnel.
        /// </summary>
        private bool ConnectClientThroughProxy()
        {
            _logger.DebugExt("{55E79648-5B7B-45F7-8F2B-66A608B8AA77}", "Connecting with a proxy server {ProxyServerHost}:{ToString}", _proxyServerHost, _proxyServerPort.ToString());

            if (string.IsNullOrEmpty(_proxyServerHost))
            {
                _logger.ErrorExt("{C7328766-C861-4B3B-BC58-38A757B9CE5E}", "_proxyServerHost is null in CreateConnection()");
                return false;
            }


            Uri proxyUri;
            Uri realUri;
            try
            {
                // Both URIs use the http scheme only to carry host and port. An invalid host or
                // port throws here and is reported as a failed start.
                var uriBuilder = new UriBuilder { Scheme = Uri.UriSchemeHttp, Host = _proxyServerHost, Port = _proxyServerPort };
                proxyUri = uriBuilder.Uri;

                uriBuilder = new UriBuilder { Scheme = Uri.UriSchemeHttp, Host = _targetHost, Port = _targetPort };
                realUri = uriBuilder.Uri;
            }
            catch (Exception e)
            {
                _logger.Debug(e, "{1929D80B-0417-41A0-A409-1AD96E120736}", $"Error creating URIs: {_proxyServerHost}:{_proxyServerPort} and {_targetHost}:{_targetPort}");
                ConnectionStatus = eSocketConnectionStatus.ConnectionFailedToInitiate;
                return false;
            }

            WebRequest req = WebRequest.Create(realUri);
            WebProxy myProxy = new WebProxy(proxyUri);
            req.Proxy = myProxy;
            req.Method = "CONNECT";
            // Names the target as host:port; for example, target srv on port 8443 gives srv:8443.
            req.Headers.Add("Host", _targetHost + ":" + _targetPort);
            // Credentials are attached only when a user name is set.
            if (!string.IsNullOrEmpty(_proxyUserName))
            {
                NetworkCredential x = new NetworkCredential(_proxyUserName, _proxyPassword);
                myProxy.Credentials = x;
            }

            _logger.DebugExt("{93C3145D-66DB-43BF-A049-E1B6E098A608}", "Sending CONNECT command to the proxy server");

            HttpWebResponse resp;
            try
            {
                resp = (HttpWebResponse)req.GetResponse();
            }
            catch (Exception e)
            {
                _logger.Debug(e, "{A0EAAB9F-9D2E-4990-A622-1EFEC9AEB7B0}", "Error getting HTTP Response");
                ConnectionStatus = eSocketConnectionStatus.NotConnected;
                return false;
            }

            // Only a 200 response counts as an established tunnel.
            if (resp.StatusCode != HttpStatusCode.OK)
            {
                _logger.DebugExt("{0F458B0B-EF1C-4A45-B18F-5410FB3020DB}", $"Not able to connect to proxy server.  Response code: {resp.StatusCode}");
                ConnectionStatus = eSocketConnectionStatus.NotConnected;
                return false;
            }

            _logger.DebugExt("{B2AB2C0B-5C80-4130-AD88-5639BE881441}", "Connected to the proxy server");

            Stream stream = resp.GetResponseStream();
            object _connection = stream.GetType().
                GetField("_connection",
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance).
                GetValue(stream);
            object connectionStream = _connection.GetType().
                GetField("_stream",
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance).
                GetValue(_connection);

            Socket sock = (Socket)connectionStream.GetType().GetProperty("Socket").GetValue(connectionStream, null);
            _tcpClient = new TcpClient { Client = sock };

            return true;
        }

        private async Task<bool> GetSslStreamAsync()
        {

            // Passing false means that disposing the TLS stream also disposes the stream beneath
            // it. Server certificates are checked by ValidateServerCertificate.
            var sslStream = new SslStream(GetTcpClientStream(), false, ValidateServerCertificate, null);
            try
            {
                using CancellationTokenSource? cts = new CancellationTokenSource(GetTimeoutSeconds());
                // The certificate is checked against _targetHost, the real target rather than the
                // proxy, and the handshake is cancelled after the timeout.
#if NET
                await sslStream.AuthenticateAsClientAsync(new SslClientAuthenticationOptions { TargetHost = _targetHost }, cts.Token).ConfigureAwait(false);
#else
                await sslStream.AuthenticateAsClientAsync(_targetHost).WaitAsync(cts.Token).ConfigureAwait(false);
#endif

                _logger.TraceExt("{657D4950-4AEE-4FB0-ADD5-348A8775D0E3}", "TLS handshake completed");
            }
            catch (Exception e)
            {
                _logger.Debug(e, "{0C4C7B44-7AE8-4F00-B966-607F32C341A9}", "Error authenticating SSL stream");
                sslStream.Dispose();
                // CreateConnectionAsync sets this same status again, and TrySetConnectionStatus
                // ignores the repeat, so only one event is raised.
                await SetConnectionStatusAsync(eSocketConnectionStatus.ConnectionFailedToInitiate)
                    .ConfigureAwait(false);
                return false;
            }

            _tcpClientStream = sslStream;

            return true;
        }

        /// <summary>
        /// Tears down only if something is left to tear down, so calls after the first do nothing
        /// and raise nothing.
        /// </summary>
        public virtual async Task EndConnectionAsync()
        {
            bool statusChanged = false;

            await _endConnectionSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                if (ConnectionStatus != eSocketConnectionStatus.NotConnected ||
                    _cts != null ||
                    _tcpClient != null ||
                    _tcpClientStream != null)
                {

                    _logger.DebugExt("{F90AC9A3-3774-4E82-822F-E14481826285}", "EndConnectionAsync called");

                    // The fields are cleared before closing. When the read loop's read ends, it
                    // finds _cts null and returns instead of calling back into this method.
                    var cts = _cts;
                    _cts = null;

                    var tcpClient = _tcpClient;
                    _tcpClient = null;
                    _tcpClientStream = null;


                    try
                    {
                        if (cts is not null)
                        {
                            await cts.CancelAsync().ConfigureAwait(false);    // sends an interrupt to the WaitForDataAsync() read forcing it to exit
                        }

                        if (tcpClient?.Client != null)
                        {
                            tcpClient.Close();  //  Forces the WaitForDataAsync() read to throw an error
                        }
                        else if (tcpClient?.Client == null)
                        {
                            _logger.DebugExt("{7517BC61-1AB2-4027-9E12-F9E96ECB3402}", 
                                "TcpClient is in invalid state: _tcpClient:{B} _tcpClient.Client:{B1}", 
                                tcpClient == null, 
                                tcpClient?.Client == null);
                        }

                        // Make sure to dispose of _cts
                        cts?.Dispose();
                    }
                    catch (Exception e)
                    {
                        _logger.Info(e, "{90AE2EA8-569D-4C42-A26F-9DAAD756B493}", "Error shutting down the socket");
                    }

                    
                    statusChanged = TrySetConnectionStatus(eSocketConnectionStatus.NotConnected);

                }
            }
            finally
            {
                _endConnectionSemaphore.Release();
            }

            // Only the call that actually moved the status to NotConnected raises the event.
            if (statusChanged)
            {
                await RaiseConnectionStatusChangedAsync(eSocketConnectionStatus.NotConnected, "1", "<PROTOCOL NAME HERE>").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Raises only on a real change; two Connecting calls in a row raise one event.
        /// </summary>
        protected virtual async Task SetConnectionStatusAsync(eSocketConnectionStatus status)
        {
            if(TrySetConnectionStatus(status))
            {
                await RaiseConnectionStatusChangedAsync(status, "1", "<PROTOCOL NAME HERE>").ConfigureAwait(false);
            }
        }

        protected virtual bool TrySetConnectionStatus(eSocketConnectionStatus status)
        {
            if(ConnectionStatus.Equals(status))
            {
                return false;
            }

            ConnectionStatus = status;
            return true;
        }

        /// <summary>
        /// Awaits the subscribers, so their handling finishes before the status setter returns; the
        /// log line comes afterwards.
        /// </summary>
        protected virtual async Task RaiseConnectionStatusChangedAsync(eSocketConnectionStatus connectionStatus, string hostName, string protocolName)
        {
            if (ConnectionStatusChanged != null)
            {
                await ConnectionStatusChanged(this, new ConnectionStatusChangedEventArgs(connectionStatus, hostName, protocolName));
            }

            _logger.DebugExt("{18A07100-C72D-4405-9444-3C15CB236378}", "Connection status changed to {SocketConnectionStatus}", connectionStatus);
        }

        /// <summary>
        /// Returns the number of bytes written, or 0 when not connected or when the write throws. A
        /// failed write also ends the connection, which raises NotConnected.
        /// </summary>
        public virtual async Task<int> SendDataAsync(ReadOnlyMemory<byte> aDataToSend)
        {

            if (ConnectionStatus != eSocketConnectionStatus.Connected)
            {
                _logger.DebugExt("{0CC2077E-DBE7-4333-A16C-F36B04696A2B}", "Trying to send data on socket when not connected");
                return 0;
            }

            try
            {
                var lengthOfData = aDataToSend.Length;
                var stream = _tcpClientStream;
                await stream.WriteAsync(aDataToSend).ConfigureAwait(false);
                await stream.FlushAsync().ConfigureAwait(false);
                return lengthOfData;
            }
            catch (Exception e)
            {
                _logger.Debug(e, "{FB01160F-B232-42E7-8582-FC5D46B3462D}", "Error in SendDataAsync");
                await EndConnectionAsync().ConfigureAwait(false);
                return 0;
            }
        }

        /// <summary>
        /// Reads until cancelled, closed by the peer, or failed. Each successful read is copied to
        /// a new array because _receiveBuffer is reused by the next read.
        /// </summary>
        protected virtual async Task WaitForDataAsync()
        {
            _cts = new CancellationTokenSource();

            // The loop creates its own token source; EndConnectionAsync cancels and clears it,
            // which stops the loop.
            while (_cts?.IsCancellationRequested == false)
            {
                try
                {
                    int iRx = 0;
                    // With a positive timeout, a linked token also cancels a read that receives
                    // nothing in time. That leaves the loop through the OperationCanceledException
                    // handler while _cts itself stays uncancelled, so the connection is ended
                    // below.
                    if (_timeoutDuration > 0)
                    {
                        using var cts2 = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token);
                        cts2.CancelAfter(GetTimeoutSeconds());
                        iRx = await _tcpClientStream.ReadAsync(_receiveBuffer, cts2.Token).ConfigureAwait(false);
                    }
                    else
                    {
                        iRx = await _tcpClientStream.ReadAsync(_receiveBuffer, _cts.Token).ConfigureAwait(false);
                    }

                    // Check to see that there is something in the dataResponse
                    if (iRx <= 0)
                    {
                        _logger.DebugExt("{44552752-70E1-42D2-B35B-AE32809F8332}", "Receive length is less than or equal to 0.  iRx: {IRx}", iRx);
                        break;
                    }

                    // Handle a string response or binary response
                    var dataHandler = HandleDataReceived;
                    if (dataHandler != null)
                    {
                        await dataHandler(this, _receiveBuffer.Slice(0, iRx).ToArray()).ConfigureAwait(false);
                    }

                }
                catch (OperationCanceledException) // This exception is ok as it was caused by the token being cancelled.
                {
                    break;
                }
                catch (Exception e)
                {
                    _logger.Debug(e, "{86FBA34A-FC3D-46FA-B047-5AB41A32E0EE}", "Error receiving socket data");
                    break;
                }
            }

            if (_cts == null || _cts.IsCancellationRequested)
            {
                // The connection has already been ended elsewhere
                return;
            }

            // Reached after a peer close, a read error or an idle timeout; ending the connection
            // here lets subscribers see NotConnected.
            await EndConnectionAsync().ConfigureAwait(false);
        }
    }
}
