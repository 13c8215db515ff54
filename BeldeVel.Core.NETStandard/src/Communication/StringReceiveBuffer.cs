/*
 * Collects received bytes in one growing list and hands back whole messages, each ending in a
 * delimiter byte sequence. Callers push bytes with ReceiveData, then call TryReadMessage until it
 * returns false; the string overload of ReceiveData does both and returns decoded text. One lock
 * guards the list, so writers and readers may run on different threads, and each read scans the
 * list from its start.
 */
using System.Buffers;

namespace BeldeVel.Core.NETStandard.Communication;

/// <summary>
/// Buffers incoming data and returns string messages split on a configurable byte delimiter.
/// </summary>
/// <remarks>
/// KMP-based scanner for arbitrary byte-pattern delimiters, with an <see cref="ArrayPool{T}"/>-backed
/// return path so the per-message <c>byte[]</c> copy does not become steady garbage.
/// </remarks>
public sealed class StringReceiveBuffer
{
    private readonly byte[] _delimiter;
    /// <summary>
    /// _kmpFailure[k] is the length of the longest proper prefix of the delimiter that is also a
    /// suffix of its first k+1 bytes, so the scan can fall back without reading bytes again.
    /// </summary>
    private readonly int[] _kmpFailure;
    private readonly List<byte> _buffer = new();
    private readonly Lock _bufferLock = new();

    public StringReceiveBuffer(ReadOnlySpan<byte> delimiter)
    {
        if (delimiter.IsEmpty)
        {
            throw new ArgumentException("delimiter must not be empty", nameof(delimiter));
        }

        _delimiter = delimiter.ToArray();
        _kmpFailure = BuildKmpFailure(delimiter);
    }

    public StringReceiveBuffer(string delimiter)
        : this(System.Text.Encoding.UTF8.GetBytes(delimiter))
    {
    }

    public ReadOnlyMemory<byte> Delimiter => _delimiter.AsMemory();

    public void Clear()
    {
        using (_bufferLock.EnterScope())
        {
            _buffer.Clear();
        }
    }

    /// <summary>
    /// Attempts to remove and return the next message from the start of the buffer as a rented,
    /// exact-length owner. When a message is returned the caller owns the returned
    /// <see cref="IReadOnlyMemoryOwner{T}"/> and must <c>Dispose</c> it — typically immediately
    /// after consuming the <see cref="IReadOnlyMemoryOwner{T}.Memory"/> inside a synchronous
    /// handler. The span from <see cref="IReadOnlyMemoryOwner{T}.Memory"/> becomes invalid as
    /// soon as the owner is disposed; copy the bytes elsewhere if they need to live longer.
    /// </summary>
    /// <remarks>
    /// Buffers that produce no message (no match in the current contents) return immediately
    /// without touching the pool. Messages that arrive with a zero-length payload (buffer
    /// contains only the delimiter, or two back-to-back delimiters) strip the delimiter bytes and
    /// re-scan without hitting the pool — no out-of-range rental and no leftover delimiter bytes.
    /// </remarks>
    public bool TryReadMessage(out IReadOnlyMemoryOwner<byte> messageOwner)
    {
        using var scope = _bufferLock.EnterScope();

        messageOwner = null;

        if (_buffer.Count == 0) return false;

        var delimiterLength = _delimiter.Length;

        while (true)
        {
            var count = _buffer.Count;
            if (count == 0) return false;

            var j = 0;
            var consumed = false;

            // Each pass rescans from index 0 after a message has been removed; j counts the
            // delimiter bytes matched so far. Example, delimiter AAB (table 0,1,0) over AAAB:
            // after AA, j is 2. The third A fails to match B, so j falls back to 1, then matches A
            // to reach 2. B completes the match at i 3, giving message length 3 - 3 + 1 = 1 (the
            // single A) and removing 4 bytes.
            for (var i = 0; i < count; i++)
            {
                var b = _buffer[i];

                while (j > 0 && b != _delimiter[j])
                {
                    j = _kmpFailure[j - 1];
                }

                if (b == _delimiter[j])
                {
                    j++;
                }

                if (j != delimiterLength) continue;

                var messageLength = i - delimiterLength + 1;
                var removeCount = i + 1;

                if (messageLength > 0)
                {
                    // The pool may return a longer array, so the owner records messageLength as
                    // the usable length.
                    var buffer = ArrayPool<byte>.Shared.Rent(messageLength);
                    _buffer.CopyTo(0, buffer, 0, messageLength);
                    _buffer.RemoveRange(0, removeCount);
                    messageOwner = new PooledMemoryOwner<byte>(buffer, messageLength);
                    return true;
                }

                _buffer.RemoveRange(0, removeCount);
                consumed = true;
                break;
            }

            // No complete delimiter was found, so any partial trailing bytes stay for the next
            // call.
            if (!consumed) return false;
        }
    }

    public void ReceiveData(byte[] data)
    {
        ArgumentNullException.ThrowIfNull(data);
        ReceiveData(data.AsSpan());
    }

    public void ReceiveData(ReadOnlyMemory<byte> data)
    {
        ReceiveData(data.Span);
    }

    public void ReceiveData(ReadOnlySpan<byte> data)
    {
        if (data.IsEmpty)
        {
            return;
        }

        using var scope = _bufferLock.EnterScope();
        _buffer.AddRange(data);
    }

    /// <summary>
    /// Example: for ABAB the table is 0,0,1,2, because ABA ends with the prefix A and ABAB ends
    /// with the prefix AB.
    /// </summary>
    private static int[] BuildKmpFailure(ReadOnlySpan<byte> pattern)
    {
        var failure = new int[pattern.Length];
        if (pattern.Length == 0)
        {
            return failure;
        }

        failure[0] = 0;

        var matchedLength = 0;
        var i = 1;

        while (i < pattern.Length)
        {
            while (matchedLength > 0 && pattern[i] != pattern[matchedLength])
            {
                matchedLength = failure[matchedLength - 1];
            }

            if (pattern[i] == pattern[matchedLength])
            {
                matchedLength++;
            }

            failure[i] = matchedLength;
            i++;
        }

        return failure;
    }

    /// <summary>
    /// Convenience path for string payloads. Allocates a UTF-8 buffer from the input and returns
    /// managed strings.
    /// </summary>
    public string[] ReceiveData(string data)
    {
        ReceiveData(System.Text.Encoding.UTF8.GetBytes(data));

        var retVal = new List<string>();
        while (true)
        {
            if (!TryReadMessage(out var owner)) break;

            // The text is decoded before Dispose returns the array to the pool.
            var text = System.Text.Encoding.UTF8.GetString(owner.Memory.Span);
            owner.Dispose();
            retVal.Add(text);
        }

        return retVal.ToArray();
    }
}
