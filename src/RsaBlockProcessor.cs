/*
 * Sizes and transforms RSA blocks for one key. Init must run first, because it stores the key and
 * derives both block sizes from its bit length.
 */
using System;

internal sealed class RsaBlockProcessor
{
	private RsaEngine engine;
	private int bitSize;
	private int inputBlockSize;
	private int outputBlockSize;

	public RsaBlockProcessor()
	{
	}

	public void Init(bool forEncryption, RsaEngine key)
	{
		engine = key;
		bitSize = engine.dcj().dar();
		SetInputBlockSize(CalculateInputBlockSize(bitSize, forEncryption));
		SetOutputBlockSize(CalculateOutputBlockSize(bitSize, forEncryption));
	}

	public int GetInputBlockSize()
	{
		return inputBlockSize;
	}

	private void SetInputBlockSize(int value)
	{
		inputBlockSize = value;
	}

	public int GetOutputBlockSize()
	{
		return outputBlockSize;
	}

	private void SetOutputBlockSize(int value)
	{
		outputBlockSize = value;
	}

	/// <summary>
	/// Encryption input is one byte shorter than the modulus. With 2048 bits, encryption gives
	/// (2047)/8 = 255 bytes in and (2055)/8 = 256 out, and decryption swaps them to 256 in and 255
	/// out.
	/// </summary>
	private static int CalculateInputBlockSize(int bits, bool forEncryption)
	{
		if (!forEncryption) {
			return (bits + 7) / 8;
		}
		return (bits - 1) / 8;
	}

	private static int CalculateOutputBlockSize(int bits, bool forEncryption)
	{
		if (!forEncryption) {
			return (bits - 1) / 8;
		}
		return (bits + 7) / 8;
	}

	public CryptoBlock CreateBlock(byte[] input, int offset, int length)
	{
		return new CryptoBlock(1, input, offset, length);
	}

	public int WriteBlock(CryptoBlock block, byte[] output, int offset)
	{
		// Left-pads with zeros so every block reaches the fixed output size. With an output size
		// of 256 and a 250-byte value, 6 zero bytes are written first.
		int padding = GetOutputBlockSize() - block.dbo();
		System.Array.Clear(output, offset, padding);
		offset += padding;
		block.dbp(output, offset);
		return GetOutputBlockSize();
	}

	public CryptoBlock ProcessBlock(CryptoBlock input)
	{
		return input.day(engine.dck(), engine.dcj());
	}
}
