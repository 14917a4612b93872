/*
 * Compresses written data in parallel. Write copies bytes into fixed-size pooled buffers, and each
 * full buffer is deflated on a thread-pool thread. The compressed blocks are then written to the
 * output strictly in the order the buffers were filled, with the stream CRC combined from
 * per-block CRCs. Block size and buffer count must be set before the first write, because the pool
 * is built then. Closing compresses the partial buffer, drains every block and appends a final
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

internal sealed class Handle : Stream
{
    private static readonly int DefaultBlockSize = 65536;
    /// <summary>
    /// The pool size is this number times the core count, capped by bufferCount. For example, 8
    /// cores give 32, which the default of 16 caps to 16.
    /// </summary>
    private static readonly int BufferPairsPerCore = 4;

    private List<DeflateContext> pool;
    private bool leaveOpen;
    private bool handlingFlush;
    private Stream output;
    private int bufferCount;
    private int blockSize = DefaultBlockSize;
    private AutoResetEvent compressedBlobReady;
    private bool isClosed;
    private bool firstWriteDone;
    private int currentlyFilling;
    /// <summary>
    /// lastFilled, lastWritten and latestCompressed are block sequence numbers starting at -1;
    /// everything has been written once all three are equal.
    /// </summary>
    private int lastFilled;
    private int lastWritten;
    private int latestCompressed;
    private int checksum;
    private Crc32Calculator runningCrc;
    private readonly object latestLock = new object();
    private Queue<int> toWrite;
    private Queue<int> toFill;
    private long totalBytesProcessed;
    private DeflateOptions compressLevel;
    /// <summary>
    /// Set by a worker thread and rethrown on the caller's next Write, Flush or Close. It is
    /// volatile so the caller sees the worker's store.
    /// </summary>
    private volatile Exception pendingException;
    /// <summary>
    /// Once an exception has been rethrown, Flush and Close return without doing anything.
    /// </summary>
    private bool handlingException;
    private readonly object exceptionLock = new object();
    private Cursor2 strategy;

    public Handle(Stream stream) : this(stream, DeflateOptions.Default, Cursor2.Default, false)
    {
    }

    public Handle(Stream stream, DeflateOptions level) : this(stream, level, Cursor2.Default, false)
    {
    }

    public Handle(Stream stream, bool leaveOpen) : this(stream, DeflateOptions.Default, Cursor2.Default, leaveOpen)
    {
    }

    public Handle(Stream stream, DeflateOptions level, bool leaveOpen) : this(stream, level, Cursor2.Default, leaveOpen)
    {
    }

    public Handle(Stream stream, DeflateOptions level, Cursor2 strategy, bool leaveOpen)
    {
        output = stream;
        compressLevel = level;
        SetStrategy(strategy);
        this.leaveOpen = leaveOpen;
        SetBufferCount(16);
    }

    public Cursor2 GetStrategy()
    {
        return strategy;
    }

    private void SetStrategy(Cursor2 value)
    {
        strategy = value;
    }

    public int GetBufferCount()
    {
        return bufferCount;
    }

    /// <summary>
    /// Values below 4 are rejected. The value is read only when the first non-empty write builds
    /// the pool.
    /// </summary>
    public void SetBufferCount(int value)
    {
        if (value < 4)
        {
            throw new ArgumentException(StringTable.Lookup(1231844485), StringTable.Lookup(1231826557));
        }
        bufferCount = value;
    }

    public int GetBlockSize()
    {
        return blockSize;
    }

    /// <summary>
    /// Sizes below 1024 are rejected. Like the buffer count, the size only takes effect if it is
    /// set before the first write.
    /// </summary>
    public void SetBlockSize(int value)
    {
        if (value < 1024)
        {
            throw new ArgumentOutOfRangeException(StringTable.Lookup(1231844606), StringTable.Lookup(1231844591));
        }
        blockSize = value;
    }

    public int GetChecksum()
    {
        return checksum;
    }

    public long GetBytesWritten()
    {
        return totalBytesProcessed;
    }

    private void InitializePools()
    {
        toWrite = new Queue<int>();
        toFill = new Queue<int>();
        pool = new List<DeflateContext>();
        int count = BufferPairsPerCore * Environment.ProcessorCount;
        count = Math.Min(count, bufferCount);
        for (int i = 0; i < count; i++)
        {
            pool.Add(new DeflateContext(blockSize, compressLevel, GetStrategy(), i));
            toFill.Enqueue(i);
        }
        compressedBlobReady = new AutoResetEvent(false);
        runningCrc = new Crc32Calculator();
        currentlyFilling = -1;
        lastFilled = -1;
        lastWritten = -1;
        latestCompressed = -1;
    }

    /// <summary>
    /// Bytes are copied into the current buffer until it is full. That buffer then goes to a worker
    /// and the rest of the input moves to a fresh buffer. A zero count returns before the pool
    /// exists.
    /// </summary>
    public override void Write(byte[] buffer, int offset, int count)
    {
        bool mustWait = false;
        if (isClosed)
        {
            throw new InvalidOperationException();
        }
        if (pendingException != null)
        {
            handlingException = true;
            Exception pending = pendingException;
            pendingException = null;
            throw pending;
        }
        if (count == 0)
        {
            return;
        }
        if (!firstWriteDone)
        {
            InitializePools();
            firstWriteDone = true;
        }
        do
        {
            // Completed blocks are written out first to free buffers. When the previous pass set
            // mustWait, this blocks until some worker finishes.
            EmitPendingBuffers(false, mustWait);
            mustWait = false;
            int ix;
            if (currentlyFilling >= 0)
            {
                ix = currentlyFilling;
            }
            else
            {
                if (toFill.Count == 0)
                {
                    // With no free buffer, the loop runs again with mustWait so the next pass
                    // blocks; count is still above zero, so the loop condition holds.
                    mustWait = true;
                    continue;
                }
                ix = toFill.Dequeue();
                lastFilled++;
            }
            DeflateContext context = pool[ix];
            // Copies the smaller of the request and the free space. For example, with 536 bytes
            // free and 1000 requested, 536 are copied and 464 are left for the next buffer.
            int limit = context.inputBuffer.Length - context.count > count ? count : context.inputBuffer.Length - context.count;
            // The buffer's sequence number is the lastFilled value taken when the buffer was
            // dequeued; the writer uses it to restore the original order.
            context.unusedCount = lastFilled;
            Buffer.BlockCopy(buffer, offset, context.inputBuffer, context.count, limit);
            count -= limit;
            offset += limit;
            context.count += limit;
            if (context.count == context.inputBuffer.Length)
            {
                if (!ThreadPool.QueueUserWorkItem(CompressWorker, context))
                {
                    throw new Exception(StringTable.Lookup(1231826523));
                }
                currentlyFilling = -1;
            }
            else
            {
                currentlyFilling = ix;
            }
        } while (count > 0);
    }

    /// <summary>
    /// Runs a separate deflater over no input with Finish to emit the closing bytes of the stream.
    /// It accepts return codes 0 and 1, and only then reads the combined CRC.
    /// </summary>
    private void WriteFinalBlock()
    {
        byte[] buffer = new byte[128];
        Deflater deflater = new Deflater();
        deflater.InitializeDeflate(compressLevel, false);
        deflater.inputBuffer = null;
        deflater.inputOffset = 0;
        deflater.inputAvailable = 0;
        deflater.outputBuffer = buffer;
        deflater.outputOffset = 0;
        deflater.outputAvailable = buffer.Length;
        int rc = deflater.DeflateChunk(CompressionDictionary.Finish);
        if (rc != 1 && rc != 0)
        {
            throw new Exception(StringTable.Lookup(1231844668) + deflater.statusText);
        }
        if (buffer.Length - deflater.outputAvailable > 0)
        {
            output.Write(buffer, 0, buffer.Length - deflater.outputAvailable);
        }
        deflater.EndDeflate();
        checksum = runningCrc.GetCrc32();
    }

    /// <summary>
    /// handlingFlush stops re-entry while blocks are being emitted. If nothing was ever written, a
    /// plain flush does nothing, but a final flush still builds the pool so that an empty stream
    /// gets its closing block. A partly filled buffer is compressed on the calling thread.
    /// </summary>
    private void FlushOutput(bool lastInput)
    {
        if (isClosed)
        {
            throw new InvalidOperationException();
        }
        if (handlingFlush)
        {
            return;
        }
        if (!firstWriteDone)
        {
            if (!lastInput)
            {
                return;
            }
            InitializePools();
            firstWriteDone = true;
        }
        if (currentlyFilling >= 0)
        {
            DeflateContext context = pool[currentlyFilling];
            CompressWorker(context);
            currentlyFilling = -1;
        }
        if (lastInput)
        {
            EmitPendingBuffers(true, false);
            WriteFinalBlock();
            return;
        }
        EmitPendingBuffers(false, false);
    }

    public override void Flush()
    {
        if (pendingException != null)
        {
            handlingException = true;
            Exception pending = pendingException;
            pendingException = null;
            throw pending;
        }
        if (handlingException)
        {
            return;
        }
        FlushOutput(false);
    }

    public override void Close()
    {
        CloseOutput();
    }

    private void CloseOutput()
    {
        if (pendingException != null)
        {
            handlingException = true;
            Exception pending = pendingException;
            pendingException = null;
            throw pending;
        }
        if (handlingException)
        {
            return;
        }
        if (isClosed)
        {
            return;
        }
        // The final block is written before the output is disposed, and isClosed makes repeated
        // calls return early.
        FlushOutput(true);
        if (!leaveOpen)
        {
            output.Dispose();
        }
        isClosed = true;
    }

    public void ReleaseWorkers()
    {
        Dispose(true);
        pool = null;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        CloseOutput();
    }

    /// <summary>
    /// Does nothing if no data was ever written. Otherwise it clears the queues, returns every
    /// buffer to the free queue by the index held in chunkSize, and restarts the sequence numbers
    /// and CRC for the new output stream.
    /// </summary>
    public void Reset(Stream stream)
    {
        if (!firstWriteDone)
        {
            return;
        }
        toWrite.Clear();
        toFill.Clear();
        foreach (DeflateContext context in pool)
        {
            toFill.Enqueue(context.chunkSize);
            context.unusedCount = -1;
        }
        firstWriteDone = false;
        totalBytesProcessed = 0L;
        runningCrc = new Crc32Calculator();
        isClosed = false;
        currentlyFilling = -1;
        lastFilled = -1;
        lastWritten = -1;
        latestCompressed = -1;
        output = stream;
    }

    /// <summary>
    /// Writes completed blocks in sequence order. Each queue attempt waits 200 ms when draining
    /// everything, without limit when the caller has no free buffer, and not at all otherwise.
    /// </summary>
    private void EmitPendingBuffers(bool doAll, bool mustWait)
    {
        if (handlingFlush)
        {
            return;
        }
        handlingFlush = true;
        if ((doAll && latestCompressed != lastFilled) || mustWait)
        {
            compressedBlobReady.WaitOne();
        }
        // With doAll, the pass repeats until the last written, compressed and filled sequence
        // numbers match.
        do
        {
            int firstSkip = -1;
            int millisecondsToWait = doAll ? 200 : (mustWait ? -1 : 0);
            int nextToWrite;
            do
            {
                if (Monitor.TryEnter(toWrite, millisecondsToWait))
                {
                    nextToWrite = -1;
                    try
                    {
                        if (toWrite.Count > 0)
                        {
                            nextToWrite = toWrite.Dequeue();
                        }
                    }
                    finally
                    {
                        Monitor.Exit(toWrite);
                    }
                    if (nextToWrite >= 0)
                    {
                        DeflateContext context = pool[nextToWrite];
                        // An out-of-order block goes back to the queue. Meeting the same skipped
                        // block again means a full pass without progress, so the writer waits for
                        // the next worker signal. For example, with toWrite holding 1 then 0 and
                        // lastWritten at -1, block 1 is requeued, then 0 is written, then 1.
                        if (context.unusedCount != lastWritten + 1)
                        {
                            lock (toWrite)
                            {
                                toWrite.Enqueue(nextToWrite);
                            }
                            if (firstSkip == nextToWrite)
                            {
                                compressedBlobReady.WaitOne();
                                firstSkip = -1;
                            }
                            else if (firstSkip == -1)
                            {
                                firstSkip = nextToWrite;
                            }
                        }
                        else
                        {
                            firstSkip = -1;
                            output.Write(context.outputBuffer, 0, context.index);
                            // bufferOffset holds the CRC of the block's uncompressed bytes;
                            // combining it here with the block length keeps the stream CRC in
                            // write order.
                            runningCrc.CombineCrc(context.bufferOffset, context.count);
                            totalBytesProcessed += context.count;
                            context.count = 0;
                            lastWritten = context.unusedCount;
                            toFill.Enqueue(context.chunkSize);
                            // After one block has been written, further tries stop waiting, so a
                            // caller that needed a free buffer is released.
                            if (millisecondsToWait == -1)
                            {
                                millisecondsToWait = 0;
                            }
                        }
                    }
                }
                else
                {
                    nextToWrite = -1;
                }
            } while (nextToWrite >= 0);
        } while (doAll && (lastWritten != latestCompressed || lastWritten != lastFilled));
        handlingFlush = false;
    }

    /// <summary>
    /// Runs on a thread-pool thread, or inline from FlushOutput. The CRC is taken over the input
    /// before deflating, and latestCompressed only ever rises, under its lock. The block is queued
    /// before the event is set so that a woken writer can find it. Only the first exception is
    /// kept.
    /// </summary>
    private void CompressWorker(object state)
    {
        DeflateContext context = (DeflateContext)state;
        try
        {
            Crc32Calculator crc = new Crc32Calculator();
            crc.UpdateBlock(context.inputBuffer, 0, context.count);
            DeflateOne(context);
            context.bufferOffset = crc.GetCrc32();
            lock (latestLock)
            {
                if (context.unusedCount > latestCompressed)
                {
                    latestCompressed = context.unusedCount;
                }
            }
            lock (toWrite)
            {
                toWrite.Enqueue(context.chunkSize);
            }
            compressedBlobReady.Set();
        }
        catch (Exception ex)
        {
            lock (exceptionLock)
            {
                if (pendingException == null)
                {
                    pendingException = ex;
                }
            }
        }
    }

    /// <summary>
    /// Deflates the whole input, repeating while input remains or the output buffer came back full,
    /// then makes one Sync call. index takes totalOut, the byte count that is later written from
    /// outputBuffer.
    /// </summary>
    private bool DeflateOne(DeflateContext context)
    {
        Deflater deflater = context.deflater;
        deflater.FlushDeflate();
        deflater.inputOffset = 0;
        deflater.inputAvailable = context.count;
        deflater.outputOffset = 0;
        deflater.outputAvailable = context.outputBuffer.Length;
        do
        {
            deflater.DeflateChunk(CompressionDictionary.None);
        } while (deflater.inputAvailable > 0 || deflater.outputAvailable == 0);
        deflater.DeflateChunk(CompressionDictionary.Sync);
        context.index = (int)deflater.totalOut;
        return true;
    }

    public override bool CanSeek
    {
        get { return false; }
    }

    public override bool CanRead
    {
        get { return false; }
    }

    public override bool CanWrite
    {
        get { return output.CanWrite; }
    }

    public override long Length
    {
        get { throw new NotSupportedException(); }
    }

    public override long Position
    {
        get { return output.Position; }
        set { throw new NotSupportedException(); }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        throw new NotSupportedException();
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
        throw new NotSupportedException();
    }
}
