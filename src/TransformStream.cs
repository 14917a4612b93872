/*
 * Wraps a stream so that bytes pass through a transform in one direction only. In read mode, Read
 * pulls bytes from the inner stream and runs them through transform.gvc. In write mode, Write runs
 * the caller's bytes through transform.gvd and writes the result. The mode fixed at construction
 * decides which direction is allowed. Seeking, length and position throw, and Flush does nothing.
 * BlockTransform is a separate base whose block size is set when it is attached to an owner.
 */
using System;
using System.IO;

internal abstract class BlockTransform
{
    protected ahv owner;
    protected byte[] buffer;
    protected int blockSize;

    public abstract int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);

    public abstract int TransformFinalBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);

    protected BlockTransform(byte[] initialBuffer)
    {
        buffer = initialBuffer;
    }

    /// <summary>
    /// Must run before transforming. It takes the block size from the owner's nid and replaces the
    /// buffer with what ArgumentChecks.eua returns for the current buffer and that size.
    /// </summary>
    internal void Attach(ahv cipher)
    {
        owner = cipher;
        blockSize = cipher.nid();
        buffer = ArgumentChecks.eua(buffer, blockSize);
    }
}

internal sealed class TransformStream : Stream
{
    private rk transform;
    private Stream innerStream;
    private agt mode;

    public TransformStream(Stream stream, rk transform, agt mode)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231824616));
        }
        this.transform = transform;
        innerStream = stream;
        this.mode = mode;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (mode == agt.Write)
        {
            throw new NotSupportedException(StringTable.Lookup(1231824607));
        }
        if (buffer == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231824673));
        }
        // At most count bytes are read into a fresh array, and only the number actually read is
        // copied back. At end of stream read is 0 and nothing is copied.
        byte[] input = new byte[count];
        int read = innerStream.Read(input, 0, count);
        byte[] output = transform.gvc(input, read);
        for (int i = 0; i < read; i++)
        {
            buffer[offset + i] = output[i];
        }
        return read;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (mode == agt.Read)
        {
            throw new NotSupportedException(StringTable.Lookup(1231824660));
        }
        if (buffer == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231824743));
        }
        if (count == 0)
        {
            return;
        }
        byte[] input = null;
        // With offset 0 the caller's array is passed directly and gvd is given count. Otherwise
        // the requested bytes are copied out first; for example, offset 4 and count 3 copies
        // buffer[4] to buffer[6].
        if (offset != 0)
        {
            input = new byte[count];
            for (int i = 0; i < count; i++)
            {
                input[i] = buffer[offset + i];
            }
        }
        else
        {
            input = buffer;
        }
        byte[] output = transform.gvd(input, count);
        // The whole transformed array is written, so its length, not count, decides how many bytes
        // reach the inner stream.
        innerStream.Write(output, 0, output.Length);
    }

    public override bool CanRead
    {
        // CanRead and CanWrite follow the mode chosen at construction.
        get { return mode == agt.Read; }
    }

    public override bool CanSeek
    {
        get { return false; }
    }

    public override bool CanWrite
    {
        get { return mode == agt.Write; }
    }

    public override void Flush()
    {
    }

    public override long Length
    {
        get { throw new NotSupportedException(); }
    }

    public override long Position
    {
        get { throw new NotSupportedException(); }
        set { throw new NotSupportedException(); }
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
