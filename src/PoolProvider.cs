/*
 * Abstract array pool that lends arrays of at least a requested length and takes them back. Shared
 * lazily creates one instance per element type: a volatile read serves the fast path, and on first
 * use CompareExchange installs a new ArrayPool only if the field is still null, so racing threads
 * all return the same instance.
 */
using System.Runtime.CompilerServices;
using System.Threading;

internal abstract class PoolProvider<T>
{
    private static PoolProvider<T> sharedInstance;

    public abstract T[] Rent(int minimumLength);

    public abstract void Return(T[] array, bool clearArray);

    protected PoolProvider()
    {
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static PoolProvider<T> Shared()
    {
        return Volatile.Read(ref sharedInstance) ?? EnsureSharedCreated();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static PoolProvider<T> EnsureSharedCreated()
    {
        // A pool created by a thread that loses the race is dropped; the re-read returns whichever
        // one was stored.
        Interlocked.CompareExchange(ref sharedInstance, Create(), null);
        return sharedInstance;
    }

    public static PoolProvider<T> Create()
    {
        return new ArrayPool<T>();
    }

    public static PoolProvider<T> Create(int maxArrayLength, int maxArraysPerBucket)
    {
        return new ArrayPool<T>(maxArrayLength, maxArraysPerBucket);
    }
}
