/*
 * Hands out streams, either empty or pre-filled from a byte span.
 */
using System;

namespace BeldeVel.Core.NETStandard.Services.Interfaces;

public interface IMemoryStreamManagerService<out TStream> where TStream : System.IO.Stream
{
    TStream GetStream();
    TStream GetStream(ReadOnlySpan<byte> buffer);
}
