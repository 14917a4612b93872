/*
 * Paints a two-sided button with GDI+: a rounded track, left and right sections that each carry a
 * gradient fill and an optional image or caption, and a thumb drawn as a knob with two arrow
 * glyphs, all reading state from the owner given by GetOwner. Colours and sizes are get/set pairs
 * seeded by the constructor and read on every pass. PaintTrack has to run first in each paint,
 * since it rebuilds clipPath, which the other passes intersect with their own rectangles.
 * GetScrollPosition sets the thumb width, and each section fill reaches half of it past its edge
 * facing the other section.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// Paints the split button in three passes: PaintTrack draws the rounded body, the two section
/// methods fill the left and right halves, and PaintThumb draws the centre knob. Colours are only
/// greyed out when the owner is disabled and its GrayWhenDisabled flag is set; a disabled owner
/// without GrayWhenDisabled keeps full colour.
/// </summary>
internal sealed class DropDownButtonRenderer : ControlPainter, IDisposable
{
	/// <summary>
	/// Seeds every colour and size. SeparatorColor is black at alpha 50 and TextShadowColor is
	/// fully transparent; the two sections blend between these across their separator strips. By
	/// default the track corners use radius 6 (ArrowWidth), the knob uses radius 6 (ArrowPadding)
	/// and each strip reaches 7 px (CornerRadius) into its section.
	/// </summary>
	public DropDownButtonRenderer()
	{
		this.SetBorderColor(Color.FromArgb(255, 31, 31, 31));
		this.SetInnerBorderColor(Color.FromArgb(255, 80, 80, 82));
		this.SetTopFillColor(Color.FromArgb(255, 109, 110, 112));
		this.SetBottomFillColor(Color.FromArgb(255, 57, 166, 222));
		this.SetLeftGradientStart(Color.FromArgb(255, 53, 155, 229));
		this.SetLeftGradientEnd(Color.FromArgb(255, 48, 49, 45));
		this.SetRightGradientStart(Color.FromArgb(255, 51, 52, 48));
		this.SetRightGradientEnd(Color.FromArgb(255, 31, 31, 31));
		this.SetArrowBackColor(Color.FromArgb(255, 31, 31, 31));
		this.SetArrowForeColor(Color.FromArgb(255, 51, 52, 48));
		this.SetArrowBorderColor(Color.FromArgb(255, 51, 52, 48));
		this.SetArrowHoverColor(Color.FromArgb(255, 53, 156, 230));
		this.SetPressedTopColor(Color.FromArgb(255, 29, 29, 29));
		this.SetPressedBottomColor(Color.FromArgb(255, 29, 29, 29));
		this.SetDisabledTopColor(Color.FromArgb(255, 48, 49, 45));
		this.SetDisabledBottomColor(Color.FromArgb(255, 48, 49, 45));
		this.SetShadowColor(Color.FromArgb(255, 50, 148, 219));
		this.SetGlyphColor(Color.FromArgb(255, 23, 23, 23));
		this.SetGlyphHoverColor(Color.FromArgb(255, 23, 23, 23));
		this.SetGlyphPressedColor(Color.FromArgb(255, 38, 39, 36));
		this.SetGlyphDisabledColor(Color.FromArgb(255, 38, 39, 36));
		this.SetFocusColor(Color.FromArgb(255, 39, 117, 172));
		this.SetSeparatorColor(Color.FromArgb(50, 0, 0, 0));
		this.SetTextShadowColor(Color.FromArgb(0, 0, 0, 0));
		this.SetCornerRadius(7);
		this.SetArrowWidth(6);
		this.SetArrowPadding(6);
	}

	/// <summary>
	/// Releases only the cached clipPath; every brush, pen and other path is created and disposed
	/// inside the paint pass that uses it.
	/// </summary>
	public void Dispose()
	{
		if (this.clipPath != null)
		{
			this.clipPath.Dispose();
		}
	}

	/// <summary>
	/// The accessor pairs store values with no validation and no change notification; nothing
	/// repaints when a setter runs, and the new value is picked up on the next paint pass.
	/// </summary>
	public Color GetBorderColor()
	{
		return this.borderColor;
	}

	public void SetBorderColor(Color value)
	{
		this.borderColor = value;
	}

	public Color GetInnerBorderColor()
	{
		return this.innerBorderColor;
	}

	public void SetInnerBorderColor(Color value)
	{
		this.innerBorderColor = value;
	}

	public Color GetTopFillColor()
	{
		return this.topFillColor;
	}

	public void SetTopFillColor(Color value)
	{
		this.topFillColor = value;
	}

	public Color GetBottomFillColor()
	{
		return this.bottomFillColor;
	}

	public void SetBottomFillColor(Color value)
	{
		this.bottomFillColor = value;
	}

	public Color GetLeftGradientStart()
	{
		return this.leftGradientStart;
	}

	public void SetLeftGradientStart(Color value)
	{
		this.leftGradientStart = value;
	}

	public Color GetLeftGradientEnd()
	{
		return this.leftGradientEnd;
	}

	public void SetLeftGradientEnd(Color value)
	{
		this.leftGradientEnd = value;
	}

	public Color GetRightGradientStart()
	{
		return this.rightGradientStart;
	}

	public void SetRightGradientStart(Color value)
	{
		this.rightGradientStart = value;
	}

	public Color GetRightGradientEnd()
	{
		return this.rightGradientEnd;
	}

	public void SetRightGradientEnd(Color value)
	{
		this.rightGradientEnd = value;
	}

	public Color GetArrowBackColor()
	{
		return this.arrowBackColor;
	}

	public void SetArrowBackColor(Color value)
	{
		this.arrowBackColor = value;
	}

	public Color GetArrowForeColor()
	{
		return this.arrowForeColor;
	}

	public void SetArrowForeColor(Color value)
	{
		this.arrowForeColor = value;
	}

	public Color GetArrowBorderColor()
	{
		return this.arrowBorderColor;
	}

	public void SetArrowBorderColor(Color value)
	{
		this.arrowBorderColor = value;
	}

	public Color GetArrowHoverColor()
	{
		return this.arrowHoverColor;
	}

	public void SetArrowHoverColor(Color value)
	{
		this.arrowHoverColor = value;
	}

	public Color GetPressedTopColor()
	{
		return this.pressedTopColor;
	}

	public void SetPressedTopColor(Color value)
	{
		this.pressedTopColor = value;
	}

	public Color GetPressedBottomColor()
	{
		return this.pressedBottomColor;
	}

	public void SetPressedBottomColor(Color value)
	{
		this.pressedBottomColor = value;
	}

	public Color GetDisabledTopColor()
	{
		return this.disabledTopColor;
	}

	public void SetDisabledTopColor(Color value)
	{
		this.disabledTopColor = value;
	}

	public Color GetDisabledBottomColor()
	{
		return this.disabledBottomColor;
	}

	public void SetDisabledBottomColor(Color value)
	{
		this.disabledBottomColor = value;
	}

	public Color GetShadowColor()
	{
		return this.shadowColor;
	}

	public void SetShadowColor(Color value)
	{
		this.shadowColor = value;
	}

	public Color GetGlyphColor()
	{
		return this.glyphColor;
	}

	public void SetGlyphColor(Color value)
	{
		this.glyphColor = value;
	}

	public Color GetGlyphHoverColor()
	{
		return this.glyphHoverColor;
	}

	public void SetGlyphHoverColor(Color value)
	{
		this.glyphHoverColor = value;
	}

	public Color GetGlyphPressedColor()
	{
		return this.glyphPressedColor;
	}

	public void SetGlyphPressedColor(Color value)
	{
		this.glyphPressedColor = value;
	}

	public Color GetGlyphDisabledColor()
	{
		return this.glyphDisabledColor;
	}

	public void SetGlyphDisabledColor(Color value)
	{
		this.glyphDisabledColor = value;
	}

	public Color GetFocusColor()
	{
		return this.focusColor;
	}

	public void SetFocusColor(Color value)
	{
		this.focusColor = value;
	}

	public Color GetSeparatorColor()
	{
		return this.separatorColor;
	}

	public void SetSeparatorColor(Color value)
	{
		this.separatorColor = value;
	}

	public Color GetTextShadowColor()
	{
		return this.textShadowColor;
	}

	public void SetTextShadowColor(Color value)
	{
		this.textShadowColor = value;
	}

	/// <summary>
	/// CornerRadius is read only by the two section passes, where it sets how far each separator
	/// strip reaches into its section; CreateRoundedPath never receives it.
	/// </summary>
	public int GetCornerRadius()
	{
		return this.cornerRadius;
	}

	public void SetCornerRadius(int value)
	{
		this.cornerRadius = value;
	}

	/// <summary>
	/// ArrowWidth is the corner radius for the track's outer, inner and clip paths, and also the
	/// part of each separator strip lying outside its section.
	/// </summary>
	public int GetArrowWidth()
	{
		return this.arrowWidth;
	}

	public void SetArrowWidth(int value)
	{
		this.arrowWidth = value;
	}

	/// <summary>
	/// ArrowPadding is the corner radius of the thumb's knob path.
	/// </summary>
	public int GetArrowPadding()
	{
		return this.arrowPadding;
	}

	public void SetArrowPadding(int value)
	{
		this.arrowPadding = value;
	}

	public override void PaintTrack(Graphics gdi, Rectangle rect)
	{
		// Every pass sets the same three quality modes, so the antialiasing of its arcs does not
		// depend on what an earlier pass left on the Graphics.
		gdi.SmoothingMode = SmoothingMode.HighQuality;
		gdi.PixelOffsetMode = PixelOffsetMode.HighQuality;
		gdi.InterpolationMode = InterpolationMode.HighQualityBilinear;
		// The outer outline is filled solid with the border colour; once the inset fill covers its
		// interior, only a 1 px ring of it remains. With radius 6 the arc diameter is 12, unless
		// the owner is smaller.
		using (GraphicsPath outerPath = this.CreateRoundedPath(rect, this.GetArrowWidth()))
		{
			gdi.SetClip(outerPath);
			Color borderColor = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetBorderColor() : ColorExtensions.ToGrayscale(this.GetBorderColor());
			Brush borderBrush = new SolidBrush(borderColor);
			try
			{
				gdi.FillPath(borderBrush, outerPath);
			}
			finally
			{
				borderBrush.Dispose();
			}
			gdi.ResetClip();
		}
		{
			// The inner fill is inset 1 px on every side. Its gradient brush spans the full outer
			// rect at 90 degrees, so InnerBorderColor lies at the top edge of rect and
			// TopFillColor at the bottom.
			Rectangle innerRect = new Rectangle(rect.X + 1, rect.Y + 1, rect.Width - 2, rect.Height - 2);
			GraphicsPath innerPath = this.CreateRoundedPath(innerRect, this.GetArrowWidth());
			try
			{
				gdi.SetClip(innerPath);
				Color innerColor = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetInnerBorderColor() : ColorExtensions.ToGrayscale(this.GetInnerBorderColor());
				Color topColor = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetTopFillColor() : ColorExtensions.ToGrayscale(this.GetTopFillColor());
				Brush fillBrush = new LinearGradientBrush(rect, innerColor, topColor, 90f);
				try
				{
					gdi.FillPath(fillBrush, innerPath);
				}
				finally
				{
					fillBrush.Dispose();
				}
				gdi.ResetClip();
			}
			finally
			{
				if (innerPath != null)
				{
					innerPath.Dispose();
				}
			}
			// clipPath is inset 2 px, leaving 1 px of the inner gradient between the border ring
			// and anything the later passes paint. The previous path is disposed before it is
			// replaced, so only one is held at a time.
			Rectangle clipRect = new Rectangle(rect.X + 2, rect.Y + 2, rect.Width - 4, rect.Height - 4);
			this.clipPath?.Dispose();
			this.clipPath = this.CreateRoundedPath(clipRect, this.GetArrowWidth());
		}
	}

	public override void PaintLeftSection(Graphics gdi, Rectangle rect, int textLeft)
	{
		gdi.SmoothingMode = SmoothingMode.HighQuality;
		gdi.PixelOffsetMode = PixelOffsetMode.HighQuality;
		gdi.InterpolationMode = InterpolationMode.HighQualityBilinear;
		// buttonWidth is the thumb width from GetScrollPosition, and the fill runs past the
		// section's right edge by half of it: with an owner 30 px high, buttonWidth is (int)(1.41
		// × 30) = 42, so a section 50 px wide fills 50 + 21 = 71 px.
		int buttonWidth = this.GetScrollPosition();
		int fillWidth = rect.Width + buttonWidth / 2;
		Rectangle fillRect = new Rectangle(rect.X, rect.Y, fillWidth, rect.Height);
		// Vertical gradient from BottomFillColor at the top to LeftGradientStart at the bottom.
		Color startColor = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetBottomFillColor() : ColorExtensions.ToGrayscale(this.GetBottomFillColor());
		Color endColor = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetLeftGradientStart() : ColorExtensions.ToGrayscale(this.GetLeftGradientStart());
		// With clipPath present the clip is its intersection with fillRect, which trims the square
		// rectangle fill to the rounded body; before PaintTrack has run once, only the rectangle
		// clips.
		if (this.clipPath != null)
		{
			gdi.SetClip(this.clipPath);
			gdi.IntersectClip(fillRect);
		}
		else
		{
			gdi.SetClip(fillRect);
		}
		Brush fillBrush = new LinearGradientBrush(fillRect, startColor, endColor, 90f);
		try
		{
			gdi.FillRectangle(fillBrush, fillRect);
		}
		finally
		{
			fillBrush.Dispose();
		}
		gdi.ResetClip();
		// The strip starts CornerRadius px inside the section's right edge and is CornerRadius +
		// ArrowWidth wide, so by default it covers 7 px inside and 6 px beyond: a section at X 0
		// and 50 wide gives a strip from X 43 to 56. Its horizontal gradient (angle 0) runs from
		// TextShadowColor on the left to SeparatorColor on the right, and neither strip colour is
		// greyed when disabled.
		Rectangle stripRect = new Rectangle(rect.X + rect.Width - this.GetCornerRadius(), rect.Y, this.GetCornerRadius() + this.GetArrowWidth(), rect.Height);
		if (this.clipPath != null)
		{
			gdi.SetClip(this.clipPath);
			gdi.IntersectClip(stripRect);
		}
		else
		{
			gdi.SetClip(stripRect);
		}
		Brush stripBrush = new LinearGradientBrush(stripRect, this.GetTextShadowColor(), this.GetSeparatorColor(), 0f);
		try
		{
			gdi.FillRectangle(stripBrush, stripRect);
		}
		finally
		{
			stripBrush.Dispose();
		}
		gdi.ResetClip();
		// Only an image (OnSideImage) or a non-empty caption (OnText) gets the content pass. If both are set,
		// the image wins and the caption is not drawn.
		if (base.GetOwner().OnSideImage != null || !string.IsNullOrEmpty(base.GetOwner().OnText))
		{
			// The content box ends at the section's right edge and reaches textLeft - 1 px to the
			// left, so it starts left of rect.X when textLeft exceeds rect.Width: rect X 0, width
			// 50 and textLeft 60 give X -9, width 59, right edge 50. Vertically it spans the
			// owner's height inset 1 px, taken from the owner rather than from rect.
			RectangleF contentRect = new RectangleF(rect.X + 1 - (textLeft - rect.Width), 1f, textLeft - 1, base.GetOwner().Height - 2);
			if (this.clipPath != null)
			{
				gdi.SetClip(this.clipPath);
				gdi.IntersectClip(contentRect);
			}
			else
			{
				gdi.SetClip(contentRect);
			}
			if (base.GetOwner().OnSideImage != null)
			{
				Size imageSize = base.GetOwner().OnSideImage.Size;
				int imageX = (int)contentRect.X;
				if (base.GetOwner().OnSideScaleImageToFit)
				{
					// When OnSideScaleImageToFit is set, the image is scaled with FitSize to fit the content
					// box. Otherwise it is drawn at its native size and may be cut off by the clip.
					Size boxSize = new Size((int)contentRect.Width, (int)contentRect.Height);
					// FitSize receives the image size and the box size truncated to whole pixels;
					// its result is then placed by the alignment rule below.
					Size fittedSize = GrayscaleHelper.FitSize(imageSize, boxSize);
					// Center centres horizontally. Near places the content against the box's right
					// edge. Any other value leaves it at the box's left X.
					if (base.GetOwner().OnSideAlignment == Alignments.Alignment.Center)
					{
						imageX = (int)(contentRect.X + (contentRect.Width - fittedSize.Width) / 2f);
					}
					else
					{
						if (base.GetOwner().OnSideAlignment == Alignments.Alignment.Near)
						{
							imageX = (int)(contentRect.X + contentRect.Width - fittedSize.Width);
						}
					}
					// The vertical offset is half the spare height, truncated: a 28 px box and a
					// 16 px image give Y = 1 + 6 = 7.
					Rectangle fittedRect = new Rectangle(imageX, (int)(contentRect.Y + (contentRect.Height - fittedSize.Height) / 2f), fittedSize.Width, fittedSize.Height);
					// The greyed branch passes the whole source image in pixels plus grayscale
					// ImageAttributes from GrayscaleHelper, and it scales into fittedRect just as
					// the coloured branch does.
					if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
					{
						gdi.DrawImage(base.GetOwner().OnSideImage, fittedRect, 0, 0, base.GetOwner().OnSideImage.Width, base.GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						gdi.DrawImage(base.GetOwner().OnSideImage, fittedRect);
					}
				}
				else
				{
					if (base.GetOwner().OnSideAlignment == Alignments.Alignment.Center)
					{
						imageX = (int)(contentRect.X + (contentRect.Width - imageSize.Width) / 2f);
					}
					else
					{
						if (base.GetOwner().OnSideAlignment == Alignments.Alignment.Near)
						{
							imageX = (int)(contentRect.X + contentRect.Width - imageSize.Width);
						}
					}
					// Here the rect keeps the image's own size, so when the image is wider than
					// the box a Center offset starts it left of the box, and the clip trims both
					// sides.
					Rectangle imageRect = new Rectangle(imageX, (int)(contentRect.Y + (contentRect.Height - imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
					if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
					{
						gdi.DrawImage(base.GetOwner().OnSideImage, imageRect, 0, 0, base.GetOwner().OnSideImage.Width, base.GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						// The coloured branch uses DrawImageUnscaled, which draws at imageRect's
						// location at the image's own physical size, while the greyed branch maps
						// the source pixels into imageRect.
						gdi.DrawImageUnscaled(base.GetOwner().OnSideImage, imageRect);
					}
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(base.GetOwner().OnText))
				{
					// The caption is measured with OnFont and laid out in a rectangle of exactly
					// that size. A caption wider than the box gets a negative offset under Center
					// or Near and is cut by the clip; with box X -9, width 59 and a 20 px caption,
					// Center gives -9 + 19.5 = 10.5.
					SizeF textSize = gdi.MeasureString(base.GetOwner().OnText, base.GetOwner().OnFont);
					float textX = contentRect.X;
					if (base.GetOwner().OnSideAlignment == Alignments.Alignment.Center)
					{
						textX = contentRect.X + (contentRect.Width - textSize.Width) / 2f;
					}
					else
					{
						if (base.GetOwner().OnSideAlignment == Alignments.Alignment.Near)
						{
							textX = contentRect.X + contentRect.Width - textSize.Width;
						}
					}
					RectangleF layoutRectangle = new RectangleF(textX, contentRect.Y + (contentRect.Height - textSize.Height) / 2f, textSize.Width, textSize.Height);
					// OnForeColor is the only text setting that is greyed; OnFont is used
					// unchanged.
					Color textColor = base.GetOwner().OnForeColor;
					if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
					{
						textColor = ColorExtensions.ToGrayscale(textColor);
					}
					Brush textBrush = new SolidBrush(textColor);
					try
					{
						gdi.DrawString(base.GetOwner().OnText, base.GetOwner().OnFont, textBrush, layoutRectangle);
					}
					finally
					{
						textBrush.Dispose();
					}
				}
			}
			// The clip is reset only inside this block, because it was set only when there was
			// content to draw.
			gdi.ResetClip();
		}
	}

	/// <summary>
	/// Mirror of PaintLeftSection for the right half. It uses the right image OffSideImage, the
	/// caption OffText, the font OffFont, the colour OffForeColor, and the alignment
	/// OffSideAlignment, where Far means the far edge.
	/// </summary>
	public override void PaintRightSection(Graphics gdi, Rectangle rect, int textRight)
	{
		gdi.SmoothingMode = SmoothingMode.HighQuality;
		gdi.PixelOffsetMode = PixelOffsetMode.HighQuality;
		gdi.InterpolationMode = InterpolationMode.HighQualityBilinear;
		// The fill is shifted left by half the thumb width and widened by the same amount, so its
		// right edge stays at the section's right edge while it reaches under the thumb:
		// buttonWidth 42 and a section at X 92, 50 wide, give a fill from X 71 to 142.
		int buttonWidth = this.GetScrollPosition();
		int fillWidth = rect.Width + buttonWidth / 2;
		Rectangle fillRect = new Rectangle(rect.X - buttonWidth / 2, rect.Y, fillWidth, rect.Height);
		// This gradient runs from LeftGradientEnd at the top to RightGradientStart at the bottom.
		Color startColor = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetLeftGradientEnd() : ColorExtensions.ToGrayscale(this.GetLeftGradientEnd());
		Color endColor = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetRightGradientStart() : ColorExtensions.ToGrayscale(this.GetRightGradientStart());
		if (this.clipPath != null)
		{
			gdi.SetClip(this.clipPath);
			gdi.IntersectClip(fillRect);
		}
		else
		{
			gdi.SetClip(fillRect);
		}
		Brush fillBrush = new LinearGradientBrush(fillRect, startColor, endColor, 90f);
		try
		{
			gdi.FillRectangle(fillBrush, fillRect);
		}
		finally
		{
			fillBrush.Dispose();
		}
		gdi.ResetClip();
		// The strip begins ArrowWidth px before rect.X and reaches CornerRadius px into the
		// section: a section at X 92 gives X 86 to 99. The colour order is reversed from the left
		// strip, with SeparatorColor on the left and TextShadowColor on the right.
		Rectangle stripRect = new Rectangle(rect.X - this.GetArrowWidth(), rect.Y, this.GetCornerRadius() + this.GetArrowWidth(), rect.Height);
		if (this.clipPath != null)
		{
			gdi.SetClip(this.clipPath);
			gdi.IntersectClip(stripRect);
		}
		else
		{
			gdi.SetClip(stripRect);
		}
		Brush stripBrush = new LinearGradientBrush(stripRect, this.GetSeparatorColor(), this.GetTextShadowColor(), 0f);
		try
		{
			gdi.FillRectangle(stripBrush, stripRect);
		}
		finally
		{
			stripBrush.Dispose();
		}
		gdi.ResetClip();
		// The same rule holds as on the left: only an image or a non-empty caption gets a content
		// pass, and an image suppresses the caption.
		if (base.GetOwner().OffSideImage != null || !string.IsNullOrEmpty(base.GetOwner().OffText))
		{
			// Unlike the left box, this one starts at the section's left edge and extends
			// textRight - 1 px to the right.
			RectangleF contentRect = new RectangleF(rect.X, 1f, textRight - 1, base.GetOwner().Height - 2);
			if (this.clipPath != null)
			{
				gdi.SetClip(this.clipPath);
				gdi.IntersectClip(contentRect);
			}
			else
			{
				gdi.SetClip(contentRect);
			}
			if (base.GetOwner().OffSideImage != null)
			{
				Size imageSize = base.GetOwner().OffSideImage.Size;
				int imageX = (int)contentRect.X;
				if (base.GetOwner().OffSideScaleImageToFit)
				{
					Size boxSize = new Size((int)contentRect.Width, (int)contentRect.Height);
					Size fittedSize = GrayscaleHelper.FitSize(imageSize, boxSize);
					if (base.GetOwner().OffSideAlignment == Alignments.Alignment.Center)
					{
						imageX = (int)(contentRect.X + (contentRect.Width - fittedSize.Width) / 2f);
					}
					else
					{
						// On this side Far, not Near, moves content to the box's right edge; Near
						// and every other value besides Center leave it at the box's left X.
						if (base.GetOwner().OffSideAlignment == Alignments.Alignment.Far)
						{
							imageX = (int)(contentRect.X + contentRect.Width - fittedSize.Width);
						}
					}
					Rectangle fittedRect = new Rectangle(imageX, (int)(contentRect.Y + (contentRect.Height - fittedSize.Height) / 2f), fittedSize.Width, fittedSize.Height);
					if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
					{
						gdi.DrawImage(base.GetOwner().OffSideImage, fittedRect, 0, 0, base.GetOwner().OffSideImage.Width, base.GetOwner().OffSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						gdi.DrawImage(base.GetOwner().OffSideImage, fittedRect);
					}
				}
				else
				{
					if (base.GetOwner().OffSideAlignment == Alignments.Alignment.Center)
					{
						imageX = (int)(contentRect.X + (contentRect.Width - imageSize.Width) / 2f);
					}
					else
					{
						if (base.GetOwner().OffSideAlignment == Alignments.Alignment.Far)
						{
							imageX = (int)(contentRect.X + contentRect.Width - imageSize.Width);
						}
					}
					Rectangle imageRect = new Rectangle(imageX, (int)(contentRect.Y + (contentRect.Height - imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
					if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
					{
						gdi.DrawImage(base.GetOwner().OffSideImage, imageRect, 0, 0, base.GetOwner().OffSideImage.Width, base.GetOwner().OffSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						gdi.DrawImageUnscaled(base.GetOwner().OffSideImage, imageRect);
					}
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(base.GetOwner().OffText))
				{
					SizeF textSize = gdi.MeasureString(base.GetOwner().OffText, base.GetOwner().OffFont);
					float textX = contentRect.X;
					if (base.GetOwner().OffSideAlignment == Alignments.Alignment.Center)
					{
						textX = contentRect.X + (contentRect.Width - textSize.Width) / 2f;
					}
					else
					{
						if (base.GetOwner().OffSideAlignment == Alignments.Alignment.Far)
						{
							textX = contentRect.X + contentRect.Width - textSize.Width;
						}
					}
					RectangleF layoutRectangle = new RectangleF(textX, contentRect.Y + (contentRect.Height - textSize.Height) / 2f, textSize.Width, textSize.Height);
					// OffForeColor is greyed only for a disabled owner with GrayWhenDisabled;
					// OffFont is used unchanged.
					Color textColor = base.GetOwner().OffForeColor;
					if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
					{
						textColor = ColorExtensions.ToGrayscale(textColor);
					}
					Brush textBrush = new SolidBrush(textColor);
					try
					{
						gdi.DrawString(base.GetOwner().OffText, base.GetOwner().OffFont, textBrush, layoutRectangle);
					}
					finally
					{
						textBrush.Dispose();
					}
				}
			}
			gdi.ResetClip();
		}
	}

	/// <summary>
	/// Draws the knob: a rounded gradient body, a gradient outline, and a pair of arrow glyphs on
	/// top. Pressed takes priority over hovered, and neither means the resting colours.
	/// </summary>
	public override void PaintThumb(Graphics gdi, Rectangle rect)
	{
		gdi.SmoothingMode = SmoothingMode.HighQuality;
		gdi.PixelOffsetMode = PixelOffsetMode.HighQuality;
		gdi.InterpolationMode = InterpolationMode.HighQualityBilinear;
		// The knob is clipped to the intersection of clipPath and rect, so its rounded edge cannot
		// spill past the track's inner outline.
		if (this.clipPath != null)
		{
			gdi.SetClip(this.clipPath);
			gdi.IntersectClip(rect);
		}
		else
		{
			gdi.SetClip(rect);
		}
		// The knob path uses ArrowPadding as its radius, independent of the track's ArrowWidth.
		using (GraphicsPath knobPath = this.CreateRoundedPath(rect, this.GetArrowPadding()))
		{
			// Colours are chosen first and greyed afterwards, so a disabled pressed knob still
			// takes the pressed pair, in grey. The getters read are ArrowForeColor and
			// ArrowBorderColor at rest, GlyphPressedColor and GlyphDisabledColor when pressed, and
			// DisabledTopColor and DisabledBottomColor when hovered.
			Color fillTop = this.GetArrowForeColor();
			Color fillBottom = this.GetArrowBorderColor();
			if (base.GetOwner().IsButtonPressed)
			{
				fillTop = this.GetGlyphPressedColor();
				fillBottom = this.GetGlyphDisabledColor();
			}
			else
			{
				if (base.GetOwner().IsButtonHovered)
				{
					fillTop = this.GetDisabledTopColor();
					fillBottom = this.GetDisabledBottomColor();
				}
			}
			if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
			{
				fillTop = ColorExtensions.ToGrayscale(fillTop);
				fillBottom = ColorExtensions.ToGrayscale(fillBottom);
			}
			// The brush spans rect and runs from top to bottom, so both the fill and the outline
			// shade vertically across the knob.
			Brush fillBrush = new LinearGradientBrush(rect, fillTop, fillBottom, 90f);
			try
			{
				gdi.FillPath(fillBrush, knobPath);
			}
			finally
			{
				fillBrush.Dispose();
			}
			// The outline follows the same priority: RightGradientEnd and ArrowBackColor at rest,
			// GlyphColor and GlyphHoverColor when pressed, and PressedTopColor and
			// PressedBottomColor when hovered.
			Color outlineTop = this.GetRightGradientEnd();
			Color outlineBottom = this.GetArrowBackColor();
			if (base.GetOwner().IsButtonPressed)
			{
				outlineTop = this.GetGlyphColor();
				outlineBottom = this.GetGlyphHoverColor();
			}
			else
			{
				if (base.GetOwner().IsButtonHovered)
				{
					outlineTop = this.GetPressedTopColor();
					outlineBottom = this.GetPressedBottomColor();
				}
			}
			if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
			{
				outlineTop = ColorExtensions.ToGrayscale(outlineTop);
				outlineBottom = ColorExtensions.ToGrayscale(outlineBottom);
			}
			Brush outlineBrush = new LinearGradientBrush(rect, outlineTop, outlineBottom, 90f);
			try
			{
				// A Pen built from a brush is 1 px wide and strokes with that brush's gradient; it
				// is disposed before the brush it was made from.
				Pen outlinePen = new Pen(outlineBrush);
				try
				{
					gdi.DrawPath(outlinePen, knobPath);
				}
				finally
				{
					outlinePen.Dispose();
				}
			}
			finally
			{
				outlineBrush.Dispose();
			}
		}
		// Resetting the clip here leaves the arrow glyphs unclipped.
		gdi.ResetClip();
		// Glyph colour is ArrowHoverColor at rest, FocusColor when pressed and ShadowColor when
		// hovered, then greyed if the owner is disabled and GrayWhenDisabled is set.
		Color glyphColor = this.GetArrowHoverColor();
		if (base.GetOwner().IsButtonPressed)
		{
			glyphColor = this.GetFocusColor();
		}
		else
		{
			if (base.GetOwner().IsButtonHovered)
			{
				glyphColor = this.GetShadowColor();
			}
		}
		if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
		{
			glyphColor = ColorExtensions.ToGrayscale(glyphColor);
		}
		// The glyph box is a fixed 22 by 9, centred in rect with truncated offsets: a rect 42 wide
		// and 30 high gives (int)(20 / 2.0) = 10 across and (int)(21 / 2.0) = 10 down. If rect is
		// narrower than 22, the offset is negative and the glyphs extend past it.
		Rectangle glyphBox = default(Rectangle);
		glyphBox.Height = 9;
		glyphBox.Width = 22;
		glyphBox.X = rect.X + (int)((rect.Width - glyphBox.Width) / 2.0);
		glyphBox.Y = rect.Y + (int)((rect.Height - glyphBox.Height) / 2.0);
		Brush glyphBrush = new SolidBrush(glyphColor);
		try
		{
			// Each arrow path is disposed right after it is filled; both arrows share the one
			// brush.
			GraphicsPath leftArrow = this.CreateLeftArrowPath(glyphBox);
			try
			{
				gdi.FillPath(glyphBrush, leftArrow);
			}
			finally
			{
				if (leftArrow != null)
				{
					leftArrow.Dispose();
				}
			}
			GraphicsPath rightArrow = this.CreateRightArrowPath(glyphBox);
			try
			{
				gdi.FillPath(glyphBrush, rightArrow);
			}
			finally
			{
				if (rightArrow != null)
				{
					rightArrow.Dispose();
				}
			}
		}
		finally
		{
			glyphBrush.Dispose();
		}
	}

	/// <summary>
	/// Builds a closed rounded rectangle from four quarter arcs, clockwise from the top-left corner
	/// (start angles 180, 270, 0, 90); GraphicsPath joins consecutive arcs with straight lines and
	/// CloseFigure adds the last edge. The diameter 2 × radius is capped by the owner's Height and
	/// then its Width, not by r: radius 6 on an owner 10 px high gives diameter 10. The caller owns
	/// and disposes the returned path.
	/// </summary>
	public GraphicsPath CreateRoundedPath(Rectangle r, int radius)
	{
		GraphicsPath path = new GraphicsPath();
		int diameter = 2 * radius;
		if (diameter > base.GetOwner().Height)
		{
			diameter = base.GetOwner().Height;
		}
		if (diameter > base.GetOwner().Width)
		{
			diameter = base.GetOwner().Width;
		}
		path.AddArc(r.X, r.Y, diameter, diameter, 180f, 90f);
		path.AddArc(r.X + r.Width - diameter, r.Y, diameter, diameter, 270f, 90f);
		path.AddArc(r.X + r.Width - diameter, r.Y + r.Height - diameter, diameter, diameter, 0f, 90f);
		path.AddArc(r.X, r.Y + r.Height - diameter, diameter, diameter, 90f, 90f);
		path.CloseFigure();
		return path;
	}

	/// <summary>
	/// The base is a vertical edge 8 px right of r.X spanning r's full height, and the tip sits at
	/// r.X, at r.Y + r.Height / 2 by integer division (4 for the 9 px box). The fixed offsets fit
	/// the 22 px box that PaintThumb passes, and the caller disposes the path.
	/// </summary>
	public GraphicsPath CreateLeftArrowPath(Rectangle r)
	{
		GraphicsPath path = new GraphicsPath();
		Point baseTop = new Point(r.X + 8, r.Y);
		Point baseBottom = new Point(r.X + 8, r.Y + r.Height);
		Point tip = new Point(r.X, r.Y + r.Height / 2);
		path.AddLine(baseTop, baseBottom);
		path.AddLine(baseBottom, tip);
		path.AddLine(tip, baseTop);
		return path;
	}

	/// <summary>
	/// Mirror of the left arrow: the base is at r.X + 14 and the tip at r's right edge, so in the
	/// 22 px box it is also 8 px wide and leaves a 6 px gap between the two bases.
	/// </summary>
	public GraphicsPath CreateRightArrowPath(Rectangle r)
	{
		GraphicsPath path = new GraphicsPath();
		Point baseTop = new Point(r.X + 14, r.Y);
		Point baseBottom = new Point(r.X + 14, r.Y + r.Height);
		Point tip = new Point(r.X + r.Width, r.Y + r.Height / 2);
		path.AddLine(baseTop, baseBottom);
		path.AddLine(baseBottom, tip);
		path.AddLine(tip, baseTop);
		return path;
	}

	/// <summary>
	/// The thumb width is 1.41 times the owner's height, truncated: 24 px gives 33.84, so 33. The
	/// section passes take half of this value with integer division.
	/// </summary>
	public override int GetScrollPosition()
	{
		return (int)(1.41f * base.GetOwner().Height);
	}

	/// <summary>
	/// The parameterless form sizes the thumb with GetScrollPosition.
	/// </summary>
	public override Rectangle GetThumbBounds()
	{
		return this.GetThumbBounds(this.GetScrollPosition());
	}

	/// <summary>
	/// Returns a rectangle at x = ButtonValue on the owner, spanning the owner's full height, with the
	/// given width.
	/// </summary>
	public override Rectangle GetThumbBounds(int bodyWidth)
	{
		return new Rectangle(base.GetOwner().ButtonValue, 0, bodyWidth, base.GetOwner().Height);
	}

	/// <summary>
	/// Colour fields are written by the constructor and setters and read only through their
	/// getters; DebuggerBrowsable hides each from the debugger's variable views.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color borderColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color innerBorderColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color topFillColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color bottomFillColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color leftGradientStart;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color leftGradientEnd;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color rightGradientStart;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color rightGradientEnd;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color arrowBackColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color arrowForeColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color arrowBorderColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color arrowHoverColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color pressedTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color pressedBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color disabledTopColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color disabledBottomColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color shadowColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color glyphColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color glyphHoverColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color glyphPressedColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color glyphDisabledColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color focusColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color separatorColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color textShadowColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int cornerRadius;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int arrowWidth;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int arrowPadding;

	/// <summary>
	/// Set by PaintTrack, read by the section and thumb passes, released by Dispose; it stays null
	/// until the first PaintTrack call, and until then those passes clip to their plain rectangles.
	/// </summary>
	private GraphicsPath clipPath = null;
}
