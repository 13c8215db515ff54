/*
 * One track configuration: an identifier plus lists of its sectors and speed traps. Each sector
 * and speed trap has a string identifier and a name. The constructor stores both lists by
 * reference, not as copies.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class TrackConfigurationInfo
{
    public TrackConfigurationInfo(string trackConfigurationId, List<TrackSectorInfo> sectors,
        List<TrackSpeedTrapInfo> speedTraps)
    {
        Sectors = sectors;
        SpeedTraps = speedTraps;
        TrackConfigurationId = trackConfigurationId;
    }

    public string TrackConfigurationId { get; set; }

    public List<TrackSectorInfo> Sectors { get; set; }

    public List<TrackSpeedTrapInfo> SpeedTraps { get; set; }
}
