/*
 * Contract for a disposable owner of a read-only memory block; Clone returns another owner, which
 * is IDisposable as well and so needs disposing too.
 */
using System;

namespace BeldeVel.Core.NETStandard;

public interface IReadOnlyMemoryOwner<T> : IDisposable
{
    ReadOnlyMemory<T> Memory { get; }

    IReadOnlyMemoryOwner<T> Clone();
}
