/*
 * Implements the RC4 stream cipher. The constructor runs the key schedule over the state
 * permutation. Every transform and Crypt entry point then goes through ProcessBytes, which
 * advances the shared indexI, indexJ and state on each byte, so calls have to follow stream order.
 * Encrypting and decrypting are the same XOR operation.
 */
using System;

internal sealed partial class Rc4CryptoTransform : CryptoTransformBase
{
	public Rc4CryptoTransform(byte[] keyBytes, bool dropInitialKeystream) : base(keyBytes)
	{
		key = keyBytes;
		InitializeState(key);
		if (dropInitialKeystream)
		{
			opz(new byte[1536]);
		}
	}

	static Rc4CryptoTransform()
	{
		// The state is a permutation of all 256 byte values, which the 0xFF index masks rely on.
		stateSize = 256;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override byte GetPadValue()
	{
		return 0;
	}

	public override int __n407dfed20b42402ae8f64a0c(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
	{
		return ProcessBytes(input, inputOffset, count, output, outputOffset);
	}

	public override int TransformBlockCore(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
	{
		return ProcessBytes(input, inputOffset, count, output, outputOffset);
	}

	public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count)
	{
		byte[] output = new byte[count];
		ProcessBytes(input, inputOffset, count, output, 0);
		return output;
	}

	public override byte[] Crypt(byte[] input)
	{
		return Crypt(input, 0, input.Length);
	}

	public override byte[] Crypt(byte[] input, int inputOffset, int count)
	{
		byte[] output = new byte[count];
		ProcessBytes(input, inputOffset, count, output, 0);
		return output;
	}

	private int ProcessBytes(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
	{
		// Both range checks run before any byte is processed, so a rejected call leaves the
		// keystream position unchanged.
		if (inputOffset + count > input.Length)
		{
			throw new IndexOutOfRangeException(StringTable.Lookup(1231827005));
		}
		if (outputOffset + count > output.Length)
		{
			throw new IndexOutOfRangeException(StringTable.Lookup(1231828724));
		}
		for (int i = 0; i < count; i++)
		{
			// For each byte, i steps by one, j adds S[i], the two entries swap, and S[(S[i]+S[j])
			// mod 256] is XORed with the input byte.
			indexI = indexI + 1 & 0xFF;
			indexJ = state[indexI] + indexJ & 0xFF;
			byte temp = state[indexI];
			state[indexI] = state[indexJ];
			state[indexJ] = temp;
			output[i + outputOffset] = (byte)(input[i + inputOffset] ^ state[state[indexI] + state[indexJ] & 0xFF]);
		}
		return count;
	}

	private void InitializeState(byte[] keyBytes)
	{
		key = keyBytes;
		indexI = 0;
		indexJ = 0;
		if (state == null)
		{
			state = new byte[stateSize];
		}
		int index;
		for (index = 0; index < stateSize; index++)
		{
			state[index] = (byte)index;
		}
		int keyIndex = 0;
		int swapIndex = 0;
		for (int i = 0; i < stateSize; i++)
		{
			// j accumulates the key byte and S[i]. The key repeats cyclically, so a 5-byte key is
			// reused at positions 5, 10 and so on.
			swapIndex = (keyBytes[keyIndex] & 0xFF) + state[i] + swapIndex & 0xFF;
			byte temp = state[i];
			state[i] = state[swapIndex];
			state[swapIndex] = temp;
			keyIndex = (keyIndex + 1) % keyBytes.Length;
		}
	}
}
