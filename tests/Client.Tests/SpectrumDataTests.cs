using System;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Text;
using ZedGraph;
using Xunit;

public class SpectrumDataTests
{
	private static Sweep MakeSweep(DateTime time, params float[] values)
	{
		// Start 100, step 0.5: point i lies at 100 + 0.5 i.
		Sweep sweep = new Sweep(100.0, 0.5, (ushort)values.Length);
		for (ushort i = 0; i < values.Length; i++)
		{
			sweep.SetValue(i, values[i]);
		}
		sweep.SetStartTime(time);
		return sweep;
	}

	private static string TempFile()
	{
		return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
	}

	// Writes a series file the way the loaders read it: header fields, then a gzip block of
	// records whose strings carry an Int32 length and whose levels are doubles.
	private static byte[] SeriesFile(object[] header, params object[][] records)
	{
		MemoryStream raw = new MemoryStream();
		BinaryWriter rawWriter = new BinaryWriter(raw);
		// Records are flattened into one stream with no separator; each string is an Int32 length
		// and ASCII bytes, unlike BinaryWriter's own string prefix.
		foreach (object item in Array.ConvertAll(records, r => (object)r).SelectMany(r => (object[])r))
		{
			if (item is string)
			{
				rawWriter.Write(((string)item).Length);
				rawWriter.Write(Encoding.ASCII.GetBytes((string)item));
			}
			else
			{
				rawWriter.Write((double)item);
			}
		}
		MemoryStream packed = new MemoryStream();
		// leaveOpen keeps packed usable; disposing the GZipStream writes its end before packed is
		// read.
		using (GZipStream zip = new GZipStream(packed, CompressionMode.Compress, true))
		{
			zip.Write(raw.ToArray(), 0, (int)raw.Length);
		}
		MemoryStream file = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(file);
		// Each field is written by its boxed type, so literals must carry the exact type:
		// (ushort)3 and 3 give different bytes.
		foreach (object field in header)
		{
			if (field is string) writer.Write((string)field);
			else if (field is ushort) writer.Write((ushort)field);
			else if (field is double) writer.Write((double)field);
			else if (field is uint) writer.Write((uint)field);
			else writer.Write((int)field);
		}
		// Uncompressed, then compressed length as Int32, before the gzip bytes.
		writer.Write((int)raw.Length);
		writer.Write((int)packed.Length);
		writer.Write(packed.ToArray());
		return file.ToArray();
	}

	[Fact]
	public void SweepSeriesDropsOrGrowsAndComputesStatistics()
	{
		DateTime t0 = new DateTime(2026, 1, 2, 3, 4, 5);
		BarSeries rolling = new BarSeries(3, false);
		for (int i = 0; i < 4; i++)
		{
			// Capacity 3 without growing: the fourth add drops the oldest, so the series starts at
			// t0 + 1 s.
			Assert.True(rolling.TryAdd(MakeSweep(t0.AddSeconds(i), -80f + i, -60f - i), true));
		}
		Assert.Equal(3u, rolling.GetCount());
		Assert.Equal(t0.AddSeconds(1), rolling.GetBar(0).GetStartTime());
		// -77 is the highest point-0 level left of -79, -78 and -77.
		Assert.Equal(-77f, rolling.Summary().GetAmplitude(0));

		BarSeries growing = new BarSeries(2, true);
		for (int i = 0; i < 3; i++)
		{
			growing.TryAdd(MakeSweep(t0.AddSeconds(i), -80f + i, -60f - i), true);
		}
		Assert.Equal(3u, growing.GetCount());
		Assert.Equal(10002, growing.Capacity());

		// The range 0 to 2 includes both ends: max -78, mean (-80 - 79 - 78) / 3 = -79, median of
		// -60, -61, -62 is -61, minimum -62.
		Assert.Equal(-78f, growing.MaxBar(0, 2).GetAmplitude(0));
		Assert.Equal(-79f, growing.AverageBar(0, 2).GetAmplitude(0));
		Assert.Equal(-61f, growing.MedianBar(0, 2).GetAmplitude(1));
		Assert.Equal(-62f, growing.MinWithinBand(0, 2, 0.0, 1000.0).GetAmplitude(1));
		// A range past the 3 bars gives null.
		Assert.Null(growing.MedianBar(2, 5));
	}

