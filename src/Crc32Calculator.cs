using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

[System.Runtime.InteropServices.Guid("ebc25cf6-9120-4283-b972-0e5520d0000C")]
[System.Runtime.InteropServices.ComVisible(true)]
[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
internal sealed class Crc32Calculator
{
    private uint polynomial;
    private long totalBytesRead;

    private bool reverseBits;

    private uint[] crcTable;

    public Crc32Calculator()
        : this(false)
    {
    }

    public Crc32Calculator(bool reverseBits)
        : this(-306674912, reverseBits)
    {
    }

    private uint register = uint.MaxValue;

    public Crc32Calculator(int polynomial, bool reverseBits)
    {
        this.reverseBits = reverseBits;
        this.polynomial = (uint)polynomial;
        this.GenerateLookupTable();
    }

    public long GetTotalBytes() => totalBytesRead;

    /// <summary>
    /// Indicates the current CRC for all bytes scanned thus far. This is the
    /// bit-wise complement of the running CRC register that is maintained by this
    /// code.
    /// </summary>
    ///
    /// <remarks>
    ///   <para>
    ///     Useful for verification that the CRC is equal to the CRC in a zip
    ///     file.  Some software seems to represent the CRC value in an
    ///     entry header as the complement of the running value, that is, what
    ///     the GetCrc32() method returns.
    ///   </para>
    /// </remarks>
    public int GetCrc32()
    {
        return ~(int)register;
    }

    /// <summary>
    /// Compute the CRC32 for the given stream. Call Reset() first, if you need to.
    /// This method updates the internal state of this object instance. If you want to
    /// compute the CRC for multiple distinct streams, call this method once on each set
    /// of input.
    /// </summary>
    /// <exception cref="T:System.Exception">Thrown if the Read() fails.</exception>
    public int ComputeCrc32(Stream input) => this.ComputeCrc32AndCopy(input, null);

    public int ComputeCrc32AndCopy(Stream input, Stream output)
    {
        if (input == null)
            throw new Exception(StringTable.Lookup(1231826590));
        byte[] buffer = new byte[8192];
        int count = 8192;
        this.totalBytesRead = 0L;
        int bytesRead = input.Read(buffer, 0, count);
        if (output != null)
            output.Write(buffer, 0, bytesRead);
        // UpdateBlock counts the bytes it takes.
        while (bytesRead > 0)
        {
            this.UpdateBlock(buffer, 0, bytesRead);
            bytesRead = input.Read(buffer, 0, count);
            if (output != null)
                output.Write(buffer, 0, bytesRead);
        }
        return ~(int)this.register;
    }

    /// <summary>
    ///   Get the CRC32 for the given (word,byte) combo.
    /// </summary>
    ///
    /// <param name="W">The word to start with.</param>
    /// <param name="B">The byte to combine it with.</param>
    ///
    /// <returns>The CRC-ized result.</returns>
    public int ApplyByte(int W, byte B)
    {
        return this.ComputeTableStep((uint)W, B);
    }

    internal int ComputeTableStep(uint W, byte B)
    {
        return (int)(this.crcTable[((int)W ^ (int)B) & (int)byte.MaxValue] ^ (W >> 8));
    }

    /// <summary>
    ///   Update the value for the running CRC32 using the given block of bytes.
    ///   This is useful when using the CRC32() class in a Stream.
    /// </summary>
    ///
    /// <param name="buffer">block of bytes to slurp</param>
    /// <param name="offset">starting point in the block</param>
    /// <param name="count">how many bytes within the block to slurp</param>
    public void UpdateBlock(byte[] buffer, int offset, int count)
    {
        if (buffer == null)
            throw new Exception(StringTable.Lookup(1231826663));
        for (int index = 0; index < count; ++index)
        {
            int position = offset + index;
            byte value = buffer[position];
            if (this.reverseBits)
            {
                uint tableIndex = this.register >> 24 ^ value;
                this.register = this.register << 8 ^ this.crcTable[(int)tableIndex];
            }
            else
            {
                uint tableIndex = this.register & byte.MaxValue ^ value;
                this.register = this.register >> 8 ^ this.crcTable[(int)tableIndex];
            }
        }
        this.totalBytesRead += count;
    }

    /// <summary>
    ///   Process one byte in the CRC.
    /// </summary>
    ///
    /// <param name="b">the byte to include into the CRC .  </param>
    public void UpdateByte(byte b)
    {
        if (this.reverseBits)
        {
            uint index = this.register >> 24 ^ b;
            this.register = this.register << 8 ^ this.crcTable[(int)index];
        }
        else
        {
            uint index = this.register & byte.MaxValue ^ b;
            this.register = this.register >> 8 ^ this.crcTable[(int)index];
        }
    }

    /// <summary>
    ///   Process a run of N identical bytes into the CRC.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     This method serves as an optimization for updating the CRC when a
    ///     run of identical bytes is found. Rather than passing in a buffer of
    ///     length n, containing all identical bytes b, this method accepts the
    ///     byte value and the length of the (virtual) buffer - the length of
    ///     the run.
    ///   </para>
    /// </remarks>
    ///
    /// <param name="b">the byte to include into the CRC.  </param>
    /// <param name="n">the number of times that byte should be repeated.  </param>
    public void UpdateByteRepeated(byte b, int n)
    {
        while (--n >= 0)
        {
            if (this.reverseBits)
            {
                uint tableIndex = this.register >> 24 ^ b;
                this.register = this.register << 8 ^ this.crcTable[(int)tableIndex];
            }
            else
            {
                uint tableIndex = this.register & byte.MaxValue ^ b;
                this.register = this.register >> 8 ^ this.crcTable[(int)tableIndex];
            }
        }
    }

    private static uint ReverseBits(uint x)
    {
        x = (x & 0x55555555U) << 1 | x >> 1 & 0x55555555U;
        x = (x & 0x33333333U) << 2 | x >> 2 & 0x33333333U;
        x = (x & 0x0F0F0F0FU) << 4 | x >> 4 & 0x0F0F0F0FU;
        return x << 24 | (x & 65280u) << 8 | x >> 8 & 65280u | x >> 24;
    }

    private static byte ReverseBits(byte b)
    {
        int num1 = (int)b * 131586;
        uint num2 = 17055760U;
        uint num3 = (uint)num1 & num2;
        uint num4 = (uint)(num1 << 2) & num2 << 1;
        return (byte)(16781313U * (num3 + num4) >> 24);
    }

    private void GenerateLookupTable()
    {
        this.crcTable = new uint[256];
        byte value = 0;
        do
        {
            uint crc = value;
            for (byte index = 8; index > (byte)0; --index)
            {
                if ((crc & 1) == 1)
                    crc = crc >> 1 ^ this.polynomial;
                else
                    crc >>= 1;
            }
            if (this.reverseBits)
                this.crcTable[(int)ReverseBits(value)] = ReverseBits(crc);
            else
                this.crcTable[value] = crc;
            ++value;
        }
        while (value != 0);
    }

    private uint MatrixTimes(uint[] matrix, uint vec)
    {
        uint sum = 0;
        int row = 0;
        while (vec != 0U)
        {
            if ((vec & 1) == 1)
                sum ^= matrix[row];
            vec >>= 1;
            ++row;
        }
        return sum;
    }

    private void MatrixSquare(uint[] square, uint[] mat)
    {
        for (int index = 0; index < 32; ++index)
            square[index] = MatrixTimes(mat, mat[index]);
    }

    /// <summary>
    ///   Combines the given CRC32 value with the current running total.
    /// </summary>
    /// <remarks>
    ///   This is useful when using a divide-and-conquer approach to
    ///   calculating a CRC.  Multiple threads can each calculate a
    ///   CRC32 on a segment of the data, and then combine the partial
    ///   CRC32 values at the end.  Allows easy multithreading.
    /// </remarks>
    public void CombineCrc(int crc2, int len2)
    {
        uint[] src = new uint[32];
        uint[] matrix = new uint[32];
        if (len2 == 0)
            return;
        uint crc1 = ~this.register;
        matrix[0] = this.polynomial;
        uint row = 1;
        for (int index = 1; index < 32; ++index)
        {
            matrix[index] = row;
            row <<= 1;
        }
        this.MatrixSquare(src, matrix);
        this.MatrixSquare(matrix, src);
        uint remaining = (uint)len2;
        do
        {
            this.MatrixSquare(src, matrix);
            if ((remaining & 1) == 1)
                crc1 = this.MatrixTimes(src, crc1);
            uint half = remaining >> 1;
            if (half != 0U)
            {
                this.MatrixSquare(matrix, src);
                if ((half & 1) == 1)
                    crc1 = this.MatrixTimes(matrix, crc1);
                remaining = half >> 1;
            }
            else
                break;
        }
        while (remaining != 0U);
        this.register = ~(crc1 ^ (uint)crc2);
    }

    public void Reset()
    {
        this.register = uint.MaxValue;
    }
}
