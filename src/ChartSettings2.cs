using System.Drawing;

/// <summary>
/// The markers of one update: ten markers (0 is the peak marker), each with its frequency, its
/// level on each of the five traces, its delta state and the texts shown for it.
/// </summary>
internal sealed class ChartSettings2
{
	/// <summary>
	/// Marker indexes run 0 to 9; any other index throws IndexOutOfRangeException.
	/// </summary>
	public const int MarkerCount = 10;

	private readonly bool[] enabled = new bool[MarkerCount];

	private readonly double[] frequencies = new double[MarkerCount];

	/// <summary>
	/// Null marks a trace with no level yet. The second index is the trace, taken as
	/// (int)MeasureMode, so the modes must map to 0 to 4.
	/// </summary>
	private readonly double?[,] amplitudes = new double?[MarkerCount, 5];

	private readonly bool[] deltaEnabled = new bool[MarkerCount];

	private readonly string[] titles = new string[MarkerCount];

	private readonly string[,] texts = new string[MarkerCount, 5];

	private readonly bool[,] missing = new bool[MarkerCount, 5];

	private readonly bool[,] highlighted = new bool[MarkerCount, 5];

	private readonly string[] deltaTitles = new string[MarkerCount];

	private readonly string[] deltaFrequencyTexts = new string[MarkerCount];

	private readonly string[,] deltaTexts = new string[MarkerCount, 5];

	/// <summary>
	/// One colour serves all markers: the last call to SetMarkerText or SetDeltaFrequencyText sets
	/// it.
	/// </summary>
	private Color? textColor;

	private double peakAmplitude;

	private ChartMath.MeasureKind peakUnit;

	public static string GetTraceLabel(ChartMath.MeasureMode mode)
	{
		switch (mode)
		{
			case ChartMath.MeasureMode.Average:
				return "Avg ";
			case ChartMath.MeasureMode.Max:
				return "Max ";
			case ChartMath.MeasureMode.Min:
				return "Min ";
			case ChartMath.MeasureMode.MaxHold:
				return "Hold ";
			// Every other mode, including any value outside the four above, gets the real-time
			// label.
			default:
				return "RT ";
		}
	}

	public void SetMarkerEnabled(ushort marker, bool on)
	{
		enabled[marker] = on;
	}

	public bool IsMarkerSet(ushort marker)
	{
		return enabled[marker];
	}

	public double[] GetFrequencies()
	{
		double[] result = new double[MarkerCount];
		for (int i = 0; i < MarkerCount; i++)
		{
			// Disabled markers report 0.0, whatever frequency they hold.
			result[i] = enabled[i] ? frequencies[i] : 0.0;
		}
		return result;
	}

	public void SetMarkerFrequency(ushort marker, double frequency)
	{
		frequencies[marker] = frequency;
	}

	public double GetMarkerFrequency(ushort marker)
	{
		return frequencies[marker];
	}

	public void SetMarkerAmplitude(ushort marker, ChartMath.MeasureMode mode, double amplitude)
	{
		amplitudes[marker, (int)mode] = amplitude;
	}

	public bool HasMarkerAmplitude(ushort marker, ChartMath.MeasureMode mode)
	{
		return amplitudes[marker, (int)mode].HasValue;
	}

	public double GetMarkerAmplitude(ushort marker, ChartMath.MeasureMode mode)
	{
		// Returns 0 for a trace with no level; check HasMarkerAmplitude to tell that apart from a
		// real 0.
		return amplitudes[marker, (int)mode].GetValueOrDefault();
	}

	public void SetPeakAmplitude(double amplitude, ChartMath.MeasureKind unit)
	{
		peakAmplitude = amplitude;
		peakUnit = unit;
	}

	public void SetDeltaEnabled(ushort marker, bool on)
	{
		deltaEnabled[marker] = on;
	}

	public bool IsDeltaSet(ushort marker)
	{
		return deltaEnabled[marker];
	}

	public void SetMarkerTitle(string title, ushort marker)
	{
		titles[marker] = title;
	}

	public void SetMarkerText(string text, ushort marker, ChartMath.MeasureMode mode, bool isMissing, bool isHighlighted, Color? color)
	{
		texts[marker, (int)mode] = text;
		missing[marker, (int)mode] = isMissing;
		highlighted[marker, (int)mode] = isHighlighted;
		textColor = color;
	}

	public void SetDeltaTitle(string title, ushort marker)
	{
		deltaTitles[marker] = title;
	}

	public void SetDeltaFrequencyText(string text, ushort marker, Color? color)
	{
		deltaFrequencyTexts[marker] = text;
		textColor = color;
	}

	public void SetDeltaText(string text, ushort marker, ChartMath.MeasureMode mode)
	{
		deltaTexts[marker, (int)mode] = text;
	}

	/// <summary>
	/// The text lines of one marker as the view shows them: its title and its trace texts, then
	/// its delta title, delta frequency and delta texts where set.
	/// </summary>
	public string GetText(ushort marker)
	{
		string text = titles[marker];
		for (int mode = 0; mode < 5; mode++)
		{
			// A trace text is left out while it is flagged missing. Highlighted texts are prefixed
			// with "> " and the rest are indented by two spaces.
			if (texts[marker, mode] != null && !missing[marker, mode])
			{
				text += (highlighted[marker, mode] ? "\n> " : "\n  ") + texts[marker, mode];
			}
		}
		// The delta block appears only once a delta title is set. Delta texts ignore the missing
		// flag, and a null delta frequency text adds nothing after the space.
		if (deltaTitles[marker] != null)
		{
			text += "\n" + deltaTitles[marker] + " " + deltaFrequencyTexts[marker];
			for (int mode = 0; mode < 5; mode++)
			{
				if (deltaTexts[marker, mode] != null)
				{
					text += "\n  " + deltaTexts[marker, mode];
				}
			}
		}
		return text;
	}
}
