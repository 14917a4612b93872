/*
 * Paints a control made of a rounded track, a left section carrying the owner's On image or text,
 * a right section carrying its Off image or text, and a two-tone rounded thumb. The colours,
 * widths and radius are read from fields that the constructor fills with defaults. The owner,
 * reached through GetOwner, supplies the size, the state flags, the content and ButtonValue, which
 * sets the thumb's horizontal place. PaintTrack stores a rounded clip path inset two pixels, and
 * both section painters intersect it with their own rectangles, so the track should be painted
 * first in each pass. Before that first call, the section painters clip to their rectangle alone.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// Reads the owner through the inherited GetOwner on every call and caches nothing about it. Size,
/// Enabled, GrayWhenDisabled and the content properties are therefore always current when painting.
/// </summary>
sealed class ButtonRenderer : ControlPainter, IDisposable
{
	/// <summary>
	/// Each top/bottom pair below gives the two ends of a vertical gradient. Outer and inner fill
	/// the track, left and right fill the sections, and highlight, lower and border colour the
	/// thumb at rest. Pressed, pressedLower and altBorder are used while it is hovered, and active,
	/// activeHalf and activeBorder while it is pressed. The attribute only hides these fields from
	/// debugger variable windows.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color outerTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color outerBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color innerTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color innerBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color leftTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color leftBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color rightTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color rightBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color borderTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color borderBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color highlightTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color highlightBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color lowerTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color lowerBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color altBorderTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color altBorderBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color pressedTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color pressedBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color pressedLowerTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color pressedLowerBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color activeBorderTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color activeBorderBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color activeTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color activeBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color activeHalfTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color activeHalfBottomColor;

	/// <summary>
	/// These are the ends of the horizontal shadow strip beside the thumb. The two section painters
	/// swap the order so the start colour always sits on the thumb side.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color edgeStartColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color edgeEndColor;

	/// <summary>
	/// This is one part of the shadow strip's width; the strip is this value plus cornerRadius
	/// wide.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int separatorWidth;

	/// <summary>
	/// Radius for every rounded path here. CreateRoundedPath doubles it and caps the result at the
	/// owner's height and width.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int cornerRadius;

	/// <summary>
	/// Rounded path two pixels inside the track, rebuilt by PaintTrack and used as the clip base by
	/// both section painters. This renderer owns it.
	/// </summary>
	private GraphicsPath innerClipPath = null;

	/// <summary>
	/// Fills every colour, width and radius through the setters. Inner top has alpha 200, so the
	/// outer fill shows through slightly at the top of the inner layer. The edge colours run from
	/// black at alpha 50 to fully transparent, giving a faint shadow.
	/// </summary>
	public ButtonRenderer()
	{
		SetOuterTopColor(Color.FromArgb(255, 197, 199, 201));
		SetOuterBottomColor(Color.FromArgb(255, 207, 209, 212));
		SetInnerTopColor(Color.FromArgb(200, 205, 208, 207));
		SetInnerBottomColor(Color.FromArgb(255, 207, 209, 212));
		SetLeftTopColor(Color.FromArgb(255, 61, 110, 6));
		SetLeftBottomColor(Color.FromArgb(255, 93, 170, 9));
		SetRightTopColor(Color.FromArgb(255, 149, 0, 0));
		SetRightBottomColor(Color.FromArgb(255, 198, 0, 0));
		SetBorderTopColor(Color.FromArgb(255, 212, 209, 211));
		SetBorderBottomColor(Color.FromArgb(255, 197, 199, 201));
		SetHighlightTopColor(Color.FromArgb(255, 252, 251, 252));
		SetHighlightBottomColor(Color.FromArgb(255, 247, 247, 247));
		SetLowerTopColor(Color.FromArgb(255, 233, 233, 233));
		SetLowerBottomColor(Color.FromArgb(255, 225, 225, 225));
		SetAltBorderTopColor(Color.FromArgb(255, 212, 207, 209));
		SetAltBorderBottomColor(Color.FromArgb(255, 223, 223, 223));
		SetPressedTopColor(Color.FromArgb(255, 240, 239, 240));
		SetPressedBottomColor(Color.FromArgb(255, 235, 235, 235));
		SetPressedLowerTopColor(Color.FromArgb(255, 221, 221, 221));
		SetPressedLowerBottomColor(Color.FromArgb(255, 214, 214, 214));
		SetActiveBorderTopColor(Color.FromArgb(255, 176, 176, 176));
		SetActiveBorderBottomColor(Color.FromArgb(255, 176, 176, 176));
		SetActiveTopColor(Color.FromArgb(255, 189, 188, 189));
		SetActiveBottomColor(Color.FromArgb(255, 185, 185, 185));
		SetActiveHalfTopColor(Color.FromArgb(255, 175, 175, 175));
		SetActiveHalfBottomColor(Color.FromArgb(255, 169, 169, 169));
		SetEdgeStartColor(Color.FromArgb(50, 0, 0, 0));
		SetEdgeEndColor(Color.FromArgb(0, 0, 0, 0));
		SetSeparatorWidth(7);
		SetCornerRadius(6);
	}

	/// <summary>
	/// Releases the stored clip path only if PaintTrack has created one; the field still holds the
	/// reference afterward.
	/// </summary>
	public void Dispose()
	{
		if (innerClipPath != null)
		{
			innerClipPath.Dispose();
		}
	}

	public Color GetOuterTopColor()
	{
		return outerTopColor;
	}

	/// <summary>
	/// Like every setter here, this only stores the value, with no check and no repaint request, so
	/// a change appears the next time the painters run.
	/// </summary>
	public void SetOuterTopColor(Color value)
	{
		outerTopColor = value;
	}

	public Color GetOuterBottomColor()
	{
		return outerBottomColor;
	}

	public void SetOuterBottomColor(Color value)
	{
		outerBottomColor = value;
	}

	public Color GetInnerTopColor()
	{
		return innerTopColor;
	}

	public void SetInnerTopColor(Color value)
	{
		innerTopColor = value;
	}

	public Color GetInnerBottomColor()
	{
		return innerBottomColor;
	}

	public void SetInnerBottomColor(Color value)
	{
		innerBottomColor = value;
	}

	public Color GetLeftTopColor()
	{
		return leftTopColor;
	}

	public void SetLeftTopColor(Color value)
	{
		leftTopColor = value;
	}

	public Color GetLeftBottomColor()
	{
		return leftBottomColor;
	}

	public void SetLeftBottomColor(Color value)
	{
		leftBottomColor = value;
	}

	public Color GetRightTopColor()
	{
		return rightTopColor;
	}

	public void SetRightTopColor(Color value)
	{
		rightTopColor = value;
	}

	public Color GetRightBottomColor()
	{
		return rightBottomColor;
	}

	public void SetRightBottomColor(Color value)
	{
		rightBottomColor = value;
	}

	public Color GetBorderTopColor()
	{
		return borderTopColor;
	}

	public void SetBorderTopColor(Color value)
	{
		borderTopColor = value;
	}

	public Color GetBorderBottomColor()
	{
		return borderBottomColor;
	}

	public void SetBorderBottomColor(Color value)
	{
		borderBottomColor = value;
	}

	public Color GetHighlightTopColor()
	{
		return highlightTopColor;
	}

	public void SetHighlightTopColor(Color value)
	{
		highlightTopColor = value;
	}

	public Color GetHighlightBottomColor()
	{
		return highlightBottomColor;
	}

	public void SetHighlightBottomColor(Color value)
	{
		highlightBottomColor = value;
	}

	public Color GetLowerTopColor()
	{
		return lowerTopColor;
	}

	public void SetLowerTopColor(Color value)
	{
		lowerTopColor = value;
	}

	public Color GetLowerBottomColor()
	{
		return lowerBottomColor;
	}

	public void SetLowerBottomColor(Color value)
	{
		lowerBottomColor = value;
	}

	public Color GetAltBorderTopColor()
	{
		return altBorderTopColor;
	}

	public void SetAltBorderTopColor(Color value)
	{
		altBorderTopColor = value;
	}

	public Color GetAltBorderBottomColor()
	{
		return altBorderBottomColor;
	}

	public void SetAltBorderBottomColor(Color value)
	{
		altBorderBottomColor = value;
	}

	public Color GetPressedTopColor()
	{
		return pressedTopColor;
	}

	public void SetPressedTopColor(Color value)
	{
		pressedTopColor = value;
	}

	public Color GetPressedBottomColor()
	{
		return pressedBottomColor;
	}

	public void SetPressedBottomColor(Color value)
	{
		pressedBottomColor = value;
	}

	public Color GetPressedLowerTopColor()
	{
		return pressedLowerTopColor;
	}

	public void SetPressedLowerTopColor(Color value)
	{
		pressedLowerTopColor = value;
	}

	public Color GetPressedLowerBottomColor()
	{
		return pressedLowerBottomColor;
	}

	public void SetPressedLowerBottomColor(Color value)
	{
		pressedLowerBottomColor = value;
	}

	public Color GetActiveBorderTopColor()
	{
		return activeBorderTopColor;
	}

	public void SetActiveBorderTopColor(Color value)
	{
		activeBorderTopColor = value;
	}

	public Color GetActiveBorderBottomColor()
	{
		return activeBorderBottomColor;
	}

	public void SetActiveBorderBottomColor(Color value)
	{
		activeBorderBottomColor = value;
	}

	public Color GetActiveTopColor()
	{
		return activeTopColor;
	}

	public void SetActiveTopColor(Color value)
	{
		activeTopColor = value;
	}

	public Color GetActiveBottomColor()
	{
		return activeBottomColor;
	}

	public void SetActiveBottomColor(Color value)
	{
		activeBottomColor = value;
	}

	public Color GetActiveHalfTopColor()
	{
		return activeHalfTopColor;
	}

	public void SetActiveHalfTopColor(Color value)
	{
		activeHalfTopColor = value;
	}

	public Color GetActiveHalfBottomColor()
	{
		return activeHalfBottomColor;
	}

	public void SetActiveHalfBottomColor(Color value)
	{
		activeHalfBottomColor = value;
	}

	public Color GetEdgeStartColor()
	{
		return edgeStartColor;
	}

	public void SetEdgeStartColor(Color value)
	{
		edgeStartColor = value;
	}

	public Color GetEdgeEndColor()
	{
		return edgeEndColor;
	}

	public void SetEdgeEndColor(Color value)
	{
		edgeEndColor = value;
	}

	public int GetSeparatorWidth()
	{
		return separatorWidth;
	}

	/// <summary>
	/// Not range-checked. The shadow strip is this plus the corner radius wide, 13 pixels with the
	/// defaults.
	/// </summary>
	public void SetSeparatorWidth(int value)
	{
		separatorWidth = value;
	}

	public int GetCornerRadius()
	{
		return cornerRadius;
	}

	/// <summary>
	/// Not range-checked. CreateRoundedPath caps twice this value at the owner's height and width,
	/// so a large radius is limited instead of producing arcs wider than the owner.
	/// </summary>
	public void SetCornerRadius(int value)
	{
		cornerRadius = value;
	}

	/// <summary>
	/// Paints the track in two rounded layers: the outer gradient over the full bounds, then the
	/// inner gradient one pixel in on every side. Each layer is clipped to its own path. It ends by
	/// rebuilding the path the section painters clip to, so they match the current bounds only when
	/// this runs first.
	/// </summary>
	public override void PaintTrack(Graphics g, Rectangle bounds)
	{
		g.SmoothingMode = SmoothingMode.HighQuality;
		g.PixelOffsetMode = PixelOffsetMode.HighQuality;
		g.InterpolationMode = InterpolationMode.HighQualityBilinear;
		// The path serves as both clip and fill shape. The ResetClip afterward also drops any clip
		// the caller had set on g.
		using (GraphicsPath graphicsPath = CreateRoundedPath(bounds, GetCornerRadius()))
		{
			g.SetClip(graphicsPath);
			// Colours are used as set while the owner is enabled or GrayWhenDisabled is false.
			// Only a disabled owner with GrayWhenDisabled set gets the ToGrayscale versions, and
			// every painter here repeats this test.
			Color topColor = ((GetOwner().Enabled || !GetOwner().GrayWhenDisabled) ? GetOuterTopColor() : ColorExtensions.ToGrayscale(GetOuterTopColor()));
			Color bottomColor = ((GetOwner().Enabled || !GetOwner().GrayWhenDisabled) ? GetOuterBottomColor() : ColorExtensions.ToGrayscale(GetOuterBottomColor()));
			Brush brush = new LinearGradientBrush(bounds, topColor, bottomColor, LinearGradientMode.Vertical);
			try
			{
				g.FillPath(brush, graphicsPath);
			}
			finally
			{
				brush.Dispose();
			}
			g.ResetClip();
		}
		// Insetting one pixel on each side leaves a one-pixel ring of the outer gradient visible;
		// for example, bounds 0,0,60,24 gives 1,1,58,22.
		Rectangle innerRect = new Rectangle(bounds.X + 1, bounds.Y + 1, bounds.Width - 2, bounds.Height - 2);
		using (GraphicsPath graphicsPath = CreateRoundedPath(innerRect, GetCornerRadius()))
		{
			g.SetClip(graphicsPath);
			Color topColor = ((GetOwner().Enabled || !GetOwner().GrayWhenDisabled) ? GetInnerTopColor() : ColorExtensions.ToGrayscale(GetInnerTopColor()));
			Color bottomColor = ((GetOwner().Enabled || !GetOwner().GrayWhenDisabled) ? GetInnerBottomColor() : ColorExtensions.ToGrayscale(GetInnerBottomColor()));
			// The brush is laid over the full bounds rather than innerRect, so the gradient's end
			// colours sit at the outer edges and the inset path shows the span between them.
			Brush brush = new LinearGradientBrush(bounds, topColor, bottomColor, LinearGradientMode.Vertical);
			try
			{
				g.FillPath(brush, graphicsPath);
			}
			finally
			{
				brush.Dispose();
			}
			g.ResetClip();
		}
		// Two pixels in on each side; for example, bounds 0,0,60,24 gives 2,2,56,20.
		Rectangle clipRect = new Rectangle(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, bounds.Height - 4);
		// Kept for the section painters, which clip to it so their fills stay inside the two-pixel
		// inset of the track. A new path replaces the field on every call, the previous one
		// disposed first, and it stays null until the track has been painted once.
		innerClipPath?.Dispose();
		innerClipPath = CreateRoundedPath(clipRect, GetCornerRadius());
	}

	/// <summary>
	/// Paints the left section's gradient fill, then a shadow strip at its right end, then the
	/// owner's On image or, failing that, its On text. Each step is clipped to the stored track
	/// path intersected with that step's rectangle. bounds may be narrower than sectionWidth, and
	/// the content box keeps sectionWidth while sliding with bounds' right edge.
	/// </summary>
	public override void PaintLeftSection(Graphics g, Rectangle bounds, int sectionWidth)
	{
		g.SmoothingMode = SmoothingMode.HighQuality;
		g.PixelOffsetMode = PixelOffsetMode.HighQuality;
		g.InterpolationMode = InterpolationMode.HighQualityBilinear;
		// GetScrollPosition returns 1.61 times the owner's height, the same width GetThumbBounds
		// gives the thumb. Adding half of it lets the fill reach half a thumb past bounds: height
		// 24 gives 38, so the fill extends 19 pixels further.
		int thumbWidth = GetScrollPosition();
		int fillWidth = bounds.Width + thumbWidth / 2;
		Rectangle rect = new Rectangle(bounds.X, bounds.Y, fillWidth, bounds.Height);
		Color topColor = ((GetOwner().Enabled || !GetOwner().GrayWhenDisabled) ? GetLeftTopColor() : ColorExtensions.ToGrayscale(GetLeftTopColor()));
		Color bottomColor = ((GetOwner().Enabled || !GetOwner().GrayWhenDisabled) ? GetLeftBottomColor() : ColorExtensions.ToGrayscale(GetLeftBottomColor()));
		if (innerClipPath != null)
		{
			g.SetClip(innerClipPath);
			g.IntersectClip(rect);
		}
		else
		{
			g.SetClip(rect);
		}
		Brush brush = new LinearGradientBrush(rect, topColor, bottomColor, LinearGradientMode.Vertical);
		try
		{
			g.FillRectangle(brush, rect);
		}
		finally
		{
			brush.Dispose();
		}
		g.ResetClip();
		// The strip runs from separatorWidth inside the section's right edge to cornerRadius
		// beyond it; with the defaults and bounds 0,0,40,24 that is X 33, width 13. Its brush goes
		// from the end colour to the start colour, so the shadow darkens toward the right.
		Rectangle edgeRect = default(Rectangle);
		edgeRect.X = bounds.X + bounds.Width - GetSeparatorWidth();
		edgeRect.Y = bounds.Y;
		edgeRect.Width = GetSeparatorWidth() + GetCornerRadius();
		edgeRect.Height = bounds.Height;
		if (innerClipPath != null)
		{
			g.SetClip(innerClipPath);
			g.IntersectClip(edgeRect);
		}
		else
		{
			g.SetClip(edgeRect);
		}
		Brush edgeBrush = new LinearGradientBrush(edgeRect, GetEdgeEndColor(), GetEdgeStartColor(), LinearGradientMode.Horizontal);
		try
		{
			g.FillRectangle(edgeBrush, edgeRect);
		}
		finally
		{
			edgeBrush.Dispose();
		}
		g.ResetClip();
		// With neither an On image nor On text there is nothing more to draw, and the clip has
		// already been reset.
		if (GetOwner().OnSideImage == null && string.IsNullOrEmpty(GetOwner().OnText))
		{
			return;
		}
		// The box is sectionWidth - 1 wide and placed so its right edge always equals bounds'
		// right edge. For example, sectionWidth 60 with bounds X 0, width 40 gives X -19, width 59
		// and right edge 40, so content slides in from the left as bounds widens. Y 1 and height
		// Height - 2 leave one pixel top and bottom.
		RectangleF contentRect = new RectangleF((float)(bounds.X + 1 - (sectionWidth - bounds.Width)), 1f, (float)(sectionWidth - 1), (float)(GetOwner().Height - 2));
		if (innerClipPath != null)
		{
			g.SetClip(innerClipPath);
			g.IntersectClip(contentRect);
		}
		else
		{
			g.SetClip(contentRect);
		}
		// An image takes priority, and text is drawn only when OnSideImage is null.
		if (GetOwner().OnSideImage != null)
		{
			Size imageSize = GetOwner().OnSideImage.Size;
			int imageX = (int)contentRect.X;
			Rectangle imageRect;
			if (GetOwner().OnSideScaleImageToFit)
			{
				// The size GrayscaleHelper.FitSize returns for the image within the box is what
				// gets aligned, centred vertically and drawn, so the image is stretched to that
				// rectangle.
				Size fittedSize = GrayscaleHelper.FitSize(imageSize, new Size((int)contentRect.Width, (int)contentRect.Height));
				// In the left section, Near alignment puts the image at the right end of the box,
				// next to the thumb. Any other value that is not Center keeps it at the left end.
				if (GetOwner().OnSideAlignment == Alignments.Alignment.Center)
				{
					imageX = (int)((float)contentRect.X + ((float)contentRect.Width - (float)fittedSize.Width) / 2f);
				}
				else if (GetOwner().OnSideAlignment == Alignments.Alignment.Near)
				{
					imageX = (int)((float)contentRect.X + (float)contentRect.Width - (float)fittedSize.Width);
				}
				imageRect = new Rectangle(imageX, (int)((float)contentRect.Y + ((float)contentRect.Height - (float)fittedSize.Height) / 2f), fittedSize.Width, fittedSize.Height);
				// When the owner is disabled and GrayWhenDisabled is set, the image is drawn
				// through the grayscale image attributes, with the whole image as the source
				// rectangle.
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
				// Without scaling the image keeps its own size, so any part larger than the box is
				// cut off by the clip; the alignment rule is the same.
				if (GetOwner().OnSideAlignment == Alignments.Alignment.Center)
				{
					imageX = (int)((float)contentRect.X + ((float)contentRect.Width - (float)imageSize.Width) / 2f);
				}
				else if (GetOwner().OnSideAlignment == Alignments.Alignment.Near)
				{
					imageX = (int)((float)contentRect.X + (float)contentRect.Width - (float)imageSize.Width);
				}
				imageRect = new Rectangle(imageX, (int)((float)contentRect.Y + ((float)contentRect.Height - (float)imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
				if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
				{
					g.DrawImage(GetOwner().OnSideImage, imageRect, 0, 0, GetOwner().OnSideImage.Width, GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
				}
				else
				{
					// DrawImageUnscaled uses only imageRect's position and draws the image at its
					// own size.
					g.DrawImageUnscaled(GetOwner().OnSideImage, imageRect);
				}
			}
		}
		else
		{
			if (string.IsNullOrEmpty(GetOwner().OnText))
			{
				return;
			}
			// The text is measured with OnFont so it can be aligned and centred vertically by
			// hand; the layout rectangle is exactly the measured size.
			SizeF textSize = g.MeasureString(GetOwner().OnText, GetOwner().OnFont);
			float textX = contentRect.X;
			if (GetOwner().OnSideAlignment == Alignments.Alignment.Center)
			{
				textX = (float)contentRect.X + ((float)contentRect.Width - (float)textSize.Width) / 2f;
			}
			else if (GetOwner().OnSideAlignment == Alignments.Alignment.Near)
			{
				// Near alignment puts the text against the right end, matching the image rule
				// above.
				textX = (float)contentRect.X + (float)contentRect.Width - (float)textSize.Width;
			}
			RectangleF layoutRectangle = new RectangleF(textX, (float)contentRect.Y + ((float)contentRect.Height - (float)textSize.Height) / 2f, textSize.Width, textSize.Height);
			Color textColor = GetOwner().OnForeColor;
			if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
			{
				textColor = ColorExtensions.ToGrayscale(textColor);
			}
			Brush textBrush = new SolidBrush(textColor);
			try
			{
				g.DrawString(GetOwner().OnText, GetOwner().OnFont, textBrush, layoutRectangle);
			}
			finally
			{
				textBrush.Dispose();
			}
		}
		g.ResetClip();
	}

	/// <summary>
	/// Mirrors PaintLeftSection for the right section, using the Off image and text. Here the fill
	/// starts half a thumb left of bounds and the shadow strip sits at the left end. The content
	/// box is anchored to bounds' left edge rather than its right.
	/// </summary>
	public override void PaintRightSection(Graphics g, Rectangle bounds, int sectionWidth)
	{
		g.SmoothingMode = SmoothingMode.HighQuality;
		g.PixelOffsetMode = PixelOffsetMode.HighQuality;
		g.InterpolationMode = InterpolationMode.HighQualityBilinear;
		int thumbWidth = GetScrollPosition();
		int width = bounds.Width + thumbWidth / 2;
		// Shifting left and widening by half the thumb width keeps the fill ending at bounds'
		// right edge. For example, a thumb of 38 with bounds X 100, width 40 gives X 81, width 59.
		Rectangle rect = new Rectangle(bounds.X - thumbWidth / 2, bounds.Y, width, bounds.Height);
		Color topColor = ((GetOwner().Enabled || !GetOwner().GrayWhenDisabled) ? GetRightTopColor() : ColorExtensions.ToGrayscale(GetRightTopColor()));
		Color bottomColor = ((GetOwner().Enabled || !GetOwner().GrayWhenDisabled) ? GetRightBottomColor() : ColorExtensions.ToGrayscale(GetRightBottomColor()));
		if (innerClipPath != null)
		{
			g.SetClip(innerClipPath);
			g.IntersectClip(rect);
		}
		else
		{
			g.SetClip(rect);
		}
		Brush brush = new LinearGradientBrush(rect, topColor, bottomColor, LinearGradientMode.Vertical);
		try
		{
			g.FillRectangle(brush, rect);
		}
		finally
		{
			brush.Dispose();
		}
		g.ResetClip();
		// The strip runs from cornerRadius left of bounds to separatorWidth inside it; with the
		// defaults and bounds X 100 that is X 94, width 13. The brush goes from the start colour
		// to the end colour, so the darker end is on the left.
		Rectangle edgeRect = default(Rectangle);
		edgeRect.X = bounds.X - GetCornerRadius();
		edgeRect.Y = bounds.Y;
		edgeRect.Width = GetSeparatorWidth() + GetCornerRadius();
		edgeRect.Height = bounds.Height;
		if (innerClipPath != null)
		{
			g.SetClip(innerClipPath);
			g.IntersectClip(edgeRect);
		}
		else
		{
			g.SetClip(edgeRect);
		}
		Brush edgeBrush = new LinearGradientBrush(edgeRect, GetEdgeStartColor(), GetEdgeEndColor(), LinearGradientMode.Horizontal);
		try
		{
			g.FillRectangle(edgeBrush, edgeRect);
		}
		finally
		{
			edgeBrush.Dispose();
		}
		g.ResetClip();
		if (GetOwner().OffSideImage == null && string.IsNullOrEmpty(GetOwner().OffText))
		{
			return;
		}
		// The box starts at bounds' left edge and keeps sectionWidth - 1, so content stays fixed
		// to that edge and anything past the visible part is clipped.
		RectangleF contentRect = new RectangleF((float)bounds.X, 1f, (float)(sectionWidth - 1), (float)(GetOwner().Height - 2));
		if (innerClipPath != null)
		{
			g.SetClip(innerClipPath);
			g.IntersectClip(contentRect);
		}
		else
		{
			g.SetClip(contentRect);
		}
		if (GetOwner().OffSideImage != null)
		{
			Size imageSize = GetOwner().OffSideImage.Size;
			int imageX = (int)contentRect.X;
			Rectangle imageRect;
			if (GetOwner().OffSideScaleImageToFit)
			{
				Size fittedSize = GrayscaleHelper.FitSize(imageSize, new Size((int)contentRect.Width, (int)contentRect.Height));
				// Far puts the image at the box's right end, Center centres it, and any other
				// value keeps it at the left end.
				if (GetOwner().OffSideAlignment == Alignments.Alignment.Center)
				{
					imageX = (int)((float)contentRect.X + ((float)contentRect.Width - (float)fittedSize.Width) / 2f);
				}
				else if (GetOwner().OffSideAlignment == Alignments.Alignment.Far)
				{
					imageX = (int)((float)contentRect.X + (float)contentRect.Width - (float)fittedSize.Width);
				}
				imageRect = new Rectangle(imageX, (int)((float)contentRect.Y + ((float)contentRect.Height - (float)fittedSize.Height) / 2f), fittedSize.Width, fittedSize.Height);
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
					imageX = (int)((float)contentRect.X + ((float)contentRect.Width - (float)imageSize.Width) / 2f);
				}
				else if (GetOwner().OffSideAlignment == Alignments.Alignment.Far)
				{
					imageX = (int)((float)contentRect.X + (float)contentRect.Width - (float)imageSize.Width);
				}
				imageRect = new Rectangle(imageX, (int)((float)contentRect.Y + ((float)contentRect.Height - (float)imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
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
		else
		{
			if (string.IsNullOrEmpty(GetOwner().OffText))
			{
				return;
			}
			SizeF textSize = g.MeasureString(GetOwner().OffText, GetOwner().OffFont);
			float textX = contentRect.X;
			// The text is placed the same way as the image: Center in the middle, Far against the
			// right end, otherwise at the box's left edge.
			if (GetOwner().OffSideAlignment == Alignments.Alignment.Center)
			{
				textX = (float)contentRect.X + ((float)contentRect.Width - (float)textSize.Width) / 2f;
			}
			else if (GetOwner().OffSideAlignment == Alignments.Alignment.Far)
			{
				textX = (float)contentRect.X + (float)contentRect.Width - (float)textSize.Width;
			}
			RectangleF layoutRectangle = new RectangleF(textX, (float)contentRect.Y + ((float)contentRect.Height - (float)textSize.Height) / 2f, textSize.Width, textSize.Height);
			Color textColor = GetOwner().OffForeColor;
			if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
			{
				textColor = ColorExtensions.ToGrayscale(textColor);
			}
			Brush textBrush = new SolidBrush(textColor);
			try
			{
				g.DrawString(GetOwner().OffText, GetOwner().OffFont, textBrush, layoutRectangle);
			}
			finally
			{
				textBrush.Dispose();
			}
		}
		g.ResetClip();
	}

	/// <summary>
	/// Paints the thumb inside bounds shrunk by one pixel. It draws an upper and a lower half, each
	/// with its own gradient, then an outline, then an optional image. Colours come from the
	/// resting, hovered or pressed set and are grayed afterward when the owner is disabled with
	/// GrayWhenDisabled set.
	/// </summary>
	public override void PaintThumb(Graphics g, Rectangle bounds)
	{
		g.SmoothingMode = SmoothingMode.HighQuality;
		g.PixelOffsetMode = PixelOffsetMode.HighQuality;
		g.InterpolationMode = InterpolationMode.HighQualityBilinear;
		Color upperTopColor = GetHighlightTopColor();
		Color upperBottomColor = GetHighlightBottomColor();
		Color lowerTop = GetLowerTopColor();
		Color lowerBottom = GetLowerBottomColor();
		// Pressed takes priority over hovered, so when both flags are set the active colours are
		// used. Grayscale is applied after this choice, so a disabled thumb still keeps the
		// lightness of its state.
		if (GetOwner().IsButtonPressed)
		{
			upperTopColor = GetActiveTopColor();
			upperBottomColor = GetActiveBottomColor();
			lowerTop = GetActiveHalfTopColor();
			lowerBottom = GetActiveHalfBottomColor();
		}
		else if (GetOwner().IsButtonHovered)
		{
			upperTopColor = GetPressedTopColor();
			upperBottomColor = GetPressedBottomColor();
			lowerTop = GetPressedLowerTopColor();
			lowerBottom = GetPressedLowerBottomColor();
		}
		if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
		{
			upperTopColor = ColorExtensions.ToGrayscale(upperTopColor);
			upperBottomColor = ColorExtensions.ToGrayscale(upperBottomColor);
			lowerTop = ColorExtensions.ToGrayscale(lowerTop);
			lowerBottom = ColorExtensions.ToGrayscale(lowerBottom);
		}
		// Rectangle is a struct passed by value, so this shrinks only the local copy; for example,
		// 0,0,38,24 becomes 1,1,36,22.
		bounds.Inflate(-1, -1);
		// Integer division gives any odd pixel to the lower half; a height of 23 gives an upper
		// half of 11 and a lower half of 12.
		int halfHeight = bounds.Height / 2;
		Rectangle upperRect = new Rectangle(bounds.X, bounds.Y, bounds.Width, halfHeight);
		Rectangle lowerRect = new Rectangle(bounds.X, bounds.Y + halfHeight, bounds.Width, bounds.Height - halfHeight);
		using (GraphicsPath graphicsPath = CreateRoundedPath(bounds, GetCornerRadius()))
		{
			g.SetClip(graphicsPath);
			g.IntersectClip(upperRect);
			// Both half-brushes span the whole thumb, so each half shows only part of its own
			// ramp. The upper half runs from its top colour to about halfway toward its bottom
			// colour, and the lower half from that halfway point on.
			Brush upperBrush = new LinearGradientBrush(bounds, upperTopColor, upperBottomColor, LinearGradientMode.Vertical);
			try
			{
				g.FillPath(upperBrush, graphicsPath);
			}
			finally
			{
				upperBrush.Dispose();
			}
			g.ResetClip();
			g.SetClip(graphicsPath);
			g.IntersectClip(lowerRect);
			Brush lowerBrush = new LinearGradientBrush(bounds, lowerTop, lowerBottom, LinearGradientMode.Vertical);
			try
			{
				g.FillPath(lowerBrush, graphicsPath);
			}
			finally
			{
				lowerBrush.Dispose();
			}
			g.ResetClip();
			// The outline is drawn clipped to the same path, so only the part of the one-pixel
			// stroke inside the rounded shape remains.
			g.SetClip(graphicsPath);
			Color borderTop = GetBorderTopColor();
			Color borderBottom = GetBorderBottomColor();
			// Same priority as the fill colours: pressed first, then hovered, then the resting
			// border.
			if (GetOwner().IsButtonPressed)
			{
				borderTop = GetActiveBorderTopColor();
				borderBottom = GetActiveBorderBottomColor();
			}
			else if (GetOwner().IsButtonHovered)
			{
				borderTop = GetAltBorderTopColor();
				borderBottom = GetAltBorderBottomColor();
			}
			if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
			{
				borderTop = ColorExtensions.ToGrayscale(borderTop);
				borderBottom = ColorExtensions.ToGrayscale(borderBottom);
			}
			Brush borderBrush = new LinearGradientBrush(bounds, borderTop, borderBottom, LinearGradientMode.Vertical);
			try
			{
				Pen pen = new Pen(borderBrush);
				try
				{
					g.DrawPath(pen, graphicsPath);
				}
				finally
				{
					pen.Dispose();
				}
			}
			finally
			{
				borderBrush.Dispose();
			}
			g.ResetClip();
			// A set ButtonImage always wins. Only when it is null does the checked state choose
			// between the checked and unchecked images. The alignment and stretch settings below
			// follow the same rule.
			Image image = GetOwner().ButtonImage ?? (GetOwner().Checked ? GetOwner().OnButtonImage : GetOwner().OffButtonImage);
			if (image != null)
			{
				g.SetClip(graphicsPath);
				// Center centres the image, Right puts it at the thumb's right end, and any other
				// value leaves it at the left edge.
				Alignments.IconAlign imageAlign = ((GetOwner().ButtonImage != null) ? GetOwner().ButtonAlignment : (GetOwner().Checked ? GetOwner().OnButtonAlignment : GetOwner().OffButtonAlignment));
				Size imageSize = image.Size;
				int imageX = bounds.X;
				bool stretch = ((GetOwner().ButtonImage != null) ? GetOwner().ButtonScaleImageToFit : (GetOwner().Checked ? GetOwner().OnButtonScaleImageToFit : GetOwner().OffButtonScaleImageToFit));
				if (stretch)
				{
					// The image is stretched to the FitSize result within the thumb and centred
					// vertically.
					Size areaSize = bounds.Size;
					Size fittedSize = GrayscaleHelper.FitSize(imageSize, areaSize);
					if (imageAlign == Alignments.IconAlign.Center)
					{
						imageX = (int)((float)bounds.X + ((float)bounds.Width - (float)fittedSize.Width) / 2f);
					}
					else if (imageAlign == Alignments.IconAlign.Right)
					{
						imageX = (int)((float)bounds.X + (float)bounds.Width - (float)fittedSize.Width);
					}
					Rectangle imageRect = new Rectangle(imageX, (int)((float)bounds.Y + ((float)bounds.Height - (float)fittedSize.Height) / 2f), fittedSize.Width, fittedSize.Height);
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
					if (imageAlign == Alignments.IconAlign.Center)
					{
						imageX = (int)((float)bounds.X + ((float)bounds.Width - (float)imageSize.Width) / 2f);
					}
					else if (imageAlign == Alignments.IconAlign.Right)
					{
						imageX = (int)((float)bounds.X + (float)bounds.Width - (float)imageSize.Width);
					}
					Rectangle imageRect = new Rectangle(imageX, (int)((float)bounds.Y + ((float)bounds.Height - (float)imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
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
	/// Builds a closed rounded rectangle from four quarter arcs, clockwise from the top-left
	/// corner, and each added arc is joined to the previous one to form the straight sides. The
	/// diameter is 2 * radius, capped by the owner's height and then its width rather than by rect;
	/// radius 6 gives 12, and an owner 10 high gives 10. The caller owns the returned path and must
	/// dispose it.
	/// </summary>
	public GraphicsPath CreateRoundedPath(Rectangle rect, int radius)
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
		graphicsPath.AddArc(rect.X, rect.Y, diameter, diameter, 180f, 90f);
		graphicsPath.AddArc(rect.X + rect.Width - diameter, rect.Y, diameter, diameter, 270f, 90f);
		graphicsPath.AddArc(rect.X + rect.Width - diameter, rect.Y + rect.Height - diameter, diameter, diameter, 0f, 90f);
		graphicsPath.AddArc(rect.X, rect.Y + rect.Height - diameter, diameter, diameter, 90f, 90f);
		graphicsPath.CloseFigure();
		return graphicsPath;
	}

	/// <summary>
	/// Returns 1.61 times the owner's height, truncated; height 24 gives 38.64, returned as 38.
	/// Both section painters and GetThumbBounds use it as the thumb width.
	/// </summary>
	public override int GetScrollPosition()
	{
		float thumbWidth = 1.61f * GetOwner().Height;
		return (int)thumbWidth;
	}

	/// <summary>
	/// Thumb rectangle at the default width from GetScrollPosition.
	/// </summary>
	public override Rectangle GetThumbBounds()
	{
		int thumbWidth = GetScrollPosition();
		return GetThumbBounds(thumbWidth);
	}

	public override Rectangle GetThumbBounds(int thumbWidth)
	{
		// The thumb always takes the owner's full height. Its horizontal place comes only from
		// ButtonValue, which this class never limits.
		Rectangle rectangle = new Rectangle(GetOwner().ButtonValue, 0, thumbWidth, GetOwner().Height);
		return rectangle;
	}
}
