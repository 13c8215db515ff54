/*
 * Wraps one process-wide RecyclableMemoryStreamManager that every instance of this service shares,
 * whichever factory created it. The first constructor call creates the manager under a lock. Later
 * calls reuse it when their options give the same Serialize() output, and any other options throw.
 * Callers dispose the streams they get so that the streams' blocks return to the pool.
 */
using BeldeVel.Core.NETStandard.Extensions;
using Microsoft.IO;
using System;
using System.Threading;

namespace BeldeVel.Core.NETStandard.Services.Interfaces;

public class RecyclableMemoryStreamManagerService : IMemoryStreamManagerService<RecyclableMemoryStream>
{
    private static readonly Lock _lock = new();
    private static RecyclableMemoryStreamManager _manager;
    private static RecyclableMemoryStreamManager.Options _originalOptions;

    public RecyclableMemoryStreamManagerService(RecyclableMemoryStreamManager.Options options)
    {
        using var scope = _lock.EnterScope();

        if (_manager != null)
        {
            if (!AreOptionsEqual(_originalOptions, options))
            {
                throw new InvalidOperationException("RecyclableMemoryStreamManager has already been initialized with different options.");
            }

            return;
        }

        _originalOptions = options;
        _manager = new RecyclableMemoryStreamManager(options);
    }

    private static bool AreOptionsEqual(RecyclableMemoryStreamManager.Options first, RecyclableMemoryStreamManager.Options second)
    {
        return first.Serialize() == second.Serialize();
    }

    /// <summary>
    /// Default limits are 20 * 1024 * 1024 * 5 = 104,857,600 bytes (100 MiB) of free large-pool
    /// memory and 10,485,760 bytes (10 MiB) of free small-pool memory.
    /// </summary>
    public static RecyclableMemoryStreamManagerService CreateDefault()
    {
        return new RecyclableMemoryStreamManagerService(new RecyclableMemoryStreamManager.Options
        {
            MaximumLargePoolFreeBytes = 20 * 1024 * 1024 * 5,
            MaximumSmallPoolFreeBytes = 1024 * 1024 * 10
        });
    }

    /// <summary>
    /// Keeps up to 20,971,520 bytes in the large pool and 512,000 in the small pool. These options
    /// differ from CreateDefault's, so calling both in one process throws.
    /// </summary>
    public static RecyclableMemoryStreamManagerService CreateSmall()
    {
        return new RecyclableMemoryStreamManagerService(new RecyclableMemoryStreamManager.Options
        {
            MaximumLargePoolFreeBytes = 20 * 1024 * 1024,
            MaximumSmallPoolFreeBytes = 1024 * 500
        });
    }

    public static RecyclableMemoryStreamManagerService CreateForServer(int maximumLargePoolFreeBytes, int maximumSmallPoolFreeBytes)
    {
        return new RecyclableMemoryStreamManagerService(new RecyclableMemoryStreamManager.Options
        {
            MaximumLargePoolFreeBytes = maximumLargePoolFreeBytes,
            MaximumSmallPoolFreeBytes = maximumSmallPoolFreeBytes
        });
    }

    public RecyclableMemoryStream GetStream()
    {
        return _manager.GetStream();
    }

    public RecyclableMemoryStream GetStream(ReadOnlySpan<byte> buffer)
    {
        return _manager.GetStream(buffer);
    }
}
