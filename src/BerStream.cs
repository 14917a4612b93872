using System;
using System.Collections.Generic;

/// <summary>
/// Reads or writes tag-length-value elements: a tag byte, a length, then the value bytes. One
/// instance is used for either writing or reading, not both.
/// </summary>
internal sealed class BerStream
{
    #region Private Fields
    private readonly List<byte> buffer;
    // Current read position in the buffer.
    private int offset;
    // End position in the buffer.
    private readonly int end;
    #endregion
    #region Constructor
    /// <summary>
    /// Creates a buffer for writing.
    /// </summary>
    public BerStream()
    {
        buffer = new List<byte>();
    }
    #endregion
    #region Constructor
    /// <summary>
    /// Creates a buffer from the specified input bytes.
    /// The leading tag and length are read from it immediately so that the
    /// end of the enclosing element is known.
    /// </summary>
    /// <param name="bytes">
    /// The bytes to construct the buffer from.
    /// </param>
    public BerStream(byte[] bytes)
    {
        buffer = new List<byte>(bytes);
        GetNextByte();
        int length = ReadLength();
        // The end is an absolute offset just past the enclosing element, so IsAtEnd works only for
        // reads made inside that element.
        end = offset + length;
    }
    #endregion
    #region Public Methods
    /// <summary>
    /// Returns whether the read position has reached the end of the enclosing element.
    /// </summary>
    /// <returns></returns>
    public bool IsAtEnd()
    {
        return offset >= end;
    }

    /// <summary>
    /// Returns the buffer contents wrapped as a sequence, with the
    /// sequence tag and the length prepended.
    /// </summary>
    /// <returns>
    /// A byte array of the sequence, including the leading 48.
    /// </returns>
    public byte[] ToArray()
    {
        // Prepend length.
        IEnumerable<byte> packetLength = ConvertIntToProtoBuf(buffer.Count);
        // The length must be measured before the tag is inserted, since it covers the contents
        // only. Calling this twice wraps the buffer again.
        buffer.InsertRange(0, packetLength);

        // Prepend sequence tag (48).
        buffer.Insert(0, 48);

        return buffer.ToArray();
    }

    /// <summary>
    /// Read an integer element (tag 2) of at most 4 bytes from the buffer.
    /// </summary>
    /// <returns>
    /// The int value read from the buffer.
    /// </returns>
    /// <exception cref="System.InvalidOperationException">
    /// If the tag is wrong, the value is wider than 4 bytes or the buffer ends early.
    /// </exception>
    public int ReadInt()
    {
        int packetType = GetNextByte();
        if (packetType != 2)
        {
            throw new InvalidOperationException(StringTable.Lookup(1231880742));
        }

        int width = ReadLength();
        var bytes = GetNextBytes(width);
        // The bytes are consumed before the width check, so the position has moved past the value
        // even when this throws.
        if (width > 4)
        {
            throw new InvalidOperationException(StringTable.Lookup(1231880820));
        }
        else
        {
            int value = 0;
            // Bytes are big-endian. Example: width 2 with bytes 0x01 0x2C gives 0x012C = 300. A
            // 4-byte value with its top bit set comes out negative, and shorter values are never
            // sign-extended.
            int shift = (width - 1) * 8;
            for (var i = 0; i < width; i++)
            {
                value |= bytes[i] << shift;
                shift = shift - 8;
            }
            return value;
        }
    }

    /// <summary>
    /// Write a Boolean element to the buffer.
    /// </summary>
    /// <param name="v">
    /// The boolean value to write.
    /// </param>
    public void WriteBool(bool v)
    {
        buffer.Add(1);  // Tag
        buffer.Add(1);  // Length
        buffer.Add((byte)(v ? 1 : 0));  // Value
    }
    
    /// <summary>
    /// Write an unsigned integer to the buffer.
    /// </summary>
    public void WriteUInt(uint v)
    {
        // The value always uses the full byte array from the converter, even when fewer bytes
        // would hold it.
        var uintBytes = ByteConverter.GetBytesUInt32BigEndian(v);
        buffer.Add(2); // Tag

        var bytes = ConvertIntToProtoBuf(uintBytes.Length);
        WriteRange(bytes);
        WriteRange(uintBytes);
    }

    /// <summary>
    /// Write a byte array to the buffer.
    /// </summary>
    public void WriteBytes(byte[] bytes)
    {
        buffer.Add(4);

        IEnumerable<byte> length = ConvertIntToProtoBuf(bytes.Length);
        WriteRange(length);
        WriteRange(bytes);
    }

