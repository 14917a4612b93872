/*
 * Async result holding a pending flag and a transferred-byte count beside the AsyncResultBase
 * state; both are plain fields with no synchronization.
 */
using System;

/// <summary>
/// Asynchronous result that tracks the number of transferred bytes.
/// </summary>
internal sealed class ByteCountAsyncResult : AsyncResultBase
{
    private bool pending;
    private ulong bytesTransferred;

    public ByteCountAsyncResult(AsyncCallback callback, object state)
        : base(callback, state)
    {
    }

    public bool IsPending()
    {
        return this.pending;
    }

    public void SetPending(bool value)
    {
        this.pending = value;
    }

    public ulong GetBytesTransferred()
    {
        return this.bytesTransferred;
    }

    private void SetBytesTransferred(ulong value)
    {
        this.bytesTransferred = value;
    }

    /// <summary>
    /// Internal route to the private setter; the value replaces the stored count rather than adding
    /// to it.
    /// </summary>
    internal void UpdateBytesTransferred(ulong value)
    {
        this.SetBytesTransferred(value);
    }
}
