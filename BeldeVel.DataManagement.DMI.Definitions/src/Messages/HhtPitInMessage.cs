/*
 * Reports a pit entry for one car's run. It gives the time both as a string and as a session-time
 * number, plus the ShouldCreateNextRun flag. The identifiers come from BaseHhtDataMessage.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class HhtPitInMessage : BaseHhtDataMessage
{
    public HhtPitInMessage(string accountId, string championshipId, string eventId, string sessionId, string carId,
        int runIndex, string pitInTime, double pitInSessionTime, bool shouldCreateNextRun) 
        : base(accountId, championshipId, eventId, sessionId, carId)
    {
        RunIndex = runIndex;
        PitInTime = pitInTime;
        ShouldCreateNextRun = shouldCreateNextRun;
        PitInSessionTime = pitInSessionTime;
    }

    public bool ShouldCreateNextRun { get; set; }

    public int RunIndex { get; set; }

    public string PitInTime { get; set; }
    
    public double PitInSessionTime { get; set; }

    /// <summary>
    /// The log text omits PitInSessionTime and the account, championship and event identifiers.
    /// </summary>
    public override string ToString()
    {
        return
            $"HhtPitInMessage {SessionId} {CarId} {RunIndex} {PitInTime} {ShouldCreateNextRun}";
    }
}
