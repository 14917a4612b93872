/*
 * Wraps another stream as a non-seekable Stream that compresses or decompresses through a
 * CompressionCore built with Deflate codec flags. Read, Write and Flush pass straight to the
 * engine, and the getter and setter pairs expose its dictionary, buffer size, flush mode and byte
 * counters. After Dispose, the setters, Read, Write, Flush, CanRead and CanWrite throw
 * ObjectDisposedException. Static helpers compress or decompress a whole string or byte array in
 * one call, with a MemoryStream as the base stream and best-compression options when compressing.
 */
using System;
using System.IO;

internal sealed class CompressionStream2 : Stream
{
    /// <summary>
    /// Smallest size SetBufferSize accepts: 512 is rejected with an EngineException, while 1024 or
    /// more is stored on the engine.
    /// </summary>
    private const int MinimumBufferSize = 1024;

    /// <summary>
    /// Does all the coding work; most members of this stream only check the disposed flag and
    /// forward to it.
    /// </summary>
    internal CompressionCore Engine;
    /// <summary>
    /// Holds the stream given to the constructor; the engine gets the same stream, and CanRead and
    /// CanWrite ask the engine's InnerStream rather than this field.
    /// </summary>
    internal Stream BaseStream;
    /// <summary>
    /// Set by the first Dispose and never cleared.
    /// </summary>
    private bool disposed;

    /// <summary>
    /// The three shorter constructors fill in DeflateOptions.Default, leaveOpen false, or both, and
    /// chain to the full constructor.
    /// </summary>
    public CompressionStream2(Stream stream, StreamDirection direction)
        : this(stream, direction, DeflateOptions.Default, false)
    {
    }

    public CompressionStream2(Stream stream, StreamDirection direction, DeflateOptions options)
        : this(stream, direction, options, false)
    {
    }

    public CompressionStream2(Stream stream, StreamDirection direction, bool leaveOpen)
        : this(stream, direction, DeflateOptions.Default, leaveOpen)
    {
    }

    public CompressionStream2(Stream stream, StreamDirection direction, DeflateOptions options, bool leaveOpen)
    {
        BaseStream = stream;
        // leaveOpen is handed to the engine along with direction and options; this stream keeps no
        // copy of it.
        Engine = new CompressionCore(stream, direction, options, CodecFlags.Deflate, leaveOpen);
    }

    public CompressionDictionary GetDictionary()
    {
        return Engine.Dictionary;
    }

    public void SetDictionary(CompressionDictionary dictionary)
    {
        if (disposed)
        {
            throw new ObjectDisposedException(StringTable.Lookup(1231845742));
        }
        Engine.Dictionary = dictionary;
    }

    public int GetBufferSize()
    {
        return Engine.BufferSize;
    }

    public void SetBufferSize(int size)
    {
        if (disposed)
        {
            throw new ObjectDisposedException(StringTable.Lookup(1231845742));
        }
        // Once the engine has a working buffer the size is fixed, so a change after that throws
        // instead of resizing.
        if (Engine.WorkingBuffer != null)
        {
            throw new EngineException(StringTable.Lookup(1231845722));
        }
        if (size < MinimumBufferSize)
        {
            // The message is formatted with the rejected size and the minimum, for example 512 and
            // 1024.
            throw new EngineException(string.Format(StringTable.Lookup(1231845795), size, MinimumBufferSize));
        }
        Engine.BufferSize = size;
    }

    public Cursor2 GetFlushMode()
    {
        return Engine.FlushMode;
    }

    public void SetFlushMode(Cursor2 flushMode)
    {
        if (disposed)
        {
            throw new ObjectDisposedException(StringTable.Lookup(1231845742));
        }
        Engine.FlushMode = flushMode;
    }

    public long GetTotalBytesIn()
    {
        return Engine.Codec.TotalBytesIn;
    }

    public long GetTotalBytesOut()
    {
        return Engine.Codec.TotalBytesOut;
    }

    /// <summary>
    /// Disposes the engine only on the first call and only when disposing is true; base.Dispose
    /// runs in finally even if the engine throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        try
        {
            if (!disposed)
            {
                if (disposing && Engine != null)
                {
                    Engine.Dispose();
                }
                disposed = true;
            }
        }
        finally
        {
            base.Dispose(disposing);
        }
    }

    public override bool CanRead
    {
        get
        {
            if (disposed)
            {
                throw new ObjectDisposedException(StringTable.Lookup(1231845742));
            }
            return Engine.InnerStream.CanRead;
        }
    }

    /// <summary>
    /// Seeking is never supported: Length, the Position setter, Seek and SetLength all throw
    /// NotSupportedException.
    /// </summary>
    public override bool CanSeek
    {
        get { return false; }
    }

    public override bool CanWrite
    {
        get
        {
            if (disposed)
            {
                throw new ObjectDisposedException(StringTable.Lookup(1231845742));
            }
            return Engine.InnerStream.CanWrite;
        }
    }

    public override void Flush()
    {
        if (disposed)
        {
            throw new ObjectDisposedException(StringTable.Lookup(1231845742));
        }
        Engine.Flush();
    }

    public override long Length
    {
        get { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Reports an engine byte count rather than a seek offset: TotalBytesOut in Writer mode,
    /// TotalBytesIn in Reader mode, and 0 in any other mode.
    /// </summary>
    public override long Position
    {
        get
        {
            if (Engine.Mode == CompressionCore.CounterSelect.Writer)
            {
                return Engine.Codec.TotalBytesOut;
            }
            if (Engine.Mode == CompressionCore.CounterSelect.Reader)
            {
                return Engine.Codec.TotalBytesIn;
            }
            return 0L;
        }
        set { throw new NotSupportedException(); }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (disposed)
        {
            throw new ObjectDisposedException(StringTable.Lookup(1231845742));
        }
        return Engine.Read(buffer, offset, count);
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
        throw new NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (disposed)
        {
            throw new ObjectDisposedException(StringTable.Lookup(1231845742));
        }
        Engine.Write(buffer, offset, count);
    }

    /// <summary>
    /// The compressor writes into the MemoryStream, and ToArray is read only after
    /// CompressionCore.CompressString returns, so the array holds what the helper wrote by then.
    /// </summary>
    public static byte[] CompressString(string text)
    {
        using (MemoryStream output = new MemoryStream())
        {
            Stream compressor = new CompressionStream2(output, StreamDirection.Compress, DeflateOptions.BestCompression);
            CompressionCore.CompressString(text, compressor);
            return output.ToArray();
        }
    }

    public static byte[] CompressBytes(byte[] data)
    {
        using (MemoryStream output = new MemoryStream())
        {
            Stream compressor = new CompressionStream2(output, StreamDirection.Compress, DeflateOptions.BestCompression);
            CompressionCore.CompressBuffer(data, compressor);
            return output.ToArray();
        }
    }

    /// <summary>
    /// The MemoryStream wraps data and feeds the decompressor, and the helper also receives data
    /// itself.
    /// </summary>
    public static string DecompressToString(byte[] data)
    {
        using (MemoryStream input = new MemoryStream(data))
        {
            Stream decompressor = new CompressionStream2(input, StreamDirection.Decompress);
            return CompressionCore.UncompressString(data, decompressor);
        }
    }

    public static byte[] DecompressBytes(byte[] data)
    {
        using (MemoryStream input = new MemoryStream(data))
        {
            Stream decompressor = new CompressionStream2(input, StreamDirection.Decompress);
            return CompressionCore.UncompressBuffer(data, decompressor);
        }
    }
}
