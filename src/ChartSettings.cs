using System;
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// The spectrum view's state that ChartWorker reads, and the results it hands to the view. The
/// worker writes the results on its thread and the view reads them on the UI thread, so both go
/// through one lock.
/// </summary>
internal sealed class ChartSettings
{
	private readonly object sync = new object();

	private ChartMath.OperatingMode operatingMode = ChartMath.OperatingMode.MODE_NONE;

	private bool historyView;

	private bool waterfallEnabled = true;

	/// <summary>
	/// One entry for each of the first five MeasureMode values, Realtime through MaxHold.
	/// </summary>
	private readonly bool[] traceVisible = { true, true, true, true, true };

	private readonly bool[] wifiWidthVisible = { true, true, true, true };

	private readonly bool[] markerEnabled = new bool[ChartSettings2.MarkerCount];

	private readonly double[] markerFrequency = new double[ChartSettings2.MarkerCount];

	private readonly bool[] deltaEnabled = new bool[ChartSettings2.MarkerCount];

	private readonly bool[] deltaTracking = new bool[ChartSettings2.MarkerCount];

	private readonly double[] deltaOffset = new double[ChartSettings2.MarkerCount];

	private readonly ushort[] deltaReference = new ushort[ChartSettings2.MarkerCount];

	private double startFrequency;

	private ushort pointCount;

	private float scaleTop = -140f;

	private float scaleBottom = 50f;

	private float lowerLimit;

	private float upperLimit;

	private ZedGraph.PointPairList[] traces;

	private ChartSettings2 markers;

	private Bitmap waterfall;

	private ZedGraph.PointPairList[] wifiTraces;

	private List<string>[] wifiLabels;

	private SpectrumHistory history;

	private int updates;

	private string updateError = string.Empty;

	public ChartSettings()
	{
		// Marker 0 starts enabled, so AreMarkersEnabled is true from the start.
		markerEnabled[0] = true;
	}

	/// <summary>
	/// A new sweep configuration from the device: the Wi-Fi band follows its start frequency and
	/// point count.
	/// </summary>
	public void ApplyCommand(Command command)
	{
		lock (sync)
		{
			startFrequency = command.StartFrequency;
			// The point count is the last index plus one: a maximum index of 112 gives 113 points.
			// The ushort cast wraps above 65535.
			pointCount = (ushort)(command.GetMaxIndex() + 1);
			// The scale is reset with every new configuration.
			scaleTop = -140f;
			scaleBottom = 50f;
		}
	}

	public void SetOperatingMode(ChartMath.OperatingMode mode)
	{
		operatingMode = mode;
	}

	public void SetHistoryView(bool on)
	{
		historyView = on;
	}

	/// <summary>
	/// Sets marker 0 to 9; delta markers follow their reference marker by the offset when tracking.
	/// </summary>
	public void SetMarker(ushort marker, bool enabled, double frequency)
	{
		// A marker index at or past MarkerCount throws IndexOutOfRangeException.
		markerEnabled[marker] = enabled;
		markerFrequency[marker] = frequency;
	}

	public void SetDelta(ushort marker, bool enabled, ushort reference, double offset, bool tracking)
	{
		deltaEnabled[marker] = enabled;
		deltaReference[marker] = reference;
		deltaOffset[marker] = offset;
		deltaTracking[marker] = tracking;
	}

	public bool IsModeActive()
	{
		return operatingMode != ChartMath.OperatingMode.MODE_NONE;
	}

	public ChartMath.OperatingMode GetOperatingMode()
	{
		return operatingMode;
	}

	public bool IsHistoryView()
	{
		return historyView;
	}

	public bool IsWaterfallEnabled()
	{
		return waterfallEnabled;
	}

	public void SetWaterfallEnabled(bool on)
	{
		waterfallEnabled = on;
	}

	public bool IsWaterfallMaxHold()
	{
		return false;
	}

	public bool IsWaterfallRedrawRequested()
	{
		return false;
	}

	public bool AreMarkersEnabled()
	{
		return Array.IndexOf(markerEnabled, true) >= 0;
	}

	public bool AreMarkerLabelsVisible()
	{
		return true;
	}

	public bool IsPeakTrackingEnabled()
	{
		return false;
	}

	public bool IsAutoScale()
	{
		return false;
	}

	public double[] GetMarkerFrequencies()
	{
		// A copy, so callers cannot change the stored frequencies.
		return (double[])markerFrequency.Clone();
	}

	public ChartMath.SweepMode GetSweepMode()
	{
		return ChartMath.SweepMode.Live;
	}

	public bool[] GetTraceVisibility()
	{
		// The array itself is returned, so a caller's changes alter the stored visibility.
		return traceVisible;
	}

	public bool[] GetWifiWidthVisibility()
	{
		return wifiWidthVisible;
	}

	public double GetAmplitudeOffset()
	{
		return 0.0;
	}

	public ChartMath.MeasureKind GetAmplitudeUnit()
	{
		return ChartMath.MeasureKind.Dbm;
	}

	public uint GetAverageDepth()
	{
		return 10u;
	}

	public ushort GetHistoryDepth()
	{
		return 50;
	}

	public float GetAmplitudeTop()
	{
		return 0f;
	}

	public float GetAmplitudeBottom()
	{
		return -120f;
	}

	public bool Is6GhzBand()
	{
		// 5900 and above is 6 GHz; 5000 up to 5900 is 5 GHz.
		return startFrequency >= 5900.0;
	}

