/*
 * Synchronous socket client contract: it connects, sends raw bytes and ends the connection, and it
 * reports status changes, received data and a completed connection through events.
 */
using System;
using System.Net.Sockets;

namespace BeldeVel.Core.NETStandard.Communication;

public interface IClientSocket : IClientSocketBase
{
    bool ConnectToSocket();

    void EndConnection();

    int SendData(ReadOnlyMemory<byte> aDataToSend);

    event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;

    event EventHandler<ReadOnlyMemory<byte>> HandleDataReceived;

    event EventHandler<EventArgs> SocketConnectionCompleted;
}
