/*
 * Holds a zero-terminated byte string of up to 51 bytes inline as separate byte fields, next to an
 * integer Tag and a flag, in a stack-only ref struct. AsSpan and GetPointer both address the bytes
 * from byte0. GetLength and ToString read those bytes up to the first zero.
 */
using System;
using System.Text;

internal ref struct InlineNameBuffer
{
	public int Tag;

	public bool IsFlagged;

	private byte byte0;

	private byte byte1;

	private byte byte2;

	private byte byte3;

	private byte byte4;

	private byte byte5;

	private byte byte6;

	private byte byte7;

	private byte byte8;

	private byte byte9;

	private byte byte10;

	private byte byte11;

	private byte byte12;

	private byte byte13;

	private byte byte14;

	private byte byte15;

	private byte byte16;

	private byte byte17;

	private byte byte18;

	private byte byte19;

	private byte byte20;

	private byte byte21;

	private byte byte22;

	private byte byte23;

	private byte byte24;

	private byte byte25;

	private byte byte26;

	private byte byte27;

	private byte byte28;

	private byte byte29;

	private byte byte30;

	private byte byte31;

	private byte byte32;

	private byte byte33;

	private byte byte34;

	private byte byte35;

	private byte byte36;

	private byte byte37;

	private byte byte38;

	private byte byte39;

	private byte byte40;

	private byte byte41;

	private byte byte42;

	private byte byte43;

	private byte byte44;

	private byte byte45;

	private byte byte46;

	private byte byte47;

	private byte byte48;

	private byte byte49;

	private byte byte50;

	/// <summary>
	/// The span covers 51 bytes from byte0, which are byte0 through byte50 as consecutive fields.
	/// It refers to this instance's own storage and is valid only while that instance is.
	/// </summary>
	public unsafe FixedSpan<byte> AsSpan()
	{
		FixedSpan<byte> result = new FixedSpan<byte>(PointerHelper.AsPointer<byte>(ref byte0), 51);
		return result;
	}

	/// <summary>
	/// Returns a raw pointer to byte0 with no length attached, so callers must stay within the 51
	/// bytes.
	/// </summary>
	public unsafe byte* GetPointer()
	{
		byte* result = (byte*)PointerHelper.AsPointer<byte>(ref byte0);
		return result;
	}

	/// <summary>
	/// The length is the index of the first zero byte. For example, the bytes 'a','b',0 give 2.
	/// </summary>
	public int GetLength()
	{
		int result = CharSequenceParser.IndexOf(AsSpan(), (byte)0);
		return result;
	}

	/// <summary>
	/// Marked Conditional on DEBUG, so calls to it are removed when DEBUG is not defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	public void DebugTrace()
	{
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append('[');
		stringBuilder.Append('"');
		FixedSpan<byte> span = AsSpan();
		// Each byte becomes the char with the same code value. The loop stops at the first zero or
		// after 51 bytes, so an unterminated buffer still ends; 'a','b',0 gives ["ab" followed by
		// the fields.
		for (int i = 0; i < 51; i++)
		{
			byte b = span[i];
			if (b == 0)
			{
				break;
			}
			stringBuilder.Append((char)b);
		}
		stringBuilder.Append('"');
		// Tag and IsFlagged follow the quoted text, each after a label taken from StringTable.
		stringBuilder.Append(StringTable.Lookup(1231900126) + Tag);
		stringBuilder.Append(StringTable.Lookup(1231900111) + IsFlagged);
		stringBuilder.Append(']');
		return stringBuilder.ToString();
	}
}
