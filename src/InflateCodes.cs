/*
 * Decodes the Huffman-coded literal/length and distance symbols of one deflate block into the
 * Inflater's circular output window. Proceed is a resumable state machine. It copies the input
 * position, the bit buffer and the window position into locals, and every exit writes them back
 * through Leave, which also flushes the window, so a later call continues where input or window
 * space ran out. When at least 258 bytes of window room and 10 input bytes are available, it hands
 * off to InflateFast, which decodes without per-byte checks. Both walk tables of int triplets (op,
 * bit count, value). Initialize must run before each block.
 */
using System;

internal sealed class InflateCodes
{
    /// <summary>
    /// 0 starts a symbol, 1 and 2 read the length code and its extra bits, 3 and 4 read the
    /// distance code and its extra bits, 5 copies a match, 6 writes a literal, 7 and 8 end the
    /// block, and 9 is a sticky data error.
    /// </summary>
    internal int state;
    /// <summary>
    /// The match length including extra bits. It is counted down as bytes are copied, so a copy
    /// stopped for lack of room resumes with the rest.
    /// </summary>
    internal int copyLength;
    /// <summary>
    /// The table being walked, with tableOffset as its entry base and currentBits as the bit width
    /// of the next lookup. A subtable link updates all three.
    /// </summary>
    internal int[] currentTable;
    internal int tableOffset;
    internal int currentBits;
    internal int literalValue;
    internal int extraBits;
    /// <summary>
    /// The match distance once extra bits have been added.
    /// </summary>
    internal int distanceBase;
    /// <summary>
    /// The index widths of the root literal/length and distance tables.
    /// </summary>
    internal byte literalBits;
    internal byte distanceBits;
    internal int[] literalTree;
    internal int literalTreeOffset;
    internal int[] distanceTree;
    internal int distanceTreeOffset;

    /// <summary>
    /// Only resets the state and stores the trees; currentTable is filled in state 0 before any
    /// lookup.
    /// </summary>
    internal void Initialize(int lengthBits, int distBits, int[] lengthTree, int lengthTreeOffset, int[] distTree, int distTreeOffset)
    {
        state = 0;
        literalBits = (byte)lengthBits;
        distanceBits = (byte)distBits;
        literalTree = lengthTree;
        literalTreeOffset = lengthTreeOffset;
        distanceTree = distTree;
        distanceTreeOffset = distTreeOffset;
        currentTable = null;
    }

