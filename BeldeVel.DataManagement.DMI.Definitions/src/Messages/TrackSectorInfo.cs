/*
 * Names one sector by identifier and display name. The constructor does not set Order, so it stays
 * 0 until assigned.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class TrackSectorInfo
{
    public TrackSectorInfo(string sectorId, string sectorName)
    {
        SectorId = sectorId;
        SectorName = sectorName;
    }

    public string SectorId { get; set; }

    public string SectorName { get; set; }

    public int Order { get; set; }
}
