/*
 * Contract for hand-written JSON handling of one message type. Both directions receive the options
 * and the main serializer, so nested values can be passed back through them.
 */
using System.Text.Json;

namespace BeldeVel.Core.NETStandard.Serialization {
    public interface ICustomSerializer<T> {
        T Deserialize(JsonElement root, string typeName, IMessageSerializerOptions<T> options, IMessageSerializer<T> serializer);

        void Serialize(Utf8JsonWriter writer, T instance, IMessageSerializerOptions<T> options, IMessageSerializer<T> serializer);
    }
}