    /// <summary>
    /// The incoming result is returned unchanged if the call exits before consuming a byte, because
    /// result is set to 0 only when a byte is read or output is produced. Return codes are 0, 1 for
    /// end of block, -3 for a data error and -2 for an unknown state.
    /// </summary>
    internal int Proceed(Inflater inflater, int result)
    {
        Deflater stream = inflater.stream;
        int inputPos = stream.inputOffset;
        int available = stream.inputAvailable;
        int bitBuffer = inflater.bitBuffer;
        int bitCount = inflater.bitCount;
        int writePos = inflater.windowWritePos;
        int room = FreeSpace(inflater, writePos);
        int need;
        int index;
        int op;

        while (true)
        {
            switch (state)
            {
                case 0:
                    // InflateFast reads input without checking availability, so it is entered only
                    // with at least 10 bytes of input and 258 bytes of room, the longest match
                    // deflate allows.
                    if (room >= 258 && available >= 10)
                    {
                        Save(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos);
                        result = InflateFast(literalBits, distanceBits, literalTree, literalTreeOffset, distanceTree, distanceTreeOffset, inflater, stream);
                        inputPos = stream.inputOffset;
                        available = stream.inputAvailable;
                        bitBuffer = inflater.bitBuffer;
                        bitCount = inflater.bitCount;
                        writePos = inflater.windowWritePos;
                        room = FreeSpace(inflater, writePos);

                        if (result != 0)
                        {
                            // A result of 1 means the fast path hit end of block, and goes to
                            // state 7. Any other nonzero result is an error, and goes to state 9.
                            state = result == 1 ? 7 : 9;
                            break;
                        }
                    }

                    currentBits = literalBits;
                    currentTable = literalTree;
                    tableOffset = literalTreeOffset;
                    state = 1;
                    break;

                case 1:
                    need = currentBits;
                    while (bitCount < need)
                    {
                        if (available == 0)
                        {
                            return Leave(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, result);
                        }

                        result = 0;
                        available--;
                        // Each new byte goes above the bits already held, because deflate packs
                        // codes starting at the least significant bit.
                        bitBuffer |= (stream.inputBuffer[inputPos++] & 0xff) << bitCount;
                        bitCount += 8;
                    }

                    // Each entry is three ints. With tableOffset 0 and the low bits equal to 5,
                    // index is 15, and entries 15, 16 and 17 are op, bit count and value. Only the
                    // entry's own bit count is consumed, which can be fewer than need.
                    index = (tableOffset + (bitBuffer & BitMasks.LowBitMasks[need])) * 3;
                    bitBuffer >>= currentTable[index + 1];
                    bitCount -= currentTable[index + 1];
                    op = currentTable[index];

                    if (op == 0)
                    {
                        literalValue = currentTable[index + 2];
                        state = 6;
                        break;
                    }

                    // An op with bit 16 set gives a length base in the value and the count of
                    // extra bits in its low four bits.
                    if ((op & 16) != 0)
                    {
                        extraBits = op & 15;
                        copyLength = currentTable[index + 2];
                        state = 2;
                        break;
                    }

                    // Bits 64 and 16 clear mean a link to a subtable: op more bits index from this
                    // entry's position plus its value, and the state stays 1.
                    if ((op & 64) == 0)
                    {
                        currentBits = op;
                        tableOffset = index / 3 + currentTable[index + 2];
                        break;
                    }

                    // Bit 32 marks end of block. Bit 64 without bit 32 is an invalid code.
                    if ((op & 32) != 0)
                    {
                        state = 7;
                        break;
                    }

                    state = 9;
                    stream.statusText = StringTable.Lookup(1231846302);
                    result = -3;
                    return Leave(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, result);

                case 2:
                    need = extraBits;
                    while (bitCount < need)
                    {
                        if (available == 0)
                        {
                            return Leave(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, result);
                        }

                        result = 0;
                        available--;
                        bitBuffer |= (stream.inputBuffer[inputPos++] & 0xff) << bitCount;
                        bitCount += 8;
                    }

                    // Extra bits are added to the base. A base of 11 with one extra bit set gives
                    // a length of 12.
                    copyLength += bitBuffer & BitMasks.LowBitMasks[need];
                    bitBuffer >>= need;
                    bitCount -= need;
                    currentBits = distanceBits;
                    currentTable = distanceTree;
                    tableOffset = distanceTreeOffset;
                    state = 3;
                    break;

                case 3:
                    need = currentBits;
                    while (bitCount < need)
                    {
                        if (available == 0)
                        {
                            return Leave(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, result);
                        }

                        result = 0;
                        available--;
                        bitBuffer |= (stream.inputBuffer[inputPos++] & 0xff) << bitCount;
                        bitCount += 8;
                    }

                    index = (tableOffset + (bitBuffer & BitMasks.LowBitMasks[need])) * 3;
                    bitBuffer >>= currentTable[index + 1];
                    bitCount -= currentTable[index + 1];
                    op = currentTable[index];

                    if ((op & 16) != 0)
                    {
                        extraBits = op & 15;
                        distanceBase = currentTable[index + 2];
                        state = 4;
                        break;
                    }

                    if ((op & 64) == 0)
                    {
                        currentBits = op;
                        tableOffset = index / 3 + currentTable[index + 2];
                        break;
                    }

                    state = 9;
                    stream.statusText = StringTable.Lookup(1231846396);
                    result = -3;
                    return Leave(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, result);

                case 4:
                    need = extraBits;
                    while (bitCount < need)
                    {
                        if (available == 0)
                        {
                            return Leave(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, result);
                        }

                        result = 0;
                        available--;
                        bitBuffer |= (stream.inputBuffer[inputPos++] & 0xff) << bitCount;
                        bitCount += 8;
                    }

                    distanceBase += bitBuffer & BitMasks.LowBitMasks[need];
                    bitBuffer >>= need;
                    bitCount -= need;
                    state = 5;
                    break;

                case 5:
                    // A distance larger than writePos reaches back past the wrap, so the source is
                    // moved up by the window size.
                    int from = writePos - distanceBase;
                    while (from < 0)
                    {
                        from += inflater.windowSize;
                    }

                    while (copyLength != 0)
                    {
                        if (room == 0)
                        {
                            // With no room at the very end of the window, writing wraps to the
                            // start, provided the reader has moved off 0.
                            if (writePos == inflater.windowSize && inflater.windowReadPos != 0)
                            {
                                writePos = 0;
                                room = FreeSpace(inflater, writePos);
                            }

                            // Otherwise the window is flushed and room is checked again. If there
                            // is still none, the call leaves in state 5 with the rest of
                            // copyLength kept. On re-entry the source is recomputed from writePos
                            // and distanceBase, which gives the same byte because both advanced
                            // together.
                            if (room == 0)
                            {
                                inflater.windowWritePos = writePos;
                                result = inflater.Flush(result);
                                writePos = inflater.windowWritePos;
                                room = FreeSpace(inflater, writePos);

                                if (writePos == inflater.windowSize && inflater.windowReadPos != 0)
                                {
                                    writePos = 0;
                                    room = FreeSpace(inflater, writePos);
                                }

                                if (room == 0)
                                {
                                    return Leave(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, result);
                                }
                            }
                        }

                        inflater.window[writePos++] = inflater.window[from++];
                        room--;

                        // The source wraps independently of the destination.
                        if (from == inflater.windowSize)
                        {
                            from = 0;
                        }

                        copyLength--;
                    }

                    state = 0;
                    break;

                // Uses the same room handling as state 5, for a single literal byte.
                case 6:
                    if (room == 0)
                    {
                        if (writePos == inflater.windowSize && inflater.windowReadPos != 0)
                        {
                            writePos = 0;
                            room = FreeSpace(inflater, writePos);
                        }

                        if (room == 0)
                        {
                            inflater.windowWritePos = writePos;
                            result = inflater.Flush(result);
                            writePos = inflater.windowWritePos;
                            room = FreeSpace(inflater, writePos);

                            if (writePos == inflater.windowSize && inflater.windowReadPos != 0)
                            {
                                writePos = 0;
                                room = FreeSpace(inflater, writePos);
                            }

                            if (room == 0)
                            {
                                return Leave(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, result);
                            }
                        }
                    }

                    result = 0;
                    inflater.window[writePos++] = (byte)literalValue;
                    room--;
                    state = 0;
                    break;

                case 7:
                    // At least 8 unused bits means one whole byte was read ahead of the block end.
                    // It is given back to the input, and only one byte is returned.
                    if (bitCount > 7)
                    {
                        bitCount -= 8;
                        available++;
                        inputPos--;
                    }

                    inflater.windowWritePos = writePos;
                    result = inflater.Flush(result);
                    writePos = inflater.windowWritePos;

                    // Output still waiting in the window keeps the machine in state 7, so the next
                    // call flushes again before reporting end of block.
                    if (inflater.windowReadPos != inflater.windowWritePos)
                    {
                        return Leave(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, result);
                    }

                    state = 8;
                    break;

                // Once the window is drained, this and every later call return 1 until Initialize
                // runs again.
                case 8:
                    result = 1;
                    return Leave(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, result);

                case 9:
                    result = -3;
                    return Leave(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, result);

                default:
                    result = -2;
                    return Leave(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, result);
            }
        }
    }

