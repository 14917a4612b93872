/*
 * Drives a ChartWorker through its input queue with sweeps, parsed commands and strings, then
 * reads the results back from the ChartSettings it exposes: traces, markers, waterfall bitmap,
 * Wi-Fi channel points and spectrum history. Most tests start the worker on its own thread with
 * StartWorker. They push items through Feed, which blocks until the worker has emitted one output
 * per item, and only then read the settings and stop the worker. Sweeps come from MakeSweep, whose
 * points lie 1.0 apart from the given start, so levels can be checked against exact frequencies.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Text;
using System.Threading;
using Xunit;

public class ChartWorkerTests
{
	/// <summary>
	/// Points are spaced 1.0 apart, so MakeSweep(100, -50f, -60f, -70f) yields levels at 100, 101
	/// and 102, which is why the first test expects x = 102 at index 2.
	/// </summary>
	private static Sweep MakeSweep(double start, params float[] values)
	{
		Sweep sweep = new Sweep(start, 1.0, (ushort)values.Length);
		for (ushort i = 0; i < values.Length; i++)
		{
			sweep.SetValue(i, values[i]);
		}
		return sweep;
	}

	/// <summary>
	/// Parses ASCII text into a Command; the assertion fails the test at once when TryParse rejects
	/// the text, so a bad literal does not show up later as a missing output.
	/// </summary>
	private static Command MakeCommand(string text)
	{
		Command command = new Command();
		byte[] bytes = Encoding.ASCII.GetBytes(text);
		Assert.True(command.TryParse(new Buffer2<byte>(bytes, 0, bytes.Length)));
		return command;
	}

	// Feeds the worker's input queue as the device reader does and waits until every item came
	// out of its output queue.
	private static object[] Feed(ChartWorker worker, ConcurrentQueue<object> input, params object[] items)
	{
		foreach (object item in items)
		{
			input.Enqueue(item);
		}
		object[] output = new object[items.Length];
		DateTime end = DateTime.Now.AddSeconds(10);
		// The loop ends when every item has a matching output or after 10 seconds; on timeout the
		// remaining slots stay null and the caller's assertions fail on them.
		for (int n = 0; n < items.Length && DateTime.Now < end;)
		{
			if (!worker.GetOutputQueue().TryDequeue(out output[n]))
			{
				Thread.Sleep(5);
			}
			else if (!(output[n] is string) || items[n] is string)
			{
				// A string the worker emits where the input item at that position is not a string
				// is overwritten by the next dequeue instead of being counted, so extra text from
				// the worker does not shift later items out of place.
				n++;
			}
		}
		return output;
	}

	private static ChartWorker StartWorker(ConcurrentQueue<object> input, BarSeries shared)
	{
		// Each worker gets a fresh WeightTable, while the BarSeries is passed in so a test can
		// preload it as the shared series.
		ChartWorker worker = new ChartWorker(input, new WeightTable(), shared);
		worker.Start();
		return worker;
	}

	[Fact]
	public void SweepsBecomeTheFiveTraces()
	{
		ConcurrentQueue<object> input = new ConcurrentQueue<object>();
		ChartWorker worker = StartWorker(input, new BarSeries(10, false));
		// After these three sweeps, index 0 holds -50, -40 and -60 and index 1 holds -60, -80 and
		// -70. The asserts expect trace 0 to equal the last sweep, trace 2 to show -40 (the
		// highest at index 0) and trace 3 to show -80 (the lowest at index 1).
		Feed(worker, input, MakeSweep(100, -50f, -60f, -70f), MakeSweep(100, -40f, -80f, -70f), MakeSweep(100, -60f, -70f, -90f));
		ZedGraph.PointPairList[] traces = worker.GetSettings().GetTraces();
		worker.Stop();
		Assert.Equal(new[] { -60.0, -70.0, -90.0 }, new[] { traces[0][0].y, traces[0][1].y, traces[0][2].y });
		Assert.Equal(102.0, traces[0][2].x);
		Assert.Equal(-50.0, traces[1][0].y);
		Assert.Equal(-40.0, traces[2][0].y);
		Assert.Equal(-80.0, traces[3][1].y);
		Assert.Equal(-60.0, traces[4][1].y);
		Assert.True(worker.IsRunning());
	}

	[Fact]
	public void MarkersFollowPeakFrequencyAndDelta()
	{
		ConcurrentQueue<object> input = new ConcurrentQueue<object>();
		ChartWorker worker = StartWorker(input, new BarSeries(10, false));
		ChartSettings settings = worker.GetSettings();
		settings.SetMarker(1, true, 101.5);
		settings.SetMarker(2, true, 0.0);
		settings.SetDelta(2, true, 1, 1.0, true);
		// The sweep peaks at -30 at 102, where marker index 0 is expected; marker 1 at 101.5 reads
		// -45, halfway between -60 at 101 and -30 at 102.
		Feed(worker, input, MakeSweep(100, -70f, -60f, -30f, -50f));
		ChartSettings2 markers = settings.GetMarkers();
		worker.Stop();
		Assert.Equal(102.0, markers.GetMarkerFrequency(0));
		Assert.Equal(-30.0, markers.GetMarkerAmplitude(0, ChartMath.MeasureMode.Realtime));
		Assert.Equal(-45.0, markers.GetMarkerAmplitude(1, ChartMath.MeasureMode.Realtime));
		// Marker 2 was placed at 0.0 but is expected at 102.5, which is marker 1's 101.5 plus the
		// 1.0 passed to SetDelta, and at -40, halfway between -30 and -50.
		Assert.Equal(102.5, markers.GetMarkerFrequency(2));
		Assert.Equal(-40.0, markers.GetMarkerAmplitude(2, ChartMath.MeasureMode.Realtime));
		Assert.True(markers.IsDeltaSet(2));
		Assert.Contains(StringTable.Lookup(1231840366) + "3", markers.GetText(2));
		// The device's shared series keeps no max-hold summary, so that visible trace is empty;
		// the markers after the first one are still read.
		BarSeries shared = new BarSeries(10, false);
		shared.TryAdd(MakeSweep(100, -70f, -60f, -30f, -50f), false);
		// This worker is never started; RefreshTraces is called directly, so its markers are read
		// from the preloaded shared series alone.
		ChartWorker refresher = new ChartWorker(new ConcurrentQueue<object>(), new WeightTable(), shared);
		refresher.GetSettings().SetMarker(1, true, 101.5);
		refresher.GetSettings().SetMarker(2, true, 102.5);
		refresher.RefreshTraces(0);
		Assert.Equal(-40.0, refresher.GetSettings().GetMarkers().GetMarkerAmplitude(2, ChartMath.MeasureMode.Realtime));
	}

	[Fact]
	public void EachSweepAddsAWaterfallRow()
	{
		ConcurrentQueue<object> input = new ConcurrentQueue<object>();
		ChartWorker worker = StartWorker(input, new BarSeries(10, false));
		Feed(worker, input, MakeSweep(100, -120f, -120f));
		// Each sweep replaces the cached image, and the one it replaces is released.
		Bitmap cached = (Bitmap)typeof(ChartWorker).GetField("cachedBitmap", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(worker);
		Feed(worker, input, MakeSweep(100, 0f, 0f));
		// A disposed Bitmap throws ArgumentException when Width is read, so this checks that the
		// first image was released.
		Assert.Throws<ArgumentException>(() => cached.Width);
		Bitmap image = worker.GetSettings().GetBitmap();
		// The width matches the two points of each sweep: row 0 holds the newest sweep (level 0,
		// drawn red) and row 1 the earlier -120 sweep (drawn black).
		Assert.Equal(2, image.Width);
		Assert.Equal(Color.Red.ToArgb(), image.GetPixel(1, 0).ToArgb());
		Assert.Equal(Color.Black.ToArgb(), image.GetPixel(1, 1).ToArgb());
		// Exporting must leave the settings' bitmap in place, as the pixel check that follows
		// shows.
		Assert.True(worker.ExportImage());
		Assert.Equal(Color.Red.ToArgb(), worker.GetSettings().GetBitmap().GetPixel(1, 0).ToArgb());
		worker.Stop();
	}

	[Theory]
	[InlineData("1231844183:2412000,2472000,13,0", 2472.0, 13)]
	[InlineData("1231844183:5180000,5825000,13,0", 5825.0, 13)]
	[InlineData("1231844183:5160000,5710000,28,0", 5710.0, 28)]
	[InlineData("1231844183:5955000,7115000,59,0", 7115.0, 59)]
	public void WifiViewGivesOnePointAChannel(string reply, double lastFrequency, int channels)
	{
		ConcurrentQueue<object> input = new ConcurrentQueue<object>();
		ChartWorker worker = StartWorker(input, new BarSeries(10, false));
		worker.GetSettings().SetOperatingMode(ChartMath.OperatingMode.MODE_WIFI_ANALYZER);
		float[] levels = new float[channels];
		levels[channels - 1] = -20f;
		// The command is fed ahead of the sweep. In the first case its stop value 2472000 is
		// expected as 2472.0 at the last of 13 points, even though the sweep itself starts at 1,
		// and only that last channel is set to -20.
		Feed(worker, input, MakeCommand(reply), MakeSweep(1, levels));
		ZedGraph.PointPairList[] traces = worker.GetSettings().GetWifiTraces();
		worker.Stop();
		Assert.Equal(channels, traces[0].Count);
		Assert.Equal(lastFrequency, traces[0][channels - 1].x);
		Assert.Equal(-20.0, traces[0][channels - 1].y);
	}

	[Fact]
	public void HistoryViewHoldsTheSharedSweeps()
	{
		BarSeries shared = new BarSeries(10, false);
		// The shared series is filled before the worker starts; the history row checked at the
		// end, {0, 50}, is not flat, unlike the -60, -60 sweep fed later.
		shared.TryAdd(MakeSweep(100, -120f, 0f), true);
		ConcurrentQueue<object> input = new ConcurrentQueue<object>();
		ChartWorker worker = StartWorker(input, shared);
		worker.GetSettings().SetHistoryView(true);
		worker.GetSettings().SetWaterfallEnabled(false);
		Feed(worker, input, MakeSweep(100, -60f, -60f));
		SpectrumHistory history = worker.GetSettings().GetHistory();
		worker.Stop();
		Assert.Equal(new float[] { 0f, 50f }, history.GetValues()[0]);
	}

	[Fact]
	public void CommandsAndTextsPassThroughInOrder()
	{
		ConcurrentQueue<object> input = new ConcurrentQueue<object>();
		ChartWorker worker = StartWorker(input, new BarSeries(10, false));
		Command command = MakeCommand("x:100000,200000,11,0");
		// Feed counts all three outputs because the input has a string at each position where the
		// worker emits one; the command must come back between the two strings.
		object[] output = Feed(worker, input, "first", command, "second");
		worker.Stop();
		Assert.Equal(new object[] { "first", command, "second" }, output);
	}

	[Fact]
	public void AFailingItemStopsTheWorkerAndItSaysSo()
	{
		ConcurrentQueue<object> input = new ConcurrentQueue<object>();
		ChartWorker worker = StartWorker(input, new BarSeries(10, false));
		// A Sweep built with the parameterless constructor is the failing item; the loop below
		// allows up to 500 × 10 ms, about 5 seconds, for the worker to stop.
		input.Enqueue(new Sweep());
		for (int wait = 0; wait < 500 && worker.IsRunning(); wait++)
		{
			Thread.Sleep(10);
		}
		Assert.False(worker.IsRunning());
	}
}
