/*
 * Carries the full championship tree together with lists of lap markers and track statuses. It
 * derives directly from BaseHhtMessage, so unlike the data messages it carries no account, session
 * or car identifiers.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class HhtChampionshipsInfoMessage : BaseHhtMessage
{
    public HhtChampionshipsInfoMessage(List<ChampionshipInfo> championships, List<LapMarkerInfo> lapMarkers,
        List<TrackStatusInfo> trackStatuses)
    {
        Championships = championships;
        LapMarkers = lapMarkers;
        TrackStatuses = trackStatuses;
    }

    public List<ChampionshipInfo> Championships { get; set; }

    public List<LapMarkerInfo> LapMarkers { get; set; }

    public List<TrackStatusInfo> TrackStatuses { get; set; }
}
