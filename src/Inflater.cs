/*
 * Decodes deflate blocks incrementally: bits come from the input buffer of the linked stream
 * object, decoded bytes go into a circular window, and Flush copies them to the stream's output
 * buffer. Inflate is a resumable state machine working on local copies of the bit buffer, input
 * position and window position; it saves them back whenever input or window space runs out, so the
 * next call resumes in the same mode. Compressed symbols are decoded by InflateCodes against this
 * object's saved fields, using tables from TreeBuilder.
 */
using System;

internal sealed class Inflater
{
    /// <summary>
    /// Decoder modes; Dry drains the window after the last block, and Bad holds after a data error
    /// so later calls keep returning -3.
    /// </summary>
    internal enum InflateState
    {
        Type,
        Lens,
        Stored,
        Table,
        BitTree,
        DistTree,
        Codes,
        Dry,
        Done,
        Bad
    }

    private InflateState mode;
    internal int storedLength;
    internal int dynamicHeader;
    internal int codeLengthIndex;
    /// <summary>
    /// Code lengths of the current dynamic block: first the 19 code-length-code lengths, then the
    /// literal/length and distance lengths; set to null after a data error.
    /// </summary>
    internal int[] codeLengths;
    internal int lastBlock;
    internal Deflater stream;
    /// <summary>
    /// Bits are consumed from the low end of bitBuffer, and bitCount says how many are valid.
    /// </summary>
    internal int bitCount;
    internal int bitBuffer;
    /// <summary>
    /// Decode table storage read as int triples; DistTree reads the bit count at +1 and the value
    /// at +2 of entry tableIndex[0] plus the looked-up bits.
    /// </summary>
    internal int[] workTable;
    /// <summary>
    /// Circular window: bytes from windowReadPos up to windowWritePos are decoded but not yet
    /// flushed, and one slot is kept free so equal positions mean empty.
    /// </summary>
    internal byte[] window;
    internal int windowSize;
    internal int windowReadPos;
    internal int windowWritePos;
    internal object checkHandle;
    internal uint checksum;
    internal int[] lengthBits = new int[1];
    internal int[] tableIndex = new int[1];
    internal InflateCodes inflateCodes = new InflateCodes();
    internal TreeBuilder treeBuilder = new TreeBuilder();
    internal Inflater(Deflater stream, object checkHandle, int windowSize)
    {
        this.stream = stream;
        workTable = new int[4320];
        window = new byte[windowSize];
        this.windowSize = windowSize;
        this.checkHandle = checkHandle;
        mode = InflateState.Type;
        Reset();
    }
    /// <summary>
    /// Order in which code-length-code lengths arrive in a dynamic header; each entry is the symbol
    /// that receives the next 3-bit value.
    /// </summary>
    internal static readonly int[] CodeLengthOrder = new int[] { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };
    /// <summary>
    /// Returns the old checksum and restarts at a block header with empty bit buffer and window;
    /// the new checksum is what Checksum.fln gives for no data, also stored on the stream.
    /// </summary>
    internal uint Reset()
    {
        uint previous = checksum;
        mode = InflateState.Type;
        bitCount = 0;
        bitBuffer = 0;
        windowReadPos = (windowWritePos = 0);
        if (checkHandle != null)
        {
            stream.checksum = (checksum = Checksum.fln(0u, null, 0, 0));
        }
        return previous;
    }
    /// <summary>
    /// Writes the Inflate locals back for the next call, Flush or InflateCodes; totalIn grows by
    /// the bytes consumed since stream.inputOffset was last stored.
    /// </summary>
    private void SaveState(int buffer, int bits, int available, int offset, int writePos)
    {
        bitBuffer = buffer;
        bitCount = bits;
        stream.inputAvailable = available;
        stream.totalIn += offset - stream.inputOffset;
        stream.inputOffset = offset;
        windowWritePos = writePos;
    }
    private int SaveAndFlush(int result, int buffer, int bits, int available, int offset, int writePos)
    {
        SaveState(buffer, bits, available, offset, writePos);
        return Flush(result);
    }
    /// <summary>
    /// Loads whole input bytes, lowest bits first, until count bits are held, returning false if
    /// input runs out first; consuming a byte sets result to 0. Example: bits 3 and count 14 loads
    /// two bytes, leaving 19.
    /// </summary>
    private bool NeedBits(int count, ref int buffer, ref int bits, ref int available, ref int offset, ref int result)
    {
        while (bits < count)
        {
            if (available == 0)
            {
                return false;
            }
            result = 0;
            available--;
            buffer |= ((stream.inputBuffer[offset++] & 255) << bits);
            bits += 8;
        }
        return true;
    }
    /// <summary>
    /// Decodes as far as input and window space allow and returns a result code; each exit goes
    /// through SaveAndFlush or Flush, so saved state matches the mode it stops in.
    /// </summary>
    internal int Inflate(int result)
    {
        int bits, buffer;
        int t;
        int writePos;
        int offset = stream.inputOffset;
        int available = stream.inputAvailable;
        buffer = bitBuffer;
        bits = bitCount;
        writePos = windowWritePos;
        // Space writable without wrapping: up to the reader minus one gap when writing behind it,
        // else to the window end. Example: size 32768, read 100, write 50 gives 49.
        int space = ((writePos < windowReadPos) ? (windowReadPos - writePos - 1) : (windowSize - writePos));
        while (true)
        {
            switch (mode)
            {
                case InflateState.Type:
                    {
                        if (!NeedBits(3, ref buffer, ref bits, ref available, ref offset, ref result))
                        {
                            return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                        }
                        // Bit 0 is the last-block flag and the next two bits the block type; low
                        // bits 101 mean last block, type 2, dynamic tables.
                        t = buffer & 7;
                        lastBlock = t & 1;
                        switch (t >> 1)
                        {
                            case 0:
                                buffer >>= 3;
                                bits -= 3;
                                // Stored data starts on a byte boundary, so the rest of the
                                // partial byte after the 3 header bits is dropped.
                                t = bits & 7;
                                buffer >>= t;
                                bits -= t;
                                mode = InflateState.Lens;
                                break;
                            case 1:
                                int[] fixedLengthBits = new int[1];
                                int[] fixedDistanceBits = new int[1];
                                int[][] fixedLengthTree = new int[1][];
                                int[][] fixedDistanceTree = new int[1][];
                                // Fixed tables come from TreeBuilder.hfm through the four
                                // one-element arrays and start at entry 0.
                                TreeBuilder.hfm(fixedLengthBits, fixedDistanceBits, fixedLengthTree, fixedDistanceTree, stream);
                                inflateCodes.Initialize(fixedLengthBits[0], fixedDistanceBits[0], fixedLengthTree[0], 0, fixedDistanceTree[0], 0);
                                buffer >>= 3;
                                bits -= 3;
                                mode = InflateState.Codes;
                                break;
                            case 2:
                                buffer >>= 3;
                                bits -= 3;
                                mode = InflateState.Table;
                                break;
                            case 3:
                                buffer >>= 3;
                                bits -= 3;
                                mode = InflateState.Bad;
                                stream.statusText = StringTable.Lookup(1231846164);
                                result = -3;
                                return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                        }
                        break;
                    }
                case InflateState.Lens:
                    {
                        if (!NeedBits(32, ref buffer, ref bits, ref available, ref offset, ref result))
                        {
                            return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                        }
                        // The 32 bits hold a 16-bit length and its one's complement; length 5 must
                        // be followed by 0xFFFA.
                        if ((~buffer >> 16 & 65535) != (buffer & 65535))
                        {
                            mode = InflateState.Bad;
                            stream.statusText = StringTable.Lookup(1231846157);
                            result = -3;
                            return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                        }
                        storedLength = buffer & 65535;
                        // The buffer was byte-aligned and filled to exactly 32 bits, so clearing
                        // it drops nothing unread.
                        buffer = bits = 0;
                        mode = ((storedLength != 0) ? InflateState.Stored : ((lastBlock != 0) ? InflateState.Dry : InflateState.Type));
                        break;
                    }
                case InflateState.Stored:
                    {
                        if (available == 0)
                        {
                            return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                        }
                        if (space == 0)
                        {
                            // When the writer has reached the window end and the reader has left
                            // 0, writing wraps to the start.
                            if (writePos == windowSize && windowReadPos != 0)
                            {
                                writePos = 0;
                                space = ((writePos < windowReadPos) ? (windowReadPos - writePos - 1) : (windowSize - writePos));
                            }
                            if (space == 0)
                            {
                                // Still full: flush to free window space, recompute and retry the
                                // wrap; if the output takes nothing, save and return.
                                windowWritePos = writePos;
                                result = Flush(result);
                                writePos = windowWritePos;
                                space = ((writePos < windowReadPos) ? (windowReadPos - writePos - 1) : (windowSize - writePos));
                                if (writePos == windowSize && windowReadPos != 0)
                                {
                                    writePos = 0;
                                    space = ((writePos < windowReadPos) ? (windowReadPos - writePos - 1) : (windowSize - writePos));
                                }
                                if (space == 0)
                                {
                                    return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                                }
                            }
                        }
                        result = 0;
                        // Copies the smallest of remaining length, available input and window
                        // space; 1000 left, 300 input and 500 space copies 300.
                        int copy = storedLength;
                        if (copy > available)
                        {
                            copy = available;
                        }
                        if (copy > space)
                        {
                            copy = space;
                        }
                        Array.Copy(stream.inputBuffer, offset, window, writePos, copy);
                        offset += copy;
                        available -= copy;
                        writePos += copy;
                        space -= copy;
                        storedLength -= copy;
                        if (storedLength != 0)
                        {
                            break;
                        }
                        mode = ((lastBlock != 0) ? InflateState.Dry : InflateState.Type);
                        break;
                    }
                case InflateState.Table:
                    {
                        if (!NeedBits(14, ref buffer, ref bits, ref available, ref offset, ref result))
                        {
                            return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                        }
                        dynamicHeader = t = buffer & 16383;
                        // Five-bit counts above 29 are rejected, capping literal/length codes at
                        // 286 and distance codes at 30.
                        if ((t & 31) > 29 || (t >> 5 & 31) > 29)
                        {
                            mode = InflateState.Bad;
                            stream.statusText = StringTable.Lookup(1231846248);
                            result = -3;
                            return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                        }
                        // Total lengths to read: both fields 29 gives 258 + 29 + 29 = 316; an
                        // array already big enough is zeroed and reused.
                        t = 258 + (t & 31) + (t >> 5 & 31);
                        if (codeLengths == null || codeLengths.Length < t)
                        {
                            codeLengths = new int[t];
                        }
                        else
                        {
                            Array.Clear(codeLengths, 0, t);
                        }
                        buffer >>= 14;
                        bits -= 14;
                        codeLengthIndex = 0;
                        mode = InflateState.BitTree;
                        break;
                    }
                case InflateState.BitTree:
                    {
                        // Reads 4 plus the header's top four bits worth of 3-bit lengths, placed
                        // by CodeLengthOrder; the rest of the 19 are zeroed.
                        while (codeLengthIndex < 4 + (dynamicHeader >> 10))
                        {
                            if (!NeedBits(3, ref buffer, ref bits, ref available, ref offset, ref result))
                            {
                                return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                            }
                            codeLengths[CodeLengthOrder[codeLengthIndex++]] = (buffer & 7);
                            buffer >>= 3;
                            bits -= 3;
                        }
                        while (codeLengthIndex < 19)
                        {
                            codeLengths[CodeLengthOrder[codeLengthIndex++]] = 0;
                        }
                        lengthBits[0] = 7;
                        // A non-zero result from building the code-length table is returned; -3
                        // also clears codeLengths and enters Bad.
                        t = treeBuilder.hfk(codeLengths, lengthBits, tableIndex, workTable, stream);
                        if (t != 0)
                        {
                            result = t;
                            if (result == -3)
                            {
                                codeLengths = null;
                                mode = InflateState.Bad;
                            }
                            return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                        }
                        codeLengthIndex = 0;
                        mode = InflateState.DistTree;
                        break;
                    }
                case InflateState.DistTree:
                    {
                        while (true)
                        {
                            t = dynamicHeader;
                            if (codeLengthIndex >= 258 + (t & 31) + (t >> 5 & 31))
                            {
                                break;
                            }
                            t = lengthBits[0];
                            if (!NeedBits(t, ref buffer, ref bits, ref available, ref offset, ref result))
                            {
                                return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                            }
                            t = workTable[(tableIndex[0] + (buffer & BitMasks.LowBitMasks[t])) * 3 + 1];
                            int code = workTable[(tableIndex[0] + (buffer & BitMasks.LowBitMasks[t])) * 3 + 2];
                            // 0-15 is a length; 16 repeats the previous one 3-6 times using 2
                            // extra bits, 17 writes 3-10 zeros using 3, 18 writes 11-138 zeros
                            // using 7. Example: 18 with extra value 5 writes 16 zeros.
                            if (code < 16)
                            {
                                buffer >>= t;
                                bits -= t;
                                codeLengths[codeLengthIndex++] = code;
                            }
                            else
                            {
                                int extraBits = ((code == 18) ? 7 : (code - 14));
                                int repeat = ((code == 18) ? 11 : 3);
                                if (!NeedBits(t + extraBits, ref buffer, ref bits, ref available, ref offset, ref result))
                                {
                                    return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                                }
                                buffer >>= t;
                                bits -= t;
                                repeat += (buffer & BitMasks.LowBitMasks[extraBits]);
                                buffer >>= extraBits;
                                bits -= extraBits;
                                int index = codeLengthIndex;
                                t = dynamicHeader;
                                // A run past the total count, or a 16 with no previous length, is
                                // a data error.
                                if (index + repeat > 258 + (t & 31) + (t >> 5 & 31) || (code == 16 && index < 1))
                                {
                                    codeLengths = null;
                                    mode = InflateState.Bad;
                                    stream.statusText = StringTable.Lookup(1231846334);
                                    result = -3;
                                    return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                                }
                                code = ((code == 16) ? codeLengths[index - 1] : 0);
                                do
                                {
                                    codeLengths[index++] = code;
                                }
                                while (--repeat != 0);
                                codeLengthIndex = index;
                            }
                        }
                        // Lookup widths start at 9 for literals and 6 for distances; hfl fills
                        // both widths and start entries in workTable.
                        tableIndex[0] = -1;
                        int[] literalBits = new int[] { 9 };
                        int[] distanceBits = new int[] { 6 };
                        int[] literalTable = new int[1];
                        int[] distanceTable = new int[1];
                        t = dynamicHeader;
                        t = treeBuilder.hfl(257 + (t & 31), 1 + (t >> 5 & 31), codeLengths, literalBits, distanceBits, literalTable, distanceTable, workTable, stream);
                        if (t != 0)
                        {
                            if (t == -3)
                            {
                                codeLengths = null;
                                mode = InflateState.Bad;
                            }
                            result = t;
                            return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                        }
                        inflateCodes.Initialize(literalBits[0], distanceBits[0], workTable, literalTable[0], workTable, distanceTable[0]);
                        mode = InflateState.Codes;
                        break;
                    }
                case InflateState.Codes:
                    {
                        // InflateCodes works on the saved fields, so state is stored before
                        // Proceed and reloaded after; 1 means the block ended, anything else is
                        // flushed and returned.
                        SaveState(buffer, bits, available, offset, writePos);
                        result = inflateCodes.Proceed(this, result);
                        if (result != 1)
                        {
                            return Flush(result);
                        }
                        result = 0;
                        offset = stream.inputOffset;
                        available = stream.inputAvailable;
                        buffer = bitBuffer;
                        bits = bitCount;
                        writePos = windowWritePos;
                        space = ((writePos < windowReadPos) ? (windowReadPos - writePos - 1) : (windowSize - writePos));
                        mode = ((lastBlock != 0) ? InflateState.Dry : InflateState.Type);
                        break;
                    }
                case InflateState.Dry:
                    {
                        // Done is reached only after the window is empty, so a short output buffer
                        // never leaves final bytes behind.
                        windowWritePos = writePos;
                        result = Flush(result);
                        writePos = windowWritePos;
                        space = ((writePos < windowReadPos) ? (windowReadPos - writePos - 1) : (windowSize - writePos));
                        if (windowReadPos != windowWritePos)
                        {
                            return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                        }
                        mode = InflateState.Done;
                        break;
                    }
                // Done and Bad are terminal: later calls return 1 or -3 again; an unknown mode
                // returns -2.
                case InflateState.Done:
                    result = 1;
                    return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                case InflateState.Bad:
                    result = -3;
                    return SaveAndFlush(result, buffer, bits, available, offset, writePos);
                default:
                    result = -2;
                    return SaveAndFlush(result, buffer, bits, available, offset, writePos);
            }
        }
    }
    internal void End()
    {
        Reset();
        window = null;
        workTable = null;
    }
    /// <summary>
    /// Preloads history at the window start and marks it flushed, so it can be referenced but is
    /// not output; length must fit the window.
    /// </summary>
    internal void SetDictionary(byte[] dictionary, int start, int length)
    {
        Array.Copy(dictionary, start, window, 0, length);
        windowReadPos = (windowWritePos = length);
    }
    /// <summary>
    /// Returns 1 only while waiting for a stored block's length fields, else 0.
    /// </summary>
    internal int IsInStoredBlock()
    {
        if (mode == InflateState.Lens)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Copies window bytes to the output up to outputAvailable, updating totals and the checksum.
    /// Pass one goes to the writer or, if wrapped, the window end; reaching the end wraps the
    /// reader and pass two copies from 0. Example: size 8, read 6, write 3 copies 2 then 3. A
    /// pending -5 becomes 0.
    /// </summary>
    internal int Flush(int result)
    {
        for (int pass = 0; pass < 2; pass++)
        {
            int count;
            if (pass == 0)
            {
                count = ((windowReadPos <= windowWritePos) ? windowWritePos : windowSize) - windowReadPos;
            }
            else
            {
                count = windowWritePos - windowReadPos;
            }
            if (count == 0)
            {
                if (result == -5)
                {
                    result = 0;
                }
                return result;
            }
            if (count > stream.outputAvailable)
            {
                count = stream.outputAvailable;
            }
            if (count != 0 && result == -5)
            {
                result = 0;
            }
            stream.outputAvailable -= count;
            stream.totalOut += count;
            if (checkHandle != null)
            {
                stream.checksum = (checksum = Checksum.fln(checksum, window, windowReadPos, count));
            }
            Array.Copy(window, windowReadPos, stream.outputBuffer, stream.outputOffset, count);
            stream.outputOffset += count;
            windowReadPos += count;
            // When the reader wraps while the writer sits at the window end, both go to 0 so the
            // window reads as empty.
            if (windowReadPos == windowSize && pass == 0)
            {
                windowReadPos = 0;
                if (windowWritePos == windowSize)
                {
                    windowWritePos = 0;
                }
            }
            else
            {
                // Without a wrap, incrementing pass skips the second pass and ends the loop.
                pass++;
            }
        }
        return result;
    }
}
