using System;
using System.Text;

/// <summary>
/// Header of a flash record or group. Layout from its first byte, little-endian: mode (1),
/// number (1), rows (2, 65535 when erased), values per row (2), row bytes (2), sweeps per second
/// (1), start frequency in kHz (4), step in Hz (4), header bytes (2), name (16, ASCII).
/// </summary>
internal sealed class EntryHeader
{
	private readonly HeaderMode mode;
	private readonly byte level;
	private readonly ushort width;
	private readonly ushort index;
	private readonly ushort dataSize;
	private byte status;
	private readonly uint length;
	private readonly uint crc;
	private readonly ushort headerSize;
	private readonly string name;

	public EntryHeader(ref byte[] data, uint offset, HeaderMode mode)
	{
		int at = (int)offset;
		this.mode = mode;
		level = data[at + 1];
		width = BitConverter.ToUInt16(data, at + 2);
		index = BitConverter.ToUInt16(data, at + 4);
		dataSize = BitConverter.ToUInt16(data, at + 6);
		status = data[at + 8];
		length = BitConverter.ToUInt32(data, at + 9);
		crc = BitConverter.ToUInt32(data, at + 13);
		headerSize = BitConverter.ToUInt16(data, at + 17);
		name = Encoding.ASCII.GetString(data, at + 19, 16).TrimEnd('\0', '\xFF', ' ');
	}

	public HeaderMode Mode() => mode;

	// The record's number.
	public byte Level() => level;

	// Rows (sweeps) in the record; 65535 when erased.
	public ushort Width() => width;

	// Level values in a row.
	public ushort Index() => index;

	// Bytes in a row.
	public ushort DataSize() => dataSize;

	// Sweeps per second.
	public byte Status() => status;

	public void SetStatus(byte value) => status = value;

	// Start frequency in kHz.
	public uint Length() => length;

	// Step in Hz.
	public uint Crc() => crc;

	public ushort HeaderSize() => headerSize;

	public string Name() => name;

	public override string ToString()
	{
		return level + " " + name + " " + width + "x" + index + " " + length + " kHz +" + crc + " Hz";
	}
}

/// <summary>
/// A data block of a record: where it starts and its first row's size byte.
/// </summary>
internal sealed class Tile
{
	private readonly uint offset;
	private readonly byte rowUnits;

	public Tile(ref byte[] data, uint offset)
	{
		this.offset = offset;
		rowUnits = data[offset + 1];
	}

	public override string ToString()
	{
		return offset + " " + rowUnits * 16;
	}
}
