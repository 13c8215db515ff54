/*
 * Converts values to and from a text frame: UTF-8 JSON, gzip-compressed, base64-encoded and
 * followed by a caller-supplied delimiter. Deserialize runs those steps in reverse with pooled
 * buffers and streams, and turns any failure into a logged error and a default result.
 */
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.Core.NETStandard.Extensions;
using BeldeVel.Core.NETStandard.Logging;
using BeldeVel.Core.NETStandard.Services.Interfaces;
using Microsoft.IO;
using NLog;
using System;
using System.Buffers;
using System.Buffers.Text;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace BeldeVel.Core.NETStandard.Serialization;

public class GzippedJsonSerializer<T> : GzippedJsonSerializerBase, ISocketMessageSerializer<T>
{
    private readonly JsonSerializerOptions _jsonSettings;
    private static readonly ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();

    public GzippedJsonSerializer(JsonSerializerOptions jsonSettings)
    {
        _jsonSettings = jsonSettings;
    }

    public GzippedJsonSerializer(JsonSerializerOptions jsonSettings, IMemoryStreamManagerService<RecyclableMemoryStream> memoryStreamManagerService) : base(memoryStreamManagerService)
    {
        _jsonSettings = jsonSettings;
    }

    /// <summary>
    /// Base64 text is ASCII, so its UTF-8 bytes are the same characters at one byte each.
    /// </summary>
    public T Deserialize(string input)
    {
        return Deserialize(Encoding.UTF8.GetBytes(input));
    }

    public T Deserialize(ReadOnlyMemory<byte> input)
    {
        try
        {
            // Allows three output bytes per four input bytes, so 8 bytes in allows 6 out. The
            // rented array may be larger, so only the first decodedLength bytes are used.
            var base64Length = Base64.GetMaxDecodedFromUtf8Length(input.Length);
            var rented = ArrayPool<byte>.Shared.Rent(base64Length);

            try
            {
                Base64.DecodeFromUtf8(input.Span, rented, out _, out var decodedLength);
                // The decoded bytes are copied into a pooled stream, which the gzip reader
                // decompresses straight into the JSON deserializer.
                using var r = _memoryStreamManagerService.GetStream(rented.AsSpan(0, decodedLength));
                using (var zipStream = new GZipStream(r, CompressionMode.Decompress, leaveOpen: true))
                {
                    return JsonSerializer.Deserialize<T>(zipStream, _jsonSettings);
                }
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(rented);
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, "{B2E3F6E2-107D-401C-AF38-6A559A0FF28C}", $"Unable to parse message string as {typeof(T)}: {input}");
            return default;
        }
    }

    public IReadOnlyMemoryOwner<byte> Serialize(T input, ReadOnlyMemory<byte> delimiter)
    {
        return this.Serialize(input, delimiter.Span);
    }

    public IReadOnlyMemoryOwner<byte> Serialize(T input, ReadOnlySpan<byte> delimiter)
    {
        var json = JsonSerializer.SerializeToUtf8Bytes<T>(input, _jsonSettings);
        using var stream = _memoryStreamManagerService.GetStream();
        // The using blocks close innermost first: gzip writes its trailer into the base64 stream,
        // which then emits its final padded block. The delimiter is appended only after that, so
        // it follows the complete base64 text.
        using (ICryptoTransform base64 = new ToBase64Transform())
#if NET
        using (var base64Stream = new CryptoStream(stream, base64, CryptoStreamMode.Write, leaveOpen: true))
        using (var zipStream = new GZipStream(base64Stream, CompressionLevel.Optimal, leaveOpen: true))
        {
            zipStream.Write(json);
        }
#else
        {
            // No leaveOpen here: the final block is flushed by hand and the CryptoStream is not
            // disposed, since that would close the stream.
            var base64Stream = new CryptoStream(stream, base64, CryptoStreamMode.Write);
            using (var zipStream = new GZipStream(base64Stream, CompressionLevel.Optimal, leaveOpen: true))
            {
                zipStream.Write(json);
            }
            base64Stream.FlushFinalBlock();
        }
#endif

        stream.Write(delimiter);
        return stream.ToPooledMemoryOwner();
    }
}
