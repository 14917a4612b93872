/*
 * Base for packets that carry a 4-byte length in front of what the base coder writes. The override
 * reserves the slot, lets the base write the packet, then seeks back to fill in the length.
 * WriteTag writes the abstract packet type as one byte.
 */
#pragma warning disable 1591
#pragma warning disable IDE1006, IDE0060

using System.Globalization;
using System.IO;

internal abstract class PacketBase2 : CoderBase
{
    public abstract SftpPacketType __nddb2eacc7ff52db6551661d3();
	protected PacketBase2()
	{
	}
	/// <summary>
	/// Five bytes: the 4-byte length slot plus one tag byte.
	/// </summary>
	protected override int GetHeaderLength()
	{
		return 5;
	}

	protected override void ResetState()
	{
	}

	protected override void WriteTag()
	{
		Write((byte)this.__nddb2eacc7ff52db6551661d3());
	}

    protected override void __n7defb97d611f21b6fd1b5d54(BufferStream stream)
    {
        var num = stream.Position;
		stream.Seek(4L, SeekOrigin.Current);
		base.__n7defb97d611f21b6fd1b5d54(stream);
		var position = stream.Position;
		// The length leaves out its own 4-byte slot. Starting at 10 and ending at 25 gives 25 - 10
		// - 4 = 11.
		var num2 = position - num - 4L;
		stream.Position = num;
		stream.Nnzo7ZnyIs2ThZh((uint)num2);
		// Restores the end position so that later writes continue after the packet.
		stream.Position = position;
	}

	protected KeyBlob BuildKey()
	{
		return KeyBlob.jkg(this.ddu());
	}

	public override string ToString()
	{
		// The "D" format prints the packet type's numeric value, not its name.
		return string.Format(CultureInfo.CurrentCulture, "{0:D}", new object[] { this.__nddb2eacc7ff52db6551661d3() });
	}
}
#pragma warning restore IDE1006, IDE0060
#pragma warning restore 1591
