/*
 * Tests the serializers against a small message hierarchy: a System.Text.Json message serializer
 * that chooses types by a "t" discriminator and can hand one type to a custom serializer, a
 * gzipped JSON framer, Newtonsoft helpers that round-trip through gzip and base64 and map core
 * library assembly names, and small JSON helpers. Bad input is checked to give null or default, or
 * to throw.
 */
using System.Text;
using System.Text.Json;
using BeldeVel.Core.NETStandard.Helpers;
using BeldeVel.Core.NETStandard.Serialization;
using Newtonsoft.Json.Linq;
using NodaTime;
using Xunit;

namespace BeldeVel.Tests.Core;

public class SerializationTests
{
    public abstract class Msg { }
    public class LapMsg : Msg { public string Car { get; set; } public double Time { get; set; } }
    public class PitMsg : Msg { public string Car { get; set; } }

    /// <summary>
    /// Writes the discriminator itself along with the car as "c"; on read it builds a PitMsg from
    /// "c" alone and ignores the type name it is given.
    /// </summary>
    private sealed class PitSerializer : ICustomSerializer<Msg>
    {
        public Msg Deserialize(JsonElement root, string typeName, IMessageSerializerOptions<Msg> options, IMessageSerializer<Msg> serializer)
            => new PitMsg { Car = root.GetProperty("c").GetString() };

        public void Serialize(Utf8JsonWriter writer, Msg instance, IMessageSerializerOptions<Msg> options, IMessageSerializer<Msg> serializer)
        {
            writer.WriteStartObject();
            writer.WriteString("t", "pit");
            writer.WriteString("c", ((PitMsg)instance).Car);
            writer.WriteEndObject();
        }
    }

    private static SystemTextJsonMessageSerializer<Msg> MakeSerializer()
    {
        // Msg is the base type, with "t" as its discriminator property and an empty derived-type
        // list; lap and pit are then registered on the options.
        var resolver = new HHJsonTypeInfoResolver("t", new Dictionary<Type, List<DerivedTypeInfo>> { [typeof(Msg)] = new() });
        var options = new MessageSerializerOptions<Msg>(new JsonSerializerOptions { TypeInfoResolver = resolver });
        options.RegisterTypeForAutoSerialization("lap", typeof(LapMsg));
        options.RegisterTypeForCustomSerialization("pit", typeof(PitMsg), new PitSerializer());
        return new SystemTextJsonMessageSerializer<Msg>(options);
    }

    [Fact]
    public void MessageSerializerWritesTheDiscriminatorUsesCustomSerializersAndRoundTripsCompressed()
    {
        var serializer = MakeSerializer();
        var json = serializer.SerializeMessage(new LapMsg { Car = "7", Time = 91.5 });
        Assert.Contains("\"t\":\"lap\"", json);
        var lap = Assert.IsType<LapMsg>(serializer.DeserializeMessage(json));
        Assert.Equal(("7", 91.5), (lap.Car, lap.Time));

        // The output equals PitSerializer's exactly, so nothing is added around a custom
        // serializer's object.
        Assert.Equal("{\"t\":\"pit\",\"c\":\"12\"}", serializer.SerializeMessage(new PitMsg { Car = "12" }));
        Assert.Equal("12", Assert.IsType<PitMsg>(serializer.DeserializeMessage("{\"t\":\"pit\",\"c\":\"12\"}")).Car);

        var compressed = serializer.SerializeAndCompressMessage(new LapMsg { Car = "3", Time = 1 });
        Assert.Equal("3", Assert.IsType<LapMsg>(serializer.DeserializeCompressedMessage(compressed)).Car);
        // Non-base64 text gives null, while an unknown or missing discriminator makes
        // DeserializeMessage throw.
        Assert.Null(serializer.DeserializeCompressedMessage("not base64!"));
        Assert.ThrowsAny<Exception>(() => serializer.DeserializeMessage("{\"t\":\"nope\"}"));
        Assert.ThrowsAny<Exception>(() => serializer.DeserializeMessage("{\"x\":1}"));
    }

