/*
 * Read-only stream view that treats the inner stream's position at construction as zero. Position,
 * Length and Seek results are shifted by that offset, while reads go straight to the inner stream.
 */
using System;
using System.IO;

internal sealed class OffsetStream : Stream, IDisposable
{
    private long originalPosition;
    private Stream innerStream;

    public OffsetStream(Stream stream)
    {
        originalPosition = stream.Position;
        innerStream = stream;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        return innerStream.Read(buffer, offset, count);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        throw new NotSupportedException();
    }

    public override bool CanRead
    {
        get { return innerStream.CanRead; }
    }

    public override bool CanSeek
    {
        get { return innerStream.CanSeek; }
    }

    public override bool CanWrite
    {
        get { return false; }
    }

    public override void Flush()
    {
        innerStream.Flush();
    }

    public override long Length
    {
        // For example, if created at inner position 100 over 500 bytes, Length is 400 and Position
        // is 0; setting Position to 10 moves the inner stream to 110.
        get { return innerStream.Length - originalPosition; }
    }

    public override long Position
    {
        get { return innerStream.Position - originalPosition; }
        set { innerStream.Position = originalPosition + value; }
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        // originalPosition is added only for a Begin origin.
        if (origin == SeekOrigin.Begin)
            offset += originalPosition;
        // The inner result is shifted back, so Seek(0, Begin) returns 0.
        return innerStream.Seek(offset, origin) - originalPosition;
    }

    public override void SetLength(long value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Close and this explicit Dispose reach only base.Close; innerStream is not closed by this
    /// class.
    /// </summary>
    void IDisposable.Dispose()
    {
        Close();
    }

    public override void Close()
    {
        base.Close();
    }
}
