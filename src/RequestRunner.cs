/*
 * Runs file-transfer requests over a channel. Begin repeatedly starts a session and passes
 * progressEvent to djq until IsReady holds or errorCount reaches the limit from djk. Most request
 * methods follow the same sequence: reset completedEvent, send a record wrapped in FaultInfo
 * through djp, pass completedEvent to djq, and return lastResult, which OnSucceeded or OnFailed
 * set before signalling the event. Because sessionActive is swapped with Interlocked, only a call
 * that finds it 0 runs StartSession's body, and only one that finds it 1 runs EndSession's body.
 * PinnedPointer bundles a raw pointer with a GCHandle and a provider that its Dispose frees and
 * resets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

internal sealed class RequestRunner : ConnectionBase, IFileTransfer, IPacketStream, IDisposable
{
    private int errorCount;
    private int sessionActive;
    private bool lastResult;
    private EventWaitHandle progressEvent = new AutoResetEvent(false);
    private EventWaitHandle completedEvent = new ManualResetEvent(false);

    public RequestRunner(IChannelSession session, uint localChannel, uint windowSize, uint packetSize) : base(session, localChannel, windowSize, packetSize)
    {
    }

    public override ConnectionState GetStatus()
    {
        return ConnectionState.None;
    }

    public void Begin()
    {
        // Each pass starts a session, which is a no-op while one is active, and hands
        // progressEvent to djq. OnProgress and OnError both set that event. OnError also counts
        // the error and ends the session, so the next pass opens a new one.
        while (!IsReady() && errorCount < djk().__ne30946501105b7bc271d7626())
        {
            StartSession();
            try
            {
                djq(progressEvent);
            }
            catch (Exception)
            {
                // Ending the session before rethrowing returns sessionActive to 0.
                EndSession();
                throw;
            }
        }
        if (!IsReady())
        {
            // The loop ended on the error limit without becoming ready, and the message includes
            // the error count.
            throw new ProtocolException(string.Format(CultureInfo.CurrentCulture, StringTable.Lookup(1231881691), errorCount));
        }
    }

    protected override void OnProgress(uint code, uint current, uint total)
    {
        base.OnProgress(code, current, total);
        progressEvent.Set();
    }

    protected override void OnError(uint code, string message, string language)
    {
        // Each reported error moves Begin one step closer to its retry limit.
        errorCount++;
        EndSession();
        progressEvent.Set();
    }

    protected override void OnFinished()
    {
        base.OnFinished();
        EndSession();
    }

    public bool Upload(string path, uint permissions, uint size, uint modifiedTime, uint accessTime, IDictionary<ResourceKey, uint> attributes)
    {
        // completedEvent is a ManualResetEvent, so it stays set after a signal. Without this
        // reset, a signal from the previous request would still be set when passed to djq, and the
        // old lastResult would be returned.
        completedEvent.Reset();
        djp(new FaultInfo(dix(), new app(path, permissions, size, modifiedTime, accessTime, attributes)));
        djq(completedEvent);
        return lastResult;
    }

    public bool WriteBlock(bool last, string name, byte[] data, uint length)
    {
        completedEvent.Reset();
        djp(new FaultInfo(dix(), new aai(last, name, data, length)));
        djq(completedEvent);
        return lastResult;
    }

    public bool Rename(string oldPath, string newPath)
    {
        completedEvent.Reset();
        djp(new FaultInfo(dix(), new qe(oldPath, newPath)));
        djq(completedEvent);
        return lastResult;
    }

    public bool Finish()
    {
        completedEvent.Reset();
        djp(new FaultInfo(dix(), new aij()));
        djq(completedEvent);
        return lastResult;
    }

    public bool DeleteFile(string path)
    {
        completedEvent.Reset();
        djp(new FaultInfo(dix(), new abp(path, djk().__n9c0122c26dfa00d464e14c72())));
        djq(completedEvent);
        return lastResult;
    }

    public bool SetPermissions(uint permissions)
    {
        completedEvent.Reset();
        djp(new FaultInfo(dix(), new adg(permissions)));
        djq(completedEvent);
        return lastResult;
    }

    public bool CreateDirectory(string path)
    {
        completedEvent.Reset();
        djp(new FaultInfo(dix(), new py(path)));
        djq(completedEvent);
        return lastResult;
    }

    public bool SetTimes(uint modifiedSeconds, uint modifiedMicroseconds, uint accessSeconds, uint accessMicroseconds)
    {
        // This method and the four that follow send their record without touching completedEvent
        // and always return true. OnSucceeded or OnFailed still update lastResult and set the
        // event later, and the next waiting method resets it first.
        djp(new FaultInfo(dix(), new tt(modifiedSeconds, modifiedMicroseconds, accessSeconds, accessMicroseconds)));
        return true;
    }

    public bool SetRecursive(bool recursive)
    {
        djp(new FaultInfo(dix(), new re(recursive)));
        return true;
    }

    public bool RemoveDirectory(string path)
    {
        djp(new FaultInfo(dix(), new nb(path)));
        return true;
    }

    public bool SetOption(uint value)
    {
        djp(new FaultInfo(dix(), new IntegerRecord(value)));
        return true;
    }

    public bool Download(string remotePath, bool recursive, string localPath, string filter)
    {
        djp(new FaultInfo(dix(), new SettingsRecord(remotePath, recursive, localPath, filter)));
        return true;
    }

    public bool Abort()
    {
        completedEvent.Reset();
        djp(new FaultInfo(dix(), new qf()));
        djq(completedEvent);
        return lastResult;
    }

    public bool Resume()
    {
        completedEvent.Reset();
        djp(new FaultInfo(dix(), new amr()));
        djq(completedEvent);
        return lastResult;
    }

    protected override void OnSucceeded()
    {
        base.OnSucceeded();
        lastResult = true;
        // The handle is read into a local before the null check, so a concurrent Dispose that
        // nulls the field cannot make this line see null.
        EventWaitHandle handle = completedEvent;
        if (handle != null)
        {
            handle.Set();
        }
    }

    protected override void OnFailed()
    {
        base.OnFailed();
        lastResult = false;
        EventWaitHandle handle = completedEvent;
        if (handle != null)
        {
            handle.Set();
        }
    }

    private void StartSession()
    {
        // Only the caller that changes sessionActive from 0 to 1 runs the session setup. A second
        // StartSession while a session is active does nothing.
        if (Interlocked.CompareExchange(ref sessionActive, 1, 0) == 0)
        {
            djl().pay();
            hzg(new CompleteInfo(BytesSent(), div(), __ndee070feb9ad6d54cd4ff124(), new abo()));
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            EventWaitHandle progress = progressEvent;
            if (progress != null)
            {
                // Each field is nulled before its handle is disposed, so OnSucceeded and OnFailed,
                // which check completedEvent for null, stop signalling it.
                progressEvent = null;
                progress.Dispose();
            }
            EventWaitHandle completed = completedEvent;
            if (completed != null)
            {
                completedEvent = null;
                completed.Dispose();
            }
        }
    }

    private void EndSession()
    {
        // Only the call that changes sessionActive from 1 to 0 runs pax. OnError followed by
        // OnFinished therefore ends a session once.
        if (Interlocked.CompareExchange(ref sessionActive, 0, 1) == 1)
        {
            djl().pax();
        }
    }
}

internal struct PinnedPointer : IDisposable
{
    private unsafe void* pointer;
    private GCHandle handle;
    private IItemProvider provider;

    [CLSCompliant(false)]
    public unsafe PinnedPointer(void* pointer, GCHandle handle = default(GCHandle), IItemProvider provider = null)
    {
        this.pointer = pointer;
        this.handle = handle;
        this.provider = provider;
    }

    public unsafe void* GetPointer()
    {
        return pointer;
    }

    public unsafe void Dispose()
    {
        // A default GCHandle from the constructor is not allocated and is skipped. Clearing the
        // provider and the pointer makes a second Dispose on the same variable do nothing.
        if (handle.IsAllocated)
        {
            handle.Free();
        }
        if (provider != null)
        {
            provider.Reset();
            provider = null;
        }
        pointer = null;
    }
}