	[Fact]
	public void SweepFileSavesAndLoadsAndCsvHasOneRowASweep()
	{
		DateTime t0 = new DateTime(2026, 1, 2, 3, 4, 5);
		BarSeries series = new BarSeries(10, true);
		series.TryAdd(MakeSweep(t0, -70.5f, -80f, -90f), true);
		Sweep second = MakeSweep(t0.AddMinutes(1), -71f, -81f, -91f);
		second.SetPdtCode("P1");
		second.SetInitials("AB");
		series.TryAdd(second, true);
		string file = TempFile();
		Assert.True(series.SaveBinary(file, "equipment", "model", null, "code", "ini"));
		// The timestamp format is a hidden text: the stand-in's token is written in its place.
		string stamp = StringTable.Lookup(1231842442);
		// Version, a 1, start 100, step 0.5, 2 sweeps as Int32, 3 points as UInt16, then the texts
		// with model before equipment.
		object[] header = { SeriesBase.GetVersion(), (ushort)1, 100.0, 0.5, 2, (ushort)3, "model", "equipment", "code", "ini" };
		Assert.Equal(SeriesFile(header, new object[] { stamp, "", "", -70.5, -80.0, -90.0 }, new object[] { stamp, "P1", "AB", -71.0, -81.0, -91.0 }), File.ReadAllBytes(file));

		// Loading parses the time text, so real timestamps are written here.
		File.WriteAllBytes(file, SeriesFile(header, new object[] { "2026-01-02 03:04:05", "", "", -70.5, -80.0, -90.0 }, new object[] { "2026-01-02 03:05:05", "P1", "AB", -71.0, -81.0, -91.0 }));
		BarSeries loaded = new BarSeries(10, true);
		string equipment, model, code, initials;
		Assert.True(loaded.LoadBinary(file, out equipment, out model, out code, out initials));
		Assert.Equal(2u, loaded.GetCount());
		Assert.EndsWith("model", model);
		Assert.Equal("code", code);
		Assert.Equal("ini", initials);
		Sweep back = loaded.GetBar(1);
		Assert.Equal(t0.AddMinutes(1), back.GetStartTime());
		Assert.True(back.IsSameProportionAs(second));
		Assert.Equal(-91f, back.GetAmplitude(2));
		Assert.Equal("P1", back.GetPdtCode());
		Assert.Equal("AB", back.GetInitials());
		// A stored compressed length past the file's end loads what is there.
		byte[] bytes = File.ReadAllBytes(file);
		// The compressed length is the Int32 just before the gzip magic bytes 1F 8B.
		int gzip = Enumerable.Range(0, bytes.Length - 1).First(i => bytes[i] == 0x1f && bytes[i + 1] == 0x8b);
		BitConverter.GetBytes(bytes.Length).CopyTo(bytes, gzip - 4);
		File.WriteAllBytes(file, bytes);
		Assert.True(loaded.LoadBinary(file, out equipment, out model, out code, out initials));
		Assert.Equal(2u, loaded.GetCount());

		string csv = TempFile();
		series.ExportCsv(csv, ';', null);
		string[] lines = File.ReadAllLines(csv);
		// The last row starts with index 1, the second sweep; whole-number levels print without
		// decimals.
		Assert.StartsWith("1;", lines[lines.Length - 1]);
		Assert.EndsWith("-71;-81;-91", lines[lines.Length - 1]);
		File.Delete(file);
		File.Delete(csv);
	}

	[Fact]
	public void LoadingAFileOfAnotherFormatFails()
	{
		string file = TempFile();
		// A length-prefixed "ABC" stands where the version string is expected; both loaders must
		// refuse it.
		File.WriteAllBytes(file, new byte[] { 3, 65, 66, 67, 0, 0 });
		string a, b, c, d;
		Assert.False(new BarSeries(10, true).LoadBinary(file, out a, out b, out c, out d));
		Assert.False(new FrameBuffer(10, true).LoadFromFile(file, out a, out b, out c, out d));
		File.Delete(file);
	}

	[Fact]
	public void CapturesSaveAndLoadWithRangeAndEdge()
	{
		FrameBuffer frames = new FrameBuffer(5, true);
		SignalSample sample = new SignalSample(4, 100, 3.0);
		float[] levels = { -20f, -21f, -40f, -40f };
		for (ushort i = 0; i < 4; i++)
		{
			sample.SetValue(i, levels[i]);
		}
		Assert.True(frames.AddFrame(sample));
		string file = TempFile();
		Assert.True(frames.SaveToFile(file, "profile", "name", null, "file", "model"));
		// The capture header differs from the sweep one: version, a 3, 3.0, a UInt32 0, 100, the
		// count, 4 points, then four texts.
		object[] header = { SeriesBase.GetVersion(), (ushort)3, 3.0, 0u, (ushort)100, 1, (ushort)4, "name", "profile", "file", "model" };
		Assert.Equal(SeriesFile(header, new object[] { StringTable.Lookup(1231842442), -20.0, -21.0, -40.0, -40.0 }), File.ReadAllBytes(file));

		object[][] records = Enumerable.Range(0, 50).Select(n => new object[] { "2026-01-01 00:00:00", -20.0 - n % 7, -21.0, -40.0, -40.0 }).ToArray();
		// The count field must match the 50 records.
		header[5] = 50;
		File.WriteAllBytes(file, SeriesFile(header, records));
		FrameBuffer loaded = new FrameBuffer(500, true);
		string profile, name, datei, model;
		Assert.True(loaded.LoadFromFile(file, out profile, out name, out datei, out model));
		Assert.Equal(50u, loaded.GetCount());
		// 49 % 7 = 0, so the last frame reads -20 at point 0.
		Assert.Equal(-20f, loaded.GetFrame(49).GetValue(0));
		Assert.Equal(-40f, loaded.GetFrame(49).GetValue(3));
		double max, min;
		loaded.GetValueRange(out max, out min, null, false);
		Assert.Equal(-20.0, max);
		Assert.Equal(-40.0, min);
		// The fall below the running peak comes at point 2.
		Assert.Equal(100f, loaded.GetFrame(0).FindEdgeOffset(true));
		File.Delete(file);
	}

