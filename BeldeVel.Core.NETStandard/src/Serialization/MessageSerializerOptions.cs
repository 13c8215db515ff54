using System.Collections.Concurrent;
using System.CodeDom;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using BeldeVel.Core.NETStandard.Serialization;

namespace BeldeVel.Core.NETStandard.Serialization
{
  public class MessageSerializerOptions<T> : IMessageSerializerOptions<T>
  {
    public JsonSerializerOptions JsonSerializerOptions { get; }

    /// <summary>
    /// Defines an automatic mapping of child classes to be serialized into strings via messageTypeString prefixes.
    /// This supports the following json control messages {Tag}|{Json} where the C# object inside IControlMessage is
    /// serialized into the json chunk.
    /// </summary>
    public Dictionary<string, Type> MessageTypes { get; } = new();

    public Dictionary<Type, string> MessageTypeToString { get; } = new();

    /// <summary>
    /// Defines a custom serializer to map child classed to strings. This is used for messages that need to support backwards
    /// 'NET framework' compatibility, or the external library didn't support certain types that are needed.
    ///
    /// For backwards compatibility you should wrap the old serializer/deserializer in a custom serializer.
    /// </summary>
    public Dictionary<string, ICustomSerializer<T>> StringToCustomTypeSerializerLookup { get; } = new();

    public Dictionary<Type, ICustomSerializer<T>> TypeToCustomTypeSerializerLookup { get; } = new();

    public MessageSerializerOptions(JsonSerializerOptions jsonSerializerOptions)
    {
      JsonSerializerOptions = jsonSerializerOptions;
    }

    public ICustomSerializer<T> GetCustomSerializer(string messageTypeString)
    {
      if (StringToCustomTypeSerializerLookup.TryGetValue(messageTypeString, out var customSerializer))
      {
        return customSerializer;
      }

      return null;
    }

    public ICustomSerializer<T> GetCustomSerializer(Type messageType)
    {
      if (TypeToCustomTypeSerializerLookup.TryGetValue(messageType, out var customSerializer))
      {
        return customSerializer;
      }

      return null;
    }

    public Type GetMessageType(string messageTypeString)
    {
      return MessageTypes.TryGetValue(messageTypeString, out var messageType) ? messageType : null;
    }

    public string GetMessageTypeString(Type messageType)
    {
      return MessageTypeToString[messageType];
    }

    /// <summary>
    /// Adds a new type that will automatically be serialized.
    ///
    /// This causes automatic generation of a derived messages type of that string name
    /// </summary>
    /// <param name="name"></param>
    /// <param name="type"></param>
    public void RegisterTypeForAutoSerialization(string name, Type type)
    {
      MessageTypes.Add(name, type);

      if (JsonSerializerOptions.TypeInfoResolver is HHJsonTypeInfoResolver resolver)
      {
        resolver.AddTypeInfo(typeof(T),
          new DerivedTypeInfo(type, name));
      }
    }

    public void RegisterTypeForCustomSerialization(string name, Type type, ICustomSerializer<T> customSerializer)
    {
      StringToCustomTypeSerializerLookup.Add(name, customSerializer);
      TypeToCustomTypeSerializerLookup.Add(type, customSerializer);
      MessageTypes.Add(name, type);
      MessageTypeToString.Add(type, name);
    }
    
  }
}
