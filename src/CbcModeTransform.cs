/*
 * Wraps another block transform, owner, in cipher block chaining. EncryptBlock XORs the input into
 * the chaining buffer, runs owner on the result and keeps that output as the next chaining value.
 * TransformFinalBlock runs owner first, XORs its output with the chaining buffer and then keeps
 * the input block as the next chaining value. Both methods share buffer and blockSize from
 * BlockTransform, so blocks must be passed in order.
 */
using System;
using System.Globalization;

internal sealed class CbcModeTransform : BlockTransform
{
	public CbcModeTransform(byte[] key)
		: base(key)
	{
	}

	public override int EncryptBlock(byte[] inBuf, int inOff, int blockSize, byte[] outBuf, int outOff)
	{
		if (inBuf.Length - inOff < this.blockSize)
		{
			throw new ArgumentException(StringTable.Lookup(1231907437));
		}
		if (outBuf.Length - outOff < this.blockSize)
		{
			throw new ArgumentException(StringTable.Lookup(1231907392));
		}
		// The caller's blockSize must equal the transform's own, because the room checks above
		// measure against this.blockSize.
		if (blockSize != this.blockSize)
		{
			throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, StringTable.Lookup(1231907492), this.blockSize));
		}
		for (int i = 0; i < this.blockSize; i++)
		{
			buffer[i] ^= inBuf[inOff + i];
		}
		owner.EncryptBlock(buffer, 0, blockSize, outBuf, outOff);
		// Copying the output back makes it the value XORed into the next block.
		Buffer.BlockCopy(outBuf, outOff, buffer, 0, buffer.Length);
		return this.blockSize;
	}

	public override int TransformFinalBlock(byte[] inBuf, int inOff, int blockSize, byte[] outBuf, int outOff)
	{
		if (inBuf.Length - inOff < this.blockSize)
		{
			throw new ArgumentException(StringTable.Lookup(1231907437));
		}
		if (outBuf.Length - outOff < this.blockSize)
		{
			throw new ArgumentException(StringTable.Lookup(1231907392));
		}
		if (blockSize != this.blockSize)
		{
			throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, StringTable.Lookup(1231907492), this.blockSize));
		}
		owner.TransformFinalBlock(inBuf, inOff, blockSize, outBuf, outOff);
		for (int i = 0; i < this.blockSize; i++)
		{
			outBuf[outOff + i] ^= buffer[i];
		}
		// The input is saved only after the XOR has used the previous chaining value, so inBuf and
		// outBuf must not overlap, or owner would overwrite the input before it is saved.
		Buffer.BlockCopy(inBuf, inOff, buffer, 0, buffer.Length);
		return this.blockSize;
	}
}
