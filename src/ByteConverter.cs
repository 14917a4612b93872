/// <summary>
/// Converts between unsigned 16-, 32- and 64-bit integers and byte arrays, in little-endian order
/// (lowest byte first) and in big-endian order (highest byte first). Each GetBytes method allocates
/// an array of exactly the right size and fills it through the matching Write method, except
/// GetBytesUInt64BigEndian, which builds its array inline. Overloads without an offset always work
/// from index 0. No method checks array length, so a short array throws IndexOutOfRangeException.
/// </summary>
internal static class ByteConverter
{
	internal static ushort ReadUInt16(byte[] bytes)
	{
		// Example: bytes {0x34, 0x12} give 0x1234, and any bytes past index 1 are ignored.
		return (ushort)(bytes[0] | (bytes[1] << 8));
	}

	internal static uint ReadUInt32(byte[] b, int offset)
	{
		// The byte at offset+3 shifted by 24 can set the int sign bit, but the cast to uint keeps
		// the same bit pattern, so values above 0x7FFFFFFF still come out right.
		return (uint)(b[offset] | (b[offset + 1] << 8) | (b[offset + 2] << 16) | (b[offset + 3] << 24));
	}

	internal static uint ReadUInt32(byte[] bytes)
	{
		return (uint)(bytes[0] | (bytes[1] << 8) | (bytes[2] << 16) | (bytes[3] << 24));
	}

	internal static ulong ReadUInt64(byte[] bytes)
	{
		// Every byte after the first is widened to long before shifting, because C# masks an int
		// shift count to five bits, so an int shifted by 32 or more would lose the high bytes.
		return (ulong)(bytes[0] | ((long)bytes[1] << 8) | ((long)bytes[2] << 16) | ((long)bytes[3] << 24) | ((long)bytes[4] << 32) | ((long)bytes[5] << 40) | ((long)bytes[6] << 48) | ((long)bytes[7] << 56));
	}

	internal static byte[] GetBytesUInt16(ushort i)
	{
		byte[] bytes = new byte[2];
		WriteUInt16(i, bytes);
		return bytes;
	}

	internal static void WriteUInt16(ushort i, byte[] bytes)
	{
		bytes[0] = (byte)i;
		bytes[1] = (byte)((i & 0xFF00u) >> 8);
	}

	internal static byte[] GetBytesUInt32(uint i)
	{
		byte[] bytes = new byte[4];
		WriteUInt32(i, bytes);
		return bytes;
	}

	internal static void WriteUInt32(uint i, byte[] bytes)
	{
		// Example: 0x12345678 is written as {0x78, 0x56, 0x34, 0x12}.
		bytes[0] = (byte)i;
		bytes[1] = (byte)((i & 0xFF00) >> 8);
		bytes[2] = (byte)((i & 0xFF0000) >> 16);
		bytes[3] = (byte)((i & 0xFF000000u) >> 24);
	}

	internal static void WriteUInt32(uint i, byte[] bytes, int offset)
	{
		// Uses the same layout as WriteUInt32 but starts at offset, and bytes outside offset
		// through offset+3 are left untouched.
		bytes[offset] = (byte)i;
		bytes[offset + 1] = (byte)((i & 0xFF00) >> 8);
		bytes[offset + 2] = (byte)((i & 0xFF0000) >> 16);
		bytes[offset + 3] = (byte)((i & 0xFF000000u) >> 24);
	}

	internal static byte[] GetBytesUInt64(ulong i)
	{
		byte[] bytes = new byte[8];
		WriteUInt64(i, bytes);
		return bytes;
	}

	internal static void WriteUInt64(ulong i, byte[] bytes)
	{
		bytes[0] = (byte)i;
		bytes[1] = (byte)((i & 0xFF00L) >> 8);
		bytes[2] = (byte)((i & 0xFF0000L) >> 16);
		bytes[3] = (byte)((i & 0xFF000000L) >> 24);
		bytes[4] = (byte)((i & 0xFF00000000L) >> 32);
		bytes[5] = (byte)((i & 0xFF0000000000L) >> 40);
		bytes[6] = (byte)((i & 0xFF000000000000L) >> 48);
		bytes[7] = (byte)((i & 0xFF00000000000000uL) >> 56);
	}

	internal static byte[] GetBytesUInt16BigEndian(ushort i)
	{
		byte[] bytes = new byte[2];
		WriteUInt16BigEndian(i, bytes);
		return bytes;
	}

	internal static void WriteUInt16BigEndian(ushort i, byte[] bytes)
	{
		// The high byte goes first, so 0x1234 becomes {0x12, 0x34}.
		bytes[0] = (byte)(i >> 8);
		bytes[1] = (byte)i;
	}

	internal static void WriteUInt16BigEndian(ushort i, byte[] bytes, int offset)
	{
		bytes[offset] = (byte)(i >> 8);
		bytes[offset + 1] = (byte)i;
	}

	internal static void WriteUInt32BigEndian(uint i, byte[] bytes)
	{
		bytes[0] = (byte)((i & 0xFF000000u) >> 24);
		bytes[1] = (byte)((i & 0xFF0000) >> 16);
		bytes[2] = (byte)((i & 0xFF00) >> 8);
		bytes[3] = (byte)i;
	}

	internal static void WriteUInt32BigEndian(uint i, byte[] bytes, int offset)
	{
		// The post-increments step offset through the four positions, so the lowest byte lands at
		// offset+3.
		bytes[offset++] = (byte)((i & 0xFF000000u) >> 24);
		bytes[offset++] = (byte)((i & 0xFF0000) >> 16);
		bytes[offset++] = (byte)((i & 0xFF00) >> 8);
		bytes[offset] = (byte)i;
	}

	internal static byte[] GetBytesUInt32BigEndian(uint i)
	{
		byte[] bytes = new byte[4];
		WriteUInt32BigEndian(i, bytes);
		return bytes;
	}

	internal static byte[] GetBytesUInt64BigEndian(ulong i)
	{
		return new byte[8]
		{
			(byte)((i & 0xFF00000000000000uL) >> 56),
			(byte)((i & 0xFF000000000000L) >> 48),
			(byte)((i & 0xFF0000000000L) >> 40),
			(byte)((i & 0xFF00000000L) >> 32),
			(byte)((i & 0xFF000000L) >> 24),
			(byte)((i & 0xFF0000L) >> 16),
			(byte)((i & 0xFF00L) >> 8),
			(byte)i
		};
	}

	internal static ushort ReadUInt16BigEndian(byte[] b)
	{
		return (ushort)((b[0] << 8) | b[1]);
	}

	internal static uint ReadUInt32BigEndian(byte[] b, int offset)
	{
		// Example: {0x12, 0x34, 0x56, 0x78} starting at offset reads as 0x12345678.
		return (uint)((b[offset] << 24) | (b[offset + 1] << 16) | (b[offset + 2] << 8) | b[offset + 3]);
	}

	internal static uint ReadUInt32BigEndian(byte[] b)
	{
		return (uint)((b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3]);
	}

	internal static ulong ReadUInt64BigEndian(byte[] b)
	{
		// As in ReadUInt64, the high bytes are widened to long so that shifts of 32 and more are
		// not masked, and the last byte needs no shift.
		return (ulong)(((long)b[0] << 56) | ((long)b[1] << 48) | ((long)b[2] << 40) | ((long)b[3] << 32) | ((long)b[4] << 24) | ((long)b[5] << 16) | ((long)b[6] << 8) | b[7]);
	}
}
