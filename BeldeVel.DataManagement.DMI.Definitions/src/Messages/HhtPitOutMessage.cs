/*
 * Counterpart of HhtPitInMessage for pit exit. It has the same identifiers and run index, and the
 * time as a string and as a session-time number, but no next-run flag.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class HhtPitOutMessage : BaseHhtDataMessage
{
    public HhtPitOutMessage(string accountId, string championshipId, string eventId, string sessionId, string carId,
        int runIndex, string pitOutTime, double pitOutSessionTime) 
        : base(accountId, championshipId, eventId, sessionId, carId)
    {
        RunIndex = runIndex;
        PitOutTime = pitOutTime;
        PitOutSessionTime = pitOutSessionTime;
    }

    public int RunIndex { get; set; }
    
    public string PitOutTime { get; set; }
    
    public double PitOutSessionTime { get; set; }

    /// <summary>
    /// PitOutSessionTime is left out of this log text.
    /// </summary>
    public override string ToString()
    {
        return $"HhtPitOutMessage {SessionId} {CarId} {RunIndex} {PitOutTime}";
    }
}
