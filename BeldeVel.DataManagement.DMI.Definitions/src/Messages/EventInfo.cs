/*
 * Groups one event's sessions, entered cars and track. DefaultTrackConfigurationId and each
 * SessionInfo.TrackConfigurationId are plain strings. Nothing here checks that they match an entry
 * in Track.TrackConfigurations.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class EventInfo
{
    public EventInfo(string eventId, string eventName, List<SessionInfo> sessions, List<CarInfo> cars, TrackInfo track,
        string defaultTrackConfigurationId)
    {
        EventId = eventId;
        EventName = eventName;
        Sessions = sessions;
        Cars = cars;
        Track = track;
        DefaultTrackConfigurationId = defaultTrackConfigurationId;
    }

    public string EventId { get; set; }

    public string EventName { get; set; }

    public List<SessionInfo> Sessions { get; set; }

    public List<CarInfo> Cars { get; set; }

    public TrackInfo Track { get; set; }

    public string DefaultTrackConfigurationId { get; set; }
}
