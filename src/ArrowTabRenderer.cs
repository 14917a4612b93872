/*
 * Paints a toggle-switch style control in three layers: a rounded track, a left section that shows
 * the On content, a right section that shows the Off content, and a rounded thumb whose colours
 * follow the press and hover state. Colours and sizes are kept as private fields behind Get/Set
 * pairs, and the paint methods read them on every call. PaintTrack fills the outer and inner
 * rounded shapes and then stores clipPath, a region inset 2 px. PaintLeftSection,
 * PaintRightSection and PaintThumb intersect their drawing with clipPath. Every fill, text colour
 * and image is greyed when the owner is disabled and GrayWhenDisabled is set. The thumb is
 * GetScrollPosition wide, placed at the owner's ButtonValue.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

internal sealed class ArrowTabRenderer : ControlPainter, IDisposable
{
	/// <summary>
	/// Solid fill of the outer rounded track. The 1 px ring that stays visible around the inner
	/// gradient forms the track's border.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color baseColor;

	/// <summary>
	/// Top of the inner gradient, painted over the base fill 1 px in. The default inner colours use
	/// alpha 200, so some of the base colour shows through.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color innerTopColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color innerBottomColor;

	/// <summary>
	/// Top and bottom of the vertical gradient filling the left section, the side whose content
	/// comes from the On properties.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color leftTopColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color leftBottomColor;

	/// <summary>
	/// Top and bottom of the vertical gradient filling the right section, whose content comes from
	/// the Off properties.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color rightTopColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color rightBottomColor;

	/// <summary>
	/// Thumb outline colours used when the button is neither pressed nor hovered. The fill pair
	/// that follows is used in the same state.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color outlineTopColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color outlineBottomColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color fillTopColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color fillBottomColor;

	/// <summary>
	/// Thumb outline and fill colours chosen while IsButtonHovered is true and IsButtonPressed is
	/// false.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color altOutlineTopColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color altOutlineBottomColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color altFillTopColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color altFillBottomColor;

	/// <summary>
	/// Thumb outline and fill colours chosen while IsButtonPressed is true. Pressed takes
	/// precedence over hovered.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color hotOutlineTopColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color hotOutlineBottomColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color hotFillTopColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color hotFillBottomColor;

	/// <summary>
	/// Ends of the horizontal shading band at the inner edge of each section. In both sections the
	/// band is darkest at the end that lies past the section edge and fades inward.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color separatorStartColor;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Color separatorEndColor;

	/// <summary>
	/// How far the separator band reaches into a section from its edge. The band also extends
	/// cornerRadius pixels beyond that edge.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int separatorWidth;

	/// <summary>
	/// Radius used for the track, the inner fill and the clip paths, and for how far each separator
	/// band overhangs.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int cornerRadius;

	/// <summary>
	/// Radius used only for the thumb's path. That path shapes the thumb's fill and outline and
	/// clips its image.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int shapeRadius;

	/// <summary>
	/// Inner rounded region inset 2 px from the bounds of the last PaintTrack. This instance owns
	/// it, and the section and thumb painters read it to stay inside the border.
	/// </summary>
	private GraphicsPath clipPath = null;

	/// <summary>
	/// Loads the default palette and sizes through the setters. The separator start is black at
	/// alpha 50 and the end is fully transparent, so the band reads as a soft shadow.
	/// </summary>
	public ArrowTabRenderer()
	{
		SetBaseColor(Color.FromArgb(255, 205, 205, 207));
		SetInnerTopColor(Color.FromArgb(200, 205, 205, 207));
		SetInnerBottomColor(Color.FromArgb(200, 205, 205, 207));
		SetLeftTopColor(Color.FromArgb(255, 50, 101, 161));
		SetLeftBottomColor(Color.FromArgb(255, 123, 174, 229));
		SetRightTopColor(Color.FromArgb(255, 161, 161, 161));
		SetRightBottomColor(Color.FromArgb(255, 250, 250, 250));
		SetOutlineTopColor(Color.FromArgb(255, 172, 172, 172));
		SetOutlineBottomColor(Color.FromArgb(255, 196, 196, 196));
		SetFillTopColor(Color.FromArgb(255, 216, 215, 216));
		SetFillBottomColor(Color.FromArgb(255, 251, 250, 251));
		SetAltOutlineTopColor(Color.FromArgb(255, 163, 163, 163));
		SetAltOutlineBottomColor(Color.FromArgb(255, 185, 185, 185));
		SetAltFillTopColor(Color.FromArgb(255, 205, 204, 205));
		SetAltFillBottomColor(Color.FromArgb(255, 239, 238, 239));
		SetHotOutlineTopColor(Color.FromArgb(255, 129, 129, 129));
		SetHotOutlineBottomColor(Color.FromArgb(255, 146, 146, 146));
		SetHotFillTopColor(Color.FromArgb(255, 162, 161, 162));
		SetHotFillBottomColor(Color.FromArgb(255, 188, 187, 188));
		SetSeparatorStartColor(Color.FromArgb(50, 0, 0, 0));
		SetSeparatorEndColor(Color.FromArgb(0, 0, 0, 0));
		SetSeparatorWidth(7);
		SetCornerRadius(6);
		SetShapeRadius(9);
	}

	/// <summary>
	/// Disposes the current clip path. Earlier ones are disposed by PaintTrack as it replaces
	/// them.
	/// </summary>
	public void Dispose()
	{
		// clipPath stays null until PaintTrack has run at least once.
		if (clipPath != null)
		{
			clipPath.Dispose();
		}
	}

	public Color GetBaseColor()
	{
		Color value = baseColor;
		return value;
	}

	public void SetBaseColor(Color value)
	{
		baseColor = value;
	}

	public Color GetInnerTopColor()
	{
		Color value = innerTopColor;
		return value;
	}

	public void SetInnerTopColor(Color value)
	{
		innerTopColor = value;
	}

	public Color GetInnerBottomColor()
	{
		Color value = innerBottomColor;
		return value;
	}

	public void SetInnerBottomColor(Color value)
	{
		innerBottomColor = value;
	}

	public Color GetLeftTopColor()
	{
		Color value = leftTopColor;
		return value;
	}

	public void SetLeftTopColor(Color value)
	{
		leftTopColor = value;
	}

	public Color GetLeftBottomColor()
	{
		Color value = leftBottomColor;
		return value;
	}

	public void SetLeftBottomColor(Color value)
	{
		leftBottomColor = value;
	}

	public Color GetRightTopColor()
	{
		Color value = rightTopColor;
		return value;
	}

	public void SetRightTopColor(Color value)
	{
		rightTopColor = value;
	}

	public Color GetRightBottomColor()
	{
		Color value = rightBottomColor;
		return value;
	}

	public void SetRightBottomColor(Color value)
	{
		rightBottomColor = value;
	}

	public Color GetOutlineTopColor()
	{
		Color value = outlineTopColor;
		return value;
	}

	public void SetOutlineTopColor(Color value)
	{
		outlineTopColor = value;
	}

	public Color GetOutlineBottomColor()
	{
		Color value = outlineBottomColor;
		return value;
	}

	public void SetOutlineBottomColor(Color value)
	{
		outlineBottomColor = value;
	}

	public Color GetFillTopColor()
	{
		Color value = fillTopColor;
		return value;
	}

	public void SetFillTopColor(Color value)
	{
		fillTopColor = value;
	}

	public Color GetFillBottomColor()
	{
		Color value = fillBottomColor;
		return value;
	}

	public void SetFillBottomColor(Color value)
	{
		fillBottomColor = value;
	}

	public Color GetAltOutlineTopColor()
	{
		Color value = altOutlineTopColor;
		return value;
	}

	public void SetAltOutlineTopColor(Color value)
	{
		altOutlineTopColor = value;
	}

	public Color GetAltOutlineBottomColor()
	{
		Color value = altOutlineBottomColor;
		return value;
	}

	public void SetAltOutlineBottomColor(Color value)
	{
		altOutlineBottomColor = value;
	}

	public Color GetAltFillTopColor()
	{
		Color value = altFillTopColor;
		return value;
	}

	public void SetAltFillTopColor(Color value)
	{
		altFillTopColor = value;
	}

	public Color GetAltFillBottomColor()
	{
		Color value = altFillBottomColor;
		return value;
	}

	public void SetAltFillBottomColor(Color value)
	{
		altFillBottomColor = value;
	}

	public Color GetHotOutlineTopColor()
	{
		Color value = hotOutlineTopColor;
		return value;
	}

	public void SetHotOutlineTopColor(Color value)
	{
		hotOutlineTopColor = value;
	}

	public Color GetHotOutlineBottomColor()
	{
		Color value = hotOutlineBottomColor;
		return value;
	}

	public void SetHotOutlineBottomColor(Color value)
	{
		hotOutlineBottomColor = value;
	}

	public Color GetHotFillTopColor()
	{
		Color value = hotFillTopColor;
		return value;
	}

	public void SetHotFillTopColor(Color value)
	{
		hotFillTopColor = value;
	}

	public Color GetHotFillBottomColor()
	{
		Color value = hotFillBottomColor;
		return value;
	}

	public void SetHotFillBottomColor(Color value)
	{
		hotFillBottomColor = value;
	}

	public Color GetSeparatorStartColor()
	{
		Color value = separatorStartColor;
		return value;
	}

	public void SetSeparatorStartColor(Color value)
	{
		separatorStartColor = value;
	}

	public Color GetSeparatorEndColor()
	{
		Color value = separatorEndColor;
		return value;
	}

	public void SetSeparatorEndColor(Color value)
	{
		separatorEndColor = value;
	}

	public int GetSeparatorWidth()
	{
		int value = separatorWidth;
		return value;
	}

	public void SetSeparatorWidth(int value)
	{
		separatorWidth = value;
	}

	public int GetCornerRadius()
	{
		int value = cornerRadius;
		return value;
	}

	/// <summary>
	/// There is no range check. BuildRoundedPath caps twice this value at the owner's height and
	/// width, so a large radius is clamped rather than rejected. The new value takes effect on the
	/// next paint.
	/// </summary>
	public void SetCornerRadius(int value)
	{
		cornerRadius = value;
	}

	public int GetShapeRadius()
	{
		int value = shapeRadius;
		return value;
	}

	/// <summary>
	/// There is no range check. The value is clamped in BuildRoundedPath the same way and is read
	/// on the next PaintThumb.
	/// </summary>
	public void SetShapeRadius(int value)
	{
		shapeRadius = value;
	}

	/// <summary>
	/// Paints two layers from the same bounds: a solid base fill over the whole rounded shape, then
	/// a gradient 1 px in. It finishes by rebuilding clipPath 2 px in.
	/// </summary>
	public override void PaintTrack(Graphics g, Rectangle bounds)
	{
		// Each paint method sets these modes itself, so its output does not depend on which other
		// method ran first on the same Graphics.
		g.SmoothingMode = SmoothingMode.HighQuality;
		g.PixelOffsetMode = PixelOffsetMode.HighQuality;
		g.InterpolationMode = InterpolationMode.HighQualityBilinear;
		using (GraphicsPath outerPath = BuildRoundedPath(bounds, GetCornerRadius()))
		{
			// The clip matches the path being filled, which keeps anti-aliased edge pixels inside
			// it. ResetClip afterwards leaves the Graphics unclipped for the next layer.
			g.SetClip(outerPath);
			Brush fillBrush;
			// Every colour goes through the same test: greyed only when the owner is disabled and
			// GrayWhenDisabled is set. A disabled control without the flag keeps full colour.
			Color color = (!GetOwner().Enabled && GetOwner().GrayWhenDisabled) ? ColorExtensions.ToGrayscale(GetBaseColor()) : GetBaseColor();
			fillBrush = new SolidBrush(color);
			try
			{
				g.FillPath(fillBrush, outerPath);
			}
			finally
			{
				fillBrush.Dispose();
			}
			g.ResetClip();
		}
		// Inset 1 px on every side. For example, bounds (0,0,100,30) gives (1,1,98,28), and the
		// uncovered 1 px ring keeps the base colour.
		Rectangle innerRect = new Rectangle(bounds.X + 1, bounds.Y + 1, bounds.Width - 2, bounds.Height - 2);
		using (GraphicsPath innerPath = BuildRoundedPath(innerRect, GetCornerRadius()))
		{
			g.SetClip(innerPath);
			Color topColor = (!GetOwner().Enabled && GetOwner().GrayWhenDisabled) ? ColorExtensions.ToGrayscale(GetInnerTopColor()) : GetInnerTopColor();
			Color bottomColor = (!GetOwner().Enabled && GetOwner().GrayWhenDisabled) ? ColorExtensions.ToGrayscale(GetInnerBottomColor()) : GetInnerBottomColor();
			// The gradient is laid over the outer bounds rather than innerRect. Its end colours
			// fall on the outer edges, and the inner path shows the blend from 1 px in.
			Brush gradientBrush = new LinearGradientBrush(bounds, topColor, bottomColor, LinearGradientMode.Vertical);
			try
			{
				g.FillPath(gradientBrush, innerPath);
			}
			finally
			{
				gradientBrush.Dispose();
			}
			g.ResetClip();
		}
		// Inset 2 px on every side. For example, (0,0,100,30) gives (2,2,96,26).
		Rectangle clipRect = new Rectangle(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, bounds.Height - 4);
		// The previous path is disposed before it is replaced. The other painters fall back to
		// plain rectangle clipping while this is still null, so they draw over the border if
		// called first.
		clipPath?.Dispose();
		clipPath = BuildRoundedPath(clipRect, GetCornerRadius());
	}

	/// <summary>
	/// Fills the section, shades its right edge with the separator band, then draws OnSideImage or
	/// else OnText. When bounds.Width is less than sectionWidth, the content is shifted left so
	/// that its right edge stays at the right of bounds.
	/// </summary>
	public override void PaintLeftSection(Graphics g, Rectangle bounds, int sectionWidth)
	{
		g.SmoothingMode = SmoothingMode.HighQuality;
		g.PixelOffsetMode = PixelOffsetMode.HighQuality;
		g.InterpolationMode = InterpolationMode.HighQualityBilinear;
		int scrollPosition = GetScrollPosition();
		// The fill reaches half the scroll position past the right edge of bounds. With an owner
		// height of 30, the scroll position is 47, which adds 23 px after integer division.
		int width = bounds.Width + scrollPosition / 2;
		Rectangle fillRect = new Rectangle(bounds.X, bounds.Y, width, bounds.Height);
		Color topColor = (!GetOwner().Enabled && GetOwner().GrayWhenDisabled) ? ColorExtensions.ToGrayscale(GetLeftTopColor()) : GetLeftTopColor();
		Color bottomColor = (!GetOwner().Enabled && GetOwner().GrayWhenDisabled) ? ColorExtensions.ToGrayscale(GetLeftBottomColor()) : GetLeftBottomColor();
		// The clip is the shared inner path intersected with the fill rectangle. This cuts the
		// rectangle's square corners to the track's rounded ones.
		if (clipPath != null)
		{
			g.SetClip(clipPath);
			g.IntersectClip(fillRect);
		}
		else
		{
			g.SetClip(fillRect);
		}
		Brush fillBrush = new LinearGradientBrush(fillRect, topColor, bottomColor, LinearGradientMode.Vertical);
		try
		{
			g.FillRectangle(fillBrush, fillRect);
		}
		finally
		{
			fillBrush.Dispose();
		}
		g.ResetClip();
		Rectangle separatorRect = default(Rectangle);
		// The band starts separatorWidth inside the right edge and reaches cornerRadius past it.
		// With the defaults 7 and 6 it covers right-7 to right+6, 13 px wide.
		separatorRect.X = bounds.X + bounds.Width - GetSeparatorWidth();
		separatorRect.Y = bounds.Y;
		separatorRect.Width = GetSeparatorWidth() + GetCornerRadius();
		separatorRect.Height = bounds.Height;
		if (clipPath != null)
		{
			g.SetClip(clipPath);
			g.IntersectClip(separatorRect);
		}
		else
		{
			g.SetClip(separatorRect);
		}
		// The end colour sits at the left and the start colour at the right, so the shade darkens
		// toward the section edge and beyond it.
		Brush separatorBrush = new LinearGradientBrush(separatorRect, GetSeparatorEndColor(), GetSeparatorStartColor(), LinearGradientMode.Horizontal);
		try
		{
			g.FillRectangle(separatorBrush, separatorRect);
		}
		finally
		{
			separatorBrush.Dispose();
		}
		g.ResetClip();
		if (GetOwner().OnSideImage != null || !string.IsNullOrEmpty(GetOwner().OnText))
		{
			// The right edge of this rectangle always equals bounds.X + bounds.Width. For example,
			// sectionWidth 60 with bounds (0,0,40,h) gives X = 1 - 20 = -19 and width 59, ending
			// at 40. Y and height come from the owner, 1 px in from top and bottom, not from
			// bounds.
			RectangleF contentRect = new RectangleF(bounds.X + 1 - (sectionWidth - bounds.Width), 1f, sectionWidth - 1, GetOwner().Height - 2);
			if (clipPath != null)
			{
				g.SetClip(clipPath);
				g.IntersectClip(contentRect);
			}
			else
			{
				g.SetClip(contentRect);
			}
			// An image takes precedence; OnText is drawn only when OnSideImage is null.
			if (GetOwner().OnSideImage != null)
			{
				Size imageSize = GetOwner().OnSideImage.Size;
				int x = (int)contentRect.X;
				// With scaling on, the drawn size is whatever GrayscaleHelper.FitSize returns for
				// the content size. Without it, the image keeps its own size and the clip cuts off
				// any overflow.
				if (GetOwner().OnSideScaleImageToFit)
				{
					Size fittedSize = GrayscaleHelper.FitSize(imageSize, new Size((int)contentRect.Width, (int)contentRect.Height));
					// Center centres the image horizontally, and Near places it against the right
					// edge of the content. Any other value leaves it at contentRect.X. Vertical
					// placement is always centred.
					if (GetOwner().OnSideAlignment == Alignments.Alignment.Center)
					{
						x = (int)(contentRect.X + (contentRect.Width - fittedSize.Width) / 2f);
					}
					else if (GetOwner().OnSideAlignment == Alignments.Alignment.Near)
					{
						x = (int)(contentRect.X + contentRect.Width - fittedSize.Width);
					}
					Rectangle imageRect = new Rectangle(x, (int)(contentRect.Y + (contentRect.Height - fittedSize.Height) / 2f), fittedSize.Width, fittedSize.Height);
					// The greyed draw maps the whole source image, measured in pixels, onto
					// imageRect through the grayscale ImageAttributes.
					if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
					{
						g.DrawImage(GetOwner().OnSideImage, imageRect, 0, 0, GetOwner().OnSideImage.Width, GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						g.DrawImage(GetOwner().OnSideImage, imageRect);
					}
				}
				else
				{
					if (GetOwner().OnSideAlignment == Alignments.Alignment.Center)
					{
						x = (int)(contentRect.X + (contentRect.Width - imageSize.Width) / 2f);
					}
					else if (GetOwner().OnSideAlignment == Alignments.Alignment.Near)
					{
						x = (int)(contentRect.X + contentRect.Width - imageSize.Width);
					}
					Rectangle imageRect = new Rectangle(x, (int)(contentRect.Y + (contentRect.Height - imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
					if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
					{
						g.DrawImage(GetOwner().OnSideImage, imageRect, 0, 0, GetOwner().OnSideImage.Width, GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						// DrawImageUnscaled uses only the location of imageRect and draws at the
						// image's own physical size. This can differ from its pixel size when the
						// image's resolution differs from the device's.
						g.DrawImageUnscaled(GetOwner().OnSideImage, imageRect);
					}
				}
			}
			else if (!string.IsNullOrEmpty(GetOwner().OnText))
			{
				// The text is measured with OnFont and placed by the same alignment rules as the
				// image. For example, a content height of 28 and a text height of 16 give y = 1 +
				// 6 = 7.
				SizeF textSize = g.MeasureString(GetOwner().OnText, GetOwner().OnFont);
				float x = contentRect.X;
				if (GetOwner().OnSideAlignment == Alignments.Alignment.Center)
				{
					x = contentRect.X + (contentRect.Width - textSize.Width) / 2f;
				}
				else if (GetOwner().OnSideAlignment == Alignments.Alignment.Near)
				{
					x = contentRect.X + contentRect.Width - textSize.Width;
				}
				RectangleF textRect = new RectangleF(x, contentRect.Y + (contentRect.Height - textSize.Height) / 2f, textSize.Width, textSize.Height);
				// OnForeColor is greyed only under the same disabled test used for the fills.
				Color textColor = GetOwner().OnForeColor;
				if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
				{
					textColor = ColorExtensions.ToGrayscale(textColor);
				}
				Brush brush = new SolidBrush(textColor);
				try
				{
					g.DrawString(GetOwner().OnText, GetOwner().OnFont, brush, textRect);
				}
				finally
				{
					brush.Dispose();
				}
			}
			g.ResetClip();
		}
	}

	/// <summary>
	/// Mirrors PaintLeftSection. The fill extends leftward, the separator sits at the left edge,
	/// and OffSideImage or else OffText is anchored at bounds.X.
	/// </summary>
	public override void PaintRightSection(Graphics g, Rectangle bounds, int sectionWidth)
	{
		g.SmoothingMode = SmoothingMode.HighQuality;
		g.PixelOffsetMode = PixelOffsetMode.HighQuality;
		g.InterpolationMode = InterpolationMode.HighQualityBilinear;
		int scrollPosition = GetScrollPosition();
		int width = bounds.Width + scrollPosition / 2;
		// The left edge moves left by half the scroll position and the width grows by the same
		// amount, so the right edge stays at bounds.X + bounds.Width. With a scroll position of
		// 47, the fill starts 23 px earlier.
		Rectangle fillRect = new Rectangle(bounds.X - scrollPosition / 2, bounds.Y, width, bounds.Height);
		Color topColor = (!GetOwner().Enabled && GetOwner().GrayWhenDisabled) ? ColorExtensions.ToGrayscale(GetRightTopColor()) : GetRightTopColor();
		Color bottomColor = (!GetOwner().Enabled && GetOwner().GrayWhenDisabled) ? ColorExtensions.ToGrayscale(GetRightBottomColor()) : GetRightBottomColor();
		if (clipPath != null)
		{
			g.SetClip(clipPath);
			g.IntersectClip(fillRect);
		}
		else
		{
			g.SetClip(fillRect);
		}
		Brush fillBrush = new LinearGradientBrush(fillRect, topColor, bottomColor, LinearGradientMode.Vertical);
		try
		{
			g.FillRectangle(fillBrush, fillRect);
		}
		finally
		{
			fillBrush.Dispose();
		}
		g.ResetClip();
		Rectangle separatorRect = default(Rectangle);
		// The band starts cornerRadius to the left of bounds.X and reaches separatorWidth into the
		// section. With the defaults it runs from X-6 to X+7.
		separatorRect.X = bounds.X - GetCornerRadius();
		separatorRect.Y = bounds.Y;
		separatorRect.Width = GetSeparatorWidth() + GetCornerRadius();
		separatorRect.Height = bounds.Height;
		if (clipPath != null)
		{
			g.SetClip(clipPath);
			g.IntersectClip(separatorRect);
		}
		else
		{
			g.SetClip(separatorRect);
		}
		// The start colour sits at the left, so the shade is darkest just outside the section's
		// left edge and fades inward.
		Brush separatorBrush = new LinearGradientBrush(separatorRect, GetSeparatorStartColor(), GetSeparatorEndColor(), LinearGradientMode.Horizontal);
		try
		{
			g.FillRectangle(separatorBrush, separatorRect);
		}
		finally
		{
			separatorBrush.Dispose();
		}
		g.ResetClip();
		if (GetOwner().OffSideImage != null || !string.IsNullOrEmpty(GetOwner().OffText))
		{
			// The left edge is fixed at bounds.X and the width is sectionWidth - 1. When bounds is
			// narrower, the clip cuts the content off on the right.
			RectangleF contentRect = new RectangleF(bounds.X, 1f, sectionWidth - 1, GetOwner().Height - 2);
			if (clipPath != null)
			{
				g.SetClip(clipPath);
				g.IntersectClip(contentRect);
			}
			else
			{
				g.SetClip(contentRect);
			}
			if (GetOwner().OffSideImage != null)
			{
				Size imageSize = GetOwner().OffSideImage.Size;
				int x = (int)contentRect.X;
				if (GetOwner().OffSideScaleImageToFit)
				{
					Size fittedSize = GrayscaleHelper.FitSize(imageSize, new Size((int)contentRect.Width, (int)contentRect.Height));
					// On this side Far, not Near, pushes content to the right edge. Center centres
					// it, and any other value leaves it at contentRect.X.
					if (GetOwner().OffSideAlignment == Alignments.Alignment.Center)
					{
						x = (int)(contentRect.X + (contentRect.Width - fittedSize.Width) / 2f);
					}
					else if (GetOwner().OffSideAlignment == Alignments.Alignment.Far)
					{
						x = (int)(contentRect.X + contentRect.Width - fittedSize.Width);
					}
					Rectangle imageRect = new Rectangle(x, (int)(contentRect.Y + (contentRect.Height - fittedSize.Height) / 2f), fittedSize.Width, fittedSize.Height);
					if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
					{
						g.DrawImage(GetOwner().OffSideImage, imageRect, 0, 0, GetOwner().OffSideImage.Width, GetOwner().OffSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						g.DrawImage(GetOwner().OffSideImage, imageRect);
					}
				}
				else
				{
					if (GetOwner().OffSideAlignment == Alignments.Alignment.Center)
					{
						x = (int)(contentRect.X + (contentRect.Width - imageSize.Width) / 2f);
					}
					else if (GetOwner().OffSideAlignment == Alignments.Alignment.Far)
					{
						x = (int)(contentRect.X + contentRect.Width - imageSize.Width);
					}
					Rectangle imageRect = new Rectangle(x, (int)(contentRect.Y + (contentRect.Height - imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
					if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
					{
						g.DrawImage(GetOwner().OffSideImage, imageRect, 0, 0, GetOwner().OffSideImage.Width, GetOwner().OffSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						g.DrawImageUnscaled(GetOwner().OffSideImage, imageRect);
					}
				}
			}
			else if (!string.IsNullOrEmpty(GetOwner().OffText))
			{
				// Placed like the Off image, using OffFont for measuring and OffForeColor, greyed
				// under the disabled test, for drawing.
				SizeF textSize = g.MeasureString(GetOwner().OffText, GetOwner().OffFont);
				float x = contentRect.X;
				if (GetOwner().OffSideAlignment == Alignments.Alignment.Center)
				{
					x = contentRect.X + (contentRect.Width - textSize.Width) / 2f;
				}
				else if (GetOwner().OffSideAlignment == Alignments.Alignment.Far)
				{
					x = contentRect.X + contentRect.Width - textSize.Width;
				}
				RectangleF textRect = new RectangleF(x, contentRect.Y + (contentRect.Height - textSize.Height) / 2f, textSize.Width, textSize.Height);
				Color textColor = GetOwner().OffForeColor;
				if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
				{
					textColor = ColorExtensions.ToGrayscale(textColor);
				}
				Brush brush = new SolidBrush(textColor);
				try
				{
					g.DrawString(GetOwner().OffText, GetOwner().OffFont, brush, textRect);
				}
				finally
				{
					brush.Dispose();
				}
			}
			g.ResetClip();
		}
	}

	/// <summary>
	/// Fills and outlines the rounded thumb with colours picked by press and hover state. It then
	/// draws an optional image clipped to the thumb shape.
	/// </summary>
	public override void PaintThumb(Graphics g, Rectangle bounds)
	{
		g.SmoothingMode = SmoothingMode.HighQuality;
		g.PixelOffsetMode = PixelOffsetMode.HighQuality;
		g.InterpolationMode = InterpolationMode.HighQualityBilinear;
		using (GraphicsPath thumbPath = BuildRoundedPath(bounds, GetShapeRadius()))
		{
			// The fill and outline are clipped to the shared inner region as well as to bounds, so
			// the thumb does not paint over the track border.
			if (clipPath != null)
			{
				g.SetClip(clipPath);
				g.IntersectClip(bounds);
			}
			else
			{
				g.SetClip(bounds);
			}
			Color fillTop = GetFillTopColor();
			Color fillBottom = GetFillBottomColor();
			// Pressed is tested before hovered, so the hot colours win when both are true. The
			// grey conversion applies after the state colours are chosen.
			if (GetOwner().IsButtonPressed)
			{
				fillTop = GetHotFillTopColor();
				fillBottom = GetHotFillBottomColor();
			}
			else if (GetOwner().IsButtonHovered)
			{
				fillTop = GetAltFillTopColor();
				fillBottom = GetAltFillBottomColor();
			}
			if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
			{
				fillTop = ColorExtensions.ToGrayscale(fillTop);
				fillBottom = ColorExtensions.ToGrayscale(fillBottom);
			}
			Brush fillBrush = new LinearGradientBrush(bounds, fillTop, fillBottom, LinearGradientMode.Vertical);
			try
			{
				g.FillPath(fillBrush, thumbPath);
			}
			finally
			{
				fillBrush.Dispose();
			}
			Color outlineTop = GetOutlineTopColor();
			Color outlineBottom = GetOutlineBottomColor();
			if (GetOwner().IsButtonPressed)
			{
				outlineTop = GetHotOutlineTopColor();
				outlineBottom = GetHotOutlineBottomColor();
			}
			else if (GetOwner().IsButtonHovered)
			{
				outlineTop = GetAltOutlineTopColor();
				outlineBottom = GetAltOutlineBottomColor();
			}
			if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
			{
				outlineTop = ColorExtensions.ToGrayscale(outlineTop);
				outlineBottom = ColorExtensions.ToGrayscale(outlineBottom);
			}
			// The outline pen takes its colours from a vertical gradient brush over bounds, with
			// the Pen default width of 1.
			Brush brush = new LinearGradientBrush(bounds, outlineTop, outlineBottom, LinearGradientMode.Vertical);
			try
			{
				Pen pen = new Pen(brush);
				try
				{
					g.DrawPath(pen, thumbPath);
				}
				finally
				{
					pen.Dispose();
				}
			}
			finally
			{
				brush.Dispose();
			}
			// The clip is reset before the image is drawn. The image is then clipped only by
			// thumbPath and not by the shared inner region.
			g.ResetClip();
			// ButtonImage overrides the state images. Otherwise Checked picks OnButtonImage and
			// unchecked picks OffButtonImage. The alignment and scale flag below follow the same
			// precedence.
			Image image = GetOwner().ButtonImage ?? ((!GetOwner().Checked) ? GetOwner().OffButtonImage : GetOwner().OnButtonImage);
			if (image != null)
			{
				g.SetClip(thumbPath);
				Alignments.IconAlign align = (GetOwner().ButtonImage != null) ? GetOwner().ButtonAlignment : ((!GetOwner().Checked) ? GetOwner().OffButtonAlignment : GetOwner().OnButtonAlignment);
				Size imageSize = image.Size;
				int x = bounds.X;
				if ((GetOwner().ButtonImage != null) ? GetOwner().ButtonScaleImageToFit : ((!GetOwner().Checked) ? GetOwner().OffButtonScaleImageToFit : GetOwner().OnButtonScaleImageToFit))
				{
					Size fittedSize = GrayscaleHelper.FitSize(imageSize, bounds.Size);
					// IconAlign.Center centres the image, and Right aligns it with the right edge
					// of bounds. Any other value keeps bounds.X.
					if (align == Alignments.IconAlign.Center)
					{
						x = (int)(bounds.X + (bounds.Width - fittedSize.Width) / 2f);
					}
					else if (align == Alignments.IconAlign.Right)
					{
						x = bounds.X + bounds.Width - fittedSize.Width;
					}
					Rectangle imageRect = new Rectangle(x, (int)(bounds.Y + (bounds.Height - fittedSize.Height) / 2f), fittedSize.Width, fittedSize.Height);
					if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
					{
						g.DrawImage(image, imageRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						g.DrawImage(image, imageRect);
					}
				}
				else
				{
					if (align == Alignments.IconAlign.Center)
					{
						x = (int)(bounds.X + (bounds.Width - imageSize.Width) / 2f);
					}
					else if (align == Alignments.IconAlign.Right)
					{
						x = bounds.X + bounds.Width - imageSize.Width;
					}
					Rectangle imageRect = new Rectangle(x, (int)(bounds.Y + (bounds.Height - imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
					if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
					{
						g.DrawImage(image, imageRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						g.DrawImageUnscaled(image, imageRect);
					}
				}
				g.ResetClip();
			}
		}
	}

	/// <summary>
	/// Returns a new closed path of four quarter arcs, which the caller owns and must dispose. The
	/// diameter is twice the radius, capped at the owner's height and then its width rather than at
	/// rect's. For example, radius 9 on a 16 px tall owner gives 16.
	/// </summary>
	public GraphicsPath BuildRoundedPath(Rectangle rect, int radius)
	{
		GraphicsPath graphicsPath = new GraphicsPath();
		int diameter = 2 * radius;
		if (diameter > GetOwner().Height)
		{
			diameter = GetOwner().Height;
		}
		if (diameter > GetOwner().Width)
		{
			diameter = GetOwner().Width;
		}
		// The arcs run clockwise from the top-left corner, starting at 180° and sweeping 90° each.
		// AddArc joins each arc to the previous one with a straight segment, which forms the
		// straight sides.
		graphicsPath.AddArc(rect.X, rect.Y, diameter, diameter, 180f, 90f);
		graphicsPath.AddArc(rect.X + rect.Width - diameter, rect.Y, diameter, diameter, 270f, 90f);
		graphicsPath.AddArc(rect.X + rect.Width - diameter, rect.Y + rect.Height - diameter, diameter, diameter, 0f, 90f);
		graphicsPath.AddArc(rect.X, rect.Y + rect.Height - diameter, diameter, diameter, 90f, 90f);
		graphicsPath.CloseFigure();
		GraphicsPath result = graphicsPath;
		return result;
	}

	/// <summary>
	/// Returns 1.57 times the owner height, truncated, so a height of 30 gives 47. The value also
	/// serves as the thumb width and, halved, as the amount each section's fill extends.
	/// </summary>
	public override int GetScrollPosition()
	{
		int position = (int)(1.57f * GetOwner().Height);
		return position;
	}

	/// <summary>
	/// Uses the scroll position as the width, so the thumb is about 1.57 times as wide as the owner
	/// is tall.
	/// </summary>
	public override Rectangle GetThumbBounds()
	{
		int width = GetScrollPosition();
		Rectangle rectangle = GetThumbBounds(width);
		return rectangle;
	}

	public override Rectangle GetThumbBounds(int width)
	{
		// The thumb always spans the full owner height from y 0, with its x taken from
		// ButtonValue.
		Rectangle rectangle = new Rectangle(GetOwner().ButtonValue, 0, width, GetOwner().Height);
		Rectangle result = rectangle;
		return result;
	}
}
