/*
 * Paints a two-sided control with GDI+ as four parts: a bordered track, a left section, a right
 * section and a thumb. Each part gets a fill picked from the owner's pressed and hovered state,
 * and that fill turns grayscale when the owner is disabled and GrayWhenDisabled is set. All state
 * is read through GetOwner(), and the eleven colors live in fields with get/set pairs whose
 * starting values come from the constructor. Each section draws its image or, when there is no
 * image, its text. It places them in a content rectangle as wide as the full section, clipped to
 * the part that is visible. The thumb starts at the owner's ButtonValue, spans the owner's height
 * and is two thirds of that height wide.
 */
using System.Diagnostics;
using System.Drawing;

sealed class ItemRenderer : ControlPainter
{
    // Vars
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color backColor;
    /// <summary>
    /// Default fill of the left section. selectedFillColor below replaces it while the left side is
    /// hovered, and checkedFillColor replaces it while the left side is pressed.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color fillColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color selectedFillColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color checkedFillColor;
    /// <summary>
    /// hoverFillColor is the default fill of the right section, not a hover color.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color hoverFillColor;
    /// <summary>
    /// Fill of the right section while the right side is hovered.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color hoverSelectedColor;
    /// <summary>
    /// Used as the fill of the right section while the right side is pressed; no text is painted
    /// with it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color hoverTextColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color borderColor;
    /// <summary>
    /// textColor is the thumb's fill in its normal state. checkedTextColor below is its hovered
    /// fill and pressedTextColor its pressed fill.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color textColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color checkedTextColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color pressedTextColor;

    /// <summary>
    /// Sets every color through its setter, so each field holds a value before the first paint.
    /// </summary>
    public ItemRenderer()
    {
        SetBackColor(Color.White);
        SetFillColor(Color.FromArgb(255, 23, 153, 0));
        SetSelectedFillColor(Color.FromArgb(255, 36, 182, 9));
        SetCheckedFillColor(Color.FromArgb(255, 121, 245, 100));
        SetHoverFillColor(Color.FromArgb(255, 166, 166, 166));
        SetHoverSelectedColor(Color.FromArgb(255, 181, 181, 181));
        SetHoverTextColor(Color.FromArgb(255, 189, 189, 189));
        SetBorderColor(Color.FromArgb(255, 166, 166, 166));
        SetTextColor(Color.Black);
        SetCheckedTextColor(Color.Black);
        SetPressedTextColor(Color.Black);
    }

    // Methods
    public Color GetBackColor() => backColor;
    public void SetBackColor(Color value) => backColor = value;
    public Color GetFillColor() => fillColor;
    public void SetFillColor(Color value) => fillColor = value;
    public Color GetSelectedFillColor() => selectedFillColor;
    public void SetSelectedFillColor(Color value) => selectedFillColor = value;
    public Color GetCheckedFillColor() => checkedFillColor;
    public void SetCheckedFillColor(Color value) => checkedFillColor = value;
    public Color GetHoverFillColor() => hoverFillColor;
    public void SetHoverFillColor(Color value) => hoverFillColor = value;
    public Color GetHoverSelectedColor() => hoverSelectedColor;
    public void SetHoverSelectedColor(Color value) => hoverSelectedColor = value;
    public Color GetHoverTextColor() => hoverTextColor;
    public void SetHoverTextColor(Color value) => hoverTextColor = value;
    public Color GetBorderColor() => borderColor;
    public void SetBorderColor(Color value) => borderColor = value;
    public Color GetTextColor() => textColor;
    public void SetTextColor(Color value) => textColor = value;
    public Color GetCheckedTextColor() => checkedTextColor;
    public void SetCheckedTextColor(Color value) => checkedTextColor = value;
    public Color GetPressedTextColor() => pressedTextColor;
    public void SetPressedTextColor(Color value) => pressedTextColor = value;

    /// <summary>
    /// Draws a one-pixel outline in the border color. Width and height are reduced by one so the
    /// right and bottom strokes land on the last column and row inside bounds: bounds 0,0,100,30
    /// outlines pixels 0..99 by 0..29. The clip keeps drawing inside bounds and is reset
    /// afterwards.
    /// </summary>
    public override void PaintTrack(Graphics graphics, Rectangle bounds)
    {
        // Grayscale applies only when the owner is disabled and GrayWhenDisabled is also true; a
        // disabled owner without that flag keeps its normal color.
        var color = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? ColorExtensions.ToGrayscale(GetBorderColor()) : GetBorderColor();
        graphics.SetClip(bounds);
        using (Pen pen = new Pen(color))
            graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
        graphics.ResetClip();
    }

