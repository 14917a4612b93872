using System;
using System.Diagnostics;
using System.Drawing;

/// <summary>
/// Represents a renderer that is used to draw a slanted tab.
/// </summary>
internal sealed class SlantedTabRenderer : ControlPainter
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color _borderColor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color _hoverBorderColor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color _fillColor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color _hoverFillColor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color _accentBorderColor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color _accentFillColor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color _disabledBorderColor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color _disabledFillColor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int _slantWidth;

    /// <summary>
    /// Initializes a new instance of the <see cref="SlantedTabRenderer"/> class.
    /// </summary>
    public SlantedTabRenderer()
    {
        // Defaults: fill and hover fill share one colour, and the disabled fill starts equal to
        // the accent fill.
        SetBorderColor(Color.FromArgb(255, 166, 166, 166));
        SetHoverBorderColor(Color.FromArgb(255, 32, 32, 32));
        SetFillColor(Color.FromArgb(255, 32, 32, 32));
        SetHoverFillColor(Color.FromArgb(255, 32, 32, 32));
        SetAccentBorderColor(Color.FromArgb(255, 70, 70, 70));
        SetAccentFillColor(Color.FromArgb(255, 27, 161, 226));
        SetDisabledBorderColor(Color.FromArgb(255, 70, 70, 70));
        SetDisabledFillColor(Color.FromArgb(255, 27, 161, 226));
        // GetSlantOffset reads this value as degrees; its sign only picks the lean direction in
        // PaintThumb.
        SetSlantWidth(8);
    }

    /// <summary>
    /// Gets the color of the border.
    /// </summary>
    /// <returns>The color of the border.</returns>
    public Color GetBorderColor() => _borderColor;

    /// <summary>
    /// Sets the color of the border.
    /// </summary>
    /// <param name="value">The color of the border.</param>
    public void SetBorderColor(Color value) => _borderColor = value;

    /// <summary>
    /// Gets the hover border color.
    /// </summary>
    /// <returns>The hover border color.</returns>
    public Color GetHoverBorderColor() => _hoverBorderColor;

    /// <summary>
    /// Sets the hover border color.
    /// </summary>
    /// <param name="value">The hover border color.</param>
    public void SetHoverBorderColor(Color value) => _hoverBorderColor = value;

    /// <summary>
    /// Gets the fill color of the left section.
    /// </summary>
    /// <returns>The fill color.</returns>
    public Color GetFillColor() => _fillColor;

    /// <summary>
    /// Sets the fill color of the left section.
    /// </summary>
    /// <param name="value">The fill color.</param>
    public void SetFillColor(Color value) => _fillColor = value;

    /// <summary>
    /// Gets the fill color of the right section.
    /// </summary>
    /// <returns>The hover fill color.</returns>
    public Color GetHoverFillColor() => _hoverFillColor;

    /// <summary>
    /// Sets the fill color of the right section.
    /// </summary>
    /// <param name="value">The hover fill color.</param>
    public void SetHoverFillColor(Color value) => _hoverFillColor = value;

    /// <summary>
    /// Gets the accent border color.
    /// </summary>
    /// <returns>The accent border color.</returns>
    public Color GetAccentBorderColor() => _accentBorderColor;

    /// <summary>
    /// Sets the accent border color.
    /// </summary>
    /// <param name="value">The accent border color.</param>
    public void SetAccentBorderColor(Color value) => _accentBorderColor = value;

    /// <summary>
    /// Gets the accent fill color.
    /// </summary>
    /// <returns>The accent fill color.</returns>
    public Color GetAccentFillColor() => _accentFillColor;

    /// <summary>
    /// Sets the accent fill color.
    /// </summary>
    /// <param name="value">The accent fill color.</param>
    public void SetAccentFillColor(Color value) => _accentFillColor = value;

    /// <summary>
    /// Gets the disabled border color.
    /// </summary>
    /// <returns>The disabled border color.</returns>
    public Color GetDisabledBorderColor() => _disabledBorderColor;

    /// <summary>
    /// Sets the disabled border color.
    /// </summary>
    /// <param name="value">The disabled border color.</param>
    public void SetDisabledBorderColor(Color value) => _disabledBorderColor = value;

    /// <summary>
    /// Gets the disabled fill color.
    /// </summary>
    /// <returns>The disabled fill color.</returns>
    public Color GetDisabledFillColor() => _disabledFillColor;

    /// <summary>
    /// Sets the disabled fill color.
    /// </summary>
    /// <param name="value">The disabled fill color.</param>
    public void SetDisabledFillColor(Color value) => _disabledFillColor = value;

    /// <summary>
    /// Gets the slant angle in degrees.
    /// </summary>
    /// <returns>The slant angle.</returns>
    public int GetSlantWidth() => _slantWidth;

    /// <summary>
    /// Sets the slant angle in degrees.
    /// </summary>
    /// <param name="value">The slant angle.</param>
    public void SetSlantWidth(int value) => _slantWidth = value;

    /// <summary>
    /// Paints a border around the given area.
    /// </summary>
    /// <param name="graphics">The <see cref="Graphics"/> to paint on.</param>
    /// <param name="tabBoundaries">The bounding rectangle of the area.</param>
    public override void PaintTrack(Graphics graphics, Rectangle tabBoundaries)
    {
        // Greyed only when the owner is disabled and GrayWhenDisabled is set; every paint method repeats this
        // test.
        Color color = !GetOwner().Enabled && GetOwner().GrayWhenDisabled
            ? ColorExtensions.ToGrayscale(GetBorderColor()) : GetBorderColor();

        graphics.SetClip(tabBoundaries);

        // Paint a border around the whole area.
        using Pen pen = new Pen(color);

        // GDI+ outlines reach X + Width and Y + Height, so both are reduced by one to keep the
        // right and bottom edges inside the clip. A 100-pixel-wide area at X 0 gets its right edge
        // at x 99.
        graphics.DrawRectangle(pen, tabBoundaries.X, tabBoundaries.Y, tabBoundaries.Width - 1, tabBoundaries.Height - 1);
    }

    /// <summary>
    /// Paints the left section.
    /// </summary>
    /// <param name="graphics">The <see cref="Graphics"/> to paint on.</param>
    /// <param name="tabBoundaries">The bounding rectangle of the section.</param>
    /// <param name="tabIndex">The index of the section.</param>
    public override void PaintLeftSection(Graphics graphics, Rectangle tabBoundaries, int tabIndex)
    {
        Color backColor = GetFillColor();

        bool isGrayed = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;

        if (isGrayed)
        {
            backColor = ColorExtensions.ToGrayscale(backColor);
        }

        // Reduce the drawing area to the inner bounds of the owner.
        Rectangle rect = GetInnerBounds();

        // Clip to the inner bounds first, then narrow to the section, so the fill never covers the
        // one-pixel border.
        graphics.SetClip(rect);

        // The left fill extends right by half the slant offset so it runs under the slanted thumb.
        // At 8 degrees and owner height 30, delta is 2.
        int delta = GetHalfSlantOffset();

        // Paint the interior.
        Rectangle interior = new Rectangle(tabBoundaries.X, tabBoundaries.Y, tabBoundaries.Width + delta, tabBoundaries.Height);

        // Limit drawing to the interior.
        graphics.IntersectClip(interior);

        Brush brush = new SolidBrush(backColor);

        using (brush)
        {
            graphics.FillRectangle(brush, interior);
        }

        // Reset so later painting on this Graphics is not confined to the section.
        graphics.ResetClip();
    }

    /// <summary>
    /// Paints the right section.
    /// </summary>
    /// <param name="graphics">The <see cref="Graphics"/> to paint on.</param>
    /// <param name="tabBoundaries">The bounding rectangle of the section.</param>
    /// <param name="tabIndex">The index of the section.</param>
    public override void PaintRightSection(Graphics graphics, Rectangle tabBoundaries, int tabIndex)
    {
        Color backColor = GetHoverFillColor();

        bool isGrayed = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;

        if (isGrayed)
        {
            backColor = ColorExtensions.ToGrayscale(backColor);
        }

        // Reduce the drawing area to the inner bounds of the owner.
        Rectangle rect = GetInnerBounds();

        graphics.SetClip(rect);

        // The interior moves left by delta and widens by delta, so its right edge stays at the
        // tab's right edge. X 50, width 50, delta 2 gives X 48, width 52.
        int delta = GetHalfSlantOffset();

        // Paint the interior.
        Rectangle interior = new Rectangle(tabBoundaries.X - delta, tabBoundaries.Y, tabBoundaries.Width + delta, tabBoundaries.Height);

        // Limit drawing to the interior.
        graphics.IntersectClip(interior);

        Brush brush = new SolidBrush(backColor);

        using (brush)
        {
            graphics.FillRectangle(brush, interior);
        }

        graphics.ResetClip();
    }

    /// <summary>
    /// Paints the slanted thumb with its image or caption.
    /// </summary>
    /// <param name="graphics">The <see cref="Graphics"/> to paint on.</param>
    /// <param name="tabBoundaries">The bounding rectangle of the thumb.</param>
    public override void PaintThumb(Graphics graphics, Rectangle tabBoundaries)
    {
        Rectangle inner = GetInnerBounds();

        graphics.SetClip(inner);

        int offset = GetSlantOffset();
        int totalOffset = 2 * offset;

        Point[] corners = new Point[4];

        // Bounds grow by the full offset on each side to leave room for the slanted edges. A tab
        // at X 60, width 60 with offset 4 gives bounds X 56, width 68.
        Rectangle bounds = new Rectangle(tabBoundaries.X - offset, inner.Y, tabBoundaries.Width + totalOffset, inner.Height);

        // Answer whether the slant leans to the right.
        if (GetSlantWidth() > 0)
        {
            // Positive angle: the top edge starts offset to the right and the bottom edge ends
            // offset short of the right, giving a shape that leans right. The minus ones keep the
            // vertices on the last pixel inside bounds.
            corners[0] = new Point(bounds.X + offset, bounds.Y);
            corners[1] = new Point(bounds.X + bounds.Width - 1, bounds.Y);
            corners[2] = new Point(bounds.X + bounds.Width - offset - 1, bounds.Y + bounds.Height - 1);
            corners[3] = new Point(bounds.X, bounds.Y + bounds.Height - 1);
        }
        else
        {
            // A zero or negative angle mirrors the shape. At angle zero the offset is 0 and the
            // polygon is the plain bounds rectangle.
            corners[0] = new Point(bounds.X, bounds.Y);
            corners[1] = new Point(bounds.X + bounds.Width - offset - 1, bounds.Y);
            corners[2] = new Point(bounds.X + bounds.Width - 1, bounds.Y + bounds.Height - 1);
            corners[3] = new Point(bounds.X + offset, bounds.Y + bounds.Height - 1);
        }

        // Drawing is limited to both the inner bounds and the widened bounds.
        graphics.IntersectClip(bounds);

        // Checked chooses within each pair. The fill uses an accent colour and the outline a disabled
        // colour, whatever the owner's enabled state.
        Color backColor = GetOwner().Checked ? GetAccentFillColor() : GetAccentBorderColor();
        Color borderColor = GetOwner().Checked ? GetDisabledFillColor() : GetDisabledBorderColor();

        bool isGrayed = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;

        if (isGrayed)
        {
            backColor = ColorExtensions.ToGrayscale(backColor);
            borderColor = ColorExtensions.ToGrayscale(borderColor);
        }

        using (Pen pen = new Pen(borderColor))
        {
            graphics.DrawPolygon(pen, corners);
        }

        // The fill is painted after the outline with the same corners and can cover part of it.
        using (Brush brush = new SolidBrush(backColor))
        {
            graphics.FillPolygon(brush, corners);
        }

        // ButtonImage takes precedence over the image chosen by Checked; the same precedence picks alignment
        // and scaling below.
        Image? image = GetOwner().ButtonImage ?? (GetOwner().Checked ? GetOwner().OnButtonImage : GetOwner().OffButtonImage);
        string text = GetOwner().Checked ? GetOwner().OnText : GetOwner().OffText;

        // Text is used only when no image is chosen, and an empty string draws nothing.
        if (image != null || !string.IsNullOrEmpty(text))
        {
            Alignments.IconAlign align = GetOwner().ButtonImage != null ? GetOwner().ButtonAlignment : GetOwner().Checked ? GetOwner().OnButtonAlignment : GetOwner().OffButtonAlignment;

            if (null != image)
            {
                Size imageSize = image.Size;

                int x = bounds.X;
                bool scaleImage = GetOwner().ButtonImage != null ? GetOwner().ButtonScaleImageToFit : GetOwner().Checked ? GetOwner().OnButtonScaleImageToFit : GetOwner().OffButtonScaleImageToFit;

                if (scaleImage)
                {
                    Size size = GrayscaleHelper.FitSize(imageSize, bounds.Size);

                    // Centred x is the bounds left plus half the spare width, truncated. Bounds X
                    // 56, width 68 and image width 16 give 82. Right alignment gives 56 + 68 - 16
                    // = 108, and any other value keeps the left edge.
                    if (align == Alignments.IconAlign.Center)
                    {
                        x = (int)(bounds.X + ((float)bounds.Width - (float)size.Width) / 2f);
                    }
                    else if (align == Alignments.IconAlign.Right)
                    {
                        x = (int)((float)bounds.X + (float)bounds.Width - size.Width);
                    }

                    // The image is always centred vertically, whatever the horizontal alignment.
                    Rectangle targetBounds = new Rectangle(x, (int)(bounds.Y + ((float)bounds.Height - (float)size.Height) / 2f), size.Width, size.Height);

                    if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
                    {
                        // The grey draw maps the full source rectangle into targetBounds, and the
                        // ImageAttributes carry the greyscale conversion.
                        graphics.DrawImage(image, targetBounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
                    }
                    else
                    {
                        graphics.DrawImage(image, targetBounds);
                    }
                }
                else
                {
                    if (align == Alignments.IconAlign.Center)
                    {
                        x = (int)(bounds.X + ((float)bounds.Width - (float)imageSize.Width) / 2f);
                    }
                    else if (align == Alignments.IconAlign.Right)
                    {
                        x = (int)((float)bounds.X + (float)bounds.Width - imageSize.Width);
                    }

                    // Here targetBounds has the image's own size, so neither draw below resizes
                    // it.
                    Rectangle targetBounds = new Rectangle(x, (int)(bounds.Y + ((float)bounds.Height - (float)imageSize.Height) / 2f), imageSize.Width, imageSize.Height);

                    if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
                    {
                        graphics.DrawImage(image, targetBounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
                    }
                    else
                    {
                        graphics.DrawImageUnscaled(image, targetBounds);
                    }
                }
            }
            else if (!string.IsNullOrEmpty(text))
            {
                Font font = GetOwner().Checked ? GetOwner().OnFont : GetOwner().OffFont;
                Color foreColor = GetOwner().Checked ? GetOwner().OnForeColor : GetOwner().OffForeColor;

                if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
                {
                    foreColor = ColorExtensions.ToGrayscale(foreColor);
                }

                // Text is aligned by its measured size in the chosen font, and stays in float
                // coordinates, unlike the image path.
                SizeF size = graphics.MeasureString(text, font);

                float x = bounds.X;

                if (align == Alignments.IconAlign.Center)
                {
                    x = bounds.X + (bounds.Width - (float)size.Width) / 2f;
                }
                else if (align == Alignments.IconAlign.Right)
                {
                    x = (float)bounds.X + (float)bounds.Width - (float)size.Width;
                }

                RectangleF textBounds = new RectangleF(x, bounds.Y + (bounds.Height - (float)size.Height) / 2f, size.Width, size.Height);

                using (Brush brush = new SolidBrush(foreColor))
                {
                    graphics.DrawString(text, font, brush, textBounds);
                }
            }
        }

        graphics.ResetClip();
    }

    /// <summary>
    /// Gets the bounds of the owner without its outer border.
    /// </summary>
    /// <returns>The inner bounds.</returns>
    public Rectangle GetInnerBounds()
    {
        // One-pixel inset on every side: an owner of 120 by 30 yields (1, 1, 118, 28).
        Rectangle rect = new Rectangle(1, 1, GetOwner().Width - 2, GetOwner().Height - 2);

        return rect;
    }

    /// <summary>
    /// Gets the horizontal offset of the slant over the full height of the owner.
    /// </summary>
    /// <returns>The offset in pixels.</returns>
    public int GetSlantOffset()
    {
        // Answer whether the angle is defined.
        if (GetSlantWidth() == 0)
        {
            return 0;
        }

        // The sign is dropped here; only PaintThumb uses it.
        double alpha = Math.Abs(GetSlantWidth());
        double theta = alpha * (Math.PI / 180);

        double delta = Math.Tan(theta) * GetOwner().Height;

        // Truncated toward zero: 8 degrees at height 30 gives 4.21, returned as 4.
        return (int)delta;
    }

    /// <summary>
    /// Gets the horizontal offset of the slant over half the height of the owner.
    /// </summary>
    /// <returns>The offset in pixels.</returns>
    public int GetHalfSlantOffset()
    {
        // Answer whether the angle is defined.
        if (GetSlantWidth() == 0)
        {
            return 0;
        }

        double alpha = Math.Abs(GetSlantWidth());
        double theta = alpha * (Math.PI / 180);

        // Truncated separately from the full offset, so the result is not always exactly half. At
        // 8 degrees and height 50 the full offset is 7 and this one is 3.
        double delta = Math.Tan(theta) * GetOwner().Height / 2.0;

        return (int)delta;
    }

    /// <inheritdoc/>
    public override int GetScrollPosition()
    {
        double width = GetOwner().Width / 2.0;

        // Half the owner width, truncated: 121 pixels give 60.
        return (int)width;
    }

    /// <inheritdoc/>
    public override Rectangle GetThumbBounds()
    {
        int width = GetScrollPosition();

        return GetThumbBounds(width);
    }

    /// <inheritdoc/>
    public override Rectangle GetThumbBounds(int width)
    {
        // Starts at ButtonValue and spans the given width and the owner's full height.
        Rectangle result = new Rectangle(GetOwner().ButtonValue, 0, width, GetOwner().Height);

        return result;
    }
}
