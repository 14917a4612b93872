/*
 * Runs a background loop that drains an input queue of sweeps, text and commands, forwards each
 * item to its own output queue, and turns stored sweeps into chart data held by a ChartSettings
 * object. Each dequeued Sweep is copied into a BarSeries local to the loop, with room for
 * MaxPoints bars. In Live mode UpdateCharts then takes the Wi-Fi channel path, the history path or
 * the trace path. The resulting traces, markers and waterfall bitmap are handed to settings, and
 * update errors and caught exceptions are queued as text. The public Refresh methods rebuild the
 * same outputs for a chosen bar of the caller's shared BarSeries while holding its lock, and a
 * partly filled sweep is read only as a clone taken under its own lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;

internal sealed class ChartWorker
{
	/// <summary>
	/// Gives the bar capacity of the BarSeries the loop creates, and caps the Wi-Fi peak-hold
	/// depth. It is static, so changing it affects every worker that starts afterwards.
	/// </summary>
	public static ushort MaxPoints = 100;
	
	/// <summary>
	/// Producer side of the pipeline. Items may be strings, Sweep objects, Command objects or
	/// anything else, and Run handles each kind differently.
	/// </summary>
	private ConcurrentQueue<object> inputQueue;
	
	/// <summary>
	/// Every dequeued item is re-queued here after it is handled, together with error and status
	/// strings. The consumer reaches it through GetOutputQueue.
	/// </summary>
	private ConcurrentQueue<object> outputQueue;
	
	/// <summary>
	/// A new source is created on each Start, so cancelling one run cannot leak into the next.
	/// </summary>
	private CancellationTokenSource cancellation;
	
	/// <summary>
	/// Read by the loop on every pass; while it is set the loop waits on the cancellation handle in
	/// 100 ms slices.
	/// </summary>
	private volatile bool paused;
	
	private Thread workerThread;
	
	/// <summary>
	/// Owned by the caller and used as a lock target. The Refresh methods and the non-waterfall
	/// history view read it; the loop itself fills a separate local series.
	/// </summary>
	private BarSeries sharedSeries;
	
	/// <summary>
	/// The sweep currently being filled, which other code may be writing to. It is only read
	/// through TakePendingBuffer, which locks it and clones it.
	/// </summary>
	private WeightTable pendingTable;
	
	/// <summary>
	/// Holds both the display configuration and the computed results; the Set* calls here publish
	/// traces, markers, history and bitmaps into it.
	/// </summary>
	private ChartSettings settings;
	
	/// <summary>
	/// The waterfall image kept from one render to the next, so each new row is drawn onto the
	/// previous image.
	/// </summary>
	private Bitmap cachedBitmap;
	
	/// <summary>
	/// Set by SetBitmapRefresh and cleared by ResetSeries. The series is emptied only when the next
	/// item is dequeued, not at the moment the flag is set.
	/// </summary>
	private volatile bool resetRequested;
	
	/// <summary>
	/// Stays true until MarkStopped. While it is false, live chart updates stop, but items are
	/// still forwarded.
	/// </summary>
	private volatile bool running = true;
	
	public ChartWorker(ConcurrentQueue<object> input, WeightTable pending, BarSeries series)
	{
		inputQueue = input;
		// The output queue is created here and is owned by the worker, unlike the input queue and
		// the two lock targets passed in.
		outputQueue = new ConcurrentQueue<object>();
		cancellation = new CancellationTokenSource();
		settings = new ChartSettings();
		pendingTable = pending;
		sharedSeries = series;
	}
	
	/// <summary>
	/// Returns a snapshot of the partial sweep so the update code can read it without holding the
	/// lock while another thread keeps filling the table. It returns null when nothing has been
	/// filled yet (progress 0) and when any exception occurs, so callers treat null as having no
	/// pending data.
	/// </summary>
	internal WeightTable TakePendingBuffer()
	{
		WeightTable result;
		try
		{
			Monitor.Enter(pendingTable);
			if (pendingTable != null && pendingTable.GetProgress() > 0u)
			{
				result = pendingTable.Clone();
			}
			else
			{
				result = null;
			}
		}
		catch
		{
			result = null;
		}
		finally
		{
			Monitor.Exit(pendingTable);
		}
		return result;
	}
	
	public ChartSettings GetSettings()
	{
		return settings;
	}
	
	public bool IsRunning()
	{
		return running;
	}
	
	/// <summary>
	/// Hands out a clone of the cached waterfall image so the renderer can draw on it without
	/// changing the cache. A new blank bitmap replaces the cache when there is none, or when the
	/// width differs and keepSize is false. For example, a trace that drops from 1200 points to 600
	/// points starts a fresh 600-wide image.
	/// </summary>
	private Bitmap GetBitmapCopy(int width, int height, bool keepSize)
	{
		try
		{
			if (cachedBitmap == null || (!keepSize && width != cachedBitmap.Width))
			{
				cachedBitmap = new Bitmap(width, height);
			}
		}
		catch
		{
			// If the bitmap cannot be created, the cache is cleared and the method returns null.
			// Every caller checks for that null before rendering.
			cachedBitmap = null;
		}
		return (Bitmap)cachedBitmap?.Clone();
	}
	
	/// <summary>
	/// Replaces the cache with a clone of the newly drawn image, so the next added row lands on top
	/// of it. The previous cached image is disposed first.
	/// </summary>
	private void StoreBitmap(Bitmap bitmap)
	{
		try
		{
			cachedBitmap?.Dispose();
			cachedBitmap = (Bitmap)bitmap.Clone();
		}
		catch
		{
			cachedBitmap = null;
		}
	}
	
	public ConcurrentQueue<object> GetOutputQueue()
	{
		return outputQueue;
	}
	
	/// <summary>
	/// A command that throws is reported on the output queue and the method returns false; settings
	/// may then hold a partly applied change.
	/// </summary>
	private bool ApplyCommand(Command command)
	{
		bool result = true;
		try
		{
			settings.ApplyCommand(command);
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.Lookup(1231841699) + ex.ToString());
			result = false;
		}
		return result;
	}
	
	/// <summary>
	/// Chooses the update path. Wi-Fi analyzer mode wins over every other setting. The history view
	/// does nothing unless enableChart is set, which is the case only when a new sweep has just
	/// arrived. Otherwise the normal trace update runs.
	/// </summary>
	private bool UpdateCharts(BarSeries series, bool enableChart)
	{
		bool result = false;
		if (settings.IsModeActive() && settings.GetOperatingMode() == ChartMath.OperatingMode.MODE_WIFI_ANALYZER)
		{
			result = UpdateWifiChannels(series, 0u);
		}
		else if (settings.IsHistoryView())
		{
			if (enableChart)
			{
				if (settings.IsWaterfallEnabled())
				{
					result = UpdateTraces(series, enableChart: true, 0u, forceUpdate: false);
				}
				else
				{
					try
					{
						// The history view reads the caller's shared series instead of the local
						// one passed in, so that series must be locked while it is read.
						Monitor.Enter(sharedSeries);
						result = UpdateHistory(sharedSeries, 0u);
					}
					finally
					{
						Monitor.Exit(sharedSeries);
					}
				}
			}
		}
		else
		{
			result = UpdateTraces(series, enableChart, 0u, forceUpdate: false);
		}
		return result;
	}
	
	/// <summary>
	/// Empties the series and consumes any pending reset request in a single step.
	/// </summary>
	private void ResetSeries(BarSeries series)
	{
		series.Reset();
		resetRequested = false;
	}
	
	/// <summary>
	/// Drops the cached waterfall so the next render starts on a blank image. If reset is true, the
	/// loop also empties its series when it dequeues the next item.
	/// </summary>
	public void SetBitmapRefresh(bool reset)
	{
		cachedBitmap?.Dispose();
		cachedBitmap = null;
		resetRequested = reset;
	}
	
	/// <summary>
	/// Rebuilds the traces for bar index of the shared series. With forceUpdate the waterfall is
	/// rebuilt from history up to that bar instead of getting one new row.
	/// </summary>
	public void RefreshTraces(uint index)
	{
		try
		{
			Monitor.Enter(sharedSeries);
			UpdateTraces(sharedSeries, enableChart: false, index, forceUpdate: true);
		}
		finally
		{
			Monitor.Exit(sharedSeries);
		}
	}
	
	public void RefreshHistory(uint index)
	{
		try
		{
			Monitor.Enter(sharedSeries);
			UpdateHistory(sharedSeries, index);
		}
		finally
		{
			Monitor.Exit(sharedSeries);
		}
	}
	
	public void RefreshWifi(uint index)
	{
		try
		{
			Monitor.Enter(sharedSeries);
			UpdateWifiChannels(sharedSeries, index);
		}
		finally
		{
			Monitor.Exit(sharedSeries);
		}
	}
	
	/// <summary>
	/// Pushes empty traces to settings. When the waterfall is on, it also pushes an image rendered
	/// at the clear level with no new row, using the current marker frequencies.
	/// </summary>
	public bool ExportImage()
	{
		bool result = true;
		try
		{
			Bitmap bitmap = null;
			if (settings.IsWaterfallEnabled())
			{
				double[] markerFrequencies = null;
				if (settings.AreMarkersEnabled())
				{
					markerFrequencies = settings.GetMarkerFrequencies();
				}
				bitmap = RenderWaterfall(null, markerFrequencies, addRow: false, redrawOnly: false, clearOnly: true);
			}
			settings.SetTraces(null, null, bitmap, null, null);
			if (!settings.IsUpdateOk())
			{
				outputQueue.Enqueue(StringTable.Lookup(1231841677) + settings.GetUpdateError());
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.Lookup(1231841746) + ex.ToString());
			result = false;
		}
		return result;
	}
	
	/// <summary>
	/// Sets the flag only once; the 50 ms sleep is longer than one 10 ms idle pass of the loop
	/// before control returns to the caller.
	/// </summary>
	public void PauseUpdates()
	{
		if (!paused)
		{
			paused = true;
			Thread.Sleep(50);
		}
	}
	
	public void ResumeUpdates()
	{
		paused = false;
	}
	
	/// <summary>
	/// A new thread is created only when none is alive. Its token is captured at creation, so a
	/// later Start cannot hand a live thread a different token. The thread is a background thread,
	/// so it does not keep the process running.
	/// </summary>
	public void Start()
	{
		if (workerThread == null || !workerThread.IsAlive)
		{
			cancellation = new CancellationTokenSource();
			CancellationToken token = cancellation.Token;
			workerThread = new Thread(() =>
			{
				Run(token);
			})
			{
				IsBackground = true
			};
			workerThread.Start();
		}
	}
	
	/// <summary>
	/// Asks the loop to end through the token and waits up to 5 s for it to finish. If the wait
	/// runs out, a message is queued and the thread is aborted.
	/// </summary>
	public void Stop()
	{
		if (workerThread != null && workerThread.IsAlive)
		{
			cancellation.Cancel();
			if (!workerThread.Join(5000))
			{
				outputQueue.Enqueue(StringTable.Lookup(1231841845));
				workerThread.Abort();
			}
		}
	}
	
	public void MarkStopped()
	{
		running = false;
	}
	
	/// <summary>
	/// Builds up to five traces: realtime, average, max, min and max hold. It reads the newest
	/// stored sweep and overlays the partial sweep where one exists. It can decimate large sweeps
	/// and then publishes the traces with markers, a peak trace, a reference trace and an optional
	/// waterfall bitmap. In Live mode it uses the end of the series and the pending buffer;
	/// otherwise index selects the bar that is treated as current.
	/// </summary>
	private bool UpdateTraces(BarSeries series, bool enableChart, uint index, bool forceUpdate)
	{
		bool result = true;
		bool isLive = settings.GetSweepMode() == ChartMath.SweepMode.Live;
		WeightTable pending = null;
		if (isLive)
		{
			pending = TakePendingBuffer();
		}
		uint sweepCount = series.GetCount();
		if (!isLive)
		{
			// In replay mode the requested bar stands in for the series end. For example, index 4
			// makes bar 4 current, and the statistics use only bars 0 to 3.
			sweepCount = index + 1u;
		}
		if (sweepCount == 0u && (pending == null || pending.GetProgress() == 0u))
		{
			return false;
		}
		try
		{
			Sweep lastSweep = null;
			ushort lastIndex = 0;
			if (sweepCount > 0u)
			{
				lastIndex = (ushort)(sweepCount - 1);
				lastSweep = series.GetBar(lastIndex);
			}
			if (pending == null && lastSweep == null)
			{
				return false;
			}
			ZedGraph.PointPairList[] traces = new ZedGraph.PointPairList[5];
			bool waterfall = settings.IsWaterfallEnabled();
			bool waterfallMaxHold = settings.IsWaterfallMaxHold();
			// Waterfall mode forces the trace it draws from to be computed even when that trace is
			// hidden: realtime normally, max hold when waterfall max hold is on.
			bool showRealtime = settings.GetTraceVisibility()[0] || (waterfall && !waterfallMaxHold);
			bool showMin = settings.GetTraceVisibility()[3];
			bool showMax = settings.GetTraceVisibility()[2];
			bool showMaxHold = settings.GetTraceVisibility()[4] || (waterfall && waterfallMaxHold);
			bool showAverage = settings.GetTraceVisibility()[1];
			Sweep maxHoldSweep = null;
			// Max hold is prepared once before the point loop. Live mode folds the pending sweep
			// into the series summary, while replay mode takes the per-point maximum of bars 0 to
			// lastIndex.
			if (!enableChart && showMaxHold)
			{
				if (isLive)
				{
					series.UpdateSummary(null, pending, false);
				}
				else
				{
					maxHoldSweep = series.MaxBar(0u, lastIndex);
				}
			}
			// The order of this array sets the trace slots 0 to 4, and it matches the
			// GetTraceVisibility indices. The MeasureMode values cast to int elsewhere must line
			// up with these slots.
			bool[] visible = new bool[5] { showRealtime, showAverage, showMax, showMin, showMaxHold };
			for (int i = 0; i < 5; i++)
			{
				if (visible[i])
				{
					traces[i] = new ZedGraph.PointPairList();
				}
			}
			ZedGraph.PointPairList[] decimatedTraces = new ZedGraph.PointPairList[5];
			ZedGraph.PointPairList[] finalTraces = new ZedGraph.PointPairList[5];
			bool decimate = false;
			int step = 1;
			int[] phases = new int[5];
			double[] maxValues = new double[5];
			double[] minValues = new double[5];
			double offset = 0.0;
			offset = settings.GetAmplitudeOffset();
			if (lastSweep != null || pending != null)
			{
				ushort pointCount;
				if (lastSweep != null)
				{
					pointCount = lastSweep.GetPointCount();
				}
				else
				{
					pointCount = pending.GetPointCount();
				}
				// Sweeps with more than 1500 points are also reduced to about 1200. For example,
				// 3000 points give step 2, and 1600 points give step 1, which then emits a point
				// at every point after the first.
				decimate = pointCount > 1500;
				if (decimate)
				{
					step = pointCount / 1200;
					for (int j = 0; j < 5; j++)
					{
						if (visible[j])
						{
							decimatedTraces[j] = new ZedGraph.PointPairList();
							// The per-trace running max starts at -140 and the running min at 50.
							// The first level seen therefore replaces each of them.
							maxValues[j] = -140.0;
							minValues[j] = 50.0;
						}
					}
				}
			}
			ushort points = 0;
			if (lastSweep != null)
			{
				points = lastSweep.GetPointCount();
			}
			else
			{
				// With no stored sweep, only the points filled so far in the pending buffer are
				// drawn.
				points = pending.GetProgress();
			}
			uint averageDepth = settings.GetAverageDepth();
			for (ushort point = 0; point < points; point++)
			{
				double frequency = 0.0;
				if (lastSweep != null)
				{
					frequency = lastSweep.GetStartFreq() + lastSweep.GetStepSize() * (int)point;
				}
				else
				{
					frequency = pending.GetStartFreq() + pending.GetStepSize() * (int)point;
				}
				double amplitude = 0.0;
				bool fromPending = false;
				// Points already covered by the partial sweep take its newer values; the remaining
				// points fall back to the last stored sweep.
				if (pending != null && point < pending.GetProgress())
				{
					fromPending = true;
					amplitude = pending.GetAmplitude(point, null, false);
				}
				else if (lastSweep != null)
				{
					amplitude = lastSweep.GetAmplitude(point, null, false);
				}
				if (showRealtime)
				{
					double level = ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, amplitude + offset, settings.GetAmplitudeUnit());
					traces[0].Add(frequency, level, -140.0);
					if (decimate)
					{
						AddDecimatedPoint(point, step, level, frequency, phases, ChartMath.MeasureMode.Realtime, decimatedTraces, maxValues, minValues);
					}
				}
				double maxAmplitude = amplitude;
				double minAmplitude = amplitude;
				int sampleCount = 1;
				double sum = amplitude;
				// A pending point treats every stored bar as history, so one bar is enough. A
				// stored point is itself the last bar, so history needs at least two bars and
				// starts one bar earlier.
				if ((fromPending && series.GetCount() > 0u) || (!fromPending && series.GetCount() > 1u && lastIndex > 0))
				{
					if (showMin || showMax || showAverage)
					{
						uint newest = 0u;
						newest = (fromPending ? lastIndex : (ushort)(lastIndex - 1));
						// Takes averageDepth samples in total, counting the current value. For
						// example, depth 10 with newest 19 gives oldest 11: nine bars plus the
						// current value make ten samples. When depth is larger than newest+2, or
						// is 0 or 1, oldest falls outside the range and the window becomes the
						// whole series.
						int oldest = (int)(newest + 2 - averageDepth);
						if (oldest < 0 || oldest > newest)
						{
							oldest = 0;
						}
						for (uint bar = (uint)oldest; bar <= newest; bar++)
						{
							Sweep sweep = series.GetBar(bar);
							if (sweep != null)
							{
								double value = sweep.GetAmplitude(point, null, false);
								sampleCount++;
								sum += value;
								if (minAmplitude > value)
								{
									minAmplitude = value;
								}
								if (maxAmplitude < value)
								{
									maxAmplitude = value;
								}
							}
						}
					}
				}
				if (showAverage)
				{
					if (sampleCount > 1)
					{
						// The average is taken over raw dBm values, with the offset applied
						// afterwards, and only then converted to the display unit.
						sum /= sampleCount;
					}
					double averageLevel = ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, sum + offset, settings.GetAmplitudeUnit());
					traces[1].Add(frequency, averageLevel, -140.0);
					if (decimate)
					{
						AddDecimatedPoint(point, step, averageLevel, frequency, phases, ChartMath.MeasureMode.Average, decimatedTraces, maxValues, minValues);
					}
				}
				if (showMin)
				{
					double minLevel = ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, minAmplitude + offset, settings.GetAmplitudeUnit());
					traces[3].Add(frequency, minLevel, -140.0);
					if (decimate)
					{
						AddDecimatedPoint(point, step, minLevel, frequency, phases, ChartMath.MeasureMode.Min, decimatedTraces, maxValues, minValues);
					}
				}
				if (showMax)
				{
					double maxLevel = ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, maxAmplitude + offset, settings.GetAmplitudeUnit());
					traces[2].Add(frequency, maxLevel, -140.0);
					if (decimate)
					{
						AddDecimatedPoint(point, step, maxLevel, frequency, phases, ChartMath.MeasureMode.Max, decimatedTraces, maxValues, minValues);
					}
				}
				if (!showMaxHold)
				{
					continue;
				}
				Sweep holdSweep;
				if (isLive)
				{
					// Live max hold comes from the summary that UpdateSummary refreshed above; if
					// no summary exists yet, the trace is skipped for this point.
					holdSweep = series?.Summary();
				}
				else
				{
					holdSweep = maxHoldSweep;
				}
				if (holdSweep == null)
				{
					continue;
				}
				double holdLevel = holdSweep.GetAmplitude(point, null, false) + offset;
				holdLevel = ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, holdLevel, settings.GetAmplitudeUnit());
				traces[4].Add(frequency, holdLevel, -140.0);
				if (decimate)
				{
					AddDecimatedPoint(point, step, holdLevel, frequency, phases, ChartMath.MeasureMode.MaxHold, decimatedTraces, maxValues, minValues);
				}
			}
			for (int k = 0; k < 5; k++)
			{
				if (visible[k])
				{
					// For each visible trace, the decimated list is published when it received
					// points; otherwise the full-resolution list is published.
					SelectTrace((ChartMath.MeasureMode)k, decimatedTraces, finalTraces, traces);
				}
			}
			bool markersEnabled = settings.AreMarkersEnabled();
			ChartSettings2 markers = null;
			if (markersEnabled)
			{
				markers = BuildMarkers(traces);
			}
			ZedGraph.PointPairList peakTrace = null;
			if (settings.IsPeakTrackingEnabled())
			{
				peakTrace = SelectPeakTrace(traces);
			}
			ZedGraph.PointPairList referenceTrace = null;
			referenceTrace = SelectReferenceTrace(traces);
			Bitmap bitmap = null;
			// The waterfall is only drawn once the series holds at least one bar, even if a
			// pending sweep exists.
			if (settings.IsWaterfallEnabled() && series.GetCount() > 0)
			{
				if (forceUpdate)
				{
					double[] markerFrequencies = null;
					if (markersEnabled)
					{
						markerFrequencies = markers.GetFrequencies();
					}
					bitmap = RenderWaterfallHistory(series, markerFrequencies, index);
				}
				else
				{
					bool useMaxHold = settings.IsWaterfallMaxHold();
					// A new row is added only for a freshly arrived sweep. Without a new sweep,
					// the cached image is only re-rendered when marker 0 is set or a redraw was
					// requested, so the markers move without adding a row.
					if (enableChart || (markersEnabled && (markers.IsMarkerSet(0) || settings.IsWaterfallRedrawRequested())))
					{
						ZedGraph.PointPairList waterfallTrace = ((!useMaxHold) ? finalTraces[0] : finalTraces[4]);
						double[] markerFrequencies = null;
						if (markersEnabled)
						{
							markerFrequencies = markers.GetFrequencies();
						}
						bitmap = RenderWaterfall(waterfallTrace, markerFrequencies, enableChart, markersEnabled && (markers.IsMarkerSet(0) || settings.IsWaterfallRedrawRequested()), clearOnly: false);
					}
				}
			}
			settings.SetTraces(finalTraces, markers, bitmap, peakTrace, referenceTrace);
			if (!settings.IsUpdateOk())
			{
				outputQueue.Enqueue(StringTable.Lookup(1231841677) + settings.GetUpdateError());
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.Lookup(1231841890) + ex.ToString());
			result = false;
		}
		return result;
	}
	
	/// <summary>
	/// Reduces a sweep of at most 59 channel points to per-channel peaks. It places each peak at
	/// its channel's frequency for the selected band, and for the 6 GHz and 5 GHz bands combines
	/// neighbouring peaks into 40, 80 and 160 MHz traces. Labels are built alongside each trace,
	/// and the four traces plus labels go to settings with the 20 MHz trace as the main one.
	/// </summary>
	private bool UpdateWifiChannels(BarSeries series, uint index)
	{
		bool isLive = settings.GetSweepMode() == ChartMath.SweepMode.Live;
		WeightTable pending = null;
		if (isLive)
		{
			pending = TakePendingBuffer();
		}
		uint sweepCount = series.GetCount();
		if (!isLive)
		{
			sweepCount = index + 1u;
		}
		if (sweepCount == 0u && (pending == null || pending.GetProgress() == 0u))
		{
			return false;
		}
		try
		{
			Sweep lastSweep = null;
			uint lastIndex = 0u;
			if (sweepCount > 0u)
			{
				lastIndex = sweepCount - 1u;
				lastSweep = series.GetBar(lastIndex);
			}
			double offset = 0.0;
			offset = settings.GetAmplitudeOffset();
			ushort channelCount = 0;
			channelCount = ((lastSweep == null) ? pending.GetProgress() : lastSweep.GetPointCount());
			// A sweep with more than 59 points does not fit any channel table and produces no
			// update.
			if (channelCount > 59)
			{
				return false;
			}
			uint holdDepth = settings.GetAverageDepth();
			// The peak-hold window is ten times the average depth, capped at MaxPoints. For
			// example, depth 3 gives 30 bars, while depth 20 gives 200, which is capped to 100 at
			// the default MaxPoints.
			holdDepth *= 10;
			if (holdDepth > MaxPoints)
			{
				holdDepth = MaxPoints;
			}
			ushort index40 = 0;
			ushort index80 = 0;
			ushort index160 = 0;
			// Clears the sample buffer that GetRecentPeak reads, so the wider-channel windows only
			// see peaks added in this pass.
			ChannelTables.ClearSamples();
			List<string> labels20 = new List<string>();
			List<string> labels40 = new List<string>();
			List<string> labels80 = new List<string>();
			List<string> labels160 = new List<string>();
			ZedGraph.PointPairList trace20 = new ZedGraph.PointPairList();
			ZedGraph.PointPairList trace40 = new ZedGraph.PointPairList();
			ZedGraph.PointPairList trace80 = new ZedGraph.PointPairList();
			ZedGraph.PointPairList trace160 = new ZedGraph.PointPairList();
			double lowerNoiseFloor = -140.0;
			// The floor passed as the third value of each point is -140 for dB units. In watts it
			// is 1E-15, because a negative power level cannot occur there.
			if (settings.GetAmplitudeUnit() == ChartMath.MeasureKind.Watt)
			{
				lowerNoiseFloor = 1E-15;
			}
			for (ushort channel = 0; channel < channelCount; channel++)
			{
				double amplitude = 0.0;
				bool fromPending = false;
				if (pending != null && channel < pending.GetProgress())
				{
					fromPending = true;
					amplitude = pending.GetAmplitude(channel, null, false);
				}
				else if (lastSweep != null)
				{
					amplitude = lastSweep.GetAmplitude(channel, null, false);
				}
				double peak = amplitude;
				// Same current-versus-history split as the trace path, but only the maximum over
				// the window is kept.
				if ((fromPending && series.GetCount() > 0) || (!fromPending && series.GetCount() > 1 && lastIndex > 0))
				{
					uint newest = 0u;
					newest = ((!fromPending) ? (lastIndex - 1) : lastIndex);
					int oldest = (int)(newest + 2 - holdDepth);
					if (oldest < 0 || oldest > newest)
					{
						oldest = 0;
					}
					for (uint bar = (uint)oldest; bar <= newest; bar++)
					{
						Sweep sweep = series.GetBar(bar);
						if (sweep != null)
						{
							double value = sweep.GetAmplitude(channel, null, false);
							if (peak < value)
							{
								peak = value;
							}
						}
					}
				}
				// A point past the band's channel table is skipped before the table is read.
				if (channel >= (settings.Is6GhzBand() ? 59 : (settings.Is5GhzBand() && !settings.Is5GhzCommonBand()) ? 28 : 13))
				{
					continue;
				}
				double frequency = 0.0;
				if (settings.Is6GhzBand())
				{
					frequency = ChannelTables.GetChannel6Ghz(channel).x;
				}
				else if (settings.Is5GhzCommonBand())
				{
					frequency = ChannelTables.GetChannel5GhzCommon(channel).x;
				}
				else if (settings.Is5GhzBand())
				{
					frequency = ChannelTables.GetFrequency5Ghz(channel);
				}
				else
				{
					frequency = ChannelTables.GetChannel24Ghz(channel).x;
				}
				double level = ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, peak + offset, settings.GetAmplitudeUnit());
				trace20.Add(frequency, level, lowerNoiseFloor);
				bool show20 = settings.GetWifiWidthVisibility()[0];
				bool show40 = settings.GetWifiWidthVisibility()[1];
				bool show80 = settings.GetWifiWidthVisibility()[2];
				bool show160 = settings.GetWifiWidthVisibility()[3];
				if (settings.Is6GhzBand())
				{
					// Wider 6 GHz channels come from the running sample buffer. Each channel adds
					// its peak, and at the odd, 4-aligned and 8-aligned channel positions the
					// recent peak over the short, medium or long window becomes the next 40, 80 or
					// 160 MHz point. index40, index80 and index160 count these points in order.
					if (channel >= 59)
					{
						continue;
					}
					if (show20)
					{
						labels20.Add(StringTable.Lookup(1231841861) + ChannelTables.GetChannel6Ghz(channel).y + StringTable.Lookup(1231841866) + ChannelTables.GetChannel6Ghz(channel).x.ToString(StringTable.Lookup(1231830117)) + StringTable.Lookup(1231841971));
					}
					ChannelTables.AddSample(peak);
					if (show40 && ChannelTables.IsOdd(channel))
					{
						double frequency40 = ChannelTables.GetChannel6Ghz40Mhz(index40).x;
						double peak40 = ChannelTables.GetRecentPeak(ChannelTables.SampleWindow.Short);
						trace40.Add(frequency40, ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, peak40 + offset, settings.GetAmplitudeUnit()), lowerNoiseFloor);
						labels40.Add(StringTable.Lookup(1231841861) + ChannelTables.GetChannel6Ghz40Mhz(index40).y + StringTable.Lookup(1231841866) + frequency40.ToString(StringTable.Lookup(1231830117)) + StringTable.Lookup(1231841971));
						index40++;
					}
					if (show80 && ChannelTables.IsOffsetAligned4(channel))
					{
						double frequency80 = ChannelTables.GetChannel6Ghz80Mhz(index80).x;
						double peak80 = ChannelTables.GetRecentPeak(ChannelTables.SampleWindow.Medium);
						trace80.Add(frequency80, ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, peak80 + offset, settings.GetAmplitudeUnit()), lowerNoiseFloor);
						labels80.Add(StringTable.Lookup(1231841861) + ChannelTables.GetChannel6Ghz80Mhz(index80).y + StringTable.Lookup(1231841866) + frequency80.ToString(StringTable.Lookup(1231830117)) + StringTable.Lookup(1231841971));
						index80++;
					}
					if (!show160 || !ChannelTables.IsOffsetAligned8(channel))
					{
						continue;
					}
					double frequency160 = ChannelTables.GetChannel6Ghz160Mhz(index160).x;
					double peak160 = ChannelTables.GetRecentPeak(ChannelTables.SampleWindow.Long);
					trace160.Add(frequency160, ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, peak160 + offset, settings.GetAmplitudeUnit()), lowerNoiseFloor);
					labels160.Add(StringTable.Lookup(1231841861) + ChannelTables.GetChannel6Ghz160Mhz(index160).y + StringTable.Lookup(1231841866) + frequency160.ToString(StringTable.Lookup(1231830117)) + StringTable.Lookup(1231841971));
					index160++;
				}
				else
				{
					if (channel >= 28)
					{
						continue;
					}
					// The common 5 GHz set and the 2.4 GHz band only get 20 MHz labels. The common
					// set adds its label even when the 20 MHz width is hidden.
					if (settings.Is5GhzCommonBand())
					{
						labels20.Add(StringTable.Lookup(1231841861) + ChannelTables.GetChannel5GhzCommon(channel).y + StringTable.Lookup(1231841866) + frequency.ToString(StringTable.Lookup(1231830117)) + StringTable.Lookup(1231841971));
					}
					else if (settings.Is5GhzBand())
					{
						if (show20)
						{
							labels20.Add(StringTable.Lookup(1231841861) + ChannelTables.GetChannel5GhzAll(channel).y + StringTable.Lookup(1231841866) + ChannelTables.GetChannel5GhzAll(channel).x.ToString(StringTable.Lookup(1231830117)) + StringTable.Lookup(1231841971));
						}
						// Unusable channels keep their 20 MHz label but never feed the sample
						// buffer, so they cannot affect the 40, 80 or 160 MHz peaks.
						if (!ChannelTables.IsUsableChannel(channel))
						{
							continue;
						}
						ChannelTables.AddSample(peak);
						if (show40 && ChannelTables.IsEven(channel))
						{
							double frequency40 = ChannelTables.GetFrequency40Mhz(index40);
							double peak40 = ChannelTables.GetRecentPeak(ChannelTables.SampleWindow.Short);
							trace40.Add(frequency40, ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, peak40 + offset, settings.GetAmplitudeUnit()), lowerNoiseFloor);
							labels40.Add(StringTable.Lookup(1231841861) + ChannelTables.GetChannel40Mhz(index40).y + StringTable.Lookup(1231841866) + ChannelTables.GetChannel40Mhz(index40).x.ToString(StringTable.Lookup(1231830117)) + StringTable.Lookup(1231841971));
							index40++;
						}
						if (show80 && ChannelTables.IsAligned4Channel(channel))
						{
							double frequency80 = ChannelTables.GetFrequency80Mhz(index80);
							double peak80 = ChannelTables.GetRecentPeak(ChannelTables.SampleWindow.Medium);
							trace80.Add(frequency80, ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, peak80 + offset, settings.GetAmplitudeUnit()), lowerNoiseFloor);
							labels80.Add(StringTable.Lookup(1231841861) + ChannelTables.GetChannel80Mhz(index80).y + StringTable.Lookup(1231841866) + ChannelTables.GetChannel80Mhz(index80).x.ToString(StringTable.Lookup(1231830117)) + StringTable.Lookup(1231841971));
							index80++;
						}
						if (!show160 || !ChannelTables.IsAligned8Channel(channel))
						{
							continue;
						}
						double frequency160 = ChannelTables.GetFrequency160Mhz(index160);
						double peak160 = ChannelTables.GetRecentPeak(ChannelTables.SampleWindow.Long);
						trace160.Add(frequency160, ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, peak160 + offset, settings.GetAmplitudeUnit()), lowerNoiseFloor);
						labels160.Add(StringTable.Lookup(1231841861) + ChannelTables.GetChannel160Mhz(index160).y + StringTable.Lookup(1231841866) + ChannelTables.GetChannel160Mhz(index160).x.ToString(StringTable.Lookup(1231830117)) + StringTable.Lookup(1231841971));
						index160++;
					}
					else
					{
						// For 2.4 GHz the label uses the point index plus one, so point 0 is
						// labelled as channel 1.
						labels20.Add(StringTable.Lookup(1231841861) + ((int)channel + 1) + StringTable.Lookup(1231841866) + frequency.ToString(StringTable.Lookup(1231830117)) + StringTable.Lookup(1231841971));
					}
				}
			}
			ZedGraph.PointPairList[] traces = new ZedGraph.PointPairList[4];
			traces[0] = trace20;
			traces[1] = trace40;
			traces[2] = trace80;
			traces[3] = trace160;
			ZedGraph.PointPairList mainTrace = trace20;
			settings.SetWifiTraces(traces, new List<string>[4] { labels20, labels40, labels80, labels160 }, mainTrace);
			if (!settings.IsUpdateOk())
			{
				outputQueue.Enqueue(StringTable.Lookup(1231841677) + settings.GetUpdateError());
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.Lookup(1231841977) + ex.ToString());
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Loads up to the history depth of bars, walking backwards from index toward bar 0, into a new
	/// SpectrumHistory scaled to the amplitude top and bottom. It then flushes the history and
	/// publishes it. Live mode always starts from the newest bar.
	/// </summary>
	private bool UpdateHistory(BarSeries series, uint index)
	{
		if (series.GetCount() == 0u)
		{
			return false;
		}
		SpectrumHistory history = new SpectrumHistory(settings.GetHistoryDepth());
		history.SetRange(settings.GetAmplitudeBottom(), settings.GetAmplitudeTop());
		bool isLive = settings.GetSweepMode() == ChartMath.SweepMode.Live;
		if (isLive)
		{
			index = series.GetCount() - 1;
		}
		uint depth = settings.GetHistoryDepth();
		// The walk cannot go below bar 0. For example, depth 50 with index 9 is limited to the ten
		// bars 9 down to 0.
		uint available = index + 1u;
		if (depth > available)
		{
			depth = available;
		}
		int remaining = (int)depth;
		while (remaining > 0)
		{
			Sweep sweep = series.GetBar(index);
			if (!isLive)
			{
				history.Clear();
			}
			if (sweep != null)
			{
				history.Add(sweep, false, settings.GetAmplitudeOffset());
			}
			remaining--;
			index--;
		}
		history.Flush();
		settings.SetHistory(history);
		if (!settings.IsUpdateOk())
		{
			outputQueue.Enqueue(StringTable.Lookup(1231841677) + settings.GetUpdateError());
		}
		return true;
	}
	
	/// <summary>
	/// Handles one item per pass. A reset request is honoured before the item is handled. Text is
	/// forwarded, and certain text also empties the series. A sweep is stored and drawn at once in
	/// Live mode. A command changes settings and always empties the series. If nothing was drawn in
	/// this pass and more than 200 ms have passed since the last sweep or refresh, the charts are
	/// redrawn anyway, which keeps a partial sweep on screen.
	/// </summary>
	private void Run(CancellationToken token)
	{
		try
		{
			BarSeries series = new BarSeries((uint)MaxPoints, false);
			Stopwatch stopwatch = Stopwatch.StartNew();
			long refreshInterval = 200L;
			while (!token.IsCancellationRequested)
			{
				while (paused && !token.IsCancellationRequested)
				{
					token.WaitHandle.WaitOne(100);
				}
				bool received = false;
				bool updated = false;
				if (!token.IsCancellationRequested)
				{
					if (inputQueue.TryDequeue(out var item))
					{
						received = true;
						if (resetRequested)
						{
							ResetSeries(series);
						}
						string text = item as string;
						Sweep sweep;
						Command command;
						if (text != null)
						{
							if (text.StartsWith(StringTable.Lookup(1231841926)))
							{
								ResetSeries(series);
							}
							outputQueue.Enqueue(text);
						}
						else if ((sweep = item as Sweep) != null)
						{
							stopwatch.Restart();
							// A copy is stored so the series keeps its own data; the original
							// object is what is forwarded on the output queue.
							series.TryAdd(sweep.Copy(), true);
							if (running && settings.GetSweepMode() == ChartMath.SweepMode.Live)
							{
								UpdateCharts(series, enableChart: true);
								updated = true;
							}
							outputQueue.Enqueue(sweep);
						}
						else if ((command = item as Command) != null)
						{
							ApplyCommand(command);
							outputQueue.Enqueue(command);
							ResetSeries(series);
						}
						else if (item != null)
						{
							outputQueue.Enqueue(item);
						}
					}
					if (!updated && stopwatch.ElapsedMilliseconds > refreshInterval)
					{
						stopwatch.Restart();
						if (running && settings.GetSweepMode() == ChartMath.SweepMode.Live && UpdateCharts(series, enableChart: false))
						{
							updated = true;
						}
					}
				}
				if (!token.IsCancellationRequested && !received)
				{
					// The loop only sleeps when the queue was empty, so a backlog is drained
					// without delay.
					Thread.Sleep(10);
				}
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.Lookup(1231841935) + ex.ToString());
			// The loop has ended, so the worker no longer reports itself running.
			MarkStopped();
		}
	}
	
	private void SelectTrace(ChartMath.MeasureMode mode, ZedGraph.PointPairList[] decimatedTraces, ZedGraph.PointPairList[] finalTraces, ZedGraph.PointPairList[] fullTraces)
	{
		int slot = (int)mode;
		// A decimated list is used only if it received at least one point. Short traces therefore
		// keep their full-resolution list.
		finalTraces[slot] = ((decimatedTraces[slot] != null && decimatedTraces[slot].Count > 0) ? decimatedTraces[slot] : fullTraces[slot]);
	}
	
	/// <summary>
	/// Routes one point to the phase, list and running extremes of its trace, using the MeasureMode
	/// value as the slot. A failure is reported without stopping the point loop.
	/// </summary>
	private void AddDecimatedPoint(ushort point, int step, double level, double frequency, int[] phases, ChartMath.MeasureMode mode, ZedGraph.PointPairList[] lists, double[] maxValues, double[] minValues)
	{
		try
		{
			DecimatePoint(point, step, level, frequency, ref phases[(int)mode], ref lists[(int)mode], ref maxValues[(int)mode], ref minValues[(int)mode]);
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.Lookup(1231842027) + ex.ToString());
		}
	}
	
	/// <summary>
	/// Tracks the running min and max between emitted points. At every non-zero multiple of step it
	/// emits the min and the max in turn, then resets the one it emitted. For example, with step 2
	/// and levels -60, -50, -70, -40, -65 at points 0 to 4: point 2 emits the min -70, and point 4
	/// emits the max -40.
	/// </summary>
	private void DecimatePoint(ushort point, int step, double level, double frequency, ref int phase, ref ZedGraph.PointPairList list, ref double maxValue, ref double minValue)
	{
		try
		{
			if (step <= 0)
			{
				outputQueue.Enqueue(StringTable.Lookup(1231842071));
				return;
			}
			if (maxValue < level)
			{
				maxValue = level;
			}
			if (minValue > level)
			{
				minValue = level;
			}
			if (point > 0 && point % step == 0)
			{
				// Once a list holds 65535 points, no more points are added and each further emit
				// queues a message.
				if (list.Count >= 65535)
				{
					outputQueue.Enqueue(StringTable.Lookup(1231842147));
				}
				else if (phase == 0)
				{
					list.Add(frequency, minValue);
					minValue = 50.0;
					phase++;
				}
				else
				{
					list.Add(frequency, maxValue);
					maxValue = -140.0;
					phase = 0;
				}
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.Lookup(1231842211) + ex.ToString());
		}
	}
	
	/// <summary>
	/// Marker 0 follows the peak of the chosen marker trace. Markers 1 and up read every visible
	/// trace at a fixed frequency, or at a delta-tracking position when one has been set. Labels
	/// are built only when they are shown and peak tracking is off. If an exception occurs partway
	/// through, the markers built so far are returned.
	/// </summary>
	private ChartSettings2 BuildMarkers(ZedGraph.PointPairList[] traces)
	{
		ChartSettings2 markers = null;
		try
		{
			markers = new ChartSettings2();
			if (settings.IsMarkerEnabled((ushort)0))
			{
				double peakFrequency = 0.0;
				markers.SetMarkerEnabled((ushort)0, true);
				double peakAmplitude = -140.0;
				for (int i = 0; i < 5; i++)
				{
					ZedGraph.PointPairList trace = traces[i];
					// Only the trace picked by GetMarkerTrace can supply the peak. If that trace
					// is null or empty, the peak frequency stays 0.
					if (trace != null && trace.Count > 0 && (int)settings.GetMarkerTrace() == i)
					{
						peakFrequency = trace[trace.IndexOfMaxY()].x;
						break;
					}
				}
				for (int j = 0; j < 5; j++)
				{
					ZedGraph.PointPairList trace = traces[j];
					if (settings.GetTraceVisibility()[j] && trace != null && trace.Count > 1)
					{
						double amplitude = trace.InterpolateY(peakFrequency);
						markers.SetMarkerAmplitude((ushort)0, (ChartMath.MeasureMode)j, amplitude);
						if ((int)settings.GetMarkerTrace() == j)
						{
							peakAmplitude = amplitude;
						}
					}
				}
				// A peak frequency of 0 means no peak was found, so marker 0 is disabled but still
				// stored at frequency 0.
				if (peakFrequency == 0.0)
				{
					markers.SetMarkerEnabled((ushort)0, false);
				}
				markers.SetMarkerFrequency((ushort)0, peakFrequency);
				markers.SetPeakAmplitude(peakAmplitude, settings.GetAmplitudeUnit());
			}
			// Tracking delta markers are moved first, so their levels are read where they are shown.
			ApplyDeltaOffsets(markers);
			for (ushort marker = 1; marker < ChartSettings2.MarkerCount; marker++)
			{
				if (!settings.IsMarkerEnabled(marker))
				{
					continue;
				}
				markers.SetMarkerEnabled(marker, true);
				// A tracking delta marker moved by ApplyDeltaOffsets keeps its computed frequency;
				// otherwise the frequency stored in settings is used.
				double frequency = markers.IsDeltaSet(marker) && markers.GetMarkerFrequency(marker) != 0.0 ? markers.GetMarkerFrequency(marker) : settings.GetMarkerFrequency(marker);
				markers.SetMarkerFrequency(marker, frequency);
				for (int k = 0; k < 5; k++)
				{
					if (settings.GetTraceVisibility()[k])
					{
						ZedGraph.PointPairList trace = traces[k];
						// IsInRange reads the first and last points and assumes an ascending,
						// non-empty trace, so it runs only after the count check.
						if (trace != null && trace.Count > 1 && IsInRange(frequency, trace))
						{
							double amplitude = trace.InterpolateY(frequency);
							markers.SetMarkerAmplitude(marker, (ChartMath.MeasureMode)k, amplitude);
						}
					}
				}
			}
			if (settings.AreMarkerLabelsVisible() && !settings.IsPeakTrackingEnabled())
			{
				BuildMarkerTexts(markers);
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.Lookup(1231842275) + ex.ToString());
		}
		return markers;
	}
	
	/// <summary>
	/// Prefers the visible marker trace when it has points. Otherwise it returns the first visible
	/// trace, which may be null or empty, and it returns null when no trace is visible.
	/// </summary>
	private ZedGraph.PointPairList SelectPeakTrace(ZedGraph.PointPairList[] traces)
	{
		ZedGraph.PointPairList trace = null;
		try
		{
			for (int i = 0; i < 5; i++)
			{
				if (settings.GetTraceVisibility()[i] && (int)settings.GetMarkerTrace() == i)
				{
					trace = traces[i];
					break;
				}
			}
			if (trace != null && trace.Count > 0)
			{
				return trace;
			}
			for (int j = 0; j < 5; j++)
			{
				if (settings.GetTraceVisibility()[j])
				{
					trace = traces[j];
					break;
				}
			}
		}
		catch (Exception ex)
		{
			trace = null;
			outputQueue.Enqueue(StringTable.Lookup(1231842242) + ex.ToString());
		}
		return trace;
	}
	
	/// <summary>
	/// Prefers the chosen reference trace when it is visible and not empty. Otherwise it falls back
	/// through the visible traces in a fixed order: average, max, realtime, max hold, then min. It
	/// returns null when none is visible.
	/// </summary>
	private ZedGraph.PointPairList SelectReferenceTrace(ZedGraph.PointPairList[] traces)
	{
		ZedGraph.PointPairList trace = null;
		try
		{
			for (int i = 0; i < 5; i++)
			{
				if (settings.GetTraceVisibility()[i] && (int)settings.GetReferenceTrace() == i)
				{
					trace = traces[i];
					break;
				}
			}
			if (trace != null && trace.Count > 0)
			{
				return trace;
			}
			if (settings.GetTraceVisibility()[1])
			{
				trace = traces[1];
			}
			else if (settings.GetTraceVisibility()[2])
			{
				trace = traces[2];
			}
			else if (settings.GetTraceVisibility()[0])
			{
				trace = traces[0];
			}
			else if (settings.GetTraceVisibility()[4])
			{
				trace = traces[4];
			}
			else
			{
				if (!settings.GetTraceVisibility()[3])
				{
					return trace;
				}
				trace = traces[3];
			}
		}
		catch (Exception ex)
		{
			trace = null;
			outputQueue.Enqueue(StringTable.Lookup(1231840291) + ex.ToString());
		}
		return trace;
	}
	
	/// <summary>
	/// For every enabled delta marker that has tracking on, the delta is enabled in the result, and
	/// a non-zero offset moves the marker relative to its reference. For example, a reference at
	/// 100.0 with offset 2.5 puts the marker at 102.5. The reference position is read from
	/// settings, not from the positions computed in this pass.
	/// </summary>
	private void ApplyDeltaOffsets(ChartSettings2 markers)
	{
		for (ushort number = 1; number <= ChartSettings2.MarkerCount; number++)
		{
			ushort marker = (ushort)(number - 1);
			if (!settings.IsDeltaEnabled(marker) || !settings.IsMarkerEnabled(marker) || !settings.IsDeltaTracking(marker))
			{
				continue;
			}
			markers.SetDeltaEnabled(marker, true);
			double deltaOffset = settings.GetDeltaOffset(marker);
			if (deltaOffset != 0.0)
			{
				double referenceFrequency = settings.GetMarkerFrequency(settings.GetDeltaReference(marker));
				double frequency = referenceFrequency + deltaOffset;
				if (frequency != settings.GetMarkerFrequency(marker))
				{
					markers.SetMarkerFrequency(marker, frequency);
				}
			}
		}
	}
	
	/// <summary>
	/// Writes a title and one line per trace for each set marker, marking lines with no amplitude
	/// as missing and highlighting marker 0 on the marker trace. A delta marker also gets a
	/// frequency difference from its reference and, for each trace, a level difference.
	/// </summary>
	private void BuildMarkerTexts(ChartSettings2 markers)
	{
		string format = ChartMath.GetAmplitudeFormat(settings.GetAmplitudeUnit());
		string unit = ChartMath.GetUnitLabel(settings.GetAmplitudeUnit());
		for (ushort marker = 0; marker < ChartSettings2.MarkerCount; marker++)
		{
			if (markers.IsMarkerSet(marker))
			{
				double frequency = markers.GetMarkerFrequency(marker);
				markers.SetMarkerTitle(StringTable.Lookup(1231825461) + (int)(marker + 1) + StringTable.Lookup(1231844782) + frequency.ToString(StringTable.Lookup(1231840257)), marker);
				for (int mode = 0; mode < 5; mode++)
				{
					string text = string.Empty;
					string label = ChartSettings2.GetTraceLabel((ChartMath.MeasureMode)mode);
					bool missing = false;
					bool highlighted = marker == 0 && mode == (int)settings.GetMarkerTrace();
					if (markers.HasMarkerAmplitude(marker, (ChartMath.MeasureMode)mode))
					{
						text = label + markers.GetMarkerAmplitude(marker, (ChartMath.MeasureMode)mode).ToString(format) + unit;
					}
					else
					{
						text = label + StringTable.Lookup(1231840380);
						missing = true;
					}
					markers.SetMarkerText(text, marker, (ChartMath.MeasureMode)mode, missing, highlighted, settings.GetMarkerColor());
				}
			}
			if (!markers.IsDeltaSet(marker))
			{
				continue;
			}
			double markerFrequency = markers.GetMarkerFrequency(marker);
			ushort reference = settings.GetDeltaReference(marker);
			double delta = markerFrequency - markers.GetMarkerFrequency(reference);
			markers.SetDeltaTitle(StringTable.Lookup(1231840366) + (int)(marker + 1) + StringTable.Lookup(1231840336) + (int)(reference + 1) + StringTable.Lookup(1231840327), marker);
			markers.SetDeltaFrequencyText(delta.ToString(StringTable.Lookup(1231841297)) + StringTable.Lookup(1231841971), marker, settings.GetMarkerColor());
			for (int mode = 0; mode < 5; mode++)
			{
				string text = string.Empty;
				string label = ChartSettings2.GetTraceLabel((ChartMath.MeasureMode)mode);
				if (markers.HasMarkerAmplitude(marker, (ChartMath.MeasureMode)mode))
				{
					// Both levels are first converted from the display unit back to dBm, so the
					// difference is the same in any unit. For example, -40 dBm against -50 dBm
					// gives 10.
					double difference = ChartMath.ConvertAmplitude(settings.GetAmplitudeUnit(), markers.GetMarkerAmplitude(marker, (ChartMath.MeasureMode)mode), ChartMath.MeasureKind.Dbm) - ChartMath.ConvertAmplitude(settings.GetAmplitudeUnit(), markers.GetMarkerAmplitude(reference, (ChartMath.MeasureMode)mode), ChartMath.MeasureKind.Dbm);
					text = label + difference.ToString(StringTable.Lookup(1231842325)) + StringTable.Lookup(1231840335);
				}
				else
				{
					text = label + StringTable.Lookup(1231840380);
				}
				markers.SetDeltaText(text, marker, (ChartMath.MeasureMode)mode);
			}
		}
	}
	
	/// <summary>
	/// Both bounds are inclusive.
	/// </summary>
	private bool IsInRange(double frequency, ZedGraph.PointPairList trace)
	{
		if (frequency >= trace[0].x)
		{
			return frequency <= trace[trace.Count - 1].x;
		}
		return false;
	}
	
	/// <summary>
	/// Runs in one of three modes, checked in this order. addRow draws the trace as a new row on
	/// the cached image, rescales it, stores the result and renders it. redrawOnly renders the
	/// cached image again, for example with moved markers, and stores nothing. clearOnly renders
	/// the cached image with no trace at the clear level. It returns null when the required bitmap
	/// is not available.
	/// </summary>
	private Bitmap RenderWaterfall(ZedGraph.PointPairList trace, double[] markerFrequencies, bool addRow, bool redrawOnly, bool clearOnly)
	{
		BitmapRenderer renderer = null;
		Bitmap result = null;
		try
		{
			if ((trace != null && trace.Count > 0) || clearOnly)
			{
				renderer = new BitmapRenderer(settings.GetRenderStyle(), settings.GetRenderPalette());
				if (addRow)
				{
					renderer.SetBitmap(GetBitmapCopy(trace.Count, settings.GetWaterfallRows(), false));
					if (renderer.GetBitmap() != null)
					{
						if (settings.IsAutoScale())
						{
							double maxValue = -140.0;
							double minValue = 50.0;
							int index = 0;
							trace.FindExtremes(ref minValue, ref maxValue, out index, out index);
							// In auto-scale mode the scale can only widen. For example, a top of
							// -30 and a row peak of -35 keep -30, while a peak of -25 raises the
							// top to -25.
							settings.SetScaleTop(Math.Max(settings.GetScaleTop(), (float)maxValue));
							settings.SetScaleBottom(Math.Min(settings.GetScaleBottom(), (float)minValue));
						}
						else
						{
							settings.SetScaleTop(settings.GetAmplitudeTop());
							settings.SetScaleBottom(settings.GetAmplitudeBottom());
						}
						renderer.DrawRow(trace, settings.GetScaleTop(), settings.GetScaleBottom(), settings.GetAmplitudeOffset(), settings.GetAmplitudeUnit());
						float lowerLimit = settings.GetLowerLimit();
						float upperLimit = settings.GetUpperLimit();
						renderer.UpdateLimits(settings.IsAutoScale(), settings.GetAmplitudeTop(), settings.GetAmplitudeBottom(), settings.GetAmplitudeOffset(), ref lowerLimit, ref upperLimit);
						settings.SetLowerLimit(lowerLimit);
						settings.SetUpperLimit(upperLimit);
						renderer.UpdateColorScale(settings.GetColorMap(), lowerLimit, upperLimit);
						StoreBitmap(renderer.GetBitmap());
						result = renderer.Render(trace, markerFrequencies, settings.GetWaterfallDirection(), 0f);
					}
				}
				else if (redrawOnly)
				{
					renderer.SetBitmap(GetBitmapCopy(trace.Count, settings.GetWaterfallRows(), false));
					if (renderer.GetBitmap() != null)
					{
						result = renderer.Render(trace, markerFrequencies, settings.GetWaterfallDirection(), 0f);
					}
				}
				else if (clearOnly)
				{
					// Width 0 together with keepSize reuses the cached image at its current size.
					renderer.SetBitmap(GetBitmapCopy(0, settings.GetWaterfallRows(), true));
					if (renderer.GetBitmap() != null)
					{
						result = renderer.Render(null, markerFrequencies, settings.GetWaterfallDirection(), settings.GetClearLevel());
					}
				}
			}
			if (renderer != null && !renderer.IsOk())
			{
				outputQueue.Enqueue(StringTable.Lookup(1231840436) + renderer.GetError());
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.Lookup(1231840400) + ex.ToString());
		}
		return result;
	}
	
	/// <summary>
	/// Rebuilds the whole waterfall from stored bars ending at index, or at the series end in Live
	/// mode, with up to one row per configured row. The renderer first turns the bars into a
	/// max-hold series when max hold is on. The result is stored as the new cached image.
	/// </summary>
	private Bitmap RenderWaterfallHistory(BarSeries series, double[] markerFrequencies, uint index)
	{
		BitmapRenderer renderer = null;
		Bitmap result = null;
		try
		{
			renderer = new BitmapRenderer(settings.GetRenderStyle(), settings.GetRenderPalette());
			BarSeries source = null;
			if (settings.IsWaterfallMaxHold())
			{
				source = renderer.BuildMaxHoldSeries(index + 1, series, (ushort)settings.GetWaterfallRows());
				// The max-hold series has its own length, so index moves to its last bar.
				index = source.GetCount() - 1;
			}
			else
			{
				source = series;
			}
			bool isLive = settings.GetSweepMode() == ChartMath.SweepMode.Live;
			int rows = settings.GetWaterfallRows();
			uint available = ((!isLive) ? (index + 1) : series.GetCount());
			uint rowCount = Math.Min((uint)rows, available);
			ZedGraph.PointPairList[] rowTraces = BuildHistoryTraces(source, rowCount, isLive ? (source.GetCount() - 1) : index);
			if (rowTraces != null && rowTraces.Any((ZedGraph.PointPairList trace) => trace != null && trace.Count > 0))
			{
				renderer.SetBitmap(GetBitmapCopy(rowTraces[0].Count, settings.GetWaterfallRows(), false));
				renderer.DrawRows(rowTraces, settings.GetColorMap(), settings.IsAutoScale(), settings.GetAmplitudeTop(), settings.GetAmplitudeBottom(), settings.GetAmplitudeOffset(), settings.GetAmplitudeUnit());
				StoreBitmap(renderer.GetBitmap());
				result = renderer.Render(null, markerFrequencies, settings.GetWaterfallDirection(), 0f);
			}
			else
			{
				outputQueue.Enqueue(StringTable.Lookup(1231840507));
			}
			if (renderer != null && !renderer.IsOk())
			{
				outputQueue.Enqueue(StringTable.Lookup(1231840436) + renderer.GetError());
			}
		}
		catch (Exception ex)
		{
			outputQueue.Enqueue(StringTable.Lookup(1231840456) + ex.ToString());
		}
		return result;
	}
	
	/// <summary>
	/// Returns rowCount rows with the newest bar in slot 0, going back in time. For example,
	/// rowCount 5 and newest 9 give rows 0 to 4 from bars 9 down to 5. Each row uses the same
	/// decimation as the trace path, so a large sweep gives a row of about 1200 alternating min and
	/// max points.
	/// </summary>
	private ZedGraph.PointPairList[] BuildHistoryTraces(BarSeries series, uint rowCount, uint newest)
	{
		ZedGraph.PointPairList[] rows = new ZedGraph.PointPairList[rowCount];
		ushort first = 0;
		if (newest > rowCount - 1)
		{
			first = (ushort)(newest - rowCount + 1);
		}
		ushort row = 0;
		ushort bar = first;
		while (bar <= newest)
		{
			Sweep sweep = series.GetBar(newest - row);
			ushort pointCount = sweep.GetPointCount();
			bool decimate = pointCount > 1500;
			ZedGraph.PointPairList rowTrace = new ZedGraph.PointPairList();
			int step = 1;
			double maxValue = -140.0;
			double minValue = 50.0;
			int phase = 0;
			double offset = 0.0;
			offset = settings.GetAmplitudeOffset();
			if (decimate)
			{
				step = pointCount / 1200;
			}
			for (ushort point = 0; point < pointCount; point++)
			{
				double frequency = sweep.GetStartFreq() + sweep.GetStepSize() * (int)point;
				double amplitude = sweep.GetAmplitude(point, null, false);
				double level = ChartMath.ConvertAmplitude(ChartMath.MeasureKind.Dbm, amplitude + offset, settings.GetAmplitudeUnit());
				if (decimate)
				{
					DecimatePoint(point, step, level, frequency, ref phase, ref rowTrace, ref maxValue, ref minValue);
				}
				else
				{
					// Without decimation every point is kept, with -140 as its third value, as in
					// the trace path.
					rowTrace.Add(frequency, level, -140.0);
				}
			}
			rows[row] = rowTrace;
			bar++;
			row++;
		}
		return rows;
	}
}