    /// <summary>
    /// Used only when Proceed finds at least 258 bytes of room and 10 input bytes. Each loop
    /// decodes one literal or one match. The refill to 20 bits before a length lookup and to 15
    /// bits before a distance lookup lets most codes be read without checking the input. Finish
    /// then returns any whole bytes read ahead.
    /// </summary>
    internal int InflateFast(int lengthBits, int distBits, int[] lengthTree, int lengthTreeOffset, int[] distTree, int distTreeOffset, Inflater inflater, Deflater stream)
    {
        int inputPos = stream.inputOffset;
        int available = stream.inputAvailable;
        int bitBuffer = inflater.bitBuffer;
        int bitCount = inflater.bitCount;
        int writePos = inflater.windowWritePos;
        int room = FreeSpace(inflater, writePos);
        int lengthMask = BitMasks.LowBitMasks[lengthBits];
        int distMask = BitMasks.LowBitMasks[distBits];
        var window = inflater.window;

        do
        {
            while (bitCount < 20)
            {
                available--;
                bitBuffer |= (stream.inputBuffer[inputPos++] & 0xff) << bitCount;
                bitCount += 8;
            }

            int code = bitBuffer & lengthMask;
            int[] table = lengthTree;
            int tableBase = lengthTreeOffset;
            int index = (tableBase + code) * 3;
            int op = table[index];

            // A root entry with op 0 is a literal, written straight away.
            if (op == 0)
            {
                bitBuffer >>= table[index + 1];
                bitCount -= table[index + 1];
                window[writePos++] = (byte)table[index + 2];
                room--;
                continue;
            }

            while (true)
            {
                bitBuffer >>= table[index + 1];
                bitCount -= table[index + 1];

                if ((op & 16) != 0)
                {
                    op &= 15;
                    // The length is the base plus op extra bits, after the code's own bits are
                    // consumed.
                    int count = table[index + 2] + (bitBuffer & BitMasks.LowBitMasks[op]);
                    bitBuffer >>= op;
                    bitCount -= op;

                    while (bitCount < 15)
                    {
                        available--;
                        bitBuffer |= (stream.inputBuffer[inputPos++] & 0xff) << bitCount;
                        bitCount += 8;
                    }

                    code = bitBuffer & distMask;
                    table = distTree;
                    tableBase = distTreeOffset;
                    index = (tableBase + code) * 3;
                    op = table[index];

                    while (true)
                    {
                        bitBuffer >>= table[index + 1];
                        bitCount -= table[index + 1];

                        if ((op & 16) != 0)
                        {
                            break;
                        }

                        if ((op & 64) != 0)
                        {
                            stream.statusText = StringTable.Lookup(1231846396);
                            return Finish(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, -3);
                        }

                        // A distance subtable link adds the entry value and op more bits to code,
                        // then indexes again from tableBase.
                        code += table[index + 2];
                        code += bitBuffer & BitMasks.LowBitMasks[op];
                        index = (tableBase + code) * 3;
                        op = table[index];
                    }

                    op &= 15;
                    // The distance extra bits may go beyond what the 15-bit refill supplied, so
                    // this refills again.
                    while (bitCount < op)
                    {
                        available--;
                        bitBuffer |= (stream.inputBuffer[inputPos++] & 0xff) << bitCount;
                        bitCount += 8;
                    }

                    int distance = table[index + 2] + (bitBuffer & BitMasks.LowBitMasks[op]);
                    bitBuffer >>= op;
                    bitCount -= op;
                    // Room is reduced by the whole match at once, since the 258-byte entry
                    // condition guarantees it fits.
                    room -= count;

                    int from = writePos - distance;
                    // When the source lies before writePos without wrapping, two bytes are copied
                    // up front, leaving at least one byte since deflate lengths are at least 3. A
                    // distance of 1 copies them byte by byte, so the second byte repeats the
                    // first.
                    if (writePos >= distance)
                    {
                        if (writePos - from > 0 && 2 > writePos - from)
                        {
                            window[writePos++] = window[from++];
                            window[writePos++] = window[from++];
                            count -= 2;
                        }
                        else
                        {
                            Array.Copy(window, from, window, writePos, 2);
                            writePos += 2;
                            from += 2;
                            count -= 2;
                        }
                    }
                    else
                    {
                        // Otherwise the source wraps to the end of the window. With a window of
                        // 32768, writePos 100 and distance 200, from becomes 32668 and tail is
                        // 100. A count of 150 copies 100 bytes from the end, then the rest from 0.
                        do
                        {
                            from += inflater.windowSize;
                        }
                        while (from < 0);

                        int tail = inflater.windowSize - from;
                        if (count > tail)
                        {
                            count -= tail;
                            if (writePos - from > 0 && tail > writePos - from)
                            {
                                do
                                {
                                    window[writePos++] = window[from++];
                                }
                                while (--tail != 0);
                            }
                            else
                            {
                                Array.Copy(window, from, window, writePos, tail);
                                writePos += tail;
                            }

                            from = 0;
                        }
                    }

                    // A distance smaller than the remaining count copies byte by byte, so the
                    // bytes written repeat a pattern; distance 3 with count 10 repeats the last 3
                    // bytes. Otherwise one Array.Copy does the whole copy.
                    if (writePos - from > 0 && count > writePos - from)
                    {
                        do
                        {
                            window[writePos++] = window[from++];
                        }
                        while (--count != 0);
                    }
                    else
                    {
                        Array.Copy(window, from, window, writePos, count);
                        writePos += count;
                    }

                    break;
                }

                // In the length table, bit 32 ends the block, and bit 64 alone is an invalid code.
                if ((op & 64) != 0)
                {
                    if ((op & 32) != 0)
                    {
                        return Finish(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, 1);
                    }

                    stream.statusText = StringTable.Lookup(1231846302);
                    return Finish(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, -3);
                }

                code += table[index + 2];
                code += bitBuffer & BitMasks.LowBitMasks[op];
                index = (tableBase + code) * 3;
                op = table[index];

                // A subtable can also resolve to a literal, which ends this symbol's loop.
                if (op == 0)
                {
                    bitBuffer >>= table[index + 1];
                    bitCount -= table[index + 1];
                    window[writePos++] = (byte)table[index + 2];
                    room--;
                    break;
                }
            }
        }
        while (room >= 258 && available >= 10);

        return Finish(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos, 0);
    }

