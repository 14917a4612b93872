/*
 * Copies the data into a new array and appends padLength bytes, each holding the value padLength.
 */
using System;

internal sealed class Pkcs7Padding : PaddingBase
{
	public Pkcs7Padding()
	{
	}

	public override byte[] Transform(int blockSize, byte[] data, int offset, int count)
	{
		// For example, blockSize 16 and count 20 give 12, while count 32 gives a full extra block
		// of 16.
		int padLength = blockSize - count % blockSize;
		return Transform(data, offset, count, padLength);
	}

	public override byte[] Transform(byte[] data, int offset, int count, int padLength)
	{
		byte[] result = new byte[count + padLength];
		System.Buffer.BlockCopy(data, offset, result, 0, count);
		for (int i = 0; i < padLength; i++)
		{
			result[count + i] = (byte)padLength;
		}
		return result;
	}
}
