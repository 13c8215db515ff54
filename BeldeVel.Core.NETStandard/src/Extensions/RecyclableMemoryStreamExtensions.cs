/*
 * Copies a pooled stream's bytes into an array rented from the shared ArrayPool, which the returned
 * owner gives back on Dispose, so the stream itself can be disposed at once.
 */
using Microsoft.IO;
using System.Buffers;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class RecyclableMemoryStreamExtensions
{
    public static IReadOnlyMemoryOwner<byte> ToPooledMemoryOwner(this RecyclableMemoryStream stream)
    {
        var length = (int)stream.Length;
        var array = ArrayPool<byte>.Shared.Rent(length);
        stream.GetReadOnlySequence().CopyTo(array);
        return new PooledMemoryOwner<byte>(array, length);
    }
}
