using System;
using System.Diagnostics;
using System.Threading;

/// <summary>
/// Provides a resource pool that enables reusing arrays of <typeparamref name="T"/>.
/// </summary>
/// <typeparam name="T">The type of elements in the array.</typeparam>
/// <remarks>
/// <para>Renting and returning buffers with an <see cref="ArrayPool{T}"/> can increase performance in situations where arrays are created and destroyed frequently, 
/// resulting in significant memory pressure on the garbage collector.</para>
/// <para>This class is thread-safe. All members may be used by multiple threads concurrently.</para>
/// </remarks>
internal sealed class ArrayPool<T> : PoolProvider<T>
{
    /// <summary>
    /// The default maximal length of an array to be pooled. The value is equal to 1 MB.
    /// </summary>
    private const int DEFAULTARRAYLENGTH = 1024 * 1024;

    /// <summary>
    /// The maximal number of arrays per <see cref="Bucket"/> instance.
    /// </summary>
    private const int MAXPERBUCKETARRAYCOUNT = 50;

    /// <summary>
    /// The maximal length of the elements in an array to be allocated. The value is equal to 1 GB.
    /// </summary>
    private const int MAXARRAYLENGTH = 1024 * 1024 * 1024;

    /// <summary>
    /// The minimal length of the elements in an array to be allocated. The value is <c>16</c>.
    /// </summary>
    private const int MINARRAYLENGTH = 16;

    /// <summary>
    /// An empty array.
    /// </summary>
    private static T[]? Empty;

    /// <summary>
    /// The buckets.
    /// </summary>
    private readonly ArrayPool<T>.Bucket[] _perSizeBuckets;

    /// <summary>
    /// Initializes a new instance of the <see cref="ArrayPool{T}"/> class.
    /// </summary>
    internal ArrayPool()
        : this(DEFAULTARRAYLENGTH, MAXPERBUCKETARRAYCOUNT)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ArrayPool{T}"/> class.
    /// </summary>
    /// <param name="maxArrayLength">The maximal length of an array to be leased from the instance of the <see cref="ArrayPool{T}"/> class or returned to the instance.</param>
    /// <param name="maxArraysPerBucket">The maximal number of arrays stored per bucket.</param>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="maxArrayLength"/> or <paramref name="maxArraysPerBucket"/> is less than or equal to <c>0</c>.</exception>
    internal ArrayPool(int maxArrayLength, int maxArraysPerBucket)
    {
        if (maxArrayLength <= 0)
        {
            throw new ArgumentOutOfRangeException(StringTable.Lookup(1231900022));
        }

        if (maxArraysPerBucket <= 0)
        {
            throw new ArgumentOutOfRangeException(StringTable.Lookup(1231900029));
        }

        // Out-of-range lengths are clamped rather than rejected: above 1 GB becomes 1 GB, and
        // below 16 becomes 16.
        if (maxArrayLength > MAXARRAYLENGTH)
        {
            maxArrayLength = MAXARRAYLENGTH;
        }
        else if (maxArrayLength < MINARRAYLENGTH)
        {
            maxArrayLength = MINARRAYLENGTH;
        }

        // Hash codes are not unique, so this id only tags trace events.
        int id = GetPoolId();

        int maxBuckets = BitUtil.FloorLog2(maxArrayLength);
        // One bucket per index, from 0 to the floor log2 of the clamped maximum inclusive.
        ArrayPool<T>.Bucket[] buckets = new ArrayPool<T>.Bucket[maxBuckets + 1];

        for (int i = 0; i < buckets.Length; i++)
        {
            // Buckets start with no arrays; TryPop allocates them lazily.
            buckets[i] = new ArrayPool<T>.Bucket(BitUtil.SixteenShiftedLeft(i), maxArraysPerBucket, id);
        }

        _perSizeBuckets = buckets;
    }

    private int GetPoolId()
        => GetHashCode();

    /// <inheritdoc/>
    public override T[] __n8ede2a81add015c48b3eb0dd(int minimumLength)
    {
        if (minimumLength < 0)
        {
            throw new ArgumentOutOfRangeException(StringTable.Lookup(1231900000));
        }

        // Zero-length requests get a cached empty array and never touch a bucket. A race can
        // create more than one, and each has length zero.
        if (minimumLength == 0)
        {
            return ArrayPool<T>.Empty ?? (ArrayPool<T>.Empty = new T[0]);
        }

        TraceLogger log = TraceLogger.irl;
        T[]? array = null;

        // Get the bucket's index of an array with the corresponding length.
        int index = BitUtil.FloorLog2(minimumLength);

        // A request whose bucket index is past the last bucket is allocated at its exact length
        // and is not taken from a bucket.
        if (index < _perSizeBuckets.Length)
        {
            // Look at the bucket with the exact length first, then at the next larger one.
            int i = index;

            // At most two buckets are tried, the matching one and the next larger. The loop also
            // stops at the last bucket.
            do
            {
                array = _perSizeBuckets[i].TryPop();

                if (array is not null)
                {
                    if (log.IsEnabled())
                    {
                        log.irm(array.GetHashCode(), array.Length, GetPoolId(), _perSizeBuckets[i].GetBucketId());
                    }

                    return array;
                }

                i++;
            }
            while (i < _perSizeBuckets.Length && i != (index + 2));

            // When no tried bucket yields an array, the new one takes the matching bucket's
            // length, not minimumLength.
            array = new T[_perSizeBuckets[index].arrayLength];
        }
        else
        {
            array = new T[minimumLength];
        }

        if (log.IsEnabled())
        {
            int hash = array.GetHashCode();
            // -1 marks an array that came from no bucket. The event tells an oversize request
            // apart from an exhausted pool.
            int bucketId = -1;
            log.irm(hash, array.Length, GetPoolId(), bucketId);
            log.irn(hash, array.Length, GetPoolId(), bucketId, (index >= _perSizeBuckets.Length ? TraceLogger.PoolEvent.OverMaximumSize : TraceLogger.PoolEvent.PoolExhausted));
        }

        return array;
    }