    /// <summary>
    /// Write an object identifier to the buffer.
    /// </summary>
    public void WriteObjectId(Asn1ObjectId objectId)
    {
        // The first two components share one value; every value is then stored
        // 7 bits per byte, with the high bit set on all but the last byte.
        ulong[] numbers = new ulong[objectId.hsx().Length - 1];

        numbers[0] = objectId.hsx()[0] * 40UL + objectId.hsx()[1];
        // Offsets are in bytes: this skips the first two ulongs of the source and fills from the
        // second slot of the target.
        System.Buffer.BlockCopy(objectId.hsx(), 16, numbers, 8, (objectId.hsx().Length - 2) * 8);

        var res = new List<byte>();
        foreach (var number in numbers)
        {
            var n = number;
            var nbytes = new byte[8];
            var nbyte = nbytes.Length - 1;

            var currentByte = (byte)(n & 127);

            do
            {
                nbytes[nbyte] = currentByte;
                // The first byte produced is the last one written, so it keeps its high bit clear
                // and ends the value.
                if (nbyte < nbytes.Length - 1)
                {
                    nbytes[nbyte] = (byte)(nbytes[nbyte] | 128); //set continuation bit
                }
                n >>= 7;
                currentByte = (byte)(n & 127);
                nbyte--;
            }
            while (n > 0);
            nbyte += 1; //because we subtracted 1 at the end of the last loop
            for (int i = nbyte; i < nbytes.Length; i++)
            {
                res.Add(nbytes[i]);
            }
        }

        buffer.Add(6);
        IEnumerable<byte> length = ConvertIntToProtoBuf(res.Count);
        WriteRange(length);
        WriteRange(res);
    }
    
    /// <summary>
    /// Write a null element to the buffer.
    /// </summary>
    public void WriteNull()
    {
        buffer.Add(5);
        buffer.Add(0);
    }

    /// <summary>
    /// Append an existing BerStream, wrapped as a sequence, to this one.
    /// </summary>
    public void WriteEncoded(BerStream other)
    {
        var bytes = other.ToArray();
        buffer.AddRange(bytes);
    }

    #endregion
    #region Private Methods
    /// <summary>
    /// Example: 200 becomes 0x81 0xC8, 300 becomes 0x82 0x01 0x2C, and 100 stays the single byte
    /// 0x64.
    /// </summary>
    private static IEnumerable<byte> ConvertIntToProtoBuf(int v)
    {
        // if value > 7 bits (max 0x7F):
        if (v > 0x7F )
        {
            // Find how many more bytes we need (bytes hold 8 usable bits)
            var numBytes = 1;
            var shiftedValue = v;
            while ((shiftedValue >>= 8) != 0)
            {
                numBytes++;
            }

            var bytes = new byte[numBytes + 1];

            // First byte indicates number of bytes to read. Most Significant Bit indicates extend number of bytes to read.
            bytes[0] = (byte)(numBytes | 0x80);

            var shifts = (numBytes - 1) * 8;
            var byteIndex = 1;

            // Add remaining bytes, most significant first.
            while (shifts >= 0)
            {
                bytes[byteIndex] = (byte)(v >> shifts);
                shifts -= 8;
                byteIndex++;
            }

            return bytes;
        }
        else
        {
            return new[] { (byte)v };  // Short form: the length fits in one byte.
        }
    }

    private int ReadLength()
    {
        var widthFlag = GetNextByte();

        // 0x80 alone marks an indefinite length, which is not handled here.
        if (widthFlag == 0x80)
        {
            throw new NotSupportedException(StringTable.Lookup(1231880771));
        }
        else if (widthFlag > 0x7F)
        {
            var numBytes = widthFlag & 0x7F;
            // More than 4 length bytes cannot fit in an int.
            if (numBytes > 4)
            {
                throw new InvalidOperationException(string.Format(StringTable.Lookup(1231880862), numBytes));
            }
            var value = 0;
            for (byte i = 0; i < numBytes; i++)
            {
                var newByte = GetNextByte();
                value = (value << 8) + newByte;
            }
            // Four length bytes with the top bit set overflow into a negative int.
            if (value < 0)
            {
                throw new InvalidOperationException(StringTable.Lookup(1231880917));
            }
            return value;
        }
        else
        {
            return widthFlag;
        }
    }

    private void WriteRange(IEnumerable<byte> bytes)
    {
        buffer.AddRange(bytes);
    }

    private byte GetNextByte()
    {
        if (offset >= buffer.Count)
        {
            throw new InvalidOperationException(StringTable.Lookup(1231880998));
        }
        return buffer[offset++];
    }

    private byte[] GetNextBytes(int numBytes)
    {
        if (offset + numBytes > buffer.Count)
        {
            throw new InvalidOperationException(StringTable.Lookup(1231880998));
        }
        var bytes = new byte[numBytes];
        buffer.CopyTo(offset, bytes, 0, numBytes);
        offset += numBytes;
        return bytes;
    }
    #endregion
}
