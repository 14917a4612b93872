/*
 * Computes CRC-32 checksums. The constructor builds a 256-entry lookup table for the reflected
 * polynomial 0xEDB88320. ComputeCrc starts from all ones, folds in each byte through the table and
 * inverts the result. ComputeCrcBytes returns the same value as four bytes in the machine's byte
 * order, as BitConverter gives it.
 */
#pragma warning disable 1591

using System;

internal sealed class Crc32
{
    private uint[] _table;

    public Crc32()
    {
        uint poly = 0xedb88320;

        _table = new uint[256];
        uint temp = 0;
        for (uint i = 0; i < _table.Length; i++)
        {
            temp = (uint)i;
            for (int j = 8; j > 0; j--)
            {
                if ((temp & 1) == 1)
                {
                    temp = (uint)((temp >> 1) ^ poly);
                }
                else
                {
                    temp >>= 1;
                }
            }
            _table[i] = temp;
        }
    }

    public uint ComputeCrc(byte[] a)
    {
        uint crc = 0xffffffff;
        for (int i = 0; i < a.Length; ++i)
        {
            byte index = (byte)(((crc) & 0xff) ^ a[i]);
            crc = (uint)((crc >> 8) ^ _table[index]);
        }
        // An empty array leaves the start value unchanged, so its checksum is 0.
        return ~crc;
    }

    public byte[] ComputeCrcBytes(byte[] a)
    {
        byte[] result = BitConverter.GetBytes(ComputeCrc(a));
        return result;
    }
}
#pragma warning restore 1591
