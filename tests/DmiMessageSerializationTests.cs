/*
 * Checks that every HHT message type serializes through the shared DmiMessageSerialization options
 * with its type name as the leading "t" property. It then checks that the JSON reads back through
 * the base type as the same concrete type and re-serializes to identical JSON. A separate test
 * checks that an unknown "t" value is rejected with NotSupportedException.
 */
using System.Text.Json;
using BeldeVel.DataManagement.DMI.Definitions;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using Xunit;

namespace BeldeVel.Tests;

public class DmiMessageSerializationTests
{
    /// <summary>
    /// One property list is shared by the lap, run, sector and speed-trap update messages.
    /// </summary>
    private static readonly List<UpdateProperty> Properties = new() { new UpdateProperty("LapTime", "81.5") };

    /// <summary>
    /// Each yielded array becomes one theory case, so every message type listed here runs through
    /// the round trip on its own.
    /// </summary>
    public static IEnumerable<object[]> Messages()
    {
        var championship = new ChampionshipInfo("Account", "a1", "c1", "Championship", new List<EventInfo>());
        yield return new object[] { new HhtChampionshipsInfoMessage(new() { championship }, new() { new LapMarkerInfo("m1", "Marker", "a1") }, new() { new TrackStatusInfo("s1", "Green", "a1") }) };
        yield return new object[] { new HhtRequestChampionshipsMessage() };
        yield return new object[] { new HhtPitInMessage("a1", "c1", "e1", "s1", "car1", 2, "10:00:00", 600.5, true) };
        yield return new object[] { new HhtPitOutMessage("a1", "c1", "e1", "s1", "car1", 2, "10:01:00", 660.5) };
        yield return new object[] { new HhtUpdateLapMessage("a1", "c1", "e1", "s1", "car1", "d1", 2, 5, true, Properties) };
        yield return new object[] { new HhtUpdateRunMessage("a1", "c1", "e1", "s1", "car1", 2, Properties) };
        yield return new object[] { new HhtUpdateSectorMessage("a1", "c1", "e1", "s1", "car1", "d1", 2, 5, "sec1", false, Properties) };
        yield return new object[] { new HhtUpdateSpeedTrapMessage("a1", "c1", "e1", "s1", "car1", "d1", 2, 5, "st1", false, Properties) };
        yield return new object[] { new HhtUpdateWeatherMessage("a1", "c1", "e1", "s1", 100, 36000, 21.5, 30, 1013, 50, 3, 180) };
        yield return new object[] { new HhtUpdatePositionMessage("a1", "c1", "e1", "s1", "car1", 3) };
        yield return new object[] { new HhtUpdateSessionStatusMessage("a1", "c1", "e1", "s1", "Session", "Green", 0, null) };
    }

    [Theory]
    [MemberData(nameof(Messages))]
    public void EveryMessageRoundTripsWithItsDiscriminator(BaseHhtMessage message)
    {
        var json = JsonSerializer.Serialize(message, DmiMessageSerialization.JsonSerializerOptions);

        // For example, a pit-in message must begin with {"t":"HhtPitInMessage", with the
        // discriminator first.
        Assert.StartsWith($"{{\"t\":\"{message.GetType().Name}\"", json);
        var back = JsonSerializer.Deserialize<BaseHhtMessage>(json, DmiMessageSerialization.JsonSerializerOptions);
        Assert.IsType(message.GetType(), back);
        // Comparing the re-serialized JSON instead of the objects shows that every serialized
        // field survived the round trip.
        Assert.Equal(json, JsonSerializer.Serialize(back, DmiMessageSerialization.JsonSerializerOptions));
    }

    [Fact]
    public void UnknownDiscriminatorIsRefused()
    {
        Assert.Throws<NotSupportedException>(() =>
            JsonSerializer.Deserialize<BaseHhtMessage>("{\"t\":\"HhtNoSuchMessage\"}", DmiMessageSerialization.JsonSerializerOptions));
    }
}
