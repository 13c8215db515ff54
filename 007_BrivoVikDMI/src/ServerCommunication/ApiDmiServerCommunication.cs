/*
 * The "Api" link to the DM REST server through 004's client. TO BE COMPLETED (Api mode issue): it
 * neither signs in nor sends yet; it reports itself not connected, so the control keeps its messages
 * queued instead of sending them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.DataManagement.ApiClientWrapper;
using BeldeVel.DataManagement.DMI.Definitions.Messages;

namespace BrivoVik.DMI.ServerCommunication;

public class ApiDmiServerCommunication : IDMIServerCommunication
{
    private readonly ApiClientConfig _config;
    private string _accountId;

    public ApiDmiServerCommunication(ApiClientConfig aConfig, string anAccountId)
    {
        _config = aConfig;
        _accountId = anAccountId;
    }

    public event EventHandler ConnectionStatusChanged;

    public eDMIConnectionStatus DMConnectionStatus => eDMIConnectionStatus.NotConnected;

    public eSocketConnectionStatus ConnectionStatus => eSocketConnectionStatus.NotConnected;

    public void SetAccountId(string anAccountId) => _accountId = anAccountId;

    public Task PreloadEventData(string anEventId, List<string> aCarIds) =>
        throw new NotImplementedException("Api mode: preloading event data is to be completed");

    public void SendMessages(List<BaseHhtMessage> aMessages) =>
        throw new NotImplementedException("Api mode: sending is to be completed");

    public HhtChampionshipsInfoMessage TakeChampionshipsInfo() => null;

    public void Close()
    {
    }
}
