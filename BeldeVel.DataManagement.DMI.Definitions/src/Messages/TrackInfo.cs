/*
 * Wraps one track's list of configurations, stored by reference rather than copied.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class TrackInfo
{
    public TrackInfo(List<TrackConfigurationInfo> trackConfigurations)
    {
        TrackConfigurations = trackConfigurations;
    }

    public List<TrackConfigurationInfo> TrackConfigurations { get; set; }
}
