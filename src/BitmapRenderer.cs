using System;

/// <summary>
/// Draws the waterfall: one row of colours a sweep, levels scaled between the bottom and top
/// level.
/// </summary>
internal sealed class BitmapRenderer
{
	/// <summary>
	/// A level (plus offset) as a height on a scale of rows: bottom level gives 0, top level gives
	/// rows; levels outside the range are clamped.
	/// </summary>
	public static double eso(float level, double offset, double top, double bottom, ushort rows)
	{
		if (top <= bottom)
		{
			return 0.0;
		}
		double value = Math.Max(bottom, Math.Min(top, level + offset));
		return (value - bottom) / (top - bottom) * rows;
	}
}
