/*
 * Defines a message type that carries two byte blocks after whatever its base class writes, plus
 * small static helpers for sleeping and for running work on a new thread or on the thread pool.
 * The size override and the write override have to stay in step.
 */
using System;
using System.Threading;

internal sealed class BinaryPayload : aat
{
    private byte[] firstBlock;
    private byte[] secondBlock;

    /// <summary>
    /// Both blocks start as the shared empty array, so a new instance never returns null from the
    /// getters, and the size sum below needs no null check.
    /// </summary>
    public BinaryPayload(ConnectionPurpose purpose, string name) : base(purpose, name, StringTable.Lookup(1231910489))
    {
        SetFirstBlock(EmptyArray<byte>.Empty);
        SetSecondBlock(EmptyArray<byte>.Empty);
    }

    public byte[] GetFirstBlock()
    {
        return firstBlock;
    }

    private void SetFirstBlock(byte[] value)
    {
        firstBlock = value;
    }

    public byte[] GetSecondBlock()
    {
        return secondBlock;
    }

    private void SetSecondBlock(byte[] value)
    {
        secondBlock = value;
    }

    protected override int GetSerializedSize()
    {
        // Each block is counted as 4 bytes plus its length. With both blocks empty this is the
        // base size plus 8.
        return base.GetSerializedSize() + 4 + GetFirstBlock().Length + 4 + GetSecondBlock().Length;
    }

    protected override void WriteContent()
    {
        base.WriteContent();
        WriteBlob(GetFirstBlock());
        WriteBlob(GetSecondBlock());
    }
}

internal static class ThreadHelper
{
    public static void Pause(int milliseconds)
    {
        Thread.Sleep(milliseconds);
    }

    public static void RunInBackground(Action work)
    {
        Thread thread = new Thread(() => work());
        thread.Start();
    }

    public static void QueueTask(Action work)
    {
        // A null action is rejected here on the caller's thread. Inside the queued lambda it would
        // only fail later, on a pool thread.
        if (work == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231881354));
        }
        ThreadPool.QueueUserWorkItem(state => work());
    }
}
