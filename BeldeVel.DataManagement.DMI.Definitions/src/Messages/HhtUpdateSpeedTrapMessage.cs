/*
 * Same shape as HhtUpdateSectorMessage, but for one speed trap on a stint lap, identified by
 * SpeedTrapId. The readings arrive as string name/value pairs in Properties.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class HhtUpdateSpeedTrapMessage : BaseHhtDataMessage
{
    public string DriverId { get; set; }

    public int RunIndex { get; set; }

    public int StintLapNumber { get; set; }

    public string SpeedTrapId { get; set; }
    
    public bool IsFuelComingFromTelemetry { get; set; }

    public List<UpdateProperty> Properties { get; set; }

    public HhtUpdateSpeedTrapMessage(string accountId, string championshipId, string eventId, string sessionId,
        string carId, string driverId, int runIndex, int stintLapNumber, string speedTrapId, bool isFuelComingFromTelemetry,
        List<UpdateProperty> properties) : base(accountId, championshipId, eventId, sessionId, carId)
    {
        DriverId = driverId;
        RunIndex = runIndex;
        StintLapNumber = stintLapNumber;
        Properties = properties;
        SpeedTrapId = speedTrapId;
        IsFuelComingFromTelemetry = isFuelComingFromTelemetry;
    }

    public override string ToString()
    {
        // The fields appear in this order: session, car, driver, run, stint lap and speed trap,
        // then names and values. A null Properties gives empty lists rather than an exception.
        return
            $"HhtUpdateSpeedTrapMessage {SessionId} {CarId} {DriverId} {RunIndex} {StintLapNumber} {SpeedTrapId} PROPERTIES {string.Join(",", Properties?.Select(p => p.Name) ?? Enumerable.Empty<string>())} VALUES {string.Join(",", Properties?.Select(p => p.Value) ?? Enumerable.Empty<string>())} ";
    }
}
