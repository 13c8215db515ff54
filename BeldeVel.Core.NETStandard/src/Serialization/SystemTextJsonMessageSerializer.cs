/*
 * Serializes and deserializes message objects whose JSON carries a type discriminator in property
 * "t". When reading, a custom serializer for the discriminator takes precedence over a registered
 * CLR type. When writing, a custom serializer for the runtime type takes precedence over plain
 * System.Text.Json. The compressed variants wrap the same JSON in gzip and then base64, and
 * DeserializeCompressedMessage reads that format back.
 */
using BeldeVel.Core.NETStandard.Logging;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace BeldeVel.Core.NETStandard.Serialization;

#if REPEATED_INTERFACES // repeats of IMessageSerializerOptions.cs and IMessageSerializer.cs, which are built
public interface IMessageSerializerOptions<T>
{
    public JsonSerializerOptions JsonSerializerOptions { get; }
    public ICustomSerializer<T> GetCustomSerializer(string discriminator);

    public ICustomSerializer<T> GetCustomSerializer(Type messageType);

    public Type GetMessageType(string discriminator);
}

public interface IMessageSerializer<T>
{
    public string SerializeMessage(T message);

    /// <summary>
    /// Deserializes a Json to the appropriate
    /// </summary>
    public T DeserializeMessage(string json);
}
#endif

public class SystemTextJsonMessageSerializer<T> : IMessageSerializer<T>
    where T : class
{
    protected static ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();
    private readonly IMessageSerializerOptions<T> _messageSerializerOptions;

    public SystemTextJsonMessageSerializer(IMessageSerializerOptions<T> messageSerializerOptions)
    {
        _messageSerializerOptions = messageSerializerOptions;
    }

    /// <summary>
    /// Dont use this, needlessly wasteful
    /// </summary>
    /// <param name="message"></param>
    /// <returns></returns>
    public string SerializeMessage(T message)
    {
        using var stream = SerializeMessageToStream(message);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    /// <summary>
    /// The caller owns the returned stream, which is left positioned at its end, so readers must
    /// rewind it first, as SerializeAndCompressMessage does.
    /// </summary>
    public MemoryStream SerializeMessageToStream(T message)
    {
        var writerOptions = new JsonWriterOptions
        {
            Indented = false
        };
        MemoryStream stream = new MemoryStream();

        using var writer = new Utf8JsonWriter(stream, writerOptions);
        this.SerializeMessage(writer, message);

        // Utf8JsonWriter buffers its output, so without Flush the returned stream could be
        // incomplete.
        writer.Flush();
        return stream;
    }

    public void SerializeMessage(Utf8JsonWriter writer, T message)
    {
        // Looks the serializer up by runtime type rather than T, so a custom serializer registered
        // for a subclass is found; a null message throws here.
        var customSerializer = _messageSerializerOptions.GetCustomSerializer(message.GetType());

        if (customSerializer != null)
        {
            customSerializer.Serialize(writer, message, _messageSerializerOptions, this);
            return;
        }

        var json = JsonSerializer.SerializeToUtf8Bytes(message, _messageSerializerOptions.JsonSerializerOptions);
        // Validation re-parses the bytes, so invalid JSON is rejected instead of being written raw
        // into the surrounding writer.
        writer.WriteRawValue(json, skipInputValidation: false);
    }

    public virtual string SerializeAndCompressMessage(T message)
    {
        using var utf8json = this.SerializeMessageToStream(message);
        utf8json.Position = 0;
        using var compressedStream = new MemoryStream();
        using (var zipStream = new GZipStream(compressedStream, CompressionLevel.Optimal, leaveOpen: true))
        {
            utf8json.CopyTo(zipStream);
        }

        // A MemoryStream made with the parameterless constructor exposes its buffer, so this
        // normally avoids a copy. Count is the number of bytes written, not the capacity.
        if (compressedStream.TryGetBuffer(out var buffer))
        {
            return Convert.ToBase64String(buffer.Array, buffer.Offset, buffer.Count);
        }

        return Convert.ToBase64String(compressedStream.ToArray());
    }

    public T DeserializeMessage(string json)
    {
        using var doc = JsonDocument.Parse(json);

        return DeserializeMessage(doc);
    }

    public T DeserializeMessage(JsonDocument document)
    {
        var root = document.RootElement;

        return DeserializeMessage(root);
    }

    public T DeserializeMessage(JsonElement root)
    {
        // The root must be an object with a string "t" property, and a missing property or a
        // non-object root throws.
        string discriminator = root.GetProperty("t").GetString();

        var customSerializer = _messageSerializerOptions.GetCustomSerializer(discriminator);
        if (customSerializer != null)
        {
            return customSerializer.Deserialize(root, discriminator, _messageSerializerOptions, this);
        }

        var messageType = _messageSerializerOptions.GetMessageType(discriminator);
        if (messageType != null)
        {
            // The result is cast to T, so a registered type that does not derive from T throws
            // InvalidCastException.
            return (T)JsonSerializer.Deserialize(root, messageType, _messageSerializerOptions.JsonSerializerOptions);
        }

        throw new NotSupportedException($"Unknown message type discriminator: {discriminator}");
    }

    /// <summary>
    /// Any failure, such as bad base64, corrupt gzip or a missing or unknown discriminator, yields
    /// null instead of an exception.
    /// </summary>
    public virtual T DeserializeCompressedMessage(string compressed)
    {
        try
        {
            using (var document = DeserializeGzipBase64ToJsonDocument(compressed))
            {
                return this.DeserializeMessage(document);
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Uses the whole buffer regardless of Position. The bytes are decoded to a string and
    /// re-encoded as UTF-8 by the writer before compression, which gives the format
    /// DeserializeGzipBase64ToJsonDocument reads.
    /// </summary>
    public string SerializeUtf8StreamToGzipBase64(MemoryStream input)
    {
        using var outputStream = new MemoryStream();
        using (var gzipStream = new GZipStream(outputStream, CompressionLevel.Optimal, leaveOpen: true))
        using (var writer = new StreamWriter(gzipStream))
        {
            writer.Write(Encoding.UTF8.GetString(input.ToArray()));
        }

        return Convert.ToBase64String(outputStream.ToArray());
    }

    public JsonDocument DeserializeGzipBase64ToJsonDocument(string s)
    {
        using var inputStream = new MemoryStream(Convert.FromBase64String(s));

        using var gzipStream = new GZipStream(inputStream, CompressionMode.Decompress, leaveOpen: true);

        // JsonDocument.Parse reads the whole decompressed stream before the streams are disposed.
        // The caller owns the returned document and must dispose it.
        return JsonDocument.Parse(gzipStream);
    }
}
