/*
 * Converts typed messages from text or bytes. Serialize takes a delimiter and returns a disposable
 * memory owner, which the caller must dispose.
 */
using System;

namespace BeldeVel.Core.NETStandard.Communication;

public interface ISocketMessageSerializer<T>
{
    T Deserialize(string input);

    T Deserialize(ReadOnlyMemory<byte> input);

    IReadOnlyMemoryOwner<byte> Serialize(T input, ReadOnlySpan<byte> delimiter);

    IReadOnlyMemoryOwner<byte> Serialize(T input, ReadOnlyMemory<byte> delimiter);
}
