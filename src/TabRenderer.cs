/*
 * Paints a two-sided switch with a sliding button onto a Graphics. PaintTrack fills a rounded
 * outer frame and an inner gradient, then caches clipPath, a rounded area inset by two more
 * pixels. PaintLeftSection and PaintRightSection intersect that path with their own rectangles to
 * fill each side, add an edge shadow and place an optional image or text. PaintThumb draws the
 * button with fills and borders that depend on its pressed or hovered state, plus an optional
 * image. GetScrollPosition derives the button width from the owner's height, and GetThumbBounds
 * places the button at the owner's ButtonValue.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms.Layout;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
#pragma warning disable 1591

internal sealed class TabRenderer : ControlPainter, IDisposable
{
	/// <summary>
	/// The paint methods read these colors through their getters. Most are converted with
	/// ColorExtensions.ToGrayscale when the owner is disabled and GrayWhenDisabled is set. The
	/// shadow and clear colors are always used as they are.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color outerBorderColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color topGradientStart;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color topGradientEnd;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color pressedBorderColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color pressedGlowColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color disabledBorderColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color disabledFillColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color hoverBorderColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color hoverFillStart;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color hoverFillEnd;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color bottomGradientStart;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color bottomGradientEnd;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color separatorColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color lowerShadowStart;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color lowerShadowEnd;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color innerBorderColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color innerHighlightColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color contentInnerColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color textColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color shadowColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color clearColor;

	/// <summary>
	/// Width in pixels of the edge-shadow strip in both section painters. It is added to
	/// cornerRadius to give the strip's width, so the defaults give 7 + 6 = 13.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int segmentWidth;

	/// <summary>
	/// Radius passed to every CreateRoundedPath call. That method doubles it and caps the diameter
	/// at the owner's height and width.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int cornerRadius;

	/// <summary>
	/// Rounded path inset two pixels from the last bounds given to PaintTrack, which rebuilds it on
	/// every call; Dispose releases it. While it is null, the section painters fall back to
	/// clipping to plain rectangles.
	/// </summary>
	private GraphicsPath clipPath = null;

	/// <summary>
	/// Every default is opaque except two: the shadow color is black at alpha 50 and the clear
	/// color is fully transparent. These two form opposite ends of the edge-shadow gradients.
	/// </summary>
	public TabRenderer()
	{
		SetOuterBorderColor(Color.FromArgb(255, 106, 106, 106));
		SetTopGradientStart(Color.FromArgb(255, 141, 151, 158));
		SetTopGradientEnd(Color.FromArgb(255, 138, 139, 140));
		SetPressedBorderColor(Color.FromArgb(255, 61, 99, 119));
		SetPressedGlowColor(Color.FromArgb(255, 108, 148, 179));
		SetDisabledBorderColor(Color.FromArgb(255, 72, 72, 72));
		SetDisabledFillColor(Color.FromArgb(255, 85, 85, 85));
		SetHoverBorderColor(Color.FromArgb(255, 165, 167, 169));
		SetHoverFillStart(Color.FromArgb(255, 106, 106, 106));
		SetHoverFillEnd(Color.FromArgb(255, 235, 235, 235));
		SetBottomGradientStart(Color.FromArgb(255, 178, 180, 182));
		SetBottomGradientEnd(Color.FromArgb(255, 166, 168, 169));
		SetSeparatorColor(Color.FromArgb(255, 169, 171, 173));
		SetLowerShadowStart(Color.FromArgb(255, 223, 224, 224));
		SetLowerShadowEnd(Color.FromArgb(255, 169, 171, 173));
		SetInnerBorderColor(Color.FromArgb(255, 159, 159, 162));
		SetInnerHighlightColor(Color.FromArgb(255, 106, 106, 106));
		SetContentInnerColor(Color.FromArgb(255, 176, 177, 177));
		SetTextColor(Color.FromArgb(255, 133, 135, 136));
		SetShadowColor(Color.FromArgb(50, 0, 0, 0));
		SetClearColor(Color.FromArgb(0, 0, 0, 0));
		SetSegmentWidth(7);
		SetCornerRadius(6);
	}

	/// <summary>
	/// Releases only the cached clipPath. Brushes, pens and per-call paths are disposed inside the
	/// paint methods that create them.
	/// </summary>
	public void Dispose()
	{
		if (clipPath != null)
		{
			clipPath.Dispose();
		}
	}

	/// <summary>
	/// The accessors below store and return values with no validation. A new value is seen at the
	/// next paint call, because every paint method reads through these getters.
	/// </summary>
	public Color GetOuterBorderColor()
	{
		return outerBorderColor;
	}

	public void SetOuterBorderColor(Color value)
	{
		outerBorderColor = value;
	}

	public Color GetTopGradientStart()
	{
		return topGradientStart;
	}

	public void SetTopGradientStart(Color value)
	{
		topGradientStart = value;
	}

	public Color GetTopGradientEnd()
	{
		return topGradientEnd;
	}

	public void SetTopGradientEnd(Color value)
	{
		topGradientEnd = value;
	}

	public Color GetPressedBorderColor()
	{
		return pressedBorderColor;
	}

	public void SetPressedBorderColor(Color value)
	{
		pressedBorderColor = value;
	}

	public Color GetPressedGlowColor()
	{
		return pressedGlowColor;
	}

	public void SetPressedGlowColor(Color value)
	{
		pressedGlowColor = value;
	}

	public Color GetDisabledBorderColor()
	{
		return disabledBorderColor;
	}

	public void SetDisabledBorderColor(Color value)
	{
		disabledBorderColor = value;
	}

	public Color GetDisabledFillColor()
	{
		return disabledFillColor;
	}

	public void SetDisabledFillColor(Color value)
	{
		disabledFillColor = value;
	}

	public Color GetHoverBorderColor()
	{
		return hoverBorderColor;
	}

	public void SetHoverBorderColor(Color value)
	{
		hoverBorderColor = value;
	}

	public Color GetHoverFillStart()
	{
		return hoverFillStart;
	}

	public void SetHoverFillStart(Color value)
	{
		hoverFillStart = value;
	}

	public Color GetHoverFillEnd()
	{
		return hoverFillEnd;
	}

	public void SetHoverFillEnd(Color value)
	{
		hoverFillEnd = value;
	}

	public Color GetBottomGradientStart()
	{
		return bottomGradientStart;
	}

	public void SetBottomGradientStart(Color value)
	{
		bottomGradientStart = value;
	}

	public Color GetBottomGradientEnd()
	{
		return bottomGradientEnd;
	}

	public void SetBottomGradientEnd(Color value)
	{
		bottomGradientEnd = value;
	}

	public Color GetSeparatorColor()
	{
		return separatorColor;
	}

	public void SetSeparatorColor(Color value)
	{
		separatorColor = value;
	}

	public Color GetLowerShadowStart()
	{
		return lowerShadowStart;
	}

	public void SetLowerShadowStart(Color value)
	{
		lowerShadowStart = value;
	}

	public Color GetLowerShadowEnd()
	{
		return lowerShadowEnd;
	}

	public void SetLowerShadowEnd(Color value)
	{
		lowerShadowEnd = value;
	}

	public Color GetInnerBorderColor()
	{
		return innerBorderColor;
	}

	public void SetInnerBorderColor(Color value)
	{
		innerBorderColor = value;
	}

	public Color GetInnerHighlightColor()
	{
		return innerHighlightColor;
	}

	public void SetInnerHighlightColor(Color value)
	{
		innerHighlightColor = value;
	}

	public Color GetContentInnerColor()
	{
		return contentInnerColor;
	}

	public void SetContentInnerColor(Color value)
	{
		contentInnerColor = value;
	}

	public Color GetTextColor()
	{
		return textColor;
	}

	public void SetTextColor(Color value)
	{
		textColor = value;
	}

	public Color GetShadowColor()
	{
		return shadowColor;
	}

	public void SetShadowColor(Color value)
	{
		shadowColor = value;
	}

	public Color GetClearColor()
	{
		return clearColor;
	}

	public void SetClearColor(Color value)
	{
		clearColor = value;
	}

	public int GetSegmentWidth()
	{
		return segmentWidth;
	}

	public void SetSegmentWidth(int value)
	{
		segmentWidth = value;
	}

	public int GetCornerRadius()
	{
		return cornerRadius;
	}

	public void SetCornerRadius(int value)
	{
		cornerRadius = value;
	}

	/// <summary>
	/// Draws two nested rounded layers, then caches a third path. The outer frame is a solid fill
	/// over bounds, a vertical gradient fills bounds inset by 1, and clipPath is built for bounds
	/// inset by 2. For example, bounds 0,0,60,24 gives an inner rect of 1,1,58,22 and a clip rect
	/// of 2,2,56,20.
	/// </summary>
	public override void PaintTrack(Graphics graphics, Rectangle bounds)
	{
		// These quality settings are left on the Graphics after the method returns, so later
		// drawing on it uses them too.
		graphics.SmoothingMode = SmoothingMode.HighQuality;
		graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
		graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
		GraphicsPath innerPath;
		Brush innerBrush;
		// The using block disposes the outer path once it is filled. The clip set from it is reset
		// before the inner layer, so the inner fill is not also limited by the outer path.
		using (System.Drawing.Drawing2D.GraphicsPath outerPath = CreateRoundedPath(bounds, GetCornerRadius()))
		{
			graphics.SetClip(outerPath);
			Brush outerBrush;
			// Grayscale applies only when the owner is disabled and GrayWhenDisabled is true; the
			// same test guards most colors in every paint method.
			Color outerColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? ColorExtensions.ToGrayscale(GetOuterBorderColor()) : GetOuterBorderColor();
			outerBrush = new SolidBrush(outerColor);
			try
			{
				graphics.FillPath(outerBrush, outerPath);
			}
			finally
			{
				outerBrush.Dispose();
			}
			graphics.ResetClip();
		}
		{
			{
				{
					Color topColor, bottomColor;
					Rectangle innerRect = new Rectangle(bounds.X + 1, bounds.Y + 1, bounds.Width - 2, bounds.Height - 2);
					innerPath = CreateRoundedPath(innerRect, GetCornerRadius());
					try
					{
						graphics.SetClip(innerPath);
						topColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? ColorExtensions.ToGrayscale(GetTopGradientStart()) : GetTopGradientStart();
						bottomColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? ColorExtensions.ToGrayscale(GetTopGradientEnd()) : GetTopGradientEnd();
						// The brush is sized to the full bounds rather than innerRect. The
						// one-pixel-inset fill therefore shows the middle of a gradient that runs
						// from the top to the bottom of bounds.
						innerBrush = new LinearGradientBrush(bounds, topColor, bottomColor, LinearGradientMode.Vertical);
						try
						{
							graphics.FillPath(innerBrush, innerPath);
						}
						finally
						{
							innerBrush.Dispose();
						}
						graphics.ResetClip();
					}
					finally
					{
						if (innerPath != null)
						{
							innerPath.Dispose();
						}
					}
					{
						Rectangle clipRect = new Rectangle(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, bounds.Height - 4);
						// The previous cached path is disposed before it is replaced, so repeated
						// paints do not pile up undisposed GraphicsPath objects.
						if (clipPath != null)
						{
							clipPath.Dispose();
						}
						clipPath = CreateRoundedPath(clipRect, GetCornerRadius());
					}
				}
			}
		}
	}

	/// <summary>
	/// Paints the left side in three clipped steps. First a vertical gradient from the pressed
	/// border color to the pressed glow color, then a shadow strip at its right edge, then
	/// OnSideImage or, failing that, OnText. Each step sets its own clip and resets it afterwards.
	/// </summary>
	public override void PaintLeftSection(Graphics graphics, Rectangle bounds, int totalWidth)
	{
		graphics.SmoothingMode = SmoothingMode.HighQuality;
		graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
		graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
		int imageX;
		Rectangle fillRect, shadowRect, imageRect;
		float textX;
		Color foreColor;
		Brush fillBrush, shadowBrush, textBrush;
		// Half the button width is added to the fill so it runs under the button's left half. For
		// example, owner height 24 gives 1.61 * 22 = 35.42, truncated to 35, so fillWidth is
		// bounds.Width + 17.
		int buttonWidth = GetScrollPosition();
		int fillWidth = bounds.Width + buttonWidth / 2;
		fillRect = new Rectangle(bounds.X, bounds.Y, fillWidth, bounds.Height);
		Color startColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? ColorExtensions.ToGrayscale(GetPressedBorderColor()) : GetPressedBorderColor();
		Color endColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? ColorExtensions.ToGrayscale(GetPressedGlowColor()) : GetPressedGlowColor();
		// With a cached clipPath, the fill is bounded by both the rounded area and fillRect.
		// Without one, only fillRect bounds it and the corners stay square.
		if (clipPath != null)
		{
			graphics.SetClip(clipPath);
			graphics.IntersectClip(fillRect);
		}
		else
		{
			graphics.SetClip(fillRect);
		}
		fillBrush = new LinearGradientBrush(fillRect, startColor, endColor, LinearGradientMode.Vertical);
		try
		{
			graphics.FillRectangle(fillBrush, fillRect);
		}
		finally
		{
			fillBrush.Dispose();
		}
		graphics.ResetClip();
		shadowRect = default(Rectangle);
		// The strip starts segmentWidth pixels inside the right edge of bounds and extends
		// cornerRadius pixels past it. With the defaults that is 7 pixels inside plus 6 outside,
		// 13 wide.
		shadowRect.X = bounds.X + bounds.Width - GetSegmentWidth();
		shadowRect.Y = bounds.Y;
		shadowRect.Width = GetSegmentWidth() + GetCornerRadius();
		shadowRect.Height = bounds.Height;
		if (clipPath != null)
		{
			graphics.SetClip(clipPath);
			graphics.IntersectClip(shadowRect);
		}
		else
		{
			graphics.SetClip(shadowRect);
		}
		// A horizontal gradient from the transparent clear color to the alpha-50 shadow color, so
		// the strip darkens toward its right end.
		shadowBrush = new LinearGradientBrush(shadowRect, GetClearColor(), GetShadowColor(), LinearGradientMode.Horizontal);
		try
		{
			graphics.FillRectangle(shadowBrush, shadowRect);
		}
		finally
		{
			shadowBrush.Dispose();
		}
		graphics.ResetClip();
		// Content is drawn only when an image or non-empty text exists. An image takes precedence,
		// so OnText is never drawn while OnSideImage is set.
		if (GetOwner().OnSideImage != null || !string.IsNullOrEmpty(GetOwner().OnText))
		{
			// The content rect is totalWidth - 1 wide and ends at the right edge of bounds. Its X
			// is shifted left by the amount bounds is narrower than totalWidth. For example,
			// bounds.X 0, bounds.Width 20 and totalWidth 60 give X = 1 - 40 = -39 and width 59, so
			// the right edge is at 20.
			RectangleF contentRect = new RectangleF((float)(bounds.X + 1 - (totalWidth - bounds.Width)), 1f, (float)(totalWidth - 1), (float)(GetOwner().Height - 2));
			if (clipPath != null)
			{
				graphics.SetClip(clipPath);
				graphics.IntersectClip(contentRect);
			}
			else
			{
				graphics.SetClip(contentRect);
			}
			bool hasImage = GetOwner().OnSideImage != null;
			Size imageSize;
			bool scaleImage, alignCenter, alignFar, drawGray, alignCenterUnscaled, alignFarUnscaled, drawGrayUnscaled, hasText, alignCenterText, alignFarText, drawGrayText;
			if (hasImage)
			{
				// imageX starts at the content rect's left edge. That position is kept for any
				// alignment other than Center or Near.
				imageSize = GetOwner().OnSideImage.Size;
				imageX = (int)contentRect.X;
				scaleImage = GetOwner().OnSideScaleImageToFit;
				if (scaleImage)
				{
					Size availableSize = new Size((int)contentRect.Width, (int)contentRect.Height);
					// The drawn size comes from GrayscaleHelper.FitSize, given the image size and
					// the content rect's truncated size. The result is then positioned by
					// alignment and centered vertically.
					Size fittedSize = GrayscaleHelper.FitSize(imageSize, availableSize);
					alignCenter = GetOwner().OnSideAlignment == Alignments.Alignment.Center;
					if (alignCenter)
					{
						// Centering example: content X -39, width 59 and fitted width 19 give
						// imageX = -39 + (59 - 19) / 2 = -19.
						imageX = (int)((float)contentRect.X + ((float)contentRect.Width - (float)fittedSize.Width) / 2f);
					}
					else
					{
						// For the left side, Near alignment moves the image to the far
						// (right) edge of the content rect. Other values leave it at the left
						// edge.
						alignFar = GetOwner().OnSideAlignment == Alignments.Alignment.Near;
						if (alignFar)
						{
							imageX = (int)((float)contentRect.X + (float)contentRect.Width - (float)fittedSize.Width);
						}
					}
					// Vertical centering is applied for every alignment. The int cast truncates
					// the float result toward zero.
					imageRect = new Rectangle(imageX, (int)((float)contentRect.Y + ((float)contentRect.Height - (float)fittedSize.Height) / 2f), fittedSize.Width, fittedSize.Height);
					drawGray = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
					if (drawGray)
					{
						// The grayscale path uses the DrawImage overload that takes the whole
						// source image in pixels and the ImageAttributes from
						// GrayscaleHelper.CreateGrayscaleAttributes, called on each draw.
						graphics.DrawImage(GetOwner().OnSideImage, imageRect, 0, 0, GetOwner().OnSideImage.Width, GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						graphics.DrawImage(GetOwner().OnSideImage, imageRect);
					}
				}
				else
				{
					// Without scaling, the image keeps its own pixel size and can be larger than
					// the content rect. Any overflow is cut off by the clip set above.
					alignCenterUnscaled = GetOwner().OnSideAlignment == Alignments.Alignment.Center;
					if (alignCenterUnscaled)
					{
						imageX = (int)((float)contentRect.X + ((float)contentRect.Width - (float)imageSize.Width) / 2f);
					}
					else
					{
						alignFarUnscaled = GetOwner().OnSideAlignment == Alignments.Alignment.Near;
						if (alignFarUnscaled)
						{
							imageX = (int)((float)contentRect.X + (float)contentRect.Width - (float)imageSize.Width);
						}
					}
					imageRect = new Rectangle(imageX, (int)((float)contentRect.Y + ((float)contentRect.Height - (float)imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
					drawGrayUnscaled = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
					if (drawGrayUnscaled)
					{
						graphics.DrawImage(GetOwner().OnSideImage, imageRect, 0, 0, GetOwner().OnSideImage.Width, GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						// DrawImageUnscaled takes only the location from imageRect and draws the
						// image at its own size.
						graphics.DrawImageUnscaled(GetOwner().OnSideImage, imageRect);
					}
				}
			}
			else
			{
				hasText = !string.IsNullOrEmpty(GetOwner().OnText);
				if (hasText)
				{
					// The text is measured in OnFont and placed by the same Center and Near rules
					// as the image. Any other alignment leaves it at the content rect's left edge.
					SizeF textSize = graphics.MeasureString(GetOwner().OnText, GetOwner().OnFont);
					textX = contentRect.X;
					alignCenterText = GetOwner().OnSideAlignment == Alignments.Alignment.Center;
					if (alignCenterText)
					{
						textX = (float)contentRect.X + ((float)contentRect.Width - (float)textSize.Width) / 2f;
					}
					else
					{
						alignFarText = GetOwner().OnSideAlignment == Alignments.Alignment.Near;
						if (alignFarText)
						{
							textX = (float)contentRect.X + (float)contentRect.Width - (float)textSize.Width;
						}
					}
					// The text box is exactly the measured size, centered vertically in the
					// content rect. The text is drawn in OnForeColor, converted to grayscale under
					// the disabled condition.
					RectangleF textRect = new RectangleF(textX, (float)contentRect.Y + ((float)contentRect.Height - (float)textSize.Height) / 2f, textSize.Width, textSize.Height);
					foreColor = GetOwner().OnForeColor;
					drawGrayText = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
					if (drawGrayText)
					{
						foreColor = ColorExtensions.ToGrayscale(foreColor);
					}
					textBrush = new SolidBrush(foreColor);
					try
					{
						graphics.DrawString(GetOwner().OnText, GetOwner().OnFont, textBrush, textRect);
					}
					finally
					{
						textBrush.Dispose();
					}
				}
			}
			graphics.ResetClip();
		}
	}

	/// <summary>
	/// Mirrors PaintLeftSection for the right side, with these differences. The fill runs from the
	/// disabled border color to the disabled fill color. The shadow darkens toward the left edge.
	/// Content comes from OffSideImage, OffText, OffFont and OffForeColor, and Far rather than Near
	/// moves it to the right edge.
	/// </summary>
	public override void PaintRightSection(Graphics graphics, Rectangle bounds, int totalWidth)
	{
		graphics.SmoothingMode = SmoothingMode.HighQuality;
		graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
		graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
		int imageX;
		Rectangle fillRect, shadowRect, imageRect;
		float textX;
		Color foreColor;
		int buttonWidth = GetScrollPosition();
		Brush fillBrush, shadowBrush, textBrush;
		int fillWidth = bounds.Width + buttonWidth / 2;
		// Shifting left by half the button width and widening by the same amount keeps the right
		// edge fixed. For example, buttonWidth 35 gives 17: the fill starts 17 pixels left of
		// bounds, passing under the button's right half.
		fillRect = new Rectangle(bounds.X - buttonWidth / 2, bounds.Y, fillWidth, bounds.Height);
		Color startColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? ColorExtensions.ToGrayscale(GetDisabledBorderColor()) : GetDisabledBorderColor();
		Color endColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? ColorExtensions.ToGrayscale(GetDisabledFillColor()) : GetDisabledFillColor();
		if (clipPath != null)
		{
			graphics.SetClip(clipPath);
			graphics.IntersectClip(fillRect);
		}
		else
		{
			graphics.SetClip(fillRect);
		}
		fillBrush = new LinearGradientBrush(fillRect, startColor, endColor, LinearGradientMode.Vertical);
		try
		{
			graphics.FillRectangle(fillBrush, fillRect);
		}
		finally
		{
			fillBrush.Dispose();
		}
		graphics.ResetClip();
		shadowRect = default(Rectangle);
		// The strip starts cornerRadius pixels left of bounds and ends segmentWidth pixels inside
		// it. The defaults give X = bounds.X - 6 and width 13.
		shadowRect.X = bounds.X - GetCornerRadius();
		shadowRect.Y = bounds.Y;
		shadowRect.Width = GetSegmentWidth() + GetCornerRadius();
		shadowRect.Height = bounds.Height;
		if (clipPath != null)
		{
			graphics.SetClip(clipPath);
			graphics.IntersectClip(shadowRect);
		}
		else
		{
			graphics.SetClip(shadowRect);
		}
		// The gradient colors are swapped relative to the left side, so this strip is darkest at
		// its left end and fades to transparent.
		shadowBrush = new LinearGradientBrush(shadowRect, GetShadowColor(), GetClearColor(), LinearGradientMode.Horizontal);
		try
		{
			graphics.FillRectangle(shadowBrush, shadowRect);
		}
		finally
		{
			shadowBrush.Dispose();
		}
		graphics.ResetClip();
		if (GetOwner().OffSideImage != null || !string.IsNullOrEmpty(GetOwner().OffText))
		{
			// Unlike the left side, the content rect starts at bounds.X and extends totalWidth - 1
			// to the right. Content therefore anchors to the section's left edge and may reach
			// past bounds, with the clip limiting what shows.
			RectangleF contentRect = new RectangleF((float)bounds.X, 1f, (float)(totalWidth - 1), (float)(GetOwner().Height - 2));
			if (clipPath != null)
			{
				graphics.SetClip(clipPath);
				graphics.IntersectClip(contentRect);
			}
			else
			{
				graphics.SetClip(contentRect);
			}
			bool hasImage = GetOwner().OffSideImage != null;
			Size imageSize;
			bool scaleImage, alignCenter, alignFar, drawGray, alignCenterUnscaled, alignFarUnscaled, drawGrayUnscaled, hasText, alignCenterText, alignFarText, drawGrayText;
			if (hasImage)
			{
				imageSize = GetOwner().OffSideImage.Size;
				imageX = (int)contentRect.X;
				scaleImage = GetOwner().OffSideScaleImageToFit;
				if (scaleImage)
				{
					Size availableSize = new Size((int)contentRect.Width, (int)contentRect.Height);
					Size fittedSize = GrayscaleHelper.FitSize(imageSize, availableSize);
					alignCenter = GetOwner().OffSideAlignment == Alignments.Alignment.Center;
					if (alignCenter)
					{
						imageX = (int)((float)contentRect.X + ((float)contentRect.Width - (float)fittedSize.Width) / 2f);
					}
					else
					{
						// On this side Far moves the image to the right edge. Near and any other
						// value keep it at the left edge.
						alignFar = GetOwner().OffSideAlignment == Alignments.Alignment.Far;
						if (alignFar)
						{
							imageX = (int)((float)contentRect.X + (float)contentRect.Width - (float)fittedSize.Width);
						}
					}
					imageRect = new Rectangle(imageX, (int)((float)contentRect.Y + ((float)contentRect.Height - (float)fittedSize.Height) / 2f), fittedSize.Width, fittedSize.Height);
					drawGray = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
					if (drawGray)
					{
						graphics.DrawImage(GetOwner().OffSideImage, imageRect, 0, 0, GetOwner().OffSideImage.Width, GetOwner().OffSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						graphics.DrawImage(GetOwner().OffSideImage, imageRect);
					}
				}
				else
				{
					alignCenterUnscaled = GetOwner().OffSideAlignment == Alignments.Alignment.Center;
					if (alignCenterUnscaled)
					{
						imageX = (int)((float)contentRect.X + ((float)contentRect.Width - (float)imageSize.Width) / 2f);
					}
					else
					{
						alignFarUnscaled = GetOwner().OffSideAlignment == Alignments.Alignment.Far;
						if (alignFarUnscaled)
						{
							imageX = (int)((float)contentRect.X + (float)contentRect.Width - (float)imageSize.Width);
						}
					}
					imageRect = new Rectangle(imageX, (int)((float)contentRect.Y + ((float)contentRect.Height - (float)imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
					drawGrayUnscaled = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
					if (drawGrayUnscaled)
					{
						graphics.DrawImage(GetOwner().OffSideImage, imageRect, 0, 0, GetOwner().OffSideImage.Width, GetOwner().OffSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						graphics.DrawImageUnscaled(GetOwner().OffSideImage, imageRect);
					}
				}
			}
			else
			{
				hasText = !string.IsNullOrEmpty(GetOwner().OffText);
				if (hasText)
				{
					SizeF textSize = graphics.MeasureString(GetOwner().OffText, GetOwner().OffFont);
					textX = contentRect.X;
					alignCenterText = GetOwner().OffSideAlignment == Alignments.Alignment.Center;
					if (alignCenterText)
					{
						textX = (float)contentRect.X + ((float)contentRect.Width - (float)textSize.Width) / 2f;
					}
					else
					{
						alignFarText = GetOwner().OffSideAlignment == Alignments.Alignment.Far;
						if (alignFarText)
						{
							textX = (float)contentRect.X + (float)contentRect.Width - (float)textSize.Width;
						}
					}
					RectangleF textRect = new RectangleF(textX, (float)contentRect.Y + ((float)contentRect.Height - (float)textSize.Height) / 2f, textSize.Width, textSize.Height);
					foreColor = GetOwner().OffForeColor;
					drawGrayText = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
					if (drawGrayText)
					{
						foreColor = ColorExtensions.ToGrayscale(foreColor);
					}
					textBrush = new SolidBrush(foreColor);
					try
					{
						graphics.DrawString(GetOwner().OffText, GetOwner().OffFont, textBrush, textRect);
					}
					finally
					{
						textBrush.Dispose();
					}
				}
			}
			graphics.ResetClip();
		}
	}

	/// <summary>
	/// Draws the button inset by one pixel in three steps: a gradient fill, a gradient border, then
	/// an optional image. Pressed state is checked before hovered, so a pressed button ignores
	/// hover colors. The path is disposed in the finally block even if drawing throws.
	/// </summary>
	public override void PaintThumb(Graphics graphics, Rectangle bounds)
	{
		graphics.SmoothingMode = SmoothingMode.HighQuality;
		graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
		graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
		// Rectangle is a struct passed by value, so Inflate shrinks only this copy. For example,
		// 10,0,35,24 becomes 11,1,33,22.
		bounds.Inflate(-1, -1);
		Image image;
		GraphicsPath path = CreateRoundedPath(bounds, GetCornerRadius());
		try
		{
			graphics.SetClip(path);
			int imageX;
			// The default fill runs from the hover fill end color to the bottom gradient start
			// color. Pressed switches it to the content inner color and text color, and hovered to
			// the lower shadow start and end colors.
			Color fillStart = GetHoverFillEnd();
			Color fillEnd = GetBottomGradientStart();
			Color borderStart, borderEnd;
			Alignments.IconAlign imageAlign;
			Rectangle imageRect;
			Brush fillBrush, borderBrush;
			Pen borderPen;
			bool pressed = GetOwner().IsButtonPressed;
			bool hovered;
			if (pressed)
			{
				fillStart = GetContentInnerColor();
				fillEnd = GetTextColor();
			}
			else
			{
				hovered = GetOwner().IsButtonHovered;
				if (hovered)
				{
					fillStart = GetLowerShadowStart();
					fillEnd = GetLowerShadowEnd();
				}
			}
			if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
			{
				fillStart = ColorExtensions.ToGrayscale(fillStart);
				fillEnd = ColorExtensions.ToGrayscale(fillEnd);
			}
			fillBrush = new LinearGradientBrush(bounds, fillStart, fillEnd, LinearGradientMode.Vertical);
			try
			{
				graphics.FillPath(fillBrush, path);
			}
			finally
			{
				fillBrush.Dispose();
			}
			// The default border runs from the hover border color to the hover fill start color.
			// Pressed uses the inner border and inner highlight colors, and hovered uses the
			// bottom gradient end and separator colors.
			borderStart = GetHoverBorderColor();
			borderEnd = GetHoverFillStart();
			bool pressedBorder = GetOwner().IsButtonPressed;
			bool hoveredBorder;
			if (pressedBorder)
			{
				borderStart = GetInnerBorderColor();
				borderEnd = GetInnerHighlightColor();
			}
			else
			{
				hoveredBorder = GetOwner().IsButtonHovered;
				if (hoveredBorder)
				{
					borderStart = GetBottomGradientEnd();
					borderEnd = GetSeparatorColor();
				}
			}
			if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
			{
				borderStart = ColorExtensions.ToGrayscale(borderStart);
				borderEnd = ColorExtensions.ToGrayscale(borderEnd);
			}
			borderBrush = new LinearGradientBrush(bounds, borderStart, borderEnd, LinearGradientMode.Vertical);
			try
			{
				// The pen is built from the gradient brush, so the outline shades from top to
				// bottom. The pen is disposed before the brush that backs it.
				borderPen = new Pen(borderBrush);
				try
				{
					graphics.DrawPath(borderPen, path);
				}
				finally
				{
					borderPen.Dispose();
				}
			}
			finally
			{
				borderBrush.Dispose();
			}
			// The clip is reset after the border. The image step sets it again from the same path,
			// which stays alive until the finally block.
			graphics.ResetClip();
			// ButtonImage overrides the checked-state images: when it is null, Checked picks
			// OnButtonImage or OffButtonImage. The alignment and scale settings below are picked
			// from the same source, so they always match the chosen image.
			image = GetOwner().ButtonImage ?? (GetOwner().Checked ? GetOwner().OnButtonImage : GetOwner().OffButtonImage);
			if (image != null)
			{
				graphics.SetClip(path);
				imageAlign = GetOwner().ButtonImage != null ? GetOwner().ButtonAlignment : GetOwner().Checked ? GetOwner().OnButtonAlignment : GetOwner().OffButtonAlignment;
				Size imageSize;
				imageSize = image.Size;
				imageX = bounds.X;
				bool scaleSetting = GetOwner().ButtonImage != null ? GetOwner().ButtonScaleImageToFit : GetOwner().Checked ? GetOwner().OnButtonScaleImageToFit : GetOwner().OffButtonScaleImageToFit;
				bool scaleImage = scaleSetting;
				Size availableSize;
				bool alignCenter, alignRight, drawGray, alignCenterUnscaled, alignRightUnscaled, drawGrayUnscaled;
				if (scaleImage)
				{
					availableSize = bounds.Size;
					Size fittedSize = GrayscaleHelper.FitSize(imageSize, availableSize);
					// The button uses IconAlign. Center centers the image, Right moves it to the
					// right edge, and any other value keeps bounds.X.
					alignCenter = imageAlign == Alignments.IconAlign.Center;
					if (alignCenter)
					{
						imageX = (int)((float)bounds.X + ((float)bounds.Width - (float)fittedSize.Width) / 2f);
					}
					else
					{
						alignRight = imageAlign == Alignments.IconAlign.Right;
						if (alignRight)
						{
							imageX = (int)((float)bounds.X + (float)bounds.Width - (float)fittedSize.Width);
						}
					}
					imageRect = new Rectangle(imageX, (int)((float)bounds.Y + ((float)bounds.Height - (float)fittedSize.Height) / 2f), fittedSize.Width, fittedSize.Height);
					drawGray = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
					if (drawGray)
					{
						graphics.DrawImage(image, imageRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						graphics.DrawImage(image, imageRect);
					}
				}
				else
				{
					alignCenterUnscaled = imageAlign == Alignments.IconAlign.Center;
					if (alignCenterUnscaled)
					{
						imageX = (int)((float)bounds.X + ((float)bounds.Width - (float)imageSize.Width) / 2f);
					}
					else
					{
						alignRightUnscaled = imageAlign == Alignments.IconAlign.Right;
						if (alignRightUnscaled)
						{
							imageX = (int)((float)bounds.X + (float)bounds.Width - (float)imageSize.Width);
						}
					}
					imageRect = new Rectangle(imageX, (int)((float)bounds.Y + ((float)bounds.Height - (float)imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
					drawGrayUnscaled = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
					if (drawGrayUnscaled)
					{
						graphics.DrawImage(image, imageRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
					}
					else
					{
						graphics.DrawImageUnscaled(image, imageRect);
					}
				}
				graphics.ResetClip();
			}
		}
		finally
		{
			if (path != null)
			{
				path.Dispose();
			}
		}
	}

	/// <summary>
	/// Returns a new closed path of four quarter arcs, going clockwise from the top-left corner;
	/// the caller must dispose it. Consecutive arcs are joined by straight edges. The diameter is
	/// twice the radius, capped first at the owner's height and then at its width, not at rect's
	/// size. For example, radius 6 gives 12, while radius 20 with owner height 24 gives 24.
	/// </summary>
	public GraphicsPath CreateRoundedPath(Rectangle rect, int radius)
	{
		GraphicsPath path = new GraphicsPath();
		int diameter = 2 * radius;
		if (diameter > GetOwner().Height)
		{
			diameter = GetOwner().Height;
		}
		if (diameter > GetOwner().Width)
		{
			diameter = GetOwner().Width;
		}
		path.AddArc(rect.X, rect.Y, diameter, diameter, 180f, 90f);
		path.AddArc(rect.X + rect.Width - diameter, rect.Y, diameter, diameter, 270f, 90f);
		path.AddArc(rect.X + rect.Width - diameter, rect.Y + rect.Height - diameter, diameter, diameter, 0f, 90f);
		path.AddArc(rect.X, rect.Y + rect.Height - diameter, diameter, diameter, 90f, 90f);
		path.CloseFigure();
		GraphicsPath result = path;
		return result;
	}

	/// <summary>
	/// Returns the button width as 1.61 times the owner's height minus 2, truncated. For example,
	/// height 24 gives 35. A height of 2 gives 0, and smaller heights give a negative width.
	/// </summary>
	public override int GetScrollPosition()
	{
		float width = 1.61f * (float)(GetOwner().Height - 2);
		int result = (int)width;
		return result;
	}

	/// <summary>
	/// Uses the width from GetScrollPosition, so the button's size follows the owner's height.
	/// </summary>
	public override Rectangle GetThumbBounds()
	{
		int buttonWidth = GetScrollPosition();
		Rectangle result = GetThumbBounds(buttonWidth);
		return result;
	}

	/// <summary>
	/// X comes from the owner's ButtonValue and Y is 0, so the rect is in the owner's coordinates.
	/// The width given is used unchanged.
	/// </summary>
	public override Rectangle GetThumbBounds(int buttonWidth)
	{
		// The button always spans the owner's full height, starting at ButtonValue.
		Rectangle rect = new Rectangle(GetOwner().ButtonValue, 0, buttonWidth, GetOwner().Height);
		Rectangle result = rect;
		return result;
	}
}
