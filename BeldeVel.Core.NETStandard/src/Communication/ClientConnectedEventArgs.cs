/*
 * Identifies a newly registered client by Id and remote IP address for ClientConnected, which is
 * raised once the client is in the server's connections.
 */
using System;

namespace BeldeVel.Core.NETStandard.Communication
{
    public class ClientConnectedEventArgs : EventArgs
    {
        public ClientConnectedEventArgs(Guid aClientId, string? ipAddress)
        {
            ClientId = aClientId;
            IpAddress = ipAddress;
        }

        public Guid ClientId { get; set; }
        public string? IpAddress { get; set; }
    }
}
