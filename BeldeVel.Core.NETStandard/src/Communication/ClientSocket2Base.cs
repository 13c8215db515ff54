/*
 * State shared by the asynchronous socket clients: the connection details, taken again from the
 * information function before each connect, the TCP client and its stream, the read loop's token
 * source and its reusable receive buffer. The timeout is in milliseconds; 0 or less means none.
 */
using BeldeVel.Core.NETStandard.Logging;
using NLog;
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace BeldeVel.Core.NETStandard.Communication
{
    public abstract class ClientSocket2Base
    {
        protected static readonly ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();
        private readonly Func<SocketConnectionInformation> _socketConnectionInformationFunc;
        protected SocketConnectionInformation _socketConnectionInformation;
        protected readonly int _timeoutDuration;
        protected bool _useSsl;
        protected bool _useProxy;
        protected string _targetHost;
        protected int _targetPort;
        protected string _proxyServerHost;
        protected int _proxyServerPort;
        protected string _proxyUserName;
        protected string _proxyPassword;
        protected TcpClient? _tcpClient;
        protected Stream? _tcpClientStream;
        protected CancellationTokenSource? _cts;
        protected Memory<byte> _receiveBuffer = new byte[8192];

        protected ClientSocket2Base(SocketConnectionInformation aSocketConnectionInformation, int aTimeoutDuration)
            : this(() => aSocketConnectionInformation, aTimeoutDuration)
        { }

        protected ClientSocket2Base(Func<SocketConnectionInformation> socketConnectionInformationFunc, int aTimeoutDuration)
        {
            _socketConnectionInformationFunc = socketConnectionInformationFunc;
            _timeoutDuration = aTimeoutDuration;
            RefreshSocketConnectionInformation();
        }

        public string ID => _socketConnectionInformation.ToString();

        /// <summary>
        /// Closes the TCP client; the read loop then fails and ends the connection as for any drop.
        /// </summary>
        public virtual void HandleErrorFromServer(string aMessage)
        {
            _logger.DebugExt("{3F0C2B1E-5D4A-4C8E-9B7A-2E6D1F0A8C35}", "Connection error from server: {Message}", aMessage);
            _tcpClient?.Close();
        }

        protected void RefreshSocketConnectionInformation()
        {
            var information = _socketConnectionInformationFunc();
            _socketConnectionInformation = information;
            _useSsl = information.UseSsl;
            _useProxy = information.UseProxy;
            _targetHost = information.Host;
            _targetPort = information.Port;
            _proxyServerHost = information.ProxyHost;
            _proxyServerPort = information.ProxyPort;
            _proxyUserName = information.ProxyUsername;
            _proxyPassword = information.ProxyPassword;
        }

        protected TimeSpan GetTimeoutSeconds() => _timeoutDuration > 0 ? TimeSpan.FromMilliseconds(_timeoutDuration) : Timeout.InfiniteTimeSpan;

        protected Stream GetTcpClientStream() => _tcpClient.GetStream();

        /// <summary>
        /// As SslTcpClient: only a certificate with no policy errors is accepted.
        /// </summary>
        protected virtual bool ValidateServerCertificate(object sender, X509Certificate? certificate, X509Chain? chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
