/*
 * Contract for writing data to a stream asynchronously under throttling, cancellable through the
 * passed token.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Communication;

public interface IThrottledSender
{
    Task SendThrottledAsync(Stream stream, ReadOnlyMemory<byte> data, CancellationToken cancellationToken);
}
