/*
 * Makes image attributes that draw a bitmap in grayscale, and scales a size to fit inside a
 * target. Each call returns a new ImageAttributes, but all of them share one static matrix.
 */
#pragma warning disable 1591

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

/// <summary>
/// Provide logic for scaling an image.
/// </summary>
internal static class GrayscaleHelper
{
    /// <summary>
    /// Each output R, G and B becomes 0.299R + 0.587G + 0.114B, so the three channels are equal;
    /// alpha passes through unchanged.
    /// </summary>
    private static float[][] _grayscaleValues = new float[][]
    {
        new float[] { 0.299f, 0.299f, 0.299f, 0f, 0f },
        new float[] { 0.587f, 0.587f, 0.587f, 0f, 0f },
        new float[] { 0.114f, 0.114f, 0.114f, 0f, 0f },
        new float[] { 0f    , 0f    , 0f    , 1f, 0f },
        new float[] { 0f    , 0f    , 0f    , 0f, 1f }
    };

    private static ColorMatrix _grayscaleMatrix = new ColorMatrix(_grayscaleValues);

    public static ImageAttributes CreateGrayscaleAttributes()
	{
        ImageAttributes imageAttributes = new ImageAttributes();
        imageAttributes.SetColorMatrix(_grayscaleMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        return imageAttributes;
	}

    public static Size FitSize(Size source, Size target)
    {
        double widthRatio = (double)target.Width / source.Width;
        double heightRatio = (double)target.Height / source.Height;
        // The smaller ratio wins so that both sides fit. For 400x200 into 100x100 the ratios are
        // 0.25 and 0.5, so the scale is 0.25 and the result is 100x50.
        double scale = Math.Min(widthRatio, heightRatio);
        int height = Convert.ToInt32(source.Height * scale);
        int width = Convert.ToInt32(source.Width * scale);
        var size = new Size(width, height);

        if (size.Width > target.Width || size.Height > target.Height)
        {
            throw new Exception("An incorrect image resizing operation is attempted");
        }

        return size;
    }
}
#pragma warning restore 1591
