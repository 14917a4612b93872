using System;
using System.Drawing;

/// <summary>
/// Draws the waterfall: one row of colours a sweep, the newest at the top, each level scaled
/// between the bottom and top level into the colour map; marker frequencies as lines.
/// </summary>
internal sealed class BitmapRenderer
{
	private readonly Color markerColor;

	private Color[] colorMap;

	private Bitmap bitmap;

	private double firstFrequency;

	private double lastFrequency;

	private string error = string.Empty;

	public BitmapRenderer(Color markerColor, Color[] colorMap)
	{
		this.markerColor = markerColor;
		this.colorMap = colorMap;
	}

	/// <summary>
	/// A level (plus offset) as a height on a scale of rows: bottom level gives 0, top level gives
	/// rows; levels outside the range are clamped.
	/// </summary>
	public static double ScaleToRows(float level, double offset, double top, double bottom, ushort rows)
	{
		if (top <= bottom)
		{
			return 0.0;
		}
		double value = Math.Max(bottom, Math.Min(top, level + offset));
		return (value - bottom) / (top - bottom) * rows;
	}

	public void SetBitmap(Bitmap image)
	{
		bitmap = image;
	}

	public Bitmap GetBitmap()
	{
		return bitmap;
	}

	public bool IsOk()
	{
		return error.Length == 0;
	}

	public string GetError()
	{
		return error;
	}

	/// <summary>
	/// The colour of a level (dBm) between bottom and top.
	/// </summary>
	private Color ColorOf(double level, float top, float bottom)
	{
		double fraction = top > bottom ? (level - bottom) / (top - bottom) : 0.0;
		fraction = Math.Max(0.0, Math.Min(1.0, fraction)) * (colorMap.Length - 1);
		int low = (int)Math.Floor(fraction);
		int high = Math.Min(low + 1, colorMap.Length - 1);
		double part = fraction - low;
		Color a = colorMap[low];
		Color b = colorMap[high];
		return Color.FromArgb((int)(a.R + (b.R - a.R) * part), (int)(a.G + (b.G - a.G) * part), (int)(a.B + (b.B - a.B) * part));
	}

	private void DrawLine(Bitmap image, int y, ZedGraph.PointPairList trace, float top, float bottom, ChartMath.MeasureKind unit)
	{
		for (int x = 0; x < image.Width && x < trace.Count; x++)
		{
			double level = ChartMath.ConvertAmplitude(unit, trace[x].y, ChartMath.MeasureKind.Dbm);
			image.SetPixel(x, y, ColorOf(level, top, bottom));
		}
		if (trace.Count > 0)
		{
			firstFrequency = trace[0].x;
			lastFrequency = trace[trace.Count - 1].x;
		}
	}

	/// <summary>
	/// Moves the rows down by one and draws the trace as the new top row. The trace's levels
	/// already hold the offset.
	/// </summary>
	public void DrawRow(ZedGraph.PointPairList trace, float top, float bottom, double offset, ChartMath.MeasureKind unit)
	{
		try
		{
			using (Graphics graphics = Graphics.FromImage(bitmap))
			using (Bitmap previous = (Bitmap)bitmap.Clone())
			{
				graphics.DrawImageUnscaled(previous, 0, 1);
			}
			DrawLine(bitmap, 0, trace, top, bottom, unit);
		}
		catch (Exception ex)
		{
			error = ex.Message;
		}
	}

	/// <summary>
	/// Draws every row, row 0 at the top; auto scale takes top and bottom from the rows' levels.
	/// </summary>
	public void DrawRows(ZedGraph.PointPairList[] rows, Color[] map, bool autoScale, float top, float bottom, double offset, ChartMath.MeasureKind unit)
	{
		try
		{
			colorMap = map;
			if (autoScale)
			{
				double max = double.MinValue;
				double min = double.MaxValue;
				int index;
				foreach (ZedGraph.PointPairList row in rows)
				{
					row?.FindExtremes(ref min, ref max, out index, out index);
				}
				top = (float)ChartMath.ConvertAmplitude(unit, max, ChartMath.MeasureKind.Dbm);
				bottom = (float)ChartMath.ConvertAmplitude(unit, min, ChartMath.MeasureKind.Dbm);
			}
			for (int y = 0; y < rows.Length && y < bitmap.Height; y++)
			{
				if (rows[y] != null)
				{
					DrawLine(bitmap, y, rows[y], top, bottom, unit);
				}
			}
		}
		catch (Exception ex)
		{
			error = ex.Message;
		}
	}

	/// <summary>
	/// Fixed scale: the limits follow top and bottom (plus offset); auto scale keeps the limits
	/// found so far, starting from top and bottom.
	/// </summary>
	public void UpdateLimits(bool autoScale, float top, float bottom, double offset, ref float lower, ref float upper)
	{
		if (!autoScale || lower >= upper)
		{
			lower = (float)(bottom + offset);
			upper = (float)(top + offset);
		}
	}

	public void UpdateColorScale(Color[] map, float lower, float upper)
	{
		colorMap = map;
	}

	/// <summary>
	/// The image to show: a copy, turned upside down when the newest row goes at the bottom, with
	/// a line at each marker frequency. The clear level is not used by this renderer.
	/// </summary>
	public Bitmap Render(ZedGraph.PointPairList trace, double[] markerFrequencies, bool newestAtTop, float clearLevel)
	{
		try
		{
			if (bitmap == null)
			{
				return null;
			}
			Bitmap image = (Bitmap)bitmap.Clone();
			if (!newestAtTop)
			{
				image.RotateFlip(RotateFlipType.RotateNoneFlipY);
			}
			if (trace != null && trace.Count > 0)
			{
				firstFrequency = trace[0].x;
				lastFrequency = trace[trace.Count - 1].x;
			}
			if (markerFrequencies != null && lastFrequency > firstFrequency)
			{
				using (Graphics graphics = Graphics.FromImage(image))
				using (Pen pen = new Pen(markerColor))
				{
					foreach (double frequency in markerFrequencies)
					{
						if (frequency >= firstFrequency && frequency <= lastFrequency)
						{
							float x = (float)((frequency - firstFrequency) / (lastFrequency - firstFrequency) * (image.Width - 1));
							graphics.DrawLine(pen, x, 0f, x, image.Height);
						}
					}
				}
			}
			return image;
		}
		catch (Exception ex)
		{
			error = ex.Message;
			return null;
		}
	}

	/// <summary>
	/// A series of max-hold sweeps: row k holds the maximum of the sweeps up to k, for the last
	/// rows sweeps of the first count.
	/// </summary>
	public BarSeries BuildMaxHoldSeries(uint count, BarSeries series, ushort rows)
	{
		BarSeries result = new BarSeries(rows, false);
		count = Math.Min(count, series.GetCount());
		for (uint k = count > rows ? count - rows : 0u; k < count; k++)
		{
			Sweep max = series.MaxBar(0u, k);
			if (max != null)
			{
				result.TryAdd(max, false);
			}
		}
		return result;
	}
}
