/*
 * Contract converting messages of T to JSON as a string, a MemoryStream or through a
 * Utf8JsonWriter. It converts back from a string, JsonDocument or JsonElement, and the compressed
 * forms carry the result as a string.
 */
using Microsoft.IO;
using System.IO;
using System.Text.Json;

namespace BeldeVel.Core.NETStandard.Serialization {
    public interface IMessageSerializer<T> {
        string SerializeMessage(T message);
        MemoryStream SerializeMessageToStream(T message);
        void SerializeMessage(Utf8JsonWriter writer, T message);
        string SerializeAndCompressMessage(T message);

        T DeserializeMessage(string json);

        T DeserializeMessage(JsonDocument document);

        T DeserializeMessage(JsonElement root);

        T DeserializeCompressedMessage(string compressed);
    }
}
