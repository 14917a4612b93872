/*
 * A counting semaphore built on a monitor over syncRoot. Acquire blocks or times out until count
 * is positive and then decrements it; Release adds to count and wakes the waiters. An optional
 * ManualResetEvent, created on first request, mirrors whether count is above zero: it is set on
 * the step up from zero and reset on the step down to zero.
 */
using System;
using System.Threading;

internal sealed class SessionInfo : IDisposable
{
    private ManualResetEvent waitHandle;

    private int count;

    private readonly object syncRoot = new object();

    public SessionInfo(int initialCount)
    {
        if (initialCount < 0)
        {
            throw new ArgumentOutOfRangeException(StringTable.Lookup(1231912304), StringTable.Lookup(1231912295));
        }
        count = initialCount;
    }

    public int CurrentCount()
    {
        return count;
    }

    /// <summary>
    /// Uses double-checked creation under syncRoot; the event starts signaled exactly when count is
    /// positive at that moment.
    /// </summary>
    public WaitHandle GetWaitHandle()
    {
        if (waitHandle == null)
        {
            lock (syncRoot)
            {
                if (waitHandle == null)
                {
                    waitHandle = new ManualResetEvent(count > 0);
                }
            }
        }
        return waitHandle;
    }

    public int Release()
    {
        return Release(1);
    }

    /// <summary>
    /// Returns the count before adding. For example, Release(2) on a count of 0 gives a count of 2,
    /// sets the event and returns 0.
    /// </summary>
    public int Release(int releaseCount)
    {
        lock (syncRoot)
        {
            int previous = count;
            count += releaseCount;
            if (waitHandle != null && previous == 0)
            {
                waitHandle.Set();
            }
            Monitor.PulseAll(syncRoot);
            return previous;
        }
    }

    public void Acquire()
    {
        lock (syncRoot)
        {
            while (count < 1)
            {
                Monitor.Wait(syncRoot);
            }
            count--;
            if (waitHandle != null && count == 0)
            {
                waitHandle.Reset();
            }
            Monitor.PulseAll(syncRoot);
        }
    }

    public bool Acquire(int millisecondsTimeout)
    {
        if (millisecondsTimeout < -1)
        {
            throw new ArgumentOutOfRangeException(StringTable.Lookup(1231912259), StringTable.Lookup(1231912374));
        }
        return TryAcquire(millisecondsTimeout);
    }

    public bool Acquire(TimeSpan timeout)
    {
        double milliseconds = timeout.TotalMilliseconds;
        // Accepts -1 up to int.MaxValue milliseconds, the range the int overload can hold.
        if (milliseconds < -1.0 || milliseconds > 2147483647.0)
        {
            throw new ArgumentOutOfRangeException(StringTable.Lookup(1231912421), StringTable.Lookup(1231912374));
        }
        return TryAcquire((int)milliseconds);
    }

    private bool TryAcquire(int millisecondsTimeout)
    {
        lock (syncRoot)
        {
            // A timeout equal to MessageVisitor.ihv waits without limit.
            if (millisecondsTimeout == MessageVisitor.ihv)
            {
                while (count < 1)
                {
                    Monitor.Wait(syncRoot);
                }
            }
            else if (count < 1)
            {
                if (millisecondsTimeout == 0)
                {
                    return false;
                }
                // Each wake-up that finds no free unit recomputes remaining from the original
                // start. For example, a 500 ms timeout woken after 200 ms with count still 0 waits
                // at most 300 ms more; a wait that times out returns false without taking a unit.
                int remaining = millisecondsTimeout;
                int start = Environment.TickCount;
                while (count < 1)
                {
                    if (!Monitor.Wait(syncRoot, remaining))
                    {
                        return false;
                    }
                    // Plain int subtraction keeps the elapsed time correct when TickCount wraps.
                    int elapsed = Environment.TickCount - start;
                    remaining = millisecondsTimeout - elapsed;
                    if (remaining < 0)
                    {
                        return false;
                    }
                }
            }
            count--;
            if (waitHandle != null && count == 0)
            {
                waitHandle.Reset();
            }
            Monitor.PulseAll(syncRoot);
            return true;
        }
    }

    ~SessionInfo()
    {
        DisposeResources(false);
    }

    public void Dispose()
    {
        DisposeResources(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the event needs releasing, and only on the disposing path.
    /// </summary>
    protected void DisposeResources(bool disposing)
    {
        if (disposing)
        {
            ManualResetEvent handle = waitHandle;
            if (handle != null)
            {
                handle.Dispose();
                waitHandle = null;
            }
        }
    }
}
