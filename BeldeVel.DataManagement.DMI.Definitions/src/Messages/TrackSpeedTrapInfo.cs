/*
 * Names one speed trap by identifier and display name. Unlike TrackSectorInfo, it has no Order
 * field.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class TrackSpeedTrapInfo
{
    public TrackSpeedTrapInfo(string speedTrapId, string speedTrapName)
    {
        SpeedTrapId = speedTrapId;
        SpeedTrapName = speedTrapName;
    }

    public string SpeedTrapId { get; set; }

    public string SpeedTrapName { get; set; }
}
