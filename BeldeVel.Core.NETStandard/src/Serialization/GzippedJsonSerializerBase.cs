/*
 * Holds the stream pool that gzip JSON serializers take buffers from. Without an injected service
 * it uses the shared default pool, which throws if that pool was already created with other
 * options.
 */
using BeldeVel.Core.NETStandard.Services.Interfaces;
using Microsoft.IO;

namespace BeldeVel.Core.NETStandard.Serialization;

public abstract class GzippedJsonSerializerBase
{
    protected readonly IMemoryStreamManagerService<RecyclableMemoryStream> _memoryStreamManagerService;

    protected GzippedJsonSerializerBase()
    {
        _memoryStreamManagerService = RecyclableMemoryStreamManagerService.CreateDefault();
    }

    protected GzippedJsonSerializerBase(IMemoryStreamManagerService<RecyclableMemoryStream> memoryStreamManagerService)
    {
        _memoryStreamManagerService = memoryStreamManagerService;
    }
}
