/*
 * The DMI control's link to the data-management server: its connection state, the HHT messages it
 * sends, and the championship tree the server answers with.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.DataManagement.DMI.Definitions.Messages;

namespace BrivoVik.DMI.ServerCommunication;

public interface IDMIServerCommunication
{
    event EventHandler ConnectionStatusChanged;

    eSocketConnectionStatus ConnectionStatus { get; }

    /// <summary>The account whose championships the link works on.</summary>
    void SetAccountId(string anAccountId);

    Task PreloadEventData(string anEventId, List<string> aCarIds);

    void SendMessages(List<BaseHhtMessage> aMessages);

    /// <summary>The newest championship tree received since the last call, or null when none came.</summary>
    HhtChampionshipsInfoMessage TakeChampionshipsInfo();

    void Close();
}
