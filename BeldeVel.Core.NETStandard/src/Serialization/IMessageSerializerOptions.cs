/*
 * Registry tying message type names to CLR types. Each type is registered either for automatic
 * serialization, which uses JsonSerializerOptions, or with its own ICustomSerializer. Lookups
 * start from either the name or the type.
 */
using System.Text.Json;

namespace BeldeVel.Core.NETStandard.Serialization
{
    public interface IMessageSerializerOptions<T>
    {
        JsonSerializerOptions JsonSerializerOptions { get; }

        string GetMessageTypeString(System.Type messageType);
        ICustomSerializer<T> GetCustomSerializer(string messageTypeString);

        ICustomSerializer<T> GetCustomSerializer(System.Type messageType);

        System.Type GetMessageType(string messageTypeString);

        void RegisterTypeForAutoSerialization(string name, System.Type type);

        void RegisterTypeForCustomSerialization(string name, System.Type type, ICustomSerializer<T> customSerializer);
    }


}
