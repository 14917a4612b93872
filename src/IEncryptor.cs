/*
 * Key-size bounds plus range encryption drawing randomness from a caller's RandomNumberGenerator.
 */
using System.Security.Cryptography;

internal interface IEncryptor
{
	int GetMinKeySize();

	int GetMaxKeySize();

	int EncryptWithRandom(byte[] input, int offset, int length, byte[] output, int outputOffset, RandomNumberGenerator random);
}
