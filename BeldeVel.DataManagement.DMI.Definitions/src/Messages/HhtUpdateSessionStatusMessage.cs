/*
 * Sets the status of a named zone within a session, with optional start and end times as numbers.
 * It applies to the whole session, so the constructor passes null to the base class as the car
 * identifier.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class HhtUpdateSessionStatusMessage : BaseHhtDataMessage
{
    public HhtUpdateSessionStatusMessage(string accountId, string championshipId, string eventId, string sessionId,
        string zoneToUpdate, string zoneStatus, double? startTime, double? endTime) : base(accountId, championshipId,
        eventId, sessionId, null)
    {
        ZoneToUpdate = zoneToUpdate;
        ZoneStatus = zoneStatus;
        StartTime = startTime;
        EndTime = endTime;
    }

    public string ZoneToUpdate { get; set; }

    public string? ZoneStatus { get; set; }
    
    public double? StartTime { get; set; }
    
    public double? EndTime { get; set; }

    public override string ToString()
    {
        // A null start or end time prints as empty text: a start of 12.5 with no end gives
        // "12.5-".
        return $"HhtUpdateSessionStatusMessage {SessionId} {StartTime}-{EndTime} {ZoneStatus} {ZoneToUpdate}";
    }
}