    /// <inheritdoc/>
    public override void Return(T[] array, bool clearArray = false)
    {
        if (array == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231899991));
        }

        // Zero-length arrays are ignored, like the cached empty array handed out when renting.
        if (array.Length == 0)
        {
            return;
        }

        int bucket = BitUtil.FloorLog2(array.Length);

        // Arrays past the last bucket are not stored and clearArray is not applied to them, but
        // the return is still traced.
        if (bucket < _perSizeBuckets.Length)
        {
            if (clearArray)
            {
                Array.Clear(array, 0, array.Length);
            }

            // Push throws ArgumentException when the length differs from that bucket's array
            // length.
            _perSizeBuckets[bucket].Push(array);
        }

        TraceLogger log = TraceLogger.irl;
        if (log.IsEnabled())
        {
            log.iro(array.GetHashCode(), array.Length, GetPoolId());
        }
    }

    /// <summary>
    /// Stores a set of arrays of the same length.
    /// </summary>
    private sealed class Bucket
    {
        /// <summary>
        /// The length of each array stored in the bucket.
        /// </summary>
        internal readonly int arrayLength;

        /// <summary>
        /// A set of arrays.
        /// Each array has a length equal to the <see cref="arrayLength"/> value.
        /// </summary>
        private readonly T[][] _buffer;

        private readonly int _poolId;

        /// <summary>
        /// The lock ensures that the buffer is used in a thread-safe manner.
        /// </summary>
        private SpinLock _lock; // do not make this readonly; it's a mutable struct

        /// <summary>
        /// The index of the first unused array element in the <see cref="_buffer"/> field.
        /// </summary>
        private int index;

        /// <summary>
        /// Initializes a new instance of the <see cref="Bucket"/> class.
        /// </summary>
        /// <param name="length">The length of each array stored in the bucket.</param>
        /// <param name="numberOfArrays">The maximal number of arrays stored in the <see cref="_buffer"/> set.</param>
        /// <param name="poolId">The identifier of the owning pool.</param>
        internal Bucket(int length, int numberOfArrays, int poolId)
        {
            _lock = new SpinLock(Debugger.IsAttached); // only enable thread tracking if debugger is attached
            _buffer = new T[numberOfArrays][];
            arrayLength = length;

            _poolId = poolId;
        }

        internal int GetBucketId()
            => GetHashCode();

        /// <summary>
        /// Takes an array from the <see cref="_buffer"/> set of arrays stored in the <see cref="Bucket"/> instance.
        /// </summary>
        /// <returns>The array, or <see langword="null"/> if the bucket is exhausted.</returns>
        internal T[]? TryPop()
        {
            T[]?[] buffer = _buffer;
            T[]? array = null;
            bool callAllocate = false;

            bool lockTaken = false;
            try
            {
                _lock.Enter(ref lockTaken);

                // index counts arrays handed out. Once it reaches capacity TryPop returns null and
                // the caller tries the next bucket or allocates.
                if (index < buffer.Length)
                {
                    array = buffer[index];
                    // The slot is cleared so the bucket keeps no reference to a rented array.
                    // index advances even when the slot was empty.
                    buffer[index++] = null;

                    // An empty slot below capacity means no array has been stored there yet. The
                    // allocation happens after the lock is released to keep the hold short.
                    callAllocate = array == null;
                }
            }
            finally
            {
                // Exit only when Enter reported the lock taken, so a failure inside Enter does not
                // release a lock this thread never held.
                if (lockTaken)
                {
                    _lock.Exit(false);
                }
            }

            if (callAllocate)
            {
                array = new T[arrayLength];

                TraceLogger log = TraceLogger.irl;
                if (log.IsEnabled())
                {
                    log.irn(array.GetHashCode(), arrayLength, _poolId, GetBucketId(), TraceLogger.PoolEvent.Pooled);
                }
            }

            return array;
        }

        /// <summary>
        /// Returns a given array to the bucket.
        /// </summary>
        /// <param name="array">The array to store in the bucket.</param>
        /// <exception cref="ArgumentException">The length of <paramref name="array"/> differs from the value in the <see cref="arrayLength"/> field.</exception>
        internal void Push(T[] array)
        {
            // Check to see if the buffer is the correct size for this bucket.
            if (array.Length != arrayLength)
            {
                throw new ArgumentException(ErrorMessages.mzv(), StringTable.Lookup(1231899907));
            }

            bool lockTaken = false;
            try
            {
                _lock.Enter(ref lockTaken);

                // At index 0 nothing taken from this bucket is outstanding, so the array is
                // dropped instead of stored.
                if (index != 0)
                {
                    // Storing at --index refills the slot most recently emptied by TryPop.
                    _buffer[--index] = array;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    _lock.Exit(false);
                }
            }
        }
    }
}
