/*
 * A message that carries one text value as bytes in a chosen encoding and reports the Remove
 * packet type. The text is encoded once at construction. WriteTag writes it after the base fields,
 * ResetState reads it back as binary, and GetText decodes it with the same encoding.
 */
using System;
using System.Text;

internal sealed class TextField : MessageHandlerBase
{
	private byte[] textBytes;

	private Encoding textEncoding;

	public TextField(uint version, uint length, string sourceUuid, Encoding encoding, Action<ErrorInfo> completed)
		: base(version, length, completed)
	{
		// The encoding must be set before SetText, because SetText encodes with it.
		SetEncoding(encoding);
		SetText(sourceUuid);
	}

	public override SftpPacketType GetPacketType()
	{
		return SftpPacketType.Remove;
	}

	public string GetText()
	{
		return GetEncoding().GetString(textBytes, 0, textBytes.Length);
	}

	private void SetText(string sourceUuid)
	{
		textBytes = GetEncoding().GetBytes(sourceUuid);
	}

	public Encoding GetEncoding()
	{
		return textEncoding;
	}

	private void SetEncoding(Encoding encoding)
	{
		textEncoding = encoding;
	}

	protected override int GetHeaderLength()
	{
		// This counts encoded bytes, not characters; for example, two 3-byte UTF-8 characters add
		// 4 + 6.
		return base.GetHeaderLength() + 4 + textBytes.Length;
	}

	protected override void ResetState()
	{
		base.ResetState();
		textBytes = ReadBinary();
	}

	protected override void WriteTag()
	{
		base.WriteTag();
		WriteBinary(textBytes);
	}
}