	[Fact]
	public void ProfileInterpolatesAndCorrectsASweep()
	{
		string file = TempFile();
		File.WriteAllLines(file, new[] { StringTable.Lookup(1231844099), "100 2", "103 8 -3" });
		ProfileData profile = new ProfileData();
		Assert.True(profile.Load(file));
		// Between 100 (2) and 103 (8) values run linearly: at 101 it is 2 + 6/3 = 4; above the
		// last entry it holds 8, below the table it reads 0.
		Assert.Equal(4f, profile.GetPrimary(101));
		Assert.Equal(8f, profile.GetPrimary(500));
		Assert.Equal(-3f, profile.GetSecondary(103));
		Assert.Equal(0f, profile.GetPrimary(-1));
		Sweep sweep = new Sweep(100.0, 1.0, 4);
		sweep.SetValue(1, -50f);
		// Point 1 sits at 101, so correction adds 4: -50 + 4 = -46.
		Assert.Equal(-46f, sweep.GetAmplitude(1, profile, true));
		Assert.Equal(-50f, sweep.GetAmplitude(1, profile, false));

		File.WriteAllLines(file, new[] { StringTable.Lookup(1231844099), "100 2", "oops" });
		// A bad line fails the load and leaves the profile reading 0.
		Assert.False(profile.Load(file));
		Assert.Equal(0f, profile.GetPrimary(100));
		File.WriteAllLines(file, new[] { "other header", "100 2" });
		Assert.False(new ProfileData().Load(file));
		File.Delete(file);
	}

	[Fact]
	public void PartialSweepFillsFromReceivedBytes()
	{
		WeightTable gate = new WeightTable();
		gate.Configure(2400.0, 0.5, 5, 0.0);
		string error;
		// Bytes are levels halved and negated: 20 reads -10.
		Assert.True(gate.TryFill(new Segment<byte>(new byte[] { 20, 40 }, 0, 2), null, 0f, out error, ChartMath.ConnectionMode.Direct));
		Assert.Equal(2, gate.GetProgress());
		// The second fill restarts one point before progress 2, at index 1: 40 with offset -1
		// gives -21, 100 gives -51; index 0 keeps its -10.
		Assert.True(gate.TryFill(new Segment<byte>(new byte[] { 20, 40, 60 }, 0, 3), new Segment<byte>(new byte[] { 80, 100 }, 0, 2), -1f, out error, ChartMath.ConnectionMode.Direct));
		Assert.Equal(5, gate.GetProgress());
		// One point before the recorded progress is filled again; the earlier ones stay.
		Assert.Equal(-10f, gate.GetAmplitude(0));
		Assert.Equal(-21f, gate.GetAmplitude(1));
		Assert.Equal(-51f, gate.GetAmplitude(4));
		// 2400 + 4 × 0.5 = 2402.
		Assert.Equal(2402.0, gate.GetFrequency(4));
		WeightTable copy = gate.Clone();
		Assert.Equal(-41f, copy.GetAmplitude(3));
		Assert.Equal(5, copy.GetProgress());
	}

	[Fact]
	public void ChannelTablesAndPointListOperations()
	{
		Assert.Equal(2412.0, ChannelTables.GetChannel24Ghz(0).x);
		Assert.Equal(165.0, ChannelTables.GetChannel5GhzCommon(12).y);
		Assert.Equal(5710.0, ChannelTables.GetLastFrequency5Ghz());
		Assert.True(ChannelTables.IsAligned4Channel(14));
		Assert.False(ChannelTables.IsAligned4Channel(10));

		PointPairList list = new PointPairList(new double[] { 1, 2, 3, 4 }, new double[] { -50, -20, -70, -30 });
		Assert.Equal(1, list.IndexOfMaxY());
		double min = double.MaxValue, max = double.MinValue;
		int minIndex, maxIndex;
		list.FindExtremes(ref min, ref max, out minIndex, out maxIndex);
		Assert.Equal(-70.0, min);
		Assert.Equal(2, minIndex);
		Assert.Equal(-20.0, max);
		// Only x 3 and 4 fall in 2.5-4.0; a range holding no x, like 2.2-2.8, gives null.
		Assert.Equal(-30.0, list.MaxYInRange(2.5, 4.0).y);
		Assert.Null(list.MaxYInRange(5.0, 6.0));
		Assert.Null(list.MaxYInRange(2.2, 2.8));
		// 3.5 lies halfway between -70 at 3 and -30 at 4.
		Assert.Equal(-50.0, list.InterpolateY(3.5));
	}
}
