/*
 * Describes one session: its start as a NodaTime Instant and the track configuration identifier it
 * uses. Serializing the Instant relies on the NodaTime converters added in
 * DmiMessageSerialization.
 */
using NodaTime;

namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class SessionInfo
{
    public SessionInfo(string sessionId, string sessionName, Instant sessionStartTime, string trackConfigurationId)
    {
        SessionId = sessionId;
        SessionName = sessionName;
        SessionStartTime = sessionStartTime;
        TrackConfigurationId = trackConfigurationId;
    }

    public string SessionId { get; set; }

    public string SessionName { get; set; }

    public Instant SessionStartTime { get; set; }

    public string TrackConfigurationId { get; set; }
}
