/*
 * Wraps a base stream as a non-seekable Stream whose compression or decompression is done by a
 * CompressionCore set up for gzip. On the first Write of a compressing stream, the header is built
 * from the file name, comment and modification time set beforehand and written straight to the
 * base stream. Its length is kept so that Position can include it. On the first Read, the name and
 * comment the core holds are copied in through the same setters. Dispose hands off to the core
 * before capturing its CRC-32, and the static helpers run whole strings or buffers through a new
 * instance.
 */
using System;
using System.IO;
using System.Text;

/// <summary>
/// Implements a stream that reads and writes GZIP data streams.
/// </summary>
/// <remarks>
/// <para>
/// The stream is a Decorator on a base stream.  The compression
/// or decompression is done via the GZIP format.
/// </para>
/// </remarks>
internal sealed class GzipWriteStream : System.IO.Stream
{
    /// <summary>
    /// Written into the header's four-byte time field; if it is still null at the first write, it
    /// is set to the current local time.
    /// </summary>
    public System.Nullable<DateTime> modificationTime;

    /// <summary>
    /// Length of the header that EmitHeader wrote, which Position adds in write mode.
    /// </summary>
    int headerByteCount;
    internal CompressionCore core;
    private bool disposed;
    /// <summary>
    /// Ensures Read copies the header name and comment from the core only once.
    /// </summary>
    private bool firstReadDone;

    private string fileName;

    private string comment;

    /// <summary>
    /// Stays zero until Dispose copies the core's CRC-32.
    /// </summary>
    private int crc32;

    /// <summary>
    /// These overloads default to DeflateOptions.Default and to closing the base stream on dispose.
    /// </summary>
    public GzipWriteStream(System.IO.Stream _stream_, StreamDirection direction) : this(_stream_, direction, DeflateOptions.Default, false)
    {
    }

    public GzipWriteStream(System.IO.Stream _stream_, StreamDirection direction, DeflateOptions levelOfCompression) : this(_stream_, direction, levelOfCompression, false)
    {
    }

    public GzipWriteStream(System.IO.Stream _stream_, StreamDirection direction, bool _leaveStreamOpen_) : this(_stream_, direction, DeflateOptions.Default, _leaveStreamOpen_)
    {
    }

    public GzipWriteStream(System.IO.Stream _stream_, StreamDirection direction, DeflateOptions levelOfCompression, bool _leaveStreamOpen_)
    {
        core = new CompressionCore(_stream_, direction, levelOfCompression, CodecFlags.Gzip, _leaveStreamOpen_);
    }

    internal static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    internal static readonly Encoding headerEncoding = Encoding.GetEncoding(StringTable.Lookup(1231845868));

    public string GetComment()
    {
        return comment;
    }

    public void SetComment(string value)
    {
        if (disposed) throw new ObjectDisposedException(StringTable.Lookup(1231845853));
        comment = value;
    }

    public string GetFileName()
    {
        return fileName;
    }

    /// <summary>
    /// The name only takes effect if it is set before the first write, when the header is built. A
    /// name containing the first looked-up marker has '/' replaced by '\\'. A name ending in the
    /// second marker throws, and one containing it elsewhere is cut to its last path component by
    /// Path.GetFileName.
    /// </summary>
    public void SetFileName(string value)
    {
        if (disposed) throw new ObjectDisposedException(StringTable.Lookup(1231845853));
        fileName = value;
        if (fileName == null) return;
        if (fileName.IndexOf(StringTable.Lookup(1231825145)) != -1)
        {
            fileName = fileName.Replace('/', '\\');
        }
        if (fileName.EndsWith(StringTable.Lookup(1231825121)))
            throw new Exception(StringTable.Lookup(1231845834));

        if (fileName.IndexOf(StringTable.Lookup(1231825121)) != -1)
        {
            // we could unintentionally generate an absolute path here, 
            // if we're not careful...
            fileName = System.IO.Path.GetFileName(fileName);
        }
    }

    /// <summary>
    /// Meaningful only after Dispose, since that is where crc32 is assigned.
    /// </summary>
    public int GetChecksum()
    {
        return crc32;
    }

    public CompressionDictionary GetFlushMode()
    {
        return core.flushMode;
    }

    public void SetFlushMode(CompressionDictionary value)
    {
        if (disposed) throw new ObjectDisposedException(StringTable.Lookup(1231845853));
        core.flushMode = value;
    }