    public override void PaintLeftSection(Graphics graphics, Rectangle bounds, int fullWidth)
    {
        int x;
        Color color;
        Rectangle imageBounds;
        float textX;
        Color foreColor;
        Brush fillBrush, textBrush;
        // Inset 2 pixels on the left, top and bottom, with Y fixed at 2 rather than bounds.Y. A
        // section 2 pixels wide or less gives a width of zero or less, so nothing at all is
        // painted.
        Rectangle area = new Rectangle(bounds.X + 2, 2, bounds.Width - 2, bounds.Height - 4);
        if (area.Width > 0)
        {
            // Pressed takes priority over hovered, and either one replaces the default fill.
            // Graying is applied last, so it covers every state.
            color = GetFillColor();
            if (GetOwner().IsLeftSidePressed)
            {
                color = GetCheckedFillColor();
            }
            else if (GetOwner().IsLeftSideHovered)
            {
                color = GetSelectedFillColor();
            }
            if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
            {
                color = ColorExtensions.ToGrayscale(color);
            }
            // The clip restricts the fill and everything after it to the visible inset area.
            graphics.SetClip(area);
            using (fillBrush = new SolidBrush(color))
                graphics.FillRectangle(fillBrush, area);
            if (GetOwner().OnSideImage != null || !string.IsNullOrEmpty(GetOwner().OnText))
            {
                // Content is laid out as if the section had its full width and then shifted left
                // by the hidden part, so it slides out on the left as the section narrows. For
                // example, bounds.X 0, bounds.Width 40 and fullWidth 60 give X = 0 + 2 - 20 = -18
                // and width 58. The clip cuts off the hidden 20 pixels.
                RectangleF contentBounds = new RectangleF(bounds.X + 2 - (fullWidth - bounds.Width), 2, fullWidth - 2, GetOwner().Height - 4);
                // Narrows the clip to where the inset area and the content rectangle overlap.
                graphics.IntersectClip(contentBounds);
                // When an image is set it takes precedence and OnText is not drawn.
                if (GetOwner().OnSideImage != null)
                {
                    Size imageSize = GetOwner().OnSideImage.Size;
                    // x starts at the content's left edge. Center centers the image and Near moves
                    // it to the right edge; any other alignment keeps the left edge.
                    x = (int)contentBounds.X;
                    if (GetOwner().OnSideScaleImageToFit)
                    {
                        Size available = new Size((int)contentBounds.Width, (int)contentBounds.Height);
                        // The size FitSize returns for the content area is used both for placement
                        // and as the destination size.
                        Size scaled = GrayscaleHelper.FitSize(imageSize, available);
                        if (GetOwner().OnSideAlignment == Alignments.Alignment.Center)
                        {
                            x = (int)(contentBounds.X + (contentBounds.Width - scaled.Width) / 2f);
                        }
                        else if (GetOwner().OnSideAlignment == Alignments.Alignment.Near)
                        {
                            x = (int)(contentBounds.X + contentBounds.Width - scaled.Width);
                        }
                        // Centered vertically and truncated to int: content Y 2, content height 26
                        // and image height 16 give Y = 2 + (26 - 16) / 2 = 7.
                        imageBounds = new Rectangle(x, (int)(contentBounds.Y + (contentBounds.Height - scaled.Height) / 2f), scaled.Width, scaled.Height);
                        if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
                        {
                            // When grayed, the whole source image (0,0 to its pixel width and
                            // height) is drawn into imageBounds through the attributes from
                            // CreateGrayscaleAttributes.
                            graphics.DrawImage(GetOwner().OnSideImage, imageBounds, 0, 0, GetOwner().OnSideImage.Width, GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
                        }
                        else
                        {
                            graphics.DrawImage(GetOwner().OnSideImage, imageBounds);
                        }
                    }
                    else
                    {
                        // Without fitting, the image keeps its own pixel size. Any part that
                        // overflows the content area is cut by the clip.
                        if (GetOwner().OnSideAlignment == Alignments.Alignment.Center)
                        {
                            x = (int)(contentBounds.X + (contentBounds.Width - imageSize.Width) / 2f);
                        }
                        else if (GetOwner().OnSideAlignment == Alignments.Alignment.Near)
                        {
                            x = (int)(contentBounds.X + contentBounds.Width - imageSize.Width);
                        }
                        imageBounds = new Rectangle(x, (int)(contentBounds.Y + (contentBounds.Height - imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
                        if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
                        {
                            graphics.DrawImage(GetOwner().OnSideImage, imageBounds, 0, 0, GetOwner().OnSideImage.Width, GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
                        }
                        else
                        {
                            // DrawImageUnscaled places the image at the location of imageBounds at
                            // its own size.
                            graphics.DrawImageUnscaled(GetOwner().OnSideImage, imageBounds);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(GetOwner().OnText))
                {
                    // Text is measured with OnFont and then placed by the same alignment rules as
                    // an image, centered vertically in the content area.
                    SizeF textSize = graphics.MeasureString(GetOwner().OnText, GetOwner().OnFont);
                    textX = contentBounds.X;
                    if (GetOwner().OnSideAlignment == Alignments.Alignment.Center)
                    {
                        textX = contentBounds.X + (contentBounds.Width - textSize.Width) / 2f;
                    }
                    else if (GetOwner().OnSideAlignment == Alignments.Alignment.Near)
                    {
                        textX = contentBounds.X + contentBounds.Width - textSize.Width;
                    }
                    RectangleF textBounds = new RectangleF(textX, contentBounds.Y + (contentBounds.Height - textSize.Height) / 2f, textSize.Width, textSize.Height);
                    // The text color is OnForeColor, grayed under the same disabled rule as the
                    // fill.
                    foreColor = GetOwner().OnForeColor;
                    if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
                    {
                        foreColor = ColorExtensions.ToGrayscale(foreColor);
                    }
                    using (textBrush = new SolidBrush(foreColor))
                        graphics.DrawString(GetOwner().OnText, GetOwner().OnFont, textBrush, textBounds);
                }
            }
            // Resets the clip so later painting is not limited to this section.
            graphics.ResetClip();
        }
    }

    /// <summary>
    /// Follows the same steps as the left section but uses the OffSide properties. The inset is on
    /// the right instead of the left, and Far, not Near, moves content to the right edge.
    /// </summary>
    public override void PaintRightSection(Graphics graphics, Rectangle bounds, int fullWidth)
    {
        int x;
        Color color;
        Rectangle imageBounds;
        float textX;
        Color foreColor;
        Brush fillBrush, textBrush;
        Rectangle area = new Rectangle(bounds.X, 2, bounds.Width - 2, bounds.Height - 4);
        if (area.Width > 0)
        {
            // The default fill is hoverFillColor. Pressed uses hoverTextColor and hovered uses
            // hoverSelectedColor, with pressed taking priority.
            color = GetHoverFillColor();
            if (GetOwner().IsRightSidePressed)
            {
                color = GetHoverTextColor();
            }
            else if (GetOwner().IsRightSideHovered)
            {
                color = GetHoverSelectedColor();
            }
            if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
            {
                color = ColorExtensions.ToGrayscale(color);
            }
            graphics.SetClip(area);
            using (fillBrush = new SolidBrush(color))
                graphics.FillRectangle(fillBrush, area);
            if (GetOwner().OffSideImage != null || !string.IsNullOrEmpty(GetOwner().OffText))
            {
                // The content starts at the section's left edge and reaches fullWidth - 2 to the
                // right, so it is cut on the right as the section narrows. For example, bounds.X
                // 50 and fullWidth 60 give content from x 50 with width 58.
                RectangleF contentBounds = new RectangleF(bounds.X, 2, fullWidth - 2, GetOwner().Height - 4);
                graphics.IntersectClip(contentBounds);
                if (GetOwner().OffSideImage != null)
                {
                    Size imageSize = GetOwner().OffSideImage.Size;
                    x = (int)contentBounds.X;
                    if (GetOwner().OffSideScaleImageToFit)
                    {
                        Size available = new Size((int)contentBounds.Width, (int)contentBounds.Height);
                        Size scaled = GrayscaleHelper.FitSize(imageSize, available);
                        if (GetOwner().OffSideAlignment == Alignments.Alignment.Center)
                        {
                            x = (int)(contentBounds.X + (contentBounds.Width - scaled.Width) / 2f);
                        }
                        else if (GetOwner().OffSideAlignment == Alignments.Alignment.Far)
                        {
                            x = (int)(contentBounds.X + contentBounds.Width - scaled.Width);
                        }
                        imageBounds = new Rectangle(x, (int)(contentBounds.Y + (contentBounds.Height - scaled.Height) / 2f), scaled.Width, scaled.Height);
                        if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
                        {
                            graphics.DrawImage(GetOwner().OffSideImage, imageBounds, 0, 0, GetOwner().OffSideImage.Width, GetOwner().OffSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
                        }
                        else
                        {
                            graphics.DrawImage(GetOwner().OffSideImage, imageBounds);
                        }
                    }
                    else
                    {
                        if (GetOwner().OffSideAlignment == Alignments.Alignment.Center)
                        {
                            x = (int)(contentBounds.X + (contentBounds.Width - imageSize.Width) / 2f);
                        }
                        else if (GetOwner().OffSideAlignment == Alignments.Alignment.Far)
                        {
                            x = (int)(contentBounds.X + contentBounds.Width - imageSize.Width);
                        }
                        imageBounds = new Rectangle(x, (int)(contentBounds.Y + (contentBounds.Height - imageSize.Height) / 2f), imageSize.Width, imageSize.Height);
                        if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
                        {
                            graphics.DrawImage(GetOwner().OffSideImage, imageBounds, 0, 0, GetOwner().OffSideImage.Width, GetOwner().OffSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
                        }
                        else
                        {
                            graphics.DrawImageUnscaled(GetOwner().OffSideImage, imageBounds);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(GetOwner().OffText))
                {
                    SizeF textSize = graphics.MeasureString(GetOwner().OffText, GetOwner().OffFont);
                    textX = contentBounds.X;
                    if (GetOwner().OffSideAlignment == Alignments.Alignment.Center)
                    {
                        textX = contentBounds.X + (contentBounds.Width - textSize.Width) / 2f;
                    }
                    else if (GetOwner().OffSideAlignment == Alignments.Alignment.Far)
                    {
                        textX = contentBounds.X + contentBounds.Width - textSize.Width;
                    }
                    RectangleF textBounds = new RectangleF(textX, contentBounds.Y + (contentBounds.Height - textSize.Height) / 2f, textSize.Width, textSize.Height);
                    foreColor = GetOwner().OffForeColor;
                    if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
                    {
                        foreColor = ColorExtensions.ToGrayscale(foreColor);
                    }
                    using (textBrush = new SolidBrush(foreColor))
                        graphics.DrawString(GetOwner().OffText, GetOwner().OffFont, textBrush, textBounds);
                }
            }
        }
    }

    /// <summary>
    /// Fills the whole thumb rectangle with no inset or border. The fill is textColor normally,
    /// checkedTextColor while hovered and pressedTextColor while pressed, with pressed taking
    /// priority and graying applied last.
    /// </summary>
    public override void PaintThumb(Graphics graphics, Rectangle bounds)
    {
        Color color = GetTextColor();
        Brush brush;
        if (GetOwner().IsButtonPressed)
        {
            color = GetPressedTextColor();
        }
        else if (GetOwner().IsButtonHovered)
        {
            color = GetCheckedTextColor();
        }
        if (!GetOwner().Enabled && GetOwner().GrayWhenDisabled)
        {
            color = ColorExtensions.ToGrayscale(color);
        }
        graphics.SetClip(bounds);
        using (brush = new SolidBrush(color))
            graphics.FillRectangle(brush, bounds);
        graphics.ResetClip();
    }

    public override int GetScrollPosition()
    {
        // Computed in double and truncated, so a height of 31 gives 31 / 3 * 2 = 20.66, which
        // becomes 20.
        int position = (int)(GetOwner().Height / 3d * 2d);
        return position;
    }

    public override Rectangle GetThumbBounds()
    {
        // The scroll position value serves as the thumb's width.
        int width = GetScrollPosition();
        Rectangle bounds = GetThumbBounds(width);
        return bounds;
    }

    public override Rectangle GetThumbBounds(int width)
    {
        // Starts at x = ButtonValue, y = 0 and spans the owner's full height; the width argument
        // is used as given.
        Rectangle bounds = new Rectangle(GetOwner().ButtonValue, 0, width, GetOwner().Height);
        Rectangle result = bounds;
        return result;
    }
}
