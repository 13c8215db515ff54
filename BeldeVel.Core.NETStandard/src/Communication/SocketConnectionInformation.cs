/*
 * Holds a host, port, credentials and optional proxy settings for a connection, and formats the
 * host and port as the text used to identify it.
 */
namespace BeldeVel.Core.NETStandard.Communication
{
    public class SocketConnectionInformation
    {
        #region Properties

        /// <summary>
        /// Passed unchanged as the host name to Socket.Connect in ClientSocket.
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// Non-positive values are left out of ToString, but ClientSocket still hands them to
        /// Socket.Connect.
        /// </summary>
        public int Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string FtpClient { get; set; }

        public bool UseSsl { get; set; }

        /// <summary>
        /// Gets a value indicating whether use the proxy server or not
        /// </summary>
        public bool UseProxy { get; }

        /// <summary>
        /// Gets or sets the proxy host name
        /// </summary>
        public string ProxyHost { get; set; }

        /// <summary>
        /// Gets or sets the proxy port
        /// </summary>
        public int ProxyPort { get; set; }

        /// <summary>
        /// Gets or sets the username for the proxy server
        /// </summary>
        public string ProxyUsername { get; set; }

        /// <summary>
        /// Gets or sets the password for the proxy server
        /// </summary>
        public string ProxyPassword { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Credentials, FTP client and proxy fields stay null or zero with this constructor.
        /// </summary>
        public SocketConnectionInformation(string aHost, int aPort,
                                           bool useSsl)
        {
            Host = aHost;
            Port = aPort;
            UseSsl = useSsl;
        }

        public SocketConnectionInformation(string aHost,
                                           int aPort,
                                           string aUserName,
                                           string aPassword,
                                           bool useSsl)
        {
            Host = aHost;
            Port = aPort;
            UserName = aUserName;
            Password = aPassword;
            UseSsl = useSsl;
        }
        public SocketConnectionInformation(string aHost,
                                           int aPort,
                                           string aUserName,
                                           string aPassword,
                                           bool useSsl,
                                           string aFtpClient)
        {
            Host = aHost;
            Port = aPort;
            UserName = aUserName;
            Password = aPassword;
            UseSsl = useSsl;
            FtpClient = aFtpClient;
        }

        /// <summary>
        /// Chains to the five-argument constructor for host, port, credentials and SSL, then fills
        /// in the proxy settings and turns UseProxy on.
        /// </summary>
        public SocketConnectionInformation(
            string host,
            int port,
            string userName,
            string password,
            bool useSsl,
            string proxyHost,
            int proxyPort,
            string proxyUsername,
            string proxyPassword)
            : this(host, port, userName, password, useSsl)
        {
            UseProxy = true;
            ProxyHost = proxyHost;
            ProxyPort = proxyPort;
            ProxyUsername = proxyUsername;
            ProxyPassword = proxyPassword;
        }

        #endregion

        /// <summary>
        /// Host "srv" with port 5000 gives "srv:5000"; with port 0 it gives "srv". ClientSocket
        /// uses this text as its ID and as the host name in status events.
        /// </summary>
        public override string ToString()
        {
            if (Port > 0)
            {
                return Host + ":" + Port;
            }

            return Host;
        }
    }
}
