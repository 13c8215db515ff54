/*
 * Same shape as HhtUpdateLapMessage, but for one sector of a stint lap, identified by the string
 * SectorId. It has no keyed collection updates.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class HhtUpdateSectorMessage : BaseHhtDataMessage
{
    public string DriverId { get; set; }

    public int RunIndex { get; set; }

    public int StintLapNumber { get; set; }

    public string SectorId { get; set; }
    
    public bool IsFuelComingFromTelemetry { get; set; }

    public List<UpdateProperty> Properties { get; set; }

    public HhtUpdateSectorMessage(string accountId, string championshipId, string eventId, string sessionId, string carId,
        string driverId, int runIndex, int stintLapNumber, string sectorId, bool isFuelComingFromTelemetry, List<UpdateProperty> properties)
        : base(accountId, championshipId, eventId, sessionId, carId)
    {
        DriverId = driverId;
        RunIndex = runIndex;
        StintLapNumber = stintLapNumber;
        Properties = properties;
        SectorId = sectorId;
        IsFuelComingFromTelemetry = isFuelComingFromTelemetry;
    }

    public override string ToString()
    {
        // With two properties named a and b whose values are 1 and 2, the tail reads "PROPERTIES
        // a,b VALUES 1,2". If Properties is null, both lists print empty instead of throwing.
        return
            $"HhtUpdateSectorMessage {SessionId} {CarId} {DriverId} {RunIndex} {StintLapNumber} {SectorId} PROPERTIES {string.Join(",", Properties?.Select(p => p.Name) ?? Enumerable.Empty<string>())} VALUES {string.Join(",", Properties?.Select(p => p.Value) ?? Enumerable.Empty<string>())} ";
    }
}
