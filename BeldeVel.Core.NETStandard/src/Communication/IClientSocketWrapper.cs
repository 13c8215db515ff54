/*
 * Message-level client contract over a socket: it sends and receives typed messages rather than
 * bytes, and offers both sync and async forms of reset and disconnect.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Communication;

public interface IClientSocketWrapper<TMessage>
{
    eSocketConnectionStatus ConnectionStatus { get; }

    Task ResetSocketConnectionAsync();

    void ResetSocketConnection();

    List<TMessage> GetReceiveMessages();

    Task DisconnectAsync();

    void Disconnect();

    Task SendDataAsync(TMessage input);

    void SendData(TMessage input);

    /// <summary>
    /// A ConcurrentQueue lets one thread enqueue received messages while another dequeues them,
    /// without extra locking.
    /// </summary>
    ConcurrentQueue<TMessage> ReceiveQueue { get; }
}
