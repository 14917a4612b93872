/*
 * Holds the buffers, offsets and running totals of one streaming compression or decompression, and
 * passes the work to either a DeflateEngine or a ZlibInflater, never both, because each
 * initializer throws if the other side is already set up. A caller fills the input and output
 * buffer fields, calls an Initialize method, calls DeflateChunk or InflateChunk repeatedly, and
 * then calls the matching End method. The engine pulls input through CopyInputTo and pushes
 * results through CopyPendingOutput, and both advance these shared offsets, counters and totals.
 */
using System;
using System.Runtime.InteropServices;

[Guid("ebc25cf6-9120-4283-b972-0e5520d0000D")]
[ComVisible(true)]
[ClassInterface(ClassInterfaceType.AutoDispatch)]
internal sealed class Deflater
{
    public byte[] inputBuffer;

    public int inputOffset;

    public int inputAvailable;

    public long totalIn;

    public byte[] outputBuffer;

    public int outputOffset;

    public int outputAvailable;

    public long totalOut;

    public string statusText;

    internal DeflateEngine engine;

    internal ZlibInflater inflater;

    internal uint checksum;

    public Cursor2 hints;

    public DeflateOptions level = DeflateOptions.Default;

    /// <summary>
    /// Kept between calls, so an overload without a bits argument reuses the last value stored
    /// here, which starts at 15.
    /// </summary>
    public int windowBits = 15;

    public Deflater()
    {
    }

    /// <summary>
    /// Runs the matching initializer and turns any non-zero status into an EngineException, so the
    /// constructed object is ready to use; any other direction throws.
    /// </summary>
    public Deflater(StreamDirection direction)
    {
        if (direction == StreamDirection.Compress)
        {
            if (InitializeDeflate() != 0)
            {
                throw new EngineException(StringTable.Lookup(1231843367));
            }
        }
        else if (direction == StreamDirection.Decompress)
        {
            if (InitializeInflate() != 0)
            {
                throw new EngineException(StringTable.Lookup(1231843328));
            }
        }
        else
        {
            throw new EngineException(StringTable.Lookup(1231843437));
        }
    }

    /// <summary>
    /// The unsigned checksum is reinterpreted as int, so values from 0x80000000 upward come out
    /// negative; for example, 0x80000000 becomes -2147483648.
    /// </summary>
    public int GetChecksum()
    {
        return (int)checksum;
    }

    public int InitializeInflate()
    {
        return InitializeInflate(windowBits);
    }

    public int InitializeInflate(bool expectHeader)
    {
        return InitializeInflate(windowBits, expectHeader);
    }

    public int InitializeInflate(int bits)
    {
        windowBits = bits;
        return InitializeInflate(bits, expectHeader: true);
    }

    public int InitializeInflate(int bits, bool expectHeader)
    {
        windowBits = bits;
        if (engine != null)
        {
            throw new EngineException(StringTable.Lookup(1231843405));
        }
        inflater = new ZlibInflater(expectHeader);
        return inflater.Initialize(this, bits);
    }

    public int InflateChunk(CompressionDictionary flush)
    {
        if (inflater == null)
        {
            throw new EngineException(StringTable.Lookup(1231843583));
        }
        return inflater.Decompress(flush);
    }

    /// <summary>
    /// Clears inflater after release so that either initializer can run next; a second call throws.
    /// </summary>
    public int EndInflate()
    {
        if (inflater == null)
        {
            throw new EngineException(StringTable.Lookup(1231843583));
        }
        int result = inflater.Release();
        inflater = null;
        return result;
    }

    public int GetInflateRemaining()
    {
        if (inflater == null)
        {
            throw new EngineException(StringTable.Lookup(1231843583));
        }
        return inflater.SyncFlush();
    }

    public int InitializeDeflate()
    {
        return StartDeflate(wantHeader: true);
    }

    public int InitializeDeflate(DeflateOptions compressionLevel)
    {
        level = compressionLevel;
        return StartDeflate(wantHeader: true);
    }

    public int InitializeDeflate(DeflateOptions compressionLevel, bool wantHeader)
    {
        level = compressionLevel;
        return StartDeflate(wantHeader);
    }

