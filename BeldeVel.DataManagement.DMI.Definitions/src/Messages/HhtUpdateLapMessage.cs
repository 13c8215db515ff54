/*
 * Carries a lap update for one car, driver, run and stint lap. The lap values are a list of string
 * name/value pairs. A second list names a collection, a key name and a key value, each with its
 * own property updates.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class HhtUpdateLapMessage : BaseHhtDataMessage
{
    public string DriverId { get; set; }

    public int RunIndex { get; set; }

    public int StintLapNumber { get; set; }
    
    public bool IsFuelComingFromTelemetry { get; set; }

    public List<UpdateProperty> Properties { get; set; }

    /// <summary>
    /// This list starts empty and is not set by the constructor, so callers add keyed updates
    /// afterwards. It stays non-null unless someone assigns null.
    /// </summary>
    public List<UpdateKeyedCollectionItem> KeyedCollectionItemUpdates { get; set; } = new();

    public HhtUpdateLapMessage(string accountId, string championshipId, string eventId, string sessionId,
        string carId, string driverId, int runIndex, int stintLapNumber, bool isFuelComingFromTelemetry, List<UpdateProperty> properties)
        : base(accountId, championshipId, eventId, sessionId, carId)
    {
        DriverId = driverId;
        RunIndex = runIndex;
        StintLapNumber = stintLapNumber;
        Properties = properties;
        IsFuelComingFromTelemetry = isFuelComingFromTelemetry;
    }

    public override string ToString()
    {
        // Properties may be null. The null-conditional operator with the Enumerable.Empty fallback
        // then prints empty name and value lists instead of throwing.
        return
            $"HhtUpdateLapMessage {SessionId} {CarId} {DriverId} {RunIndex} {StintLapNumber} PROPERTIES {string.Join(",", Properties?.Select(p => p.Name) ?? Enumerable.Empty<string>())} VALUES {string.Join(",", Properties?.Select(p => p.Value) ?? Enumerable.Empty<string>())} ";
    }
}

/// <summary>
/// Names a collection, a key name and a key value, and lists the property updates that go with
/// them. Its Properties list starts empty, not null.
/// </summary>
public class UpdateKeyedCollectionItem
{
    public string CollectionName { get; set; }

    public string KeyName { get; set; }
    public string KeyValue { get; set; }

    public List<UpdateProperty> Properties { get; set; } = new();
}
