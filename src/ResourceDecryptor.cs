/*
 * Builds a decoding stream over input using an RSA public key. The modulus is assembled from raw
 * prefix bytes followed by a Base64 suffix and paired with exponent 65537.
 */
using System;
using System.IO;

internal static class ResourceDecryptor
{
	private static readonly CryptoBlock PublicExponent = CryptoBlock.dbr(65537UL);
	private static readonly SecureRandomSource RandomSource = new SecureRandomSource();

	public static Stream CreateCipherStream(Stream input, byte[] modulusPrefix, string modulusSuffix)
	{
		// Malformed Base64 throws FormatException before any key is built.
		byte[] suffix = Convert.FromBase64String(modulusSuffix);
		byte[] modulusBytes = new byte[modulusPrefix.Length + suffix.Length];
		Buffer.BlockCopy(modulusPrefix, 0, modulusBytes, 0, modulusPrefix.Length);
		Buffer.BlockCopy(suffix, 0, modulusBytes, modulusPrefix.Length, suffix.Length);
		DataProtector protector;
		CryptoBlock modulus = new CryptoBlock(1, modulusBytes);
		RsaEngine key = new RsaEngine(false, modulus, PublicExponent);
		protector = new DataProtector(new CipherEngine(false, key, false));
		Padder padder = new Padder();
		// The padder is sized from the protector's payload length, so the two must come from the
		// same key.
		padder.aqj(protector.PayloadLength());
		Padder parameters = padder;
		return new CryptoStream(new TransformStream2(input, protector), parameters, RandomSource, false);
	}
}
