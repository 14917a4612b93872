/*
 * Exercises the storage and signal-decoding code: page files are written, read back byte by byte
 * and replaced by an older layout that Load must still accept, then both stores are filled until
 * IsFull reports true. Record tests build run lists by hand so decoding and run measuring can be
 * checked against known symbols.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class RecordTests
{
	[Fact]
	public void PageStoreSavesItsPagesLoadsAnOldFileAndStopsWhenFull()
	{
		string file = Path.GetTempFileName();
		var store = new PageStore();
		// 128 by 8 gives the 1024 data bytes read back below.
		var page = new Page(128, 8);
		page.data[5] = 42;
		page.SetModel(ChartMath.DeviceModel.MODEL_2400);
		store.AddPage(page);
		Assert.True(store.Save(file));
		using (var reader = new BinaryReader(File.OpenRead(file)))
		{
			reader.ReadString();
			Assert.Equal(1, reader.ReadUInt16());
			Assert.Equal(1, reader.ReadUInt16());
			reader.ReadInt32();
			reader.ReadString();
			Assert.Equal((byte)ChartMath.DeviceModel.MODEL_2400, reader.ReadByte());
			Assert.Equal(42, reader.ReadBytes(1024)[5]);
		}

		// The old format: signature, count, then number and 1024 bytes a page.
		using (var writer = new BinaryWriter(File.Create(file)))
		{
			writer.Write(StringTable.Lookup(1231884271));
			writer.Write((ushort)2);
			for (ushort i = 1; i <= 2; i++)
			{
				writer.Write(i);
				writer.Write(Enumerable.Repeat((byte)i, 1024).ToArray());
			}
		}
		// Loading two pages numbered 1 and 2, each filled with its own number, leaves the current
		// index at 2 and page 2 holding 2 in its last byte.
		Assert.True(store.Load(file));
		Assert.Equal(2, store.CurrentIndex());
		Assert.Equal(2, store.GetPage(2).GetByte(1023));
		File.Delete(file);

		// Re-adding one page 64000 times only checks that the store is full by then.
		for (int i = 0; i < 64000; i++)
		{
			store.AddPage(page);
		}
		Assert.True(store.IsFull());
	}

	[Fact]
	public void RecordStoreExportsCsvAndStopsWhenFull()
	{
		var store = new RecordStore();
		var record = new Record(0.5, 1.0, 4, 433920, 2f);
		record.Bits[1] = 1;
		Assert.True(store.AddRecord(record));
		string file = Path.GetTempFileName();
		Assert.True(store.ExportCsv(file, ';'));
		// One record gives four lines, and a second record adds two more, making six.
		Assert.Equal(4, File.ReadAllLines(file).Length);
		Assert.True(store.AddRecord(new Record(0.5, 1.0, 2, 433920, 2f)));
		Assert.True(store.ExportCsv(file, ';'));
		string[] lines = File.ReadAllLines(file);
		Assert.Equal(6, lines.Length);
		Assert.Contains(";433920;", lines[2]);
		// Four bits with only Bits[1] set export as this row.
		Assert.Equal("0;1;0;0", lines[3]);
		File.Delete(file);
		while (!store.IsFull())
		{
			Assert.True(store.AddRecord(record));
		}
		Assert.False(store.AddRecord(record));
	}

	[Fact]
	public void SimpleDecodingReadsTheSyncAndTwelveSymbols()
	{
		byte[] symbols = { 0, 1, 0, 0, 1, 1, 0, 1, 0, 0, 0, 1 };
		// A short high sync, then each symbol as a low and a high run: 0 long low + short high,
		// 1 short low + long high.
		var widths = new[] { 2 }.Concat(symbols.SelectMany(s => s == 0 ? new[] { 6, 2 } : new[] { 2, 6 })).ToArray();
		var record = new Record();
		// Values alternate from a high sync; the trailing 0 matches RunStarts, which has one more
		// entry than the 25 widths.
		record.RunValues = widths.Select((w, i) => (byte)(i % 2 == 0 ? 1 : 0)).Concat(new byte[] { 0 }).ToArray();
		int at = 0;
		// Starts are running sums, so 0, 2, 8, 10 for the sync and first symbol.
		record.RunStarts = new ushort[] { 0 }.Concat(widths.Select(w => (ushort)(at += w))).ToArray();
		// The sync comes out as one leading byte ahead of the twelve symbols.
		Assert.Equal(new byte[] { 254 }.Concat(symbols), record.DecodeSimple());
	}

	[Fact]
	public void RunsAndTrimReachTheEndOfTheSignal()
	{
		// The longest and the shortest high run are the ones the signal ends with.
		Assert.Equal(3, new Record { Bits = new byte[] { 0, 1, 0, 1, 1, 1 } }.MaxRunOf(1));
		Assert.Equal(1, new Record { Bits = new byte[] { 1, 1, 0, 0, 1 } }.MinRunOf(1));
		var quiet = new Record(1.0, 1.0, 5, 433920, 1f);
		quiet.TrimTo(0, 4);
		Assert.All(quiet.Bits, bit => Assert.Equal(0, bit));
	}
}
