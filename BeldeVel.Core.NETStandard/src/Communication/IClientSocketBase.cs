/*
 * Members shared by the synchronous and asynchronous socket clients: connection status, an
 * identifier, and a hook for errors reported by the server.
 */
namespace BeldeVel.Core.NETStandard.Communication;

public interface IClientSocketBase
{
    eSocketConnectionStatus ConnectionStatus { get; }

    string ID { get; }

    void HandleErrorFromServer(string aMessage);
}
