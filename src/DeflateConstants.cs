/*
 * Holds the fixed Huffman coding limits of the deflate format, which the static constructor
 * assigns once on first use.
 */
#pragma warning disable 1591

internal static class DeflateConstants{
	internal static readonly int MaxBits;
	internal static readonly int BitLengthCodes;
	internal static readonly int DistanceCodes;
	internal static readonly int Literals;
	internal static readonly int LengthCodes;
	internal static readonly int LiteralCodes;
	internal static readonly int MaxBitLengthBits;
	internal static readonly int Rep3To6;
	internal static readonly int RepZero3To10;
	internal static readonly int RepZero11To138;

	static DeflateConstants(){
		DeflateConstants.MaxBits = 15;
		DeflateConstants.BitLengthCodes = 19;
		DeflateConstants.DistanceCodes = 30;
		DeflateConstants.Literals = 256;
		DeflateConstants.LengthCodes = 29;
		// The literal/length alphabet is 256 literals plus the end-of-block code plus 29 length
		// codes, so 286 in all.
		DeflateConstants.LiteralCodes = DeflateConstants.Literals + 1 + DeflateConstants.LengthCodes;
		DeflateConstants.MaxBitLengthBits = 7;
		// Code-length symbols 16, 17 and 18 mean: repeat the previous length 3–6 times, repeat
		// zero 3–10 times, and repeat zero 11–138 times.
		DeflateConstants.Rep3To6 = 16;
		DeflateConstants.RepZero3To10 = 17;
		DeflateConstants.RepZero11To138 = 18;
	}}
#pragma warning restore 1591
