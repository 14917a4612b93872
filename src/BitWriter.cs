/*
 * Packs values of any bit width, most significant bit first, into a 32-bit accumulator and moves
 * finished bytes to a stream. Bytes leave only when the next write or FlushBits drains them, and
 * FinishBits writes the last partial byte padded with zero bits.
 */
using System.IO;

internal sealed class BitWriter
{
    private uint accumulator;
    private int bitCount;
    private Stream output;
    private int totalBytesWritten;

    public BitWriter(Stream stream)
    {
        output = stream;
    }

    public byte PeekByte()
    {
        return (byte)(accumulator >> (32 - bitCount));
    }

    public int GetBitCount()
    {
        return bitCount;
    }

    public int GetBytesWritten()
    {
        return totalBytesWritten;
    }

    public void Reset()
    {
        accumulator = 0u;
        bitCount = 0;
        totalBytesWritten = 0;
        output.Seek(0L, SeekOrigin.Begin);
        output.SetLength(0L);
    }

    /// <summary>
    /// Whole bytes are drained first, leaving fewer than 8 bits, and then value is placed just
    /// below them. Value must fit in nbits, and the total must stay within 32. For example, from
    /// empty, WriteBits(3, 5) puts 101 in the top bits and leaves bitCount at 3.
    /// </summary>
    public void WriteBits(int nbits, uint value)
    {
        int nAccumulated = bitCount;
        uint u = accumulator;
        for (; nAccumulated >= 8; nAccumulated -= 8)
        {
            output.WriteByte((byte)(u >> 24));
            totalBytesWritten++;
            u <<= 8;
        }
        accumulator = u | (value << (32 - nAccumulated - nbits));
        bitCount = nAccumulated + nbits;
    }

    public void WriteByte(byte value)
    {
        WriteBits(8, value);
    }

    public void WriteUInt32(uint value)
    {
        WriteBits(8, (value >> 24) & 255u);
        WriteBits(8, (value >> 16) & 255u);
        WriteBits(8, (value >> 8) & 255u);
        WriteBits(8, value & 255u);
    }

    public void FlushBits()
    {
        WriteBits(0, 0u);
    }

    public void FinishBits()
    {
        FlushBits();
        if (GetBitCount() > 0)
        {
            byte last = (byte)(accumulator >> 24);
            output.WriteByte(last);
            totalBytesWritten++;
        }
    }
}
