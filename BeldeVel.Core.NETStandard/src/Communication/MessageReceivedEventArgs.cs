/*
 * Carries the sending client's Id, the received bytes and the remote IP address for
 * MessageReceived and MessageReceivedAsync.
 */
#nullable enable

using System;

namespace BeldeVel.Core.NETStandard.Communication;

public class MessageReceivedEventArgs : EventArgs
{
    public MessageReceivedEventArgs(Guid clientId, ReadOnlyMemory<byte> message, string? ipAddress)
    {
        ClientId = clientId;
        Message = message;
        IpAddress = ipAddress;
    }

    public Guid ClientId { get; set; }
    public ReadOnlyMemory<byte> Message { get; set; }
    public string? IpAddress { get; set; }
}