    public int InitializeDeflate(DeflateOptions compressionLevel, int bits)
    {
        level = compressionLevel;
        windowBits = bits;
        return StartDeflate(wantHeader: true);
    }

    public int InitializeDeflate(DeflateOptions compressionLevel, int bits, bool wantHeader)
    {
        level = compressionLevel;
        windowBits = bits;
        return StartDeflate(wantHeader);
    }

    /// <summary>
    /// Shared by all deflate initializers: it creates a fresh engine, configures it with
    /// wantHeader, starts it with the stored level, windowBits and hints, and returns its status.
    /// </summary>
    private int StartDeflate(bool wantHeader)
    {
        if (inflater != null)
        {
            throw new EngineException(StringTable.Lookup(1231843543));
        }
        engine = new DeflateEngine();
        engine.fzl(wantHeader);
        return engine.fzm(this, level, windowBits, hints);
    }

    public int DeflateChunk(CompressionDictionary flush)
    {
        if (engine == null)
        {
            throw new EngineException(StringTable.Lookup(1231843609));
        }
        return engine.fzs(flush);
    }

    /// <summary>
    /// Unlike EndInflate, this makes no engine call; it drops the engine and reports 0.
    /// </summary>
    public int EndDeflate()
    {
        if (engine == null)
        {
            throw new EngineException(StringTable.Lookup(1231843609));
        }
        engine = null;
        return 0;
    }

    public void FlushDeflate()
    {
        if (engine == null)
        {
            throw new EngineException(StringTable.Lookup(1231843609));
        }
        engine.fzn();
    }

    public int FlushWith(DeflateOptions compressionLevel, Cursor2 strategy)
    {
        if (engine == null)
        {
            throw new EngineException(StringTable.Lookup(1231843609));
        }
        return engine.fzq(compressionLevel, strategy);
    }

    /// <summary>
    /// Routes to whichever side is active and throws when neither is initialized.
    /// </summary>
    public int SetDictionary(byte[] dictionary)
    {
        if (inflater != null)
        {
            return inflater.SetDictionary(dictionary);
        }
        if (engine != null)
        {
            return engine.fzr(dictionary);
        }
        throw new EngineException(StringTable.Lookup(1231843697));
    }

    /// <summary>
    /// Moves as many pending bytes as fit: engine.fwk holds them from index engine.fwl, with
    /// engine.fwm left. For example, fwm 10 and outputAvailable 4 copies 4 bytes, leaving fwm at 6
    /// and fwl advanced by 4.
    /// </summary>
    internal void CopyPendingOutput()
    {
        int length = engine.fwm;
        if (length > outputAvailable)
        {
            length = outputAvailable;
        }
        if (length == 0)
        {
            return;
        }
        // Checked up front so that bad offsets raise an EngineException carrying the sizes instead
        // of an Array.Copy error.
        if (engine.fwk.Length <= engine.fwl || outputBuffer.Length <= outputOffset || engine.fwk.Length < engine.fwl + length || outputBuffer.Length < outputOffset + length)
        {
            throw new EngineException(string.Format(StringTable.Lookup(1231843676), engine.fwk.Length, engine.fwm));
        }
        Array.Copy(engine.fwk, engine.fwl, outputBuffer, outputOffset, length);
        outputOffset += length;
        engine.fwl += length;
        totalOut += length;
        outputAvailable -= length;
        engine.fwm -= length;
        // Once everything is drained, the read position returns to the start of engine.fwk.
        if (engine.fwm == 0)
        {
            engine.fwl = 0;
        }
    }

    /// <summary>
    /// Copies at most size bytes into buffer at start and returns the count, or 0 when no input is
    /// left. It reads engine, so a compressor must be active.
    /// </summary>
    internal int CopyInputTo(byte[] buffer, int start, int size)
    {
        int length = inputAvailable;
        if (length > size)
        {
            length = size;
        }
        if (length == 0)
        {
            return 0;
        }
        inputAvailable -= length;
        // The checksum reads from inputOffset before that offset advances, so it covers exactly
        // the bytes being copied.
        if (engine.fzk())
        {
            checksum = Checksum.fln(checksum, inputBuffer, inputOffset, length);
        }
        Array.Copy(inputBuffer, inputOffset, buffer, start, length);
        inputOffset += length;
        totalIn += length;
        return length;
    }
}