    public record Frame(string Name, int Value);

    [Fact]
    public void GzippedJsonSerializerFramesWithTheDelimiterAndReadsBackOrGivesDefault()
    {
        var serializer = new GzippedJsonSerializer<Frame>(new JsonSerializerOptions());
        // The owner holds the framed bytes and is disposed by using; the frame is a single line
        // ending in the delimiter, so the payload itself holds no newline.
        using var owner = serializer.Serialize(new Frame("a", 1), "\n"u8);
        var text = Encoding.ASCII.GetString(owner.Memory.ToArray());
        Assert.EndsWith("\n", text);
        Assert.DoesNotContain("\n", text.TrimEnd('\n'));
        Assert.Equal(new Frame("a", 1), serializer.Deserialize(text.TrimEnd('\n')));
        // Undecodable text gives the default, which is null for this record.
        Assert.Null(serializer.Deserialize("garbage"));
    }

    public class Session { public string Name { get; set; } public Instant Start { get; set; } public object Payload { get; set; } }

    [Fact]
    public void NewtonsoftHelpersRoundTripTypedGzipBase64AndMapCoreLibraryTypeNames()
    {
        var settings = SerializationHelpers.GetDefaultHHMessageJsonSerializerSettings(false);
        var session = new Session { Name = "FP1", Start = Instant.FromUtc(2026, 5, 1, 9, 30), Payload = new List<int> { 1, 2 } };
        // Payload is typed object, so getting a List<int> back relies on the settings writing the
        // runtime type into the JSON.
        var back = Assert.IsType<Session>(SerializationHelpers.DeSerializeFromBase64GzipJson(SerializationHelpers.SerializeToJsonGzipBase64(session, settings), settings));
        Assert.Equal((session.Name, session.Start), (back.Name, back.Start));
        Assert.Equal(new List<int> { 1, 2 }, back.Payload);
        Assert.Null(SerializationHelpers.DeSerializeFromBase64GzipJson("garbage", settings));

        // A payload written by a .NET Core program names System.Private.CoreLib.
        var mapped = SerializationHelpers.GetDefaultHHMessageJsonSerializerSettings(true);
        // Rewrites the assembly name as a .NET Core writer would; the next line confirms the swap
        // took place before the mapped settings read it back as List<int>.
        var coreJson = Newtonsoft.Json.JsonConvert.SerializeObject(new List<int> { 5 }, mapped).Replace("mscorlib", "System.Private.CoreLib");
        Assert.Contains("System.Private.CoreLib", coreJson);
        Assert.Equal(new List<int> { 5 }, Newtonsoft.Json.JsonConvert.DeserializeObject(coreJson, mapped));
        // Writing still names mscorlib, as NetCoreSerializationBinder.BindToName does for
        // List<int>.
        Assert.Contains("mscorlib", Newtonsoft.Json.JsonConvert.SerializeObject(new List<int> { 5 }, mapped));
        new NetCoreSerializationBinder().BindToName(typeof(List<int>), out var assemblyName, out _);
        Assert.Equal("mscorlib", assemblyName);
    }

    [Fact]
    public void JsonHelpersCheckRequiredFieldsAndRoundTripWithoutNulls()
    {
        var message = JObject.Parse("{\"Cars\":{},\"Time\":1}");
        // Only presence is checked, so Cars being an empty object still counts.
        Assert.True(JsonHelpers.MessageHasRequiredFields(message, new[] { "Cars", "Time" }));
        Assert.False(JsonHelpers.MessageHasRequiredFields(message, new[] { "Cars", "Lap" }));
        // A null property is left out, so this object serializes to {}.
        var json = JsonHelpers.Serialize(new PitMsg { Car = null });
        Assert.Equal("{}", json);
        Assert.Equal("9", JsonHelpers.Deserialize<PitMsg>("{\"Car\":\"9\"}").Car);
    }
}
