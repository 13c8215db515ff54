/*
 * Builds one shared set of JSON options for the message types, once per process, in the static
 * constructor. A table links the abstract BaseHhtMessage to each concrete message class and its
 * type name, and a resolver from the shared serialization library receives that table along with
 * the string "t". NodaTime converters are then added to the same options. Callers read
 * JsonSerializerOptions, and the runtime guarantees the static constructor has finished before
 * they get it.
 */
using System.Collections.Generic;
using System.Text.Json;
using BeldeVel.Core.NETStandard.Serialization;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using NodaTime;
using NodaTime.Serialization.SystemTextJson;

namespace BeldeVel.DataManagement.DMI.Definitions;

public static class DmiMessageSerialization
{
    /// <summary>
    /// The runtime runs this only once, before the first access to JsonSerializerOptions, so every
    /// caller sees the same fully configured instance.
    /// </summary>
    static DmiMessageSerialization()
    {
        // Each name comes from nameof, so renaming a message class also changes its identifier in
        // this table. A message class that is not listed here is absent from the table the
        // resolver receives.
        var derivedTypes = new Dictionary<Type, List<DerivedTypeInfo>>
        {
            {
                typeof(BaseHhtMessage),
                new List<DerivedTypeInfo>
                {
                    new(typeof(HhtChampionshipsInfoMessage), nameof(HhtChampionshipsInfoMessage)),
                    new(typeof(HhtPitInMessage), nameof(HhtPitInMessage)),
                    new(typeof(HhtPitOutMessage), nameof(HhtPitOutMessage)),
                    new(typeof(HhtRequestChampionshipsMessage), nameof(HhtRequestChampionshipsMessage)),
                    new(typeof(HhtUpdateLapMessage), nameof(HhtUpdateLapMessage)),
                    new(typeof(HhtUpdateRunMessage), nameof(HhtUpdateRunMessage)),
                    new(typeof(HhtUpdateSectorMessage), nameof(HhtUpdateSectorMessage)),
                    new(typeof(HhtUpdateSpeedTrapMessage), nameof(HhtUpdateSpeedTrapMessage)),
                    new(typeof(HhtUpdateWeatherMessage), nameof(HhtUpdateWeatherMessage)),
                    new(typeof(HhtUpdatePositionMessage), nameof(HhtUpdatePositionMessage)),
                    new(typeof(HhtUpdateSessionStatusMessage), nameof(HhtUpdateSessionStatusMessage))
                }
            }
        };

        var typeResolver = new HHJsonTypeInfoResolver("t", derivedTypes);

        JsonSerializerOptions = new JsonSerializerOptions
        {
            TypeInfoResolver = typeResolver
        };

        // This runs after the options object is built and before it is exposed. It adds NodaTime
        // converters backed by the Tzdb provider, so values such as SessionInfo.SessionStartTime,
        // an Instant, can be handled.
        JsonSerializerOptions.ConfigureForNodaTime(DateTimeZoneProviders.Tzdb);
    }

    /// <summary>
    /// Only the static constructor assigns this, and one instance is shared by all callers.
    /// </summary>
    public static JsonSerializerOptions JsonSerializerOptions { get; private set; }
}
