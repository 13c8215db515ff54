/*
 * Names a lap marker by identifier and display name, scoped to an account through AccountId.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class LapMarkerInfo
{
    public LapMarkerInfo(string id, string name, string accountId)
    {
        Id = id;
        Name = name;
        AccountId = accountId;
    }

    public string Id { get; set; }

    public string Name { get; set; }

    public string AccountId { get; set; }
}
