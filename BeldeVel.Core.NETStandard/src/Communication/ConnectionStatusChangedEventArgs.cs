/*
 * Carries a connection status change with the connection's host text, protocol name and, for
 * server errors, the server's message.
 */
using System;

namespace BeldeVel.Core.NETStandard.Communication
{
    public class ConnectionStatusChangedEventArgs : EventArgs
    {
        public eSocketConnectionStatus ConnectionStatus { get; set; }

        /// <summary>
        /// Left null unless the four-argument constructor is used, as HandleErrorFromServer does.
        /// </summary>
        public string Message { get; set; }

        public string HostName { get; set; }

        public string ProtocolName { get; set; }

        public ConnectionStatusChangedEventArgs(eSocketConnectionStatus aConnectionStatus, string aHostName, string aProtocolName)
        {
            ConnectionStatus = aConnectionStatus;
            HostName = aHostName;
            ProtocolName = aProtocolName;
        }

        public ConnectionStatusChangedEventArgs(eSocketConnectionStatus aConnectionStatus, string aHostName, string aProtocolName, string aMessage)
        {
            ConnectionStatus = aConnectionStatus;
            HostName = aHostName;
            ProtocolName = aProtocolName;
            Message = aMessage;
        }
    }
}
