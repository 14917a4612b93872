/// <summary>
/// One 4096-byte block of the device's flash as last read from it, with its flash address.
/// </summary>
internal sealed class FlashImage
{
	private readonly byte[] data = new byte[4096];
	private readonly uint address;

	public FlashImage(uint address)
	{
		this.address = address;
	}

	public byte[] GetData()
	{
		return data;
	}

	public uint GetAddress()
	{
		return address;
	}
}

/// <summary>
/// Kind of a flash entry, from its first byte. Erased flash reads 0xFF; a data row starts with 0.
/// </summary>
internal enum HeaderMode : byte
{
	Data = 0,
	Record = 1,
	Group = 2,
	Empty = 255
}
