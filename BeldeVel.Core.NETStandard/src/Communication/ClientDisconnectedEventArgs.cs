/*
 * Identifies a removed client by Id and remote IP address for ClientDisconnected.
 */
#nullable enable

namespace BeldeVel.Core.NETStandard.Communication;

public class ClientDisconnectedEventArgs : EventArgs
{
    public ClientDisconnectedEventArgs(Guid aClientId, string? ipAddress)
    {
        ClientId = aClientId;
        IpAddress = ipAddress;
    }

    public Guid ClientId { get; set; }
    public string? IpAddress { get; set; }
}
