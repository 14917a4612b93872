using System;
using System.Text;

/// <summary>
/// The serial reader's ring of received bytes. Reading and writing happen on the reader thread.
/// Strings map one byte to one character (code page 28591).
/// </summary>
internal sealed class CircularBuffer
{
	private readonly byte[] ring;

	private int head;

	private int count;

	public CircularBuffer(int capacity)
	{
		ring = new byte[capacity];
	}

	public int Count()
	{
		return count;
	}

	public int FreeSpace()
	{
		return ring.Length - count;
	}

	private byte At(int offset)
	{
		return ring[(head + offset) % ring.Length];
	}

	/// <summary>
	/// Appends the bytes; those that do not fit are dropped.
	/// </summary>
	public void Write(byte[] data, int length)
	{
		length = Math.Min(length, FreeSpace());
		for (int i = 0; i < length; i++)
		{
			ring[(head + count + i) % ring.Length] = data[i];
		}
		count += length;
	}

	public void Clear()
	{
		head = 0;
		count = 0;
	}

	public void Skip(int length)
	{
		length = Math.Min(Math.Max(length, 0), count);
		head = (head + length) % ring.Length;
		count -= length;
	}

	public bool StartsWith(string prefix)
	{
		if (count < prefix.Length)
		{
			return false;
		}
		for (int i = 0; i < prefix.Length; i++)
		{
			if (At(i) != (byte)prefix[i])
			{
				return false;
			}
		}
		return true;
	}

	public bool HasLineEndingAt(int offset)
	{
		return offset >= 0 && offset + 1 < count && At(offset) == 13 && At(offset + 1) == 10;
	}

	/// <summary>
	/// Offset of the next two-byte line ending at or after from (-1: from the start), or -1.
	/// </summary>
	public int IndexOfLineEnding(int from)
	{
		for (int i = Math.Max(from, 0); i + 1 < count; i++)
		{
			if (HasLineEndingAt(i))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The first length bytes as one copy; they stay in the ring when peek is set.
	/// </summary>
	public Segment<byte> ReadSegment(int length, bool peek)
	{
		length = Math.Min(length, count);
		byte[] data = new byte[length];
		for (int i = 0; i < length; i++)
		{
			data[i] = At(i);
		}
		if (!peek)
		{
			Skip(length);
		}
		return new Segment<byte>(data, 0, length);
	}

	public string ReadString(int length, bool peek)
	{
		Segment<byte> data = ReadSegment(length, peek);
		return Encoding.GetEncoding(28591).GetString(data.ToBuffer().ToArray());
	}

	/// <summary>
	/// The total bytes from the head less the first skip bytes (a header), as the part up to the
	/// ring's end and the part that wrapped; false when fewer than total bytes are there.
	/// </summary>
	public bool TryReadSegments(out SegmentPair data, int total, int skip, bool peek)
	{
		data = null;
		if (total > count || skip > total)
		{
			return false;
		}
		int start = (head + skip) % ring.Length;
		int length = total - skip;
		int firstLength = Math.Min(length, ring.Length - start);
		Segment<byte> first = new Segment<byte>(CopyOf(start, firstLength), 0, firstLength);
		Segment<byte>? second = null;
		if (firstLength < length)
		{
			second = new Segment<byte>(CopyOf(0, length - firstLength), 0, length - firstLength);
		}
		data = new SegmentPair(first, second);
		if (!peek)
		{
			Skip(total);
		}
		return true;
	}

	private byte[] CopyOf(int start, int length)
	{
		byte[] copy = new byte[length];
		Array.Copy(ring, start, copy, 0, length);
		return copy;
	}

	/// <summary>
	/// Realigns on a frame that did not end where its header said: drops the bytes up to the
	/// first line ending before the expected frame end that is followed by the frame's first
	/// byte, and says whether it did.
	/// </summary>
	public bool TryReadFrame(ushort pointCount, bool dropBroken, int headerLength)
	{
		if (count == 0)
		{
			return false;
		}
		byte marker = At(0);
		int frameEnd = Math.Min(headerLength + pointCount, count - 2);
		for (int i = 1; i < frameEnd; i++)
		{
			if (HasLineEndingAt(i) && At(i + 2) == marker)
			{
				if (dropBroken)
				{
					Skip(i + 2);
				}
				return true;
			}
		}
		return false;
	}
}
