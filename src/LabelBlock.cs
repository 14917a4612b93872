/*
 * A binary block whose fixed ASCII header comes from the string table. It carries UTF-8 text and a
 * 32-bit tag, both written after the base payload.
 */
using System.Linq;
using System.Text;

internal sealed class LabelBlock : BinaryBlock
{
	private byte[] textBytes;

	private uint tag;

	public LabelBlock(string nSerial, uint nVersion)
		: base(CoderBase.AsciiEncoding.GetBytes(StringTable.Lookup(1231910834)), true)
	{
		SetText(nSerial);
		SetTag(nVersion);
	}

	public string GetText()
	{
		return CoderBase.Utf8Encoding.GetString(textBytes, 0, textBytes.Length);
	}

	private void SetText(string nSerial)
	{
		textBytes = CoderBase.Utf8Encoding.GetBytes(nSerial);
	}

	public uint GetTag()
	{
		return tag;
	}

	private void SetTag(uint nVersion)
	{
		tag = nVersion;
	}

	/// <summary>
	/// Must match WritePayload: the base size plus the UTF-8 text bytes and two 4-byte amounts, one
	/// of them the uint tag. The text counts in bytes, so "é" adds 2, not 1.
	/// </summary>
	protected override int ComputeSize()
	{
		return base.ComputeSize() + 4 + textBytes.Length + 4;
	}

	protected override void WritePayload()
	{
		base.WritePayload();
		WriteBlob(textBytes);
		Write(GetTag());
	}
}
