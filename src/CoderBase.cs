/*
 * Base for binary message types: a subclass supplies ReadContent and WriteContent, and this class
 * points the shared buffer field at the right stream before calling either one. Because of that,
 * the protected read and write helpers only work inside those callbacks. Serialize creates a
 * stream, lets the subclass write into it and returns its bytes. Deserialize wraps the caller's
 * bytes and lets the subclass parse them. Fixed-width integers are read through ByteConverter's
 * big-endian readers, and strings and blobs go through the stream's own helpers.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal abstract class CoderBase
{
	private BufferStream buffer;

	protected abstract void ReadContent();

	protected abstract void WriteContent();

	protected CoderBase()
	{
	}

	internal static readonly Encoding AsciiEncoding = Encoding.ASCII;
	internal static readonly Encoding Utf8Encoding = Encoding.UTF8;

	protected BufferStream GetBuffer()
	{
		return buffer;
	}

	protected bool IsAtEnd()
	{
		return buffer.Position >= buffer.Length;
	}

	protected virtual int GetInitialCapacity()
	{
		return 0;
	}

	public byte[] Serialize()
	{
		int capacity = GetInitialCapacity();
		// A capacity of -1 selects 64 bytes; any other value, including the default 0, is passed
		// through unchanged.
		BufferStream stream = new BufferStream(capacity != -1 ? capacity : 64);
		__n7defb97d611f21b6fd1b5d54(stream);
		return stream.ToArray();
	}

	/// <summary>
	/// Virtual hook for subclasses that wrap the write. The buffer must be assigned before
	/// WriteContent runs, or the write helpers would act on a null or stale stream.
	/// </summary>
	protected virtual void __n7defb97d611f21b6fd1b5d54(BufferStream stream)
	{
		buffer = stream;
		WriteContent();
	}

	public void Deserialize(byte[] data)
	{
		if (data == null) {
			throw new ArgumentNullException(StringTable.Lookup(1231912424));
		}
		Load(data, 0, data.Length);
	}

	public void Deserialize(byte[] data, int offset, int count)
	{
		if (data == null) {
			throw new ArgumentNullException(StringTable.Lookup(1231912415));
		}
		Load(data, offset, count);
	}

	/// <summary>
	/// Each load replaces the buffer, so any earlier position or stream is dropped.
	/// </summary>
	private void Load(byte[] data, int offset, int count)
	{
		buffer = new BufferStream(data, offset, count);
		ReadContent();
	}

	protected byte[] ReadRemaining()
	{
		// The count is whatever remains from the current position to the end, so an exhausted
		// buffer yields an empty array.
		int count = (int)(buffer.Length - buffer.Position);
		byte[] result = new byte[count];
		buffer.Read(result, 0, count);
		return result;
	}

	protected byte[] ReadBytes(int count)
	{
		byte[] result = new byte[count];
		// A short read throws. For example, with 3 bytes left, ReadUInt32 asks for 4 and fails
		// here.
		if (buffer.Read(result, 0, count) < count) {
			throw new ArgumentOutOfRangeException(StringTable.Lookup(1231912386));
		}
		return result;
	}

	protected byte ReadByte()
	{
		int value = buffer.ReadByte();
		// ReadByte returns -1 at the end of the stream, which is turned into an exception here.
		if (value < 0) {
			throw new InvalidOperationException(StringTable.Lookup(1231912393));
		}
		return (byte)value;
	}

	protected bool ReadBool()
	{
		return ReadByte() != 0;
	}

	protected ushort ReadUInt16()
	{
		return ByteConverter.ReadUInt16BigEndian(ReadBytes(2));
	}

	protected uint ReadUInt32()
	{
		return ByteConverter.ReadUInt32BigEndian(ReadBytes(4));
	}

	protected ulong ReadUInt64()
	{
		return ByteConverter.ReadUInt64BigEndian(ReadBytes(8));
	}

	protected string ReadString(Encoding encoding)
	{
		return buffer.O1pkLaWL1eyAiCdhgGr(encoding);
	}

	protected byte[] ReadBlob()
	{
		return buffer.DG6WS4mDGNasO9();
	}

	protected string[] ReadStringArray()
	{
		// String.Split on an empty string returns one empty element, not an empty array.
		return ReadString(CoderBase.AsciiEncoding).Split(new char[] { ',' });
	}

	protected IDictionary<string, string> ReadDictionary()
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		// Pairs are read until the buffer ends, so a dictionary must be the last field. A repeated
		// key makes Dictionary.Add throw.
		while (!IsAtEnd()) {
			string key = ReadString(CoderBase.AsciiEncoding);
			string value = ReadString(CoderBase.AsciiEncoding);
			result.Add(key, value);
		}
		return result;
	}

	protected void Write(byte[] data)
	{
		buffer.RT8CbLzXdPOx1W(data);
	}

	protected void Write(byte[] data, int offset, int count)
	{
		buffer.Write(data, offset, count);
	}

	protected void Write(byte value)
	{
		buffer.WriteByte(value);
	}

	protected void Write(bool value)
	{
		Write(value ? (byte)1 : (byte)0);
	}

	protected void Write(uint value)
	{
		buffer.Nnzo7ZnyIs2ThZh(value);
	}

	protected void Write(ulong value)
	{
		buffer.I04jFXDLoiH6A90kr7UpDFP5p9h(value);
	}

	protected void Write(string value)
	{
		Write(value, CoderBase.Utf8Encoding);
	}

	protected void Write(string value, Encoding encoding)
	{
		buffer.JgTRKXd9XmBMLObFD77r4mCoXOMO0(value, encoding);
	}

	protected void WriteBlob(byte[] data)
	{
		buffer.TDT0StQRSJMEZedAp(data);
	}

	protected void WriteRange(byte[] data, int offset, int count)
	{
		buffer.nUhJkdHqgcFRHW9Ur(data, offset, count);
	}

	protected void Write(Block block)
	{
		buffer.PtSgzNBQiuKzGiWENrgK68OKzUgET4(block);
	}

	protected void Write(string[] values)
	{
		Write(string.Join(StringTable.Lookup(1231844216), values), CoderBase.AsciiEncoding);
	}

	protected void Write(IDictionary<string, string> values)
	{
		// No entry count is written, so the reader depends on the dictionary ending the content.
		foreach (KeyValuePair<string, string> entry in values) {
			Write(entry.Key, CoderBase.AsciiEncoding);
			Write(entry.Value, CoderBase.AsciiEncoding);
		}
	}
}