	/// <summary>
	/// 5 GHz with one point a common channel (13 channels).
	/// </summary>
	public bool Is5GhzCommonBand()
	{
		// A start of 5150 with 13 points counts as the common band; with 14 points it is only
		// Is5GhzBand.
		return startFrequency >= 5000.0 && startFrequency < 5900.0 && pointCount <= 13;
	}

	public bool Is5GhzBand()
	{
		return startFrequency >= 5000.0 && startFrequency < 5900.0;
	}

	public bool IsMarkerEnabled(ushort marker)
	{
		return markerEnabled[marker];
	}

	public double GetMarkerFrequency(ushort marker)
	{
		return markerFrequency[marker];
	}

	public ChartMath.MeasureMode GetMarkerTrace()
	{
		return ChartMath.MeasureMode.Realtime;
	}

	public ChartMath.MeasureMode GetReferenceTrace()
	{
		return ChartMath.MeasureMode.Average;
	}

	public bool IsDeltaEnabled(ushort marker)
	{
		return deltaEnabled[marker];
	}

	public bool IsDeltaTracking(ushort marker)
	{
		return deltaTracking[marker];
	}

	public double GetDeltaOffset(ushort marker)
	{
		return deltaOffset[marker];
	}

	public ushort GetDeltaReference(ushort marker)
	{
		return deltaReference[marker];
	}

	public Color? GetMarkerColor()
	{
		return Color.White;
	}

	public Color GetRenderStyle()
	{
		return Color.White;
	}

	public Color[] GetRenderPalette()
	{
		return GetColorMap();
	}

	public Color[] GetColorMap()
	{
		return new[] { Color.Black, Color.Blue, Color.Cyan, Color.Yellow, Color.Red };
	}

	public bool GetWaterfallDirection()
	{
		return true;
	}

	public int GetWaterfallRows()
	{
		return 100;
	}

	/// <summary>
	/// The clear level is the amplitude bottom, -120.
	/// </summary>
	public float GetClearLevel()
	{
		return GetAmplitudeBottom();
	}

	public float GetScaleTop()
	{
		return scaleTop;
	}

	public void SetScaleTop(float top)
	{
		scaleTop = top;
	}

	public float GetScaleBottom()
	{
		return scaleBottom;
	}

	public void SetScaleBottom(float bottom)
	{
		scaleBottom = bottom;
	}

	public float GetLowerLimit()
	{
		return lowerLimit;
	}

	public void SetLowerLimit(float limit)
	{
		lowerLimit = limit;
	}

	public float GetUpperLimit()
	{
		return upperLimit;
	}

	public void SetUpperLimit(float limit)
	{
		upperLimit = limit;
	}

	/// <summary>
	/// The results of one update of the traces; a null bitmap keeps the last one.
	/// </summary>
	public void SetTraces(ZedGraph.PointPairList[] newTraces, ChartSettings2 newMarkers, Bitmap bitmap, ZedGraph.PointPairList peak, ZedGraph.PointPairList reference)
	{
		lock (sync)
		{
			// A null set keeps the old traces and markers together, so they always come from the
			// same update.
			if (newTraces != null)
			{
				traces = newTraces;
				markers = newMarkers;
			}
			if (bitmap != null)
			{
				// The old image is disposed here; GetBitmap only hands out clones, so no view
				// holds the disposed one.
				waterfall?.Dispose();
				waterfall = bitmap;
			}
			// The count rises and the error clears even when nothing was replaced.
			updates++;
			updateError = string.Empty;
		}
	}

	public void SetWifiTraces(ZedGraph.PointPairList[] newTraces, List<string>[] labels, ZedGraph.PointPairList main)
	{
		lock (sync)
		{
			wifiTraces = newTraces;
			wifiLabels = labels;
			updates++;
			updateError = string.Empty;
		}
	}

	public void SetHistory(SpectrumHistory newHistory)
	{
		lock (sync)
		{
			history = newHistory;
			updates++;
			updateError = string.Empty;
		}
	}

	public bool IsUpdateOk()
	{
		return updateError.Length == 0;
	}

	public string GetUpdateError()
	{
		return updateError;
	}

	/// <summary>
	/// Counts the results handed over, so the view redraws only when something new came.
	/// </summary>
	public int GetUpdateCount()
	{
		// Read without the lock; an int read is atomic, and the view compares it with the last
		// count it saw.
		return updates;
	}

	public ZedGraph.PointPairList[] GetTraces()
	{
		lock (sync)
		{
			// The array is handed out as stored: the view gets the same instance the worker passed
			// in.
			return traces;
		}
	}

	public ChartSettings2 GetMarkers()
	{
		lock (sync)
		{
			return markers;
		}
	}

	/// <summary>
	/// A copy of the waterfall image, which the view may keep.
	/// </summary>
	public Bitmap GetBitmap()
	{
		lock (sync)
		{
			return waterfall == null ? null : (Bitmap)waterfall.Clone();
		}
	}

	public ZedGraph.PointPairList[] GetWifiTraces()
	{
		lock (sync)
		{
			return wifiTraces;
		}
	}

	public List<string>[] GetWifiLabels()
	{
		lock (sync)
		{
			return wifiLabels;
		}
	}

	public SpectrumHistory GetHistory()
	{
		lock (sync)
		{
			return history;
		}
	}
}