    /// <summary>
    /// When the writer is behind the reader, room stops one byte short of it so that a full window
    /// differs from an empty one. Otherwise room runs to the window end. With window 32768 and
    /// reader 100, writer 50 gives 49 and writer 200 gives 32568.
    /// </summary>
    static int FreeSpace(Inflater inflater, int writePos)
    {
        return writePos < inflater.windowReadPos ? inflater.windowReadPos - writePos - 1 : inflater.windowSize - writePos;
    }

    /// <summary>
    /// totalIn must be advanced by the bytes consumed before inputOffset is overwritten, since the
    /// difference between the two is that count.
    /// </summary>
    static void Save(Inflater inflater, Deflater stream, int bitBuffer, int bitCount, int available, int inputPos, int writePos)
    {
        inflater.bitBuffer = bitBuffer;
        inflater.bitCount = bitCount;
        stream.inputAvailable = available;
        stream.totalIn += inputPos - stream.inputOffset;
        stream.inputOffset = inputPos;
        inflater.windowWritePos = writePos;
    }

    /// <summary>
    /// Unlike Finish, this also flushes the window and returns the result of the flush.
    /// </summary>
    static int Leave(Inflater inflater, Deflater stream, int bitBuffer, int bitCount, int available, int inputPos, int writePos, int result)
    {
        Save(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos);
        return inflater.Flush(result);
    }

    /// <summary>
    /// Gives back whole bytes that were read into the bit buffer but not used, limited to the bytes
    /// taken in this call. If the call took 15 bytes and 19 bits remain, 2 bytes are returned and
    /// bitCount drops to 3.
    /// </summary>
    static int Finish(Inflater inflater, Deflater stream, int bitBuffer, int bitCount, int available, int inputPos, int writePos, int result)
    {
        int unused = stream.inputAvailable - available;
        if (bitCount >> 3 < unused)
        {
            unused = bitCount >> 3;
        }

        available += unused;
        inputPos -= unused;
        bitCount -= unused << 3;

        Save(inflater, stream, bitBuffer, bitCount, available, inputPos, writePos);
        return result;
    }
}
