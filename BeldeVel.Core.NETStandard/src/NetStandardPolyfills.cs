/*
 * netstandard2.0 forms of the newer .NET members that this library calls and that neither the
 * Polyfill package nor a served package gives; the net10.0 build uses the real ones.
 */
#if !NET
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace BeldeVel.Core.NETStandard;

internal static class NetStandardPolyfills
{
    extension(Environment)
    {
        public static long TickCount64 => Stopwatch.GetTimestamp() * 1000 / Stopwatch.Frequency;
    }

    extension(Math)
    {
        public static double Atanh(double x) => 0.5 * Math.Log((1 + x) / (1 - x));
    }

    extension(double)
    {
        public static bool IsNegative(double d) => BitConverter.DoubleToInt64Bits(d) < 0;
    }

    extension(Interlocked)
    {
        public static long Read(in long location) => Interlocked.Read(ref Unsafe.AsRef(in location));

        public static ulong Read(in ulong location) => (ulong)Interlocked.Read(ref Unsafe.As<ulong, long>(ref Unsafe.AsRef(in location)));

        public static ulong Exchange(ref ulong location, ulong value) => (ulong)Interlocked.Exchange(ref Unsafe.As<ulong, long>(ref location), (long)value);

        public static ulong CompareExchange(ref ulong location, ulong value, ulong comparand) => (ulong)Interlocked.CompareExchange(ref Unsafe.As<ulong, long>(ref location), (long)value, (long)comparand);
    }

    extension(GC)
    {
        /// <summary>
        /// Only TotalAvailableMemoryBytes: the machine's memory from /proc/meminfo, or 0 where there is none.
        /// </summary>
        public static (long TotalAvailableMemoryBytes, int _) GetGCMemoryInfo()
        {
            const string memInfo = "/proc/meminfo";
            var line = File.Exists(memInfo) ? File.ReadLines(memInfo).FirstOrDefault(l => l.StartsWith("MemTotal:")) : null;
            return (line == null ? 0 : long.Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) * 1024, 0);
        }
    }

    public static int Send(this Socket socket, ReadOnlySpan<byte> buffer) => socket.Send(buffer.ToArray());
}
#endif
