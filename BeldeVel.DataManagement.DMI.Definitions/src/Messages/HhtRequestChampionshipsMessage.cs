/*
 * A request message with no payload; its registered type name alone identifies it.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class HhtRequestChampionshipsMessage : BaseHhtMessage
{
    public HhtRequestChampionshipsMessage() : base()
    {
    }
}
