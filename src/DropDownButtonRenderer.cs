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
	/// Sets the default palette and geometry. Every colour below can be replaced through its setter
	/// before painting.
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
		// Fully transparent by default, so the separator strips fade from nothing into the
		// separator colour.
		this.SetTextShadowColor(Color.FromArgb(0, 0, 0, 0));
		// The corner radius sets how far the separator strips reach into each section. It does not
		// set the rounding of the body, which uses the arrow width.
		this.SetCornerRadius(7);
		this.SetArrowWidth(6);
		this.SetArrowPadding(6);
	}

	/// <summary>
	/// Only the cached clip path holds an unmanaged resource. Brushes and temporary paths are
	/// disposed where they are created.
	/// </summary>
	public void Dispose()
	{
		if (this.clipPath != null)
		{
			this.clipPath.Dispose();
		}
	}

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

	public int GetCornerRadius()
	{
		return this.cornerRadius;
	}

	public void SetCornerRadius(int value)
	{
		this.cornerRadius = value;
	}

	public int GetArrowWidth()
	{
		return this.arrowWidth;
	}

	public void SetArrowWidth(int value)
	{
		this.arrowWidth = value;
	}

	public int GetArrowPadding()
	{
		return this.arrowPadding;
	}

	public void SetArrowPadding(int value)
	{
		this.arrowPadding = value;
	}

	/// <summary>
	/// Must run before the section and thumb passes, because it builds the clip path they use.
	/// Until then they clip to plain rectangles, and the fill can spill past the rounded corners.
	/// </summary>
	public override void PaintTrack(Graphics gdi, Rectangle rect)
	{
		gdi.SmoothingMode = SmoothingMode.HighQuality;
		gdi.PixelOffsetMode = PixelOffsetMode.HighQuality;
		gdi.InterpolationMode = InterpolationMode.HighQualityBilinear;
		// Rounds the body with GetArrowWidth as the radius. With the default of 6 that gives a
		// 12-pixel corner diameter.
		using (GraphicsPath graphicsPath = this.CreateRoundedPath(rect, this.GetArrowWidth()))
		{
			gdi.SetClip(graphicsPath);
			Color color = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetBorderColor() : ColorExtensions.ToGrayscale(this.GetBorderColor());
			Brush brush = new SolidBrush(color);
			try
			{
				gdi.FillPath(brush, graphicsPath);
			}
			finally
			{
				((IDisposable)brush).Dispose();
			}
			gdi.ResetClip();
		}
		{
			// Insets the body by 1 pixel so a 1-pixel ring of the border colour is left showing
			// around the gradient.
			Rectangle rect2 = new Rectangle(rect.X + 1, rect.Y + 1, rect.Width - 2, rect.Height - 2);
			GraphicsPath graphicsPath2 = this.CreateRoundedPath(rect2, this.GetArrowWidth());
			try
			{
				gdi.SetClip(graphicsPath2);
				Color color2 = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetInnerBorderColor() : ColorExtensions.ToGrayscale(this.GetInnerBorderColor());
				Color color3 = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetTopFillColor() : ColorExtensions.ToGrayscale(this.GetTopFillColor());
				// The gradient spans the full rectangle rather than the inset one, so its colours
				// line up with the outer edge.
				Brush brush2 = new LinearGradientBrush(rect, color2, color3, 90f);
				try
				{
					gdi.FillPath(brush2, graphicsPath2);
				}
				finally
				{
					((IDisposable)brush2).Dispose();
				}
				gdi.ResetClip();
			}
			finally
			{
				if (graphicsPath2 != null)
				{
					((IDisposable)graphicsPath2).Dispose();
				}
			}
			// Insets by 2 pixels so the later fills stay inside both the border and the inner
			// ring. The path is kept in a field so the other passes can clip to it.
			Rectangle rect3 = new Rectangle(rect.X + 2, rect.Y + 2, rect.Width - 4, rect.Height - 4);
			this.clipPath?.Dispose();
			this.clipPath = this.CreateRoundedPath(rect3, this.GetArrowWidth());
		}
	}

	/// <summary>
	/// Fills the left half, fades a separator strip in at its right edge, then draws the left image
	/// or caption. textLeft is the width of the caption area, measured back from the section's
	/// right edge.
	/// </summary>
	public override void PaintLeftSection(Graphics gdi, Rectangle rect, int textLeft)
	{
		gdi.SmoothingMode = SmoothingMode.HighQuality;
		gdi.PixelOffsetMode = PixelOffsetMode.HighQuality;
		gdi.InterpolationMode = InterpolationMode.HighQualityBilinear;
		int num = this.GetScrollPosition();
		// Widens the fill by half the thumb width so it runs under the knob and leaves no gap. For
		// a 24-pixel-high owner the thumb is 33 pixels wide, so 16 pixels are added.
		int num2 = rect.Width + num / 2;
		Rectangle rect2 = new Rectangle(rect.X, rect.Y, num2, rect.Height);
		Color color = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetBottomFillColor() : ColorExtensions.ToGrayscale(this.GetBottomFillColor());
		Color color2 = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetLeftGradientStart() : ColorExtensions.ToGrayscale(this.GetLeftGradientStart());
		if (this.clipPath != null)
		{
			gdi.SetClip(this.clipPath);
			gdi.IntersectClip(rect2);
		}
		else
		{
			gdi.SetClip(rect2);
		}
		Brush brush = new LinearGradientBrush(rect2, color, color2, 90f);
		try
		{
			gdi.FillRectangle(brush, rect2);
		}
		finally
		{
			((IDisposable)brush).Dispose();
		}
		gdi.ResetClip();
		// The strip starts cornerRadius pixels before the section's right edge and is cornerRadius
		// + arrowWidth wide. With the defaults that is 13 pixels, 7 of them inside the section.
		Rectangle rect3 = new Rectangle(rect.X + rect.Width - this.GetCornerRadius(), rect.Y, this.GetCornerRadius() + this.GetArrowWidth(), rect.Height);
		if (this.clipPath != null)
		{
			gdi.SetClip(this.clipPath);
			gdi.IntersectClip(rect3);
		}
		else
		{
			gdi.SetClip(rect3);
		}
		// Angle 0 gives a horizontal gradient that darkens towards the knob.
		Brush brush2 = new LinearGradientBrush(rect3, this.GetTextShadowColor(), this.GetSeparatorColor(), 0f);
		try
		{
			gdi.FillRectangle(brush2, rect3);
		}
		finally
		{
			((IDisposable)brush2).Dispose();
		}
		gdi.ResetClip();
		// Only an image (OnSideImage) or a non-empty caption (OnText) gets the content pass. If both are set,
		// the image wins and the caption is not drawn.
		if (base.GetOwner().OnSideImage != null || !string.IsNullOrEmpty(base.GetOwner().OnText))
		{
			// Ends 1 pixel short of the section's right edge and keeps 1 pixel clear at the top
			// and bottom. Its X shifts left by however much textLeft exceeds the section width.
			RectangleF rect4 = new RectangleF((float)(rect.X + 1 - (textLeft - rect.Width)), 1f, (float)(textLeft - 1), (float)(base.GetOwner().Height - 2));
			if (this.clipPath != null)
			{
				gdi.SetClip(this.clipPath);
				gdi.IntersectClip(rect4);
			}
			else
			{
				gdi.SetClip(rect4);
			}
			if (base.GetOwner().OnSideImage != null)
			{
				Size size = base.GetOwner().OnSideImage.Size;
				int num3 = (int)rect4.X;
				if (base.GetOwner().OnSideScaleImageToFit)
				{
					// When OnSideScaleImageToFit is set, the image is scaled with FitSize to fit the content
					// box. Otherwise it is drawn at its native size and may be cut off by the clip.
					Size size2 = new Size((int)rect4.Width, (int)rect4.Height);
					Size size3 = GrayscaleHelper.FitSize(size, size2);
					// Center centres horizontally. Near places the content against the box's right
					// edge. Any other value leaves it at the box's left X.
					if (base.GetOwner().OnSideAlignment == Alignments.Alignment.Center)
					{
						num3 = (int)((float)rect4.X + ((float)rect4.Width - (float)size3.Width) / 2f);
					}
					else
					{
						if (base.GetOwner().OnSideAlignment == Alignments.Alignment.Near)
						{
							num3 = (int)((float)rect4.X + (float)rect4.Width - (float)size3.Width);
						}
					}
					// Always centred vertically within the content box.
					Rectangle rectangle = new Rectangle(num3, (int)((float)rect4.Y + ((float)rect4.Height - (float)size3.Height) / 2f), size3.Width, size3.Height);
					if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
					{
						// The grey version is drawn through image attributes; the source bitmap is
						// never changed.
						gdi.DrawImage(base.GetOwner().OnSideImage, rectangle, 0, 0, base.GetOwner().OnSideImage.Width, base.GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						gdi.DrawImage(base.GetOwner().OnSideImage, rectangle);
					}
				}
				else
				{
					if (base.GetOwner().OnSideAlignment == Alignments.Alignment.Center)
					{
						num3 = (int)((float)rect4.X + ((float)rect4.Width - (float)size.Width) / 2f);
					}
					else
					{
						if (base.GetOwner().OnSideAlignment == Alignments.Alignment.Near)
						{
							num3 = (int)((float)rect4.X + (float)rect4.Width - (float)size.Width);
						}
					}
					Rectangle rectangle2 = new Rectangle(num3, (int)((float)rect4.Y + ((float)rect4.Height - (float)size.Height) / 2f), size.Width, size.Height);
					if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
					{
						gdi.DrawImage(base.GetOwner().OnSideImage, rectangle2, 0, 0, base.GetOwner().OnSideImage.Width, base.GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						gdi.DrawImageUnscaled(base.GetOwner().OnSideImage, rectangle2);
					}
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(base.GetOwner().OnText))
				{
					// Measured first so the caption can be aligned and centred vertically like an
					// image.
					SizeF sizeF = gdi.MeasureString(base.GetOwner().OnText, base.GetOwner().OnFont);
					float x = rect4.X;
					if (base.GetOwner().OnSideAlignment == Alignments.Alignment.Center)
					{
						x = (float)rect4.X + ((float)rect4.Width - (float)sizeF.Width) / 2f;
					}
					else
					{
						if (base.GetOwner().OnSideAlignment == Alignments.Alignment.Near)
						{
							x = (float)rect4.X + (float)rect4.Width - (float)sizeF.Width;
						}
					}
					RectangleF layoutRectangle = new RectangleF(x, (float)rect4.Y + ((float)rect4.Height - (float)sizeF.Height) / 2f, sizeF.Width, sizeF.Height);
					Color color3 = base.GetOwner().OnForeColor;
					if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
					{
						color3 = ColorExtensions.ToGrayscale(color3);
					}
					Brush brush3 = new SolidBrush(color3);
					try
					{
						gdi.DrawString(base.GetOwner().OnText, base.GetOwner().OnFont, brush3, layoutRectangle);
					}
					finally
					{
						((IDisposable)brush3).Dispose();
					}
				}
			}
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
		int num = this.GetScrollPosition();
		int num2 = rect.Width + num / 2;
		// Shifted left by half the thumb width and widened by the same amount, so the fill reaches
		// under the knob from this side.
		Rectangle rect2 = new Rectangle(rect.X - num / 2, rect.Y, num2, rect.Height);
		// The top of this gradient uses the left-gradient end colour, so both halves meet in
		// matching tones.
		Color color = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetLeftGradientEnd() : ColorExtensions.ToGrayscale(this.GetLeftGradientEnd());
		Color color2 = (base.GetOwner().Enabled || !base.GetOwner().GrayWhenDisabled) ? this.GetRightGradientStart() : ColorExtensions.ToGrayscale(this.GetRightGradientStart());
		if (this.clipPath != null)
		{
			gdi.SetClip(this.clipPath);
			gdi.IntersectClip(rect2);
		}
		else
		{
			gdi.SetClip(rect2);
		}
		Brush brush = new LinearGradientBrush(rect2, color, color2, 90f);
		try
		{
			gdi.FillRectangle(brush, rect2);
		}
		finally
		{
			((IDisposable)brush).Dispose();
		}
		gdi.ResetClip();
		// Starts arrowWidth pixels left of the section and reaches cornerRadius pixels into it.
		Rectangle rect3 = new Rectangle(rect.X - this.GetArrowWidth(), rect.Y, this.GetCornerRadius() + this.GetArrowWidth(), rect.Height);
		if (this.clipPath != null)
		{
			gdi.SetClip(this.clipPath);
			gdi.IntersectClip(rect3);
		}
		else
		{
			gdi.SetClip(rect3);
		}
		// The colours are reversed from the left strip, so the dark side again faces the knob.
		Brush brush2 = new LinearGradientBrush(rect3, this.GetSeparatorColor(), this.GetTextShadowColor(), 0f);
		try
		{
			gdi.FillRectangle(brush2, rect3);
		}
		finally
		{
			((IDisposable)brush2).Dispose();
		}
		gdi.ResetClip();
		if (base.GetOwner().OffSideImage != null || !string.IsNullOrEmpty(base.GetOwner().OffText))
		{
			// Starts at the section's left edge and is textRight - 1 wide, with a 1-pixel margin
			// at the top and bottom.
			RectangleF rect4 = new RectangleF((float)rect.X, 1f, (float)(textRight - 1), (float)(base.GetOwner().Height - 2));
			if (this.clipPath != null)
			{
				gdi.SetClip(this.clipPath);
				gdi.IntersectClip(rect4);
			}
			else
			{
				gdi.SetClip(rect4);
			}
			if (base.GetOwner().OffSideImage != null)
			{
				Size size = base.GetOwner().OffSideImage.Size;
				int num3 = (int)rect4.X;
				if (base.GetOwner().OffSideScaleImageToFit)
				{
					Size size2 = new Size((int)rect4.Width, (int)rect4.Height);
					Size size3 = GrayscaleHelper.FitSize(size, size2);
					if (base.GetOwner().OffSideAlignment == Alignments.Alignment.Center)
					{
						num3 = (int)((float)rect4.X + ((float)rect4.Width - (float)size3.Width) / 2f);
					}
					else
					{
						if (base.GetOwner().OffSideAlignment == Alignments.Alignment.Far)
						{
							num3 = (int)((float)rect4.X + (float)rect4.Width - (float)size3.Width);
						}
					}
					Rectangle rectangle = new Rectangle(num3, (int)((float)rect4.Y + ((float)rect4.Height - (float)size3.Height) / 2f), size3.Width, size3.Height);
					if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
					{
						gdi.DrawImage(base.GetOwner().OffSideImage, rectangle, 0, 0, base.GetOwner().OffSideImage.Width, base.GetOwner().OffSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						gdi.DrawImage(base.GetOwner().OffSideImage, rectangle);
					}
				}
				else
				{
					if (base.GetOwner().OffSideAlignment == Alignments.Alignment.Center)
					{
						num3 = (int)((float)rect4.X + ((float)rect4.Width - (float)size.Width) / 2f);
					}
					else
					{
						if (base.GetOwner().OffSideAlignment == Alignments.Alignment.Far)
						{
							num3 = (int)((float)rect4.X + (float)rect4.Width - (float)size.Width);
						}
					}
					Rectangle rectangle2 = new Rectangle(num3, (int)((float)rect4.Y + ((float)rect4.Height - (float)size.Height) / 2f), size.Width, size.Height);
					if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
					{
						gdi.DrawImage(base.GetOwner().OffSideImage, rectangle2, 0, 0, base.GetOwner().OffSideImage.Width, base.GetOwner().OffSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						gdi.DrawImageUnscaled(base.GetOwner().OffSideImage, rectangle2);
					}
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(base.GetOwner().OffText))
				{
					SizeF sizeF = gdi.MeasureString(base.GetOwner().OffText, base.GetOwner().OffFont);
					float x = rect4.X;
					if (base.GetOwner().OffSideAlignment == Alignments.Alignment.Center)
					{
						x = (float)rect4.X + ((float)rect4.Width - (float)sizeF.Width) / 2f;
					}
					else
					{
						if (base.GetOwner().OffSideAlignment == Alignments.Alignment.Far)
						{
							x = (float)rect4.X + (float)rect4.Width - (float)sizeF.Width;
						}
					}
					RectangleF layoutRectangle = new RectangleF(x, (float)rect4.Y + ((float)rect4.Height - (float)sizeF.Height) / 2f, sizeF.Width, sizeF.Height);
					Color color3 = base.GetOwner().OffForeColor;
					if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
					{
						color3 = ColorExtensions.ToGrayscale(color3);
					}
					Brush brush3 = new SolidBrush(color3);
					try
					{
						gdi.DrawString(base.GetOwner().OffText, base.GetOwner().OffFont, brush3, layoutRectangle);
					}
					finally
					{
						((IDisposable)brush3).Dispose();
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
		if (this.clipPath != null)
		{
			gdi.SetClip(this.clipPath);
			gdi.IntersectClip(rect);
		}
		else
		{
			gdi.SetClip(rect);
		}
		// The knob's corners use arrowPadding as the radius, independent of the body rounding.
		using (GraphicsPath graphicsPath = this.CreateRoundedPath(rect, this.GetArrowPadding()))
		{
			Color color = this.GetArrowForeColor();
			Color color2 = this.GetArrowBorderColor();
			if (base.GetOwner().IsButtonPressed)
			{
				color = this.GetGlyphPressedColor();
				color2 = this.GetGlyphDisabledColor();
			}
			else
			{
				if (base.GetOwner().IsButtonHovered)
				{
					color = this.GetDisabledTopColor();
					color2 = this.GetDisabledBottomColor();
				}
			}
			if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
			{
				color = ColorExtensions.ToGrayscale(color);
				color2 = ColorExtensions.ToGrayscale(color2);
			}
			Brush brush = new LinearGradientBrush(rect, color, color2, 90f);
			try
			{
				gdi.FillPath(brush, graphicsPath);
			}
			finally
			{
				((IDisposable)brush).Dispose();
			}
			Color color3 = this.GetRightGradientEnd();
			Color color4 = this.GetArrowBackColor();
			if (base.GetOwner().IsButtonPressed)
			{
				color3 = this.GetGlyphColor();
				color4 = this.GetGlyphHoverColor();
			}
			else
			{
				if (base.GetOwner().IsButtonHovered)
				{
					color3 = this.GetPressedTopColor();
					color4 = this.GetPressedBottomColor();
				}
			}
			if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
			{
				color3 = ColorExtensions.ToGrayscale(color3);
				color4 = ColorExtensions.ToGrayscale(color4);
			}
			Brush brush2 = new LinearGradientBrush(rect, color3, color4, 90f);
			try
			{
				Pen pen = new Pen(brush2);
				try
				{
					gdi.DrawPath(pen, graphicsPath);
				}
				finally
				{
					((IDisposable)pen).Dispose();
				}
			}
			finally
			{
				((IDisposable)brush2).Dispose();
			}
		}
		// The clip is reset here so the arrow glyphs are drawn without the rounded clip.
		gdi.ResetClip();
		Color color5 = this.GetArrowHoverColor();
		if (base.GetOwner().IsButtonPressed)
		{
			color5 = this.GetFocusColor();
		}
		else
		{
			if (base.GetOwner().IsButtonHovered)
			{
				color5 = this.GetShadowColor();
			}
		}
		if (!base.GetOwner().Enabled && base.GetOwner().GrayWhenDisabled)
		{
			color5 = ColorExtensions.ToGrayscale(color5);
		}
		// A fixed 22 by 9 box centred in the knob, truncated to whole pixels. For a 33-pixel-wide
		// knob, X is offset by 5.
		Rectangle rect2 = default(Rectangle);
		rect2.Height = 9;
		rect2.Width = 22;
		rect2.X = rect.X + (int)(((double)rect.Width - (double)rect2.Width) / 2.0);
		rect2.Y = rect.Y + (int)(((double)rect.Height - (double)rect2.Height) / 2.0);
		Brush brush3 = new SolidBrush(color5);
		try
		{
			// Both triangles share one brush. The left one covers x 0 to 8 of the box and the
			// right one covers 14 to 22, leaving a 6-pixel gap.
			GraphicsPath graphicsPath2 = this.CreateLeftArrowPath(rect2);
			try
			{
				gdi.FillPath(brush3, graphicsPath2);
			}
			finally
			{
				if (graphicsPath2 != null)
				{
					((IDisposable)graphicsPath2).Dispose();
				}
			}
			GraphicsPath graphicsPath3 = this.CreateRightArrowPath(rect2);
			try
			{
				gdi.FillPath(brush3, graphicsPath3);
			}
			finally
			{
				if (graphicsPath3 != null)
				{
					((IDisposable)graphicsPath3).Dispose();
				}
			}
		}
		finally
		{
			((IDisposable)brush3).Dispose();
		}
	}

	/// <summary>
	/// Builds a closed rounded rectangle from four quarter arcs. The corner diameter is 2 × radius,
	/// capped at the owner's height and then its width. The cap uses the owner's size, not r's
	/// size.
	/// </summary>
	public GraphicsPath CreateRoundedPath(Rectangle r, int radius)
	{
		GraphicsPath graphicsPath = new GraphicsPath();
		int num = 2 * radius;
		if (num > base.GetOwner().Height)
		{
			num = base.GetOwner().Height;
		}
		if (num > base.GetOwner().Width)
		{
			num = base.GetOwner().Width;
		}
		graphicsPath.AddArc(r.X, r.Y, num, num, 180f, 90f);
		graphicsPath.AddArc(r.X + r.Width - num, r.Y, num, num, 270f, 90f);
		graphicsPath.AddArc(r.X + r.Width - num, r.Y + r.Height - num, num, num, 0f, 90f);
		graphicsPath.AddArc(r.X, r.Y + r.Height - num, num, num, 90f, 90f);
		graphicsPath.CloseFigure();
		return graphicsPath;
	}

	/// <summary>
	/// A triangle pointing left: an 8-pixel-wide base at x + 8 and its tip at mid-height on the
	/// left edge. It assumes r is at least 8 pixels wide.
	/// </summary>
	public GraphicsPath CreateLeftArrowPath(Rectangle r)
	{
		GraphicsPath graphicsPath = new GraphicsPath();
		Point point = new Point(r.X + 8, r.Y);
		Point point2 = new Point(r.X + 8, r.Y + r.Height);
		Point point3 = new Point(r.X, r.Y + r.Height / 2);
		graphicsPath.AddLine(point, point2);
		graphicsPath.AddLine(point2, point3);
		graphicsPath.AddLine(point3, point);
		return graphicsPath;
	}

	/// <summary>
	/// A triangle pointing right: a base at x + 14 and its tip at mid-height on the right edge.
	/// With a 22-pixel box it is 8 pixels wide.
	/// </summary>
	public GraphicsPath CreateRightArrowPath(Rectangle r)
	{
		GraphicsPath graphicsPath = new GraphicsPath();
		Point point = new Point(r.X + 14, r.Y);
		Point point2 = new Point(r.X + 14, r.Y + r.Height);
		Point point3 = new Point(r.X + r.Width, r.Y + r.Height / 2);
		graphicsPath.AddLine(point, point2);
		graphicsPath.AddLine(point2, point3);
		graphicsPath.AddLine(point3, point);
		return graphicsPath;
	}

	/// <summary>
	/// The thumb width is 1.41 × the owner's height, truncated. For example, a height of 24 gives
	/// 33.84, which becomes 33.
	/// </summary>
	public override int GetScrollPosition()
	{
		float num = 1.41f * (float)base.GetOwner().Height;
		return (int)num;
	}

	/// <summary>
	/// Uses the default thumb width from GetScrollPosition.
	/// </summary>
	public override Rectangle GetThumbBounds()
	{
		int num = this.GetScrollPosition();
		return this.GetThumbBounds(num);
	}

	/// <summary>
	/// Returns a rectangle at x = ButtonValue on the owner, spanning the owner's full height, with the
	/// given width.
	/// </summary>
	public override Rectangle GetThumbBounds(int bodyWidth)
	{
		return new Rectangle(base.GetOwner().ButtonValue, 0, bodyWidth, base.GetOwner().Height);
	}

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
	/// Null until the first PaintTrack, and rebuilt on each call to it.
	/// </summary>
	private GraphicsPath clipPath = null;
}
