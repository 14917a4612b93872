/// <summary>
/// ZIP compression method codes: stored is 0, Deflate 8, BZip2 12.
/// </summary>
internal enum CompressionMethod
{
	None = 0,
	Deflate = 8,
	BZip2 = 0xC
}