    public int GetBufferSize()
    {
        return core.bufferSize;
    }

    /// <summary>
    /// Accepted only before the core allocates its working buffer and only for sizes of at least
    /// 1024 bytes; either failure throws EngineException.
    /// </summary>
    public void SetBufferSize(int value)
    {
        if (disposed) throw new ObjectDisposedException(StringTable.Lookup(1231845853));
        if (core.workingBuffer != null)
            throw new EngineException(StringTable.Lookup(1231845722));
        if (value < 1024)
            throw new EngineException(string.Format(StringTable.Lookup(1231845795), value, 1024));
        core.bufferSize = value;
    }

    public long GetBytesIn()
    {
        return core.codec.TotalBytesIn;
    }

    public long GetBytesOut()
    {
        return core.codec.TotalBytesOut;
    }


    protected override void Dispose(bool disposing)
    {
        try
        {
            if (!disposed)
            {
                if (disposing && (core != null))
                {
                    core.Dispose();
                    // Read after core.Dispose. crc32 stays zero if disposing is false, if core is
                    // null or if the stream was already disposed.
                    crc32 = core.GetCrc32();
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
            if (disposed) throw new ObjectDisposedException(StringTable.Lookup(1231845853));
            return core.baseStream.CanRead;
        }
    }


    public override bool CanSeek
    {
        get { return false; }
    }


    public override bool CanWrite
    {
        get
        {
            if (disposed) throw new ObjectDisposedException(StringTable.Lookup(1231845853));
            return core.baseStream.CanWrite;
        }
    }


    public override void Flush()
    {
        if (disposed) throw new ObjectDisposedException(StringTable.Lookup(1231845853));
        core.Flush();
    }


    public override long Length
    {
        get { throw new NotSupportedException(); }
    }


    /// <summary>
    /// In write mode, Position is the compressed bytes produced plus the header length. In read
    /// mode, it is the compressed bytes consumed plus the header length the core counted. Before
    /// either mode is chosen it is 0.
    /// </summary>
    public override long Position
    {
        get
        {
            if (core.streamMode == CompressionCore.CounterSelect.Writer)
                return core.codec.TotalBytesOut + headerByteCount;
            if (core.streamMode == CompressionCore.CounterSelect.Reader)
                return core.codec.TotalBytesIn + core.gzipHeaderByteCount;
            return 0;
        }

        set { throw new NotSupportedException(); }
    }

    public override int Read(byte[] _buffer_, int offset, int count)
    {
        if (disposed) throw new ObjectDisposedException(StringTable.Lookup(1231845853));
        int bytesRead = core.Read(_buffer_, offset, count);

        // Name and comment go through SetFileName and SetComment, so the same rules apply to
        // values taken from the data, and a name ending in the second marker makes this Read
        // throw.
        if (!firstReadDone)
        {
            firstReadDone = true;
            SetFileName(core.gzipFileName);
            SetComment(core.gzipComment);
        }

        return bytesRead;
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
        throw new NotSupportedException();
    }


    public override void SetLength(long value)
    {
        throw new NotSupportedException();
    }


    /// <summary>
    /// Before the first write the core's mode is undefined: a compressing stream writes its header
    /// first, and a decompressing one throws InvalidOperationException.
    /// </summary>
    public override void Write(byte[] _buffer_, int offset, int count)
    {
        if (disposed) throw new ObjectDisposedException(StringTable.Lookup(1231845853));
        if (core.streamMode == CompressionCore.CounterSelect.Undefined)
        {
            if (core.IsCompressing())
                headerByteCount = EmitHeader();
            else
                throw new InvalidOperationException();
        }

        core.Write(_buffer_, offset, count);

    }

    /// <summary>
    /// Builds the 10-byte fixed gzip header, followed by an optional zero-terminated file name and
    /// then comment, in that order. Example: a name that encodes to 5 bytes and no comment give 10
    /// + 6 = 16 bytes and flag byte 0x08.
    /// </summary>
    private int EmitHeader()
    {
        var commentBytes = (GetComment() == null) ? null : headerEncoding.GetBytes(GetComment());
        var fileNameBytes = (GetFileName() == null) ? null : headerEncoding.GetBytes(GetFileName());

        int cbComment = (GetComment() == null) ? 0 : commentBytes.Length + 1;
        int cbFileName = (GetFileName() == null) ? 0 : fileNameBytes.Length + 1;

        byte[] header = new byte[10 + cbComment + cbFileName];
        int cmf_cinfo = 0;
        // gzip magic number
        header[cmf_cinfo++] = 0x1F;
        header[cmf_cinfo++] = 0x8B;
        // compression method: deflate
        header[cmf_cinfo++] = 8;

        // Flags start at zero, so the XORs set bit 0x10 for a comment and bit 0x08 for a file
        // name.
        byte flg = 0;
        if (GetComment() != null) flg ^= 0x10;
        if (GetFileName() != null) flg ^= 0x8;
        header[cmf_cinfo++] = flg;

        // timestamp:
        if (!modificationTime.HasValue)
            modificationTime = DateTime.Now;

        // Seconds between the two clock values, cut to 32 bits. The subtraction ignores
        // DateTimeKind, so a local time is not converted to UTC. BitConverter uses the machine's
        // byte order, which matches gzip's little-endian field on little-endian hosts.
        Array.Copy(BitConverter.GetBytes((Int32)(modificationTime.Value - UnixEpoch).TotalSeconds), 0, header, cmf_cinfo, 4);
        cmf_cinfo += 4;

        header[cmf_cinfo++] = 0; // xfl
        // 255 is the gzip code for an unknown operating system.
        header[cmf_cinfo++] = 255; // OS


        // actual filename
        if (cbFileName != 0)
        {
            Array.Copy(fileNameBytes, 0, header, cmf_cinfo, cbFileName - 1);
            cmf_cinfo += cbFileName - 1;
            header[cmf_cinfo++] = 0; // terminate
        }

        // actual comment
        if (cbComment != 0)
        {
            Array.Copy(commentBytes, 0, header, cmf_cinfo, cbComment - 1);
            cmf_cinfo += cbComment - 1;
            header[cmf_cinfo++] = 0; // terminate
        }

        // The header bypasses the core and goes straight to the base stream, ahead of any
        // compressed data.
        core.baseStream.Write(header, 0, header.Length);
        return header.Length; // bytes written
    }


    /// <summary>
    ///   Compress a string into a byte array using GZIP.
    /// </summary>
    ///
    /// <param name="text">
    ///   A string to compress.
    /// </param>
    ///
    /// <returns>The string in compressed form</returns>
    public static byte[] CompressText(string text)
    {
        // ToArray still returns the contents if the compressor has closed output, because
        // MemoryStream.ToArray works on a closed stream.
        using (var output = new MemoryStream())
        {
            System.IO.Stream compressor =
                new GzipWriteStream(output, StreamDirection.Compress, DeflateOptions.BestCompression);

            CompressionCore.CompressString(text, compressor);
            return output.ToArray();
        }
    }



    /// <summary>
    ///   Uncompress a byte array into a single string.
    /// </summary>
    ///
    /// <param name="compressed">
    ///   A compressed string.
    /// </param>
    ///
    /// <returns>The decompressed string.</returns>
    public static string DecompressText(byte[] compressed)
    {
        using (var input = new MemoryStream(compressed))
        {
            System.IO.Stream decompressor =
                new GzipWriteStream(input, StreamDirection.Decompress);

            // Both the raw bytes and a decompressor over them are passed to CompressionCore.
            return CompressionCore.UncompressString(compressed, decompressor);
        }
    }



    /// <summary>
    ///   Compress a byte array into a new byte array using GZIP.
    /// </summary>
    ///
    /// <param name="buffer">
    ///   A buffer to compress.
    /// </param>
    ///
    /// <returns>The data in compressed form</returns>
    public static byte[] CompressBytes(byte[] buffer)
    {
        using (var output = new MemoryStream())
        {
            System.IO.Stream compressor =
                new GzipWriteStream(output, StreamDirection.Compress, DeflateOptions.BestCompression);

            CompressionCore.CompressBuffer(buffer, compressor);
            return output.ToArray();
        }
    }



    /// <summary>
    ///   Uncompress a byte array into a byte array.
    /// </summary>
    ///
    /// <param name="compressed">
    ///   A compressed buffer.
    /// </param>
    ///
    /// <returns>The data in uncompressed form</returns>
    public static byte[] DecompressBytes(byte[] compressed)
    {
        using (var input = new MemoryStream(compressed))
        {
            System.IO.Stream decompressor =
                new GzipWriteStream(input, StreamDirection.Decompress);
            return CompressionCore.UncompressBuffer(compressed, decompressor);
        }
    }
}
