/*
 * Builds a padded copy of a byte range in which every added byte holds the pad count.
 */
using System;

internal sealed class Pkcs7Padding : PaddingScheme
{
    public Pkcs7Padding()
    {
    }

    public override byte[] Pad(int blockSize, byte[] data, int offset, int length)
    {
        // The result is 1 to blockSize: for block 16, length 20 gives 12, and length 32 gives a
        // full extra block of 16.
        int padLength = blockSize - length % blockSize;
        return AppendPadding(data, offset, length, padLength);
    }

    public override byte[] Pad(byte[] data, int offset, int length, int padLength)
    {
        byte[] result = new byte[length + padLength];
        Buffer.BlockCopy(data, offset, result, 0, length);
        for (int i = 0; i < padLength; i++)
        {
            result[length + i] = (byte)padLength;
        }
        return result;
    }
}
