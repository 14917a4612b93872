using System;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

public class LibraryTests
{
	[Fact]
	public void TruncatedHmacsKeepTheLeadingBytesOfTheFullHmac()
	{
		byte[] key = { 1, 2, 3, 4 };
		byte[] data = { 9, 8, 7 };
		// 96 bits keep 12 bytes and 256 bits keep 32; with no length the full 20-byte SHA-1 result
		// comes back.
		Assert.Equal(new HMACSHA1(key).ComputeHash(data).Take(12), new TruncatedHmacSha1(key, 96).ComputeHash(data));
		Assert.Equal(new HMACSHA512(key).ComputeHash(data).Take(32), new TruncatedHmacSha512(key, 256).ComputeHash(data));
		Assert.Equal(20, new TruncatedHmacSha1(key).ComputeHash(data).Length);
	}

	[Fact]
	public void Pkcs7PadsToTheNextWholeBlock()
	{
		byte[] padded = new Pkcs7Padding().Transform(16, Enumerable.Repeat((byte)5, 20).ToArray());
		Assert.Equal(32, padded.Length);
		// 20 bytes pad to 32 with 12 bytes of value 12; a full 16-byte block still gets a whole
		// block of padding.
		Assert.All(padded.Skip(20), b => Assert.Equal(12, b));
		Assert.Equal(32, new Pkcs7Padding().Transform(16, new byte[16]).Length);
	}

	[Fact]
	public void FailureArgsCheckTheMessageAndTheCode()
	{
		// The code must fit 16 bits: 65535 passes, 65536 is refused.
		Assert.Equal(65535u, new FailureArgs("m", 65535).GetErrorCode());
		Assert.Throws<ArgumentOutOfRangeException>(() => new FailureArgs("m", 65536));
		Assert.Throws<ArgumentNullException>(() => new FailureArgs(null, 1));
	}

	[Fact]
	public void ChecksumBitsBytesAndOffsetsOfTheCompiledHelpers()
	{
		byte[] check = System.Text.Encoding.ASCII.GetBytes("123456789");
		// 0xCBF43926 is the standard CRC-32 check value for "123456789".
		Assert.Equal(0xCBF43926u, new Crc32().ComputeCrc(check));
		Assert.Equal(BitConverter.GetBytes(0xCBF43926u), new Crc32().ComputeCrcBytes(check));
		var stream = new Crc32Calculator();
		Assert.Equal(unchecked((int)0xCBF43926u), stream.ComputeCrc32(new System.IO.MemoryStream(check)));
		Assert.Equal(9, stream.GetTotalBytes());
		var parts = new Crc32Calculator();
		parts.UpdateBlock(check, 0, 4);
		var rest = new Crc32Calculator();
		rest.UpdateBlock(check, 4, 5);
		// The CRC of the first 4 bytes combined with that of the next 5, given their length,
		// equals the CRC of all 9.
		parts.CombineCrc(rest.GetCrc32(), 5);
		Assert.Equal(unchecked((int)0xCBF43926u), parts.GetCrc32());

		var bits = new System.IO.MemoryStream();
		var writer = new BitWriter(bits);
		// Bits go most significant first: 5 in 3 bits (101) and 1 in 5 bits (00001) make 0xA1, the
		// UInt32 follows big-endian, and the final single 1 bit is padded with zeros to 0x80.
		writer.WriteBits(3, 5);
		writer.WriteBits(5, 1);
		writer.WriteUInt32(0x01020304);
		writer.WriteBits(1, 1);
		writer.FinishBits();
		Assert.Equal(new byte[] { 0xA1, 1, 2, 3, 4, 0x80 }, bits.ToArray());
		Assert.Equal(6, writer.GetBytesWritten());

		byte[] bytes = ByteConverter.GetBytesUInt32(0x11223344);
		Assert.Equal(new byte[] { 0x44, 0x33, 0x22, 0x11 }, bytes);
		Assert.Equal(0x11223344u, ByteConverter.ReadUInt32(bytes));
		// ReadUInt16 takes the first two bytes, 0x44 0x33.
		Assert.Equal(0x3344, ByteConverter.ReadUInt16(bytes));

		var flags = new BitFlags();
		flags.SetByteField(0xAB);
		flags.SetHighBit(true);
		// The byte field sits in bits 16-23 and the high bit is bit 31.
		Assert.Equal(0x80AB0000u, flags._header);
		Assert.Equal(0xAB, flags.GetByteField());

		var inner = new System.IO.MemoryStream(new byte[200]) { Position = 100 };
		var offset = new OffsetStream(inner);
		// OffsetStream counts from the inner position at construction (100): inner 150 reads as
		// 50, and the length is 200 − 100.
		inner.Position = 150;
		Assert.Equal(50, offset.Position);
		offset.Position = 0;
		Assert.Equal(100, inner.Position);
		Assert.Equal(100, offset.Length);
		Assert.Equal(10, offset.Seek(10, System.IO.SeekOrigin.Current));
	}
}
