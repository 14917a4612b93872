using System;
using System.Drawing;
using System.Runtime.CompilerServices;

internal static class ColorExtensions
{
	/// <summary>
	/// Converts the colour to grey with weights 0.299, 0.587 and 0.114. Transparent is returned as
	/// it is; any other alpha is dropped to opaque. White gives 255.
	/// </summary>
	public static Color ToGrayscale(this Color color)
	{
		bool num = color.Equals(Color.Transparent);
		Color result;
		if (num)
		{
			result = color;
		}
		else
		{
			int num2 = (int)((double)color.R * 0.299 + (double)color.G * 0.587 + (double)color.B * 0.114);
			result = Color.FromArgb(num2, num2, num2);
		}
		return result;
	}
}
