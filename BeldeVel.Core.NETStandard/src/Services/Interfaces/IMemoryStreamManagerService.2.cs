using System;
using System.IO;

namespace BeldeVel.Core.NETStandard.Services.Interfaces {
    public interface IMemoryStreamManagerService<out T> where T : MemoryStream {
        T GetStream();

        T GetStream(ReadOnlySpan<byte> buffer);
    }
}
