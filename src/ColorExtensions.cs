/*
 * Converts a color to gray with luma weights 0.299, 0.587 and 0.114, but returns Color.Transparent
 * unchanged.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

internal static class ColorExtensions
{
	public static Color ToGrayscale(this Color color)
	{
		Color result;
		if (color.Equals(Color.Transparent))
		{
			result = color;
		}
		else
		{
			// The cast truncates: (100, 150, 200) gives 29.9 + 88.05 + 22.8 = 140.75, which
			// becomes 140.
			int gray = (int)(color.R * 0.299 + color.G * 0.587 + color.B * 0.114);
			result = Color.FromArgb(gray, gray, gray);
		}
		return result;
	}
}
