/*
 * Awaitable counterpart of the synchronous socket client. Connect, send and end return Tasks, and
 * the events use AsyncEventHandler, so the code raising them can await each subscriber.
 */
using System;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Communication;

public interface IClientSocketAsync : IClientSocketBase
{
    Task<bool> ConnectToSocketAsync();

    Task EndConnectionAsync();

    Task<int> SendDataAsync(ReadOnlyMemory<byte> aDataToSend);

    event Async.AsyncEventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;

    event Async.AsyncEventHandler<ReadOnlyMemory<byte>> HandleDataReceived;

    event Async.AsyncEventHandler<EventArgs> SocketConnectionCompleted;
}
