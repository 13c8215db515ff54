/*
 * Exposes read-only memory through an owner that callers dispose. ReadOnlyMemoryOwner wraps memory
 * it does not own, and disposing it does nothing. PooledMemoryOwner owns an array rented from the
 * shared ArrayPool and returns it on the first Dispose.
 */
using System;
using System.Buffers;

namespace BeldeVel.Core.NETStandard;

public interface IReadOnlyMemoryOwner<T> : IDisposable
{
    ReadOnlyMemory<T> Memory { get; }
    IReadOnlyMemoryOwner<T> Clone();
}

public sealed class ReadOnlyMemoryOwner<T> : IReadOnlyMemoryOwner<T>
{
    public ReadOnlyMemory<T> Memory { get; }

    public ReadOnlyMemoryOwner(ReadOnlyMemory<T> array)
    {
        this.Memory = array;
    }

    public void Dispose()
    {
    }

    public IReadOnlyMemoryOwner<T> Clone()
    {
        return new ReadOnlyMemoryOwner<T>(this.Memory);
    }
}

public sealed class PooledMemoryOwner<T> : IReadOnlyMemoryOwner<T>
{
    // if set to null, the object is disposed
    private T[] _array;

    public ReadOnlyMemory<T> Memory { get; }

    /// <summary>
    /// length may be below array.Length because rented arrays can be larger than requested. The
    /// array must come from ArrayPool&lt;T&gt;.Shared, since Dispose returns it there.
    /// </summary>
    public PooledMemoryOwner(T[] array, int length)
    {
        this._array = array ?? throw new ArgumentNullException(nameof(array));
        this.Memory = array.AsMemory(0, length);
    }

    public void Dispose()
    {
        // The atomic swap makes a second or concurrent Dispose a no-op, so the array goes back to
        // the pool only once.
        T[] array = System.Threading.Interlocked.Exchange(ref _array, null);
        if (array != null)
        {
            ArrayPool<T>.Shared.Return(array);
        }
    }

    public IReadOnlyMemoryOwner<T> Clone()
    {
        if (System.Threading.Interlocked.CompareExchange(ref _array, null, null) == null)
        {
            throw new ObjectDisposedException(nameof(PooledMemoryOwner<T>));
        }

        T[] array2 = ArrayPool<T>.Shared.Rent(this.Memory.Length);
        this.Memory.Span.CopyTo(array2);
        return new PooledMemoryOwner<T>(array2, this.Memory.Length);
    }
}
