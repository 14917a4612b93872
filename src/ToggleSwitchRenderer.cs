using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

internal sealed class ToggleSwitchRenderer : ControlPainter {
    /// <summary>
    /// DebuggerBrowsable Never hides each colour field from debugger variable windows, so only the
    /// accessor methods show there. outlineColor is the pen colour PaintThumb uses to stroke the
    /// whole capsule after the knob layers.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color outlineColor;
    /// <summary>
    /// checkedStartColor and checkedEndColor are the top and bottom stops of the vertical gradient
    /// that fills the upper band of the left section.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color checkedStartColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color checkedEndColor;
    /// <summary>
    /// leftTrackStartColor and leftTrackEndColor are the gradient stops of the left section's lower
    /// band, which starts at half the section height and overlaps the upper band.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color leftTrackStartColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color leftTrackEndColor;
    /// <summary>
    /// topLineColor and bottomLineColor are the pens for the 1 px lines along the top and bottom
    /// edges of the left section; their default alpha of 150 lets the gradient show through.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color topLineColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color bottomLineColor;
    /// <summary>
    /// rightTrackStartColor and rightTrackEndColor fill the right section's upper band, just as the
    /// checked colours do for the left.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color rightTrackStartColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color rightTrackEndColor;
    /// <summary>
    /// rightTrackLowerStartColor and rightTrackLowerEndColor fill the right section's lower band.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color rightTrackLowerStartColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color rightTrackLowerEndColor;
    /// <summary>
    /// rightTopLineColor and rightBottomLineColor are the right section's edge line pens.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color rightTopLineColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color rightBottomLineColor;
    /// <summary>
    /// thumbOutlineColor strokes an ellipse 1 px larger than the knob; its default is
    /// Color.Transparent, so that ring draws nothing until a visible colour is set.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbOutlineColor;
    /// <summary>
    /// thumbFillColor is the outermost solid knob layer in the normal state; after the inner layers
    /// are painted it is left visible as a 1 px ring.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbFillColor;
    /// <summary>
    /// thumbShineColor is the second solid layer, 1 px inside the fill, also left as a 1 px ring by
    /// the gradient drawn on top.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbShineColor;
    /// <summary>
    /// thumbGradientStartColor and thumbGradientEndColor are the vertical gradient stops of the
    /// innermost knob layer in the normal state.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbGradientStartColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbGradientEndColor;
    /// <summary>
    /// The four hover colours replace fill, shine, gradient start and gradient end, in that order,
    /// while the owner reports IsButtonHovered and not IsButtonPressed.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbHoverStartColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbHoverShineColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbHoverGradientColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbHoverEndColor;
    /// <summary>
    /// The four pressed colours take precedence over the hover ones. PaintThumb uses
    /// thumbPressedEndColor as the gradient's top stop and thumbPressedGradientColor as its bottom
    /// stop.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbPressedStartColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbPressedShineColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbPressedEndColor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Color thumbPressedGradientColor;
    /// <summary>
    /// Assigns every colour field a default through its setter; nothing is drawn here, and the
    /// values are only read when a paint method runs.
    /// </summary>
    public ToggleSwitchRenderer() {


        // Each FromArgb takes alpha first, so 255 is opaque; the line colours further down use 150
        // for partial transparency.
        SetOutlineColor(Color.FromArgb(255, 202, 202, 202));
        SetCheckedStartColor(Color.FromArgb(255, 48, 115, 189));
        SetCheckedEndColor(Color.FromArgb(255, 17, 123, 220));
        SetLeftTrackStartColor(Color.FromArgb(255, 65, 143, 218));
        SetLeftTrackEndColor(Color.FromArgb(255, 130, 190, 243));
        SetTopLineColor(Color.FromArgb(150, 123, 157, 196));
        SetBottomLineColor(Color.FromArgb(150, 174, 208, 241));
        SetRightTrackStartColor(Color.FromArgb(255, 191, 191, 191));
        SetRightTrackEndColor(Color.FromArgb(255, 229, 229, 229));
        SetRightTrackLowerStartColor(Color.FromArgb(255, 232, 232, 232));
        SetRightTrackLowerEndColor(Color.FromArgb(255, 251, 251, 251));
        SetRightTopLineColor(Color.FromArgb(150, 175, 175, 175));
        SetRightBottomLineColor(Color.FromArgb(150, 229, 230, 233));
        // A transparent thumb outline makes the DrawEllipse in PaintThumb invisible by default
        // while still running.
        SetThumbOutlineColor(Color.Transparent);
        SetThumbFillColor(Color.FromArgb(255, 149, 172, 194));
        SetThumbShineColor(Color.FromArgb(255, 235, 235, 235));
        SetThumbGradientStartColor(Color.FromArgb(255, 216, 215, 216));
        SetThumbGradientEndColor(Color.FromArgb(255, 251, 250, 251));
        SetThumbHoverStartColor(Color.FromArgb(255, 141, 163, 184));
        SetThumbHoverShineColor(Color.FromArgb(255, 223, 223, 223));
        SetThumbHoverGradientColor(Color.FromArgb(255, 205, 204, 205));
        SetThumbHoverEndColor(Color.FromArgb(255, 239, 238, 239));
        SetThumbPressedStartColor(Color.FromArgb(255, 111, 128, 145));
        SetThumbPressedShineColor(Color.FromArgb(255, 176, 176, 176));
        SetThumbPressedEndColor(Color.FromArgb(255, 162, 161, 162));
        SetThumbPressedGradientColor(Color.FromArgb(255, 187, 187, 187));
    }

    /// <summary>
    /// The accessors below only read or assign a field, with no checks and no repaint request of
    /// their own; a new colour appears at the next paint, and both ToGrayscale and the pressed or
    /// hover choice are applied at paint time, not here.
    /// </summary>
    public Color GetOutlineColor() {
        return outlineColor;
    }

    public void SetOutlineColor(Color value) {
        outlineColor = value;
    }

    public Color GetCheckedStartColor() {
        return checkedStartColor;
    }

    public void SetCheckedStartColor(Color value) {
        checkedStartColor = value;
    }

    public Color GetCheckedEndColor() {
        return checkedEndColor;
    }

    public void SetCheckedEndColor(Color value) {
        checkedEndColor = value;
    }

    public Color GetLeftTrackStartColor() {
        return leftTrackStartColor;
    }

    public void SetLeftTrackStartColor(Color value) {
        leftTrackStartColor = value;
    }

    public Color GetLeftTrackEndColor() {
        return leftTrackEndColor;
    }

    public void SetLeftTrackEndColor(Color value) {
        leftTrackEndColor = value;
    }

    public Color GetTopLineColor() {
        return topLineColor;
    }

    public void SetTopLineColor(Color value) {
        topLineColor = value;
    }

    public Color GetBottomLineColor() {
        return bottomLineColor;
    }

    public void SetBottomLineColor(Color value) {
        bottomLineColor = value;
    }

    public Color GetRightTrackStartColor() {
        return rightTrackStartColor;
    }

    public void SetRightTrackStartColor(Color value) {
        rightTrackStartColor = value;
    }

    public Color GetRightTrackEndColor() {
        return rightTrackEndColor;
    }

    public void SetRightTrackEndColor(Color value) {
        rightTrackEndColor = value;
    }

    public Color GetRightTrackLowerStartColor() {
        return rightTrackLowerStartColor;
    }

    public void SetRightTrackLowerStartColor(Color value) {
        rightTrackLowerStartColor = value;
    }

    public Color GetRightTrackLowerEndColor() {
        return rightTrackLowerEndColor;
    }

    public void SetRightTrackLowerEndColor(Color value) {
        rightTrackLowerEndColor = value;
    }

    public Color GetRightTopLineColor() {
        return rightTopLineColor;
    }

    public void SetRightTopLineColor(Color value) {
        rightTopLineColor = value;
    }

    public Color GetRightBottomLineColor() {
        return rightBottomLineColor;
    }

    public void SetRightBottomLineColor(Color value) {
        rightBottomLineColor = value;
    }

    public Color GetThumbOutlineColor() {
        return thumbOutlineColor;
    }

    public void SetThumbOutlineColor(Color value) {
        thumbOutlineColor = value;
    }

    public Color GetThumbFillColor() {
        return thumbFillColor;
    }

    public void SetThumbFillColor(Color value) {
        thumbFillColor = value;
    }

    public Color GetThumbShineColor() {
        return thumbShineColor;
    }

    public void SetThumbShineColor(Color value) {
        thumbShineColor = value;
    }

    public Color GetThumbGradientStartColor() {
        return thumbGradientStartColor;
    }

    public void SetThumbGradientStartColor(Color value) {
        thumbGradientStartColor = value;
    }

    public Color GetThumbGradientEndColor() {
        return thumbGradientEndColor;
    }

    public void SetThumbGradientEndColor(Color value) {
        thumbGradientEndColor = value;
    }

    public Color GetThumbHoverStartColor() {
        return thumbHoverStartColor;
    }

    public void SetThumbHoverStartColor(Color value) {
        thumbHoverStartColor = value;
    }

    public Color GetThumbHoverShineColor() {
        return thumbHoverShineColor;
    }

    public void SetThumbHoverShineColor(Color value) {
        thumbHoverShineColor = value;
    }

    public Color GetThumbHoverGradientColor() {
        return thumbHoverGradientColor;
    }

    public void SetThumbHoverGradientColor(Color value) {
        thumbHoverGradientColor = value;
    }

    public Color GetThumbHoverEndColor() {
        return thumbHoverEndColor;
    }

    public void SetThumbHoverEndColor(Color value) {
        thumbHoverEndColor = value;
    }

    public Color GetThumbPressedStartColor() {
        return thumbPressedStartColor;
    }

    public void SetThumbPressedStartColor(Color value) {
        thumbPressedStartColor = value;
    }

    public Color GetThumbPressedShineColor() {
        return thumbPressedShineColor;
    }

    public void SetThumbPressedShineColor(Color value) {
        thumbPressedShineColor = value;
    }

    public Color GetThumbPressedEndColor() {
        return thumbPressedEndColor;
    }

    public void SetThumbPressedEndColor(Color value) {
        thumbPressedEndColor = value;
    }

    public Color GetThumbPressedGradientColor() {
        return thumbPressedGradientColor;
    }

    public void SetThumbPressedGradientColor(Color value) {
        thumbPressedGradientColor = value;
    }

    public override void PaintTrack(Graphics g, Rectangle bounds) {
    }

    /// <summary>
    /// Paints the on side: upper gradient band, lower gradient band, top and bottom edge lines,
    /// then OnSideImage or, if there is none, OnText. Each fill is clipped to the capsule and its
    /// own band rectangle, and the clip is reset before returning. totalWidth is the full width the
    /// content is laid out in, which can exceed bounds.Width.
    /// </summary>
    public override void PaintLeftSection(Graphics g, Rectangle bounds, int totalWidth) {
        g.SmoothingMode = SmoothingMode.HighQuality;
        g.PixelOffsetMode = PixelOffsetMode.HighQuality;

        int upperHeight;
        {
            // Upper band height is 80% of the inner height, truncated: a bounds height of 20 gives
            // (int)(0.8 * 18) = 14, and the rectangle below subtracts one more for 13.
            upperHeight = (int)(0.8 * (bounds.Height - 2));
        }

        // The capsule always spans the whole owner from (0,0), whatever bounds is, so every fill
        // and line is trimmed to the switch's rounded ends.
        Rectangle controlRectangle = new Rectangle(0, 0, GetOwner().Width, GetOwner().Height);

        GraphicsPath controlPath = CreateRoundedPath(controlRectangle);

        // The section reaches half a thumb width past bounds.Width: with an owner height of 20,
        // GetScrollPosition is 18, so the band is 9 px wider and runs under the knob's left half.
        int sectionWidth = bounds.Width + GetScrollPosition() / 2;
        Rectangle upperRectangle = new Rectangle(bounds.X, bounds.Y + 1, sectionWidth, upperHeight - 1);
        // Setting the capsule clip first and then intersecting with the band rectangle limits the
        // fill to both; the path below only has to cover that area, its exact outline elsewhere is
        // cut away.
        g.SetClip(controlPath);
        g.IntersectClip(upperRectangle);
        using (GraphicsPath upperPath = new GraphicsPath()) {
            // The arc uses the owner height as its diameter and sweeps 135 degrees from 135,
            // giving the band a rounded left end; the lines that follow run along its top, down
            // its right side and along its bottom.
            upperPath.AddArc(upperRectangle.X, upperRectangle.Y, GetOwner().Height, GetOwner().Height, 135F, 135F);
            upperPath.AddLine(upperRectangle.X, upperRectangle.Y, upperRectangle.X + upperRectangle.Width, upperRectangle.Y);
            upperPath.AddLine(upperRectangle.X + upperRectangle.Width, upperRectangle.Y, upperRectangle.X + upperRectangle.Width, upperRectangle.Y + upperRectangle.Height);
            upperPath.AddLine(upperRectangle.X, upperRectangle.Y + upperRectangle.Height, upperRectangle.X + upperRectangle.Width, upperRectangle.Y + upperRectangle.Height);
            // The gray choice is made per colour: the owner must be disabled and also have
            // GrayWhenDisabled set, otherwise the configured colour is used unchanged.
            var upperStartColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? GetCheckedStartColor().ToGrayscale() : GetCheckedStartColor();
            var upperEndColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? GetCheckedEndColor().ToGrayscale() : GetCheckedEndColor();
            using (LinearGradientBrush upperBrush = new LinearGradientBrush(upperRectangle, upperStartColor, upperEndColor, LinearGradientMode.Vertical)) {
                g.FillPath(upperBrush, upperPath);
            }
        }

        // Clearing the clip before the lower band stops the upper band rectangle from also
        // restricting it.
        g.ResetClip();

        int lowerHeight;
        {
            // Lower band height rounds up: a bounds height of 20 gives Math.Ceiling(9.0) = 9, and
            // a height of 21 gives Math.Ceiling(9.5) = 10. The band starts at bounds.Y +
            // bounds.Height / 2, so it overlaps the upper band and is painted over it.
            lowerHeight = (int)Math.Ceiling(0.5 * (bounds.Height - 2));
        }

        Rectangle lowerRectangle = new Rectangle(bounds.X, bounds.Y + bounds.Height / 2, sectionWidth, lowerHeight);
        g.SetClip(controlPath);
        g.IntersectClip(lowerRectangle);

        using (var lowerPath = new GraphicsPath()) {
            // This arc is 0.75 of the owner height minus 1 wide and the full height minus 1 tall
            // (14 by 19 for a height of 20), sweeping 45 degrees from 215 at x = 1 to shape the
            // lower band's left end.
            lowerPath.AddArc(1, lowerRectangle.Y, (int)(0.75 * (GetOwner().Height - 1)), GetOwner().Height - 1, 215F, 45F);
            // The top edge starts half a thumb width in (9 px at height 20) and the bottom edge
            // below starts a quarter in, so the band's left side slopes; the closing arc from 90
            // to 160 degrees rounds its lower left corner.
            lowerPath.AddLine(lowerRectangle.X + GetScrollPosition() / 2, lowerRectangle.Y, lowerRectangle.X + lowerRectangle.Width, lowerRectangle.Y);
            lowerPath.AddLine(lowerRectangle.X + lowerRectangle.Width, lowerRectangle.Y, lowerRectangle.X + lowerRectangle.Width, lowerRectangle.Y + lowerRectangle.Height);
            lowerPath.AddLine(lowerRectangle.X + GetScrollPosition() / 4, lowerRectangle.Y + lowerRectangle.Height, lowerRectangle.X + lowerRectangle.Width, lowerRectangle.Y + lowerRectangle.Height);
            lowerPath.AddArc(1, 1, GetOwner().Height - 1, GetOwner().Height - 1, 90F, 70F);
            var lowerStartColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? GetLeftTrackStartColor().ToGrayscale() : GetLeftTrackStartColor();
            var lowerEndColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? GetLeftTrackEndColor().ToGrayscale() : GetLeftTrackEndColor();
            using (LinearGradientBrush lowerBrush = new LinearGradientBrush(lowerRectangle, lowerStartColor, lowerEndColor, LinearGradientMode.Vertical)) {
                g.FillPath(lowerBrush, lowerPath);
            }
        }

        // The clip must be cleared again before the lines are drawn.
        g.ResetClip();

        controlRectangle = new Rectangle(0, 0, GetOwner().Width, GetOwner().Height);
        controlPath.Dispose();
        controlPath = CreateRoundedPath(controlRectangle);
        // The clip holds its own region, so the path can be disposed straight after SetClip; the
        // lines and content below stay clipped to the capsule.
        g.SetClip(controlPath);
        controlPath.Dispose();
        var topColor = GetTopLineColor();
        // The lines are grayed under the same condition as the fills.
        var grayTopLine = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
        if (grayTopLine) {
            topColor = topColor.ToGrayscale();
        }

        using (Pen topPen = new Pen(topColor)) {
            // The top line sits 1 px below bounds.Y and extends half a thumb width past the
            // section, like the fills, so it meets the right section's line under the knob.
            g.DrawLine(topPen, bounds.X, bounds.Y + 1, bounds.X + bounds.Width + GetScrollPosition() / 2, bounds.Y + 1);
        }

        var bottomColor = GetBottomLineColor();
        var grayBottomLine = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
        if (grayBottomLine) {
            bottomColor = bottomColor.ToGrayscale();
        }

        using (Pen bottomPen = new Pen(bottomColor)) {
            // The bottom line is 1 px above the bottom of bounds, using the same width as the top
            // line.
            g.DrawLine(bottomPen, bounds.X, bounds.Y + bounds.Height - 1, bounds.X + bounds.Width + GetScrollPosition() / 2, bounds.Y + bounds.Height - 1);
        }

        // Content is drawn when there is an image or non-empty text; an image wins, and OnText is
        // then not drawn at all.
        var hasContent = GetOwner().OnSideImage != null || !string.IsNullOrEmpty(GetOwner().OnText);
        if (hasContent) {
            // The content box is shifted left by the hidden part of the section: with totalWidth
            // 60 and bounds.Width 40 its X is bounds.X + 2 - 20 and its width 58, so content
            // slides in from the left as the section grows and is cut at the capsule edge.
            RectangleF contentRectangle = new RectangleF(bounds.X + 2 - (totalWidth - bounds.Width), 2, totalWidth - 2, GetOwner().Height - 4);
            // IntersectClip combines with the capsule clip still in force, so content is trimmed
            // by both the capsule and the content box.
            g.IntersectClip(contentRectangle);
            var hasImage = GetOwner().OnSideImage != null;
            if (hasImage) {
                var imageSize = GetOwner().OnSideImage.Size;

                // imageX starts at the box's left edge; the alignment checks below may move it.
                int imageX = (int)contentRectangle.X;
                var scaleImage = GetOwner().OnSideScaleImageToFit;
                if (scaleImage) {
                    var canvasSize = new Size((int)contentRectangle.Width, (int)contentRectangle.Height);
                    // Scaled images are placed at the size GrayscaleHelper.FitSize returns for the
                    // image within the content box, and that size is used for both centring and
                    // the destination rectangle.
                    var fittedSize = GrayscaleHelper.FitSize(imageSize, canvasSize);
                    var isCentered = GetOwner().OnSideAlignment == Alignments.Alignment.Center;
                    if (isCentered) {
                        // Centring splits the spare width evenly: a box 58 wide and an image 18
                        // wide put the image 20 px from the box's left edge.
                        imageX = (int)(contentRectangle.X + ((float)contentRectangle.Width - fittedSize.Width) / 2);
                    } else {
                        var isNear = GetOwner().OnSideAlignment == Alignments.Alignment.Near;
                        if (isNear) {
                            // On this side Near places the image flush against the content box's
                            // right edge; any other alignment keeps it at the left edge.
                            imageX = (int)(contentRectangle.X + contentRectangle.Width - fittedSize.Width);
                        }
                    }
                    // The image is always centred vertically in the box, whatever the horizontal
                    // alignment.
                    var imageRectangle = new Rectangle(imageX, (int)(contentRectangle.Y + ((float)contentRectangle.Height - fittedSize.Height) / 2), fittedSize.Width, fittedSize.Height);

                    var grayImage = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
                    if (grayImage) {

                        // The grayed draw passes the full source rectangle in pixels plus the
                        // attributes from GrayscaleHelper.CreateGrayscaleAttributes, and scales to
                        // imageRectangle like the plain draw.
                        g.DrawImage(GetOwner().OnSideImage, imageRectangle, 0, 0, GetOwner().OnSideImage.Width, GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
                    } else {
                        g.DrawImage(GetOwner().OnSideImage, imageRectangle);
                    }
                } else {
                    var isCentered = GetOwner().OnSideAlignment == Alignments.Alignment.Center;
                    if (isCentered) {
                        imageX = (int)(contentRectangle.X + ((float)contentRectangle.Width - imageSize.Width) / 2);
                    } else {
                        var isNear = GetOwner().OnSideAlignment == Alignments.Alignment.Near;
                        if (isNear) {
                            imageX = (int)(contentRectangle.X + contentRectangle.Width - imageSize.Width);
                        }
                    }
                    var imageRectangle = new Rectangle(imageX, (int)(contentRectangle.Y + ((float)contentRectangle.Height - imageSize.Height) / 2), imageSize.Width, imageSize.Height);

                    var grayImage = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
                    if (grayImage) {

                        g.DrawImage(GetOwner().OnSideImage, imageRectangle, 0, 0, GetOwner().OnSideImage.Width, GetOwner().OnSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
                    } else {
                        // DrawImageUnscaled draws at the rectangle's location at the image's own
                        // size, so this branch never stretches the image.
                        g.DrawImageUnscaled(GetOwner().OnSideImage, imageRectangle);
                    }
                }
            } else {
                var hasText = !string.IsNullOrEmpty(GetOwner().OnText);
                if (hasText) {
                    // The text is measured with OnFont on this Graphics so the layout rectangle
                    // matches how it will render.
                    var textSize = g.MeasureString(GetOwner().OnText, GetOwner().OnFont);
                    var textX = contentRectangle.X;
                    var isCentered = GetOwner().OnSideAlignment == Alignments.Alignment.Center;
                    if (isCentered) {
                        // Text is positioned by the same rules as images: centred, flush right for
                        // Near, otherwise at the left edge.
                        textX = contentRectangle.X + ((float)contentRectangle.Width - textSize.Width) / 2;
                    } else {
                        var isNear = GetOwner().OnSideAlignment == Alignments.Alignment.Near;
                        if (isNear) {
                            textX = contentRectangle.X + contentRectangle.Width - textSize.Width;
                        }
                    }
                    // The layout rectangle is exactly the measured size and centred vertically, so
                    // DrawString places the text without further alignment.
                    var textRectangle = new RectangleF(textX, contentRectangle.Y + ((float)contentRectangle.Height - textSize.Height) / 2, textSize.Width, textSize.Height);

                    var textColor = GetOwner().OnForeColor;
                    var grayText = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
                    if (grayText) {
                        textColor = textColor.ToGrayscale();
                    }

                    using (SolidBrush textBrush = new SolidBrush(textColor)) {
                        g.DrawString(GetOwner().OnText, GetOwner().OnFont, textBrush, textRectangle);
                    }
                }
            }
        }

        // Resetting leaves no clip behind for the next painting step on the same Graphics.
        g.ResetClip();
    }
    /// <summary>
    /// Paints the off side with the same sequence as PaintLeftSection, except the bands reach back
    /// under the knob to the left instead of forward, they are shaped at the right end of the
    /// capsule, and OffText or OffSideImage are laid out from bounds.X.
    /// </summary>
    public override void PaintRightSection(Graphics g, Rectangle bounds, int totalWidth) {
        g.SmoothingMode = SmoothingMode.HighQuality;
        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
        int upperHeight;
        {
            // Same 80% upper band height as the left section: 14 for a bounds height of 20.
            upperHeight = (int)(0.8 * (bounds.Height - 2));
        }
        // The thumb width decides how far this section reaches left; for an owner height of 20 it
        // is 18.
        Rectangle thumbRectangle = GetThumbBounds();

        Rectangle controlRectangle = new Rectangle(0, 0, GetOwner().Width, GetOwner().Height);
        var controlPath = CreateRoundedPath(controlRectangle);


        // Half the thumb is added to the section width and the band is moved left by the same
        // amount, minus 1 px, so it covers the area under the knob's right half.
        int sectionWidth = bounds.Width + thumbRectangle.Width / 2;
        Rectangle upperRectangle = new Rectangle(bounds.X - thumbRectangle.Width / 2, bounds.Y + 1, sectionWidth - 1, upperHeight - 1);
        g.SetClip(controlPath);
        g.IntersectClip(upperRectangle);
        using (GraphicsPath upperPath = new GraphicsPath()) {
            upperPath.AddLine(upperRectangle.X, upperRectangle.Y, upperRectangle.X + upperRectangle.Width, upperRectangle.Y);
            // The arc's box is placed so its right edge sits 1 px past the band's right edge and 1
            // px above its top; it sweeps 115 degrees from 270 to round the band's upper right
            // end.
            upperPath.AddArc(upperRectangle.X + upperRectangle.Width - GetOwner().Height + 1, upperRectangle.Y - 1, GetOwner().Height, GetOwner().Height, 270F, 115F);
            upperPath.AddLine(upperRectangle.X + upperRectangle.Width, upperRectangle.Y + upperRectangle.Height, upperRectangle.X, upperRectangle.Y + upperRectangle.Height);
            upperPath.AddLine(upperRectangle.X, upperRectangle.Y + upperRectangle.Height, upperRectangle.X, upperRectangle.Y);
            var upperStartColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? GetRightTrackStartColor().ToGrayscale() : GetRightTrackStartColor();
            var upperEndColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? GetRightTrackEndColor().ToGrayscale() : GetRightTrackEndColor();
            using (LinearGradientBrush upperBrush = new LinearGradientBrush(upperRectangle, upperStartColor, upperEndColor, LinearGradientMode.Vertical)) {
                g.FillPath(upperBrush, upperPath);
            }
        }

        g.ResetClip();

        int lowerHeight;
        {
            lowerHeight = (int)Math.Ceiling(0.5 * (bounds.Height - 2));
        }

        // The lower band uses the same leftward extension, the same width and the same half-height
        // start as the upper one, and is painted over it.
        Rectangle lowerRectangle = new Rectangle(bounds.X - thumbRectangle.Width / 2, bounds.Y + bounds.Height / 2, sectionWidth - 1, lowerHeight);
        g.SetClip(controlPath);
        g.IntersectClip(lowerRectangle);
        using (GraphicsPath lowerPath = new GraphicsPath()) {
            lowerPath.AddLine(lowerRectangle.X, lowerRectangle.Y, lowerRectangle.X + lowerRectangle.Width, lowerRectangle.Y);
            // A narrow arc (0.75 of height minus 1 wide) sweeps 45 degrees from 270 at the band's
            // right end, then the next arc follows the capsule's right end circle from 20 to 90
            // degrees to round the lower right corner.
            lowerPath.AddArc(lowerRectangle.X + lowerRectangle.Width - (int)(0.75 * (GetOwner().Height - 1)), lowerRectangle.Y, (int)(0.75 * (GetOwner().Height - 1)), GetOwner().Height - 1, 270F, 45F);
            // This arc's box is the capsule's right end circle in owner coordinates, not the band
            // rectangle.
            lowerPath.AddArc(GetOwner().Width - GetOwner().Height, 0, GetOwner().Height, GetOwner().Height, 20F, 70F);
            lowerPath.AddLine(lowerRectangle.X + lowerRectangle.Width, lowerRectangle.Y + lowerRectangle.Height, lowerRectangle.X, lowerRectangle.Y + lowerRectangle.Height);
            lowerPath.AddLine(lowerRectangle.X, lowerRectangle.Y + lowerRectangle.Height, lowerRectangle.X, lowerRectangle.Y);
            var lowerStartColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? GetRightTrackLowerStartColor().ToGrayscale() : GetRightTrackLowerStartColor();
            var lowerEndColor = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? GetRightTrackLowerEndColor().ToGrayscale() : GetRightTrackLowerEndColor();
            using (LinearGradientBrush lowerBrush = new LinearGradientBrush(lowerRectangle, lowerStartColor, lowerEndColor, LinearGradientMode.Vertical)) {
                g.FillPath(lowerBrush, lowerPath);
            }
        }

        g.ResetClip();

        controlRectangle = new Rectangle(0, 0, GetOwner().Width, GetOwner().Height);
        controlPath.Dispose();
        controlPath = CreateRoundedPath(controlRectangle);
        g.SetClip(controlPath);
        controlPath.Dispose();
        var topColor = GetRightTopLineColor();
        var grayTopLine = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
        if (grayTopLine) {
            topColor = topColor.ToGrayscale();
        }

        using (Pen topPen = new Pen(topColor)) {
            // Both edge lines start half a thumb width left of bounds and stop at the section's
            // right edge, so they join the left section's lines under the knob.
            g.DrawLine(topPen, bounds.X - thumbRectangle.Width / 2, bounds.Y + 1, bounds.X + bounds.Width, bounds.Y + 1);
        }

        var bottomColor = GetRightBottomLineColor();
        var grayBottomLine = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
        if (grayBottomLine) {
            bottomColor = bottomColor.ToGrayscale();
        }

        using (Pen bottomPen = new Pen(bottomColor)) {
            g.DrawLine(bottomPen, bounds.X - thumbRectangle.Width / 2, bounds.Y + bounds.Height - 1, bounds.X + bounds.Width, bounds.Y + bounds.Height - 1);
        }

        var hasContent = GetOwner().OffSideImage != null || !string.IsNullOrEmpty(GetOwner().OffText);
        if (hasContent) {
            // Unlike the left side, the content box starts at bounds.X with width totalWidth - 2,
            // so content stays anchored to the section's left edge and any overflow to the right
            // is cut by the capsule clip.
            RectangleF contentRectangle = new RectangleF(bounds.X, 2, totalWidth - 2, GetOwner().Height - 4);
            g.IntersectClip(contentRectangle);
            var hasImage = GetOwner().OffSideImage != null;
            if (hasImage) {
                var imageSize = GetOwner().OffSideImage.Size;

                int imageX = (int)contentRectangle.X;
                var scaleImage = GetOwner().OffSideScaleImageToFit;
                if (scaleImage) {
                    var canvasSize = new Size((int)contentRectangle.Width, (int)contentRectangle.Height);
                    var fittedSize = GrayscaleHelper.FitSize(imageSize, canvasSize);
                    var isCentered = GetOwner().OffSideAlignment == Alignments.Alignment.Center;
                    if (isCentered) {
                        imageX = (int)(contentRectangle.X + ((float)contentRectangle.Width - fittedSize.Width) / 2);
                    } else {
                        var isFar = GetOwner().OffSideAlignment == Alignments.Alignment.Far;
                        if (isFar) {
                            // On this side Far places the image flush against the box's right
                            // edge; Near and any other value keep it at the left edge.
                            imageX = (int)(contentRectangle.X + contentRectangle.Width - fittedSize.Width);
                        }
                    }
                    var imageRectangle = new Rectangle(imageX, (int)(contentRectangle.Y + ((float)contentRectangle.Height - fittedSize.Height) / 2), fittedSize.Width, fittedSize.Height);
                    var grayImage = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
                    if (grayImage) {

                        g.DrawImage(GetOwner().OffSideImage, imageRectangle, 0, 0, GetOwner().OffSideImage.Width, GetOwner().OffSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
                    } else {
                        g.DrawImage(GetOwner().OffSideImage, imageRectangle);
                    }
                } else {
                    var isCentered = GetOwner().OffSideAlignment == Alignments.Alignment.Center;
                    if (isCentered) {
                        imageX = (int)(contentRectangle.X + ((float)contentRectangle.Width - imageSize.Width) / 2);
                    } else {
                        var isFar = GetOwner().OffSideAlignment == Alignments.Alignment.Far;
                        if (isFar) {
                            // Same Far rule for an unscaled image; the image keeps its own size
                            // here.
                            imageX = (int)(contentRectangle.X + contentRectangle.Width - imageSize.Width);
                        }
                    }
                    var imageRectangle = new Rectangle(imageX, (int)(contentRectangle.Y + ((float)contentRectangle.Height - imageSize.Height) / 2), imageSize.Width, imageSize.Height);

                    var grayImage = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
                    if (grayImage) {

                        g.DrawImage(GetOwner().OffSideImage, imageRectangle, 0, 0, GetOwner().OffSideImage.Width, GetOwner().OffSideImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
                    } else {
                        g.DrawImageUnscaled(GetOwner().OffSideImage, imageRectangle);
                    }
                }
            } else {
                var hasText = !string.IsNullOrEmpty(GetOwner().OffText);
                if (hasText) {
                    var textSize = g.MeasureString(GetOwner().OffText, GetOwner().OffFont);
                    var textX = contentRectangle.X;
                    var isCentered = GetOwner().OffSideAlignment == Alignments.Alignment.Center;
                    if (isCentered) {
                        textX = contentRectangle.X + ((float)contentRectangle.Width - textSize.Width) / 2;
                    } else {
                        var isFar = GetOwner().OffSideAlignment == Alignments.Alignment.Far;
                        if (isFar) {
                            // Text follows the same Far rule, and then is centred vertically like
                            // the images.
                            textX = contentRectangle.X + contentRectangle.Width - textSize.Width;
                        }
                    }
                    var textRectangle = new RectangleF(textX, contentRectangle.Y + ((float)contentRectangle.Height - textSize.Height) / 2, textSize.Width, textSize.Height);

                    var textColor = GetOwner().OffForeColor;
                    var grayText = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
                    if (grayText) {
                        textColor = textColor.ToGrayscale();
                    }

                    using (SolidBrush textBrush = new SolidBrush(textColor)) {
                        g.DrawString(GetOwner().OffText, GetOwner().OffFont, textBrush, textRectangle);
                    }
                }
            }
        }

        g.ResetClip();

    }
    /// <summary>
    /// Paints the knob from the outside in, each layer 1 px smaller: a clipped outline ellipse, a
    /// solid fill, a solid shine, then a vertical gradient, then strokes the capsule outline and
    /// finally draws the optional button image. For an 18 px thumb the outline is 20 px and the
    /// fill 18, the shine 16 and the gradient 14, so the fill and shine remain as 1 px rings.
    /// bounds is a copy, so the shifts and resizes here do not change the caller's rectangle.
    /// </summary>
    public override void PaintThumb(Graphics g, Rectangle bounds) {

        Image buttonImage;
        int imageX;
        Color gradientEndColor, fillColor, shineColor, gradientStartColor;
        Alignments.IconAlign imageAlignment;

        // While a side is pressed, the knob moves 1 px toward the other side as press feedback.
        // This applies only to the local bounds, not to GetThumbBounds.
        if (GetOwner().IsLeftSidePressed) {
            bounds.X = bounds.X + 1;
        } else {
            if (GetOwner().IsRightSidePressed) {
                bounds.X = bounds.X - 1;
            }
        }

        g.SmoothingMode = SmoothingMode.HighQuality;
        g.PixelOffsetMode = PixelOffsetMode.HighQuality;

        // Growing bounds by 1 px on every side makes the outline ellipse surround the fill instead
        // of lying on its edge.
        bounds.Inflate(1, 1);

        var outlineClip = new Rectangle(bounds.Location, bounds.Size);
        // Shrinking the clip by 1 px at top and bottom trims the outline ellipse where it would
        // touch the capsule's edges.
        outlineClip.Inflate(0, -1);

        var clipLeftPressed = GetOwner().IsLeftSidePressed;
        if (clipLeftPressed) {
            // With the left side pressed, only the right half of the outline is kept, so the
            // outline shows on the side away from the pressed one.
            outlineClip.X = outlineClip.X + outlineClip.Width / 2;
            outlineClip.Width = outlineClip.Width / 2;
        } else {
            if (GetOwner().IsRightSidePressed) {
                // With the right side pressed, only the left half is kept.
                outlineClip.Width = outlineClip.Width / 2;
            }
        }

        // This rectangle clip replaces any earlier clip, so the outline is not limited to the
        // capsule.
        g.SetClip(outlineClip);


        // The outline is grayed under the same disabled-and-GrayWhenDisabled rule as every other
        // colour.
        var thumbOutline = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? GetThumbOutlineColor().ToGrayscale() : GetThumbOutlineColor();

        using (Pen thumbOutlinePen = new Pen(thumbOutline)) {


            g.DrawEllipse(thumbOutlinePen, bounds);
        }

        g.ResetClip();

        // Back to the unshifted thumb size for the solid fill.
        bounds.Inflate(-1, -1);
        fillColor = GetThumbFillColor();
        // Pressed is checked before hovered, so a pressed knob always shows the pressed colour
        // even while hovered; graying is applied afterwards to whichever colour won.
        var fillPressed = GetOwner().IsButtonPressed;
        if (fillPressed) {
            fillColor = GetThumbPressedStartColor();
        } else {
            var fillHovered = GetOwner().IsButtonHovered;
            if (fillHovered) {
                fillColor = GetThumbHoverStartColor();
            }
        }
        var grayFill = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
        if (grayFill) {
            fillColor = fillColor.ToGrayscale();
        }

        using (SolidBrush fillBrush = new SolidBrush(fillColor)) {
            g.FillEllipse(fillBrush, bounds);
        }

        // One pixel in from the fill, so the fill stays visible as a 1 px ring.
        bounds.Inflate(-1, -1);
        shineColor = GetThumbShineColor();
        var shinePressed = GetOwner().IsButtonPressed;
        if (shinePressed) {
            shineColor = GetThumbPressedShineColor();
        } else {
            var shineHovered = GetOwner().IsButtonHovered;
            if (shineHovered) {
                shineColor = GetThumbHoverShineColor();
            }
        }
        var grayShine = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
        if (grayShine) {
            shineColor = shineColor.ToGrayscale();
        }

        using (SolidBrush shineBrush = new SolidBrush(shineColor)) {
            g.FillEllipse(shineBrush, bounds);
        }

        // Two pixels in from the fill; the gradient covers the rest of the shine, leaving it as a
        // ring as well.
        bounds.Inflate(-1, -1);
        gradientStartColor = GetThumbGradientStartColor();
        var startPressed = GetOwner().IsButtonPressed;
        if (startPressed) {
            // When pressed the gradient's top stop is thumbPressedEndColor and, when only hovered,
            // thumbHoverGradientColor.
            gradientStartColor = GetThumbPressedEndColor();
        } else {
            var startHovered = GetOwner().IsButtonHovered;
            if (startHovered) {
                gradientStartColor = GetThumbHoverGradientColor();
            }
        }
        var grayStart = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
        if (grayStart) {
            gradientStartColor = gradientStartColor.ToGrayscale();
        }
        // The bottom stop follows the same precedence: pressed, then hovered, then normal.
        gradientEndColor = GetThumbGradientEndColor();
        var endPressed = GetOwner().IsButtonPressed;
        if (endPressed) {
            gradientEndColor = GetThumbPressedGradientColor();
        } else {
            var endHovered = GetOwner().IsButtonHovered;
            if (endHovered) {
                gradientEndColor = GetThumbHoverEndColor();
            }
        }
        var grayEnd = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
        if (grayEnd) {
            gradientEndColor = gradientEndColor.ToGrayscale();
        }

        using (LinearGradientBrush gradientBrush = new LinearGradientBrush(bounds, gradientStartColor, gradientEndColor, LinearGradientMode.Vertical)) {
            g.FillEllipse(gradientBrush, bounds);
        }

        // These compositing settings stay on the Graphics after this method returns, like the
        // smoothing and pixel offset modes set above.
        g.CompositingMode = CompositingMode.SourceOver;
        g.CompositingQuality = CompositingQuality.HighQuality;

        // The capsule outline is stroked after the knob layers, so in this method it lies over any
        // part of the knob that meets the capsule edge; the clip was already cleared, so the whole
        // outline is drawn.
        Rectangle controlRectangle = new Rectangle(0, 0, GetOwner().Width, GetOwner().Height);
        using (var controlPath = CreateRoundedPath(controlRectangle)) {
            var outline = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? GetOutlineColor().ToGrayscale() : GetOutlineColor();

            using (Pen outlinePen = new Pen(outline)) {
                g.DrawPath(outlinePen, controlPath);
            }
        }
        g.ResetClip();
        // ButtonImage takes precedence; only when it is null does Checked choose between
        // OnButtonImage and OffButtonImage. If the chosen image is null, nothing more is drawn.
        buttonImage = GetOwner().ButtonImage ?? (GetOwner().Checked ? GetOwner().OnButtonImage : GetOwner().OffButtonImage);
        var hasButtonImage = buttonImage != null;
        if (hasButtonImage) {
            var imageSize = buttonImage.Size;
            // The clip is the circle at GetThumbBounds(), not the shifted bounds. While a side
            // is pressed, the image can lose up to a pixel at one edge.
            using (var circlePath = CreateCirclePath()) g.SetClip(circlePath);
            // Alignment and the scale setting use the same precedence as the image, so they always
            // come from the same source as the image drawn.
            imageAlignment = GetOwner().ButtonImage != null ? GetOwner().ButtonAlignment : GetOwner().Checked ? GetOwner().OnButtonAlignment : GetOwner().OffButtonAlignment;
            // The image is laid out inside the innermost, gradient-sized bounds, not the full
            // thumb square; imageX starts at its left edge.
            imageX = bounds.X;
            var scaleImageSetting = GetOwner().ButtonImage != null ? GetOwner().ButtonScaleImageToFit : GetOwner().Checked ? GetOwner().OnButtonScaleImageToFit : GetOwner().OffButtonScaleImageToFit;
            var scaleImage = scaleImageSetting;
            if (scaleImage) {
                var canvasSize = bounds.Size;
                var fittedSize = GrayscaleHelper.FitSize(imageSize, canvasSize);
                // Center splits the spare width evenly, Right places the image flush with the
                // right edge, and any other value keeps it at the left edge.
                var isCentered = imageAlignment == Alignments.IconAlign.Center;
                if (isCentered) {
                    imageX = (int)(bounds.X + ((float)bounds.Width - fittedSize.Width) / 2);
                } else {
                    var isRight = imageAlignment == Alignments.IconAlign.Right;
                    if (isRight) {
                        imageX = (int)(bounds.X + bounds.Width - fittedSize.Width);
                    }
                }
                // The image is centred vertically within the inner bounds using the fitted size
                // from GrayscaleHelper.FitSize.
                var imageRectangle = new Rectangle(imageX, (int)(bounds.Y + ((float)bounds.Height - fittedSize.Height) / 2), fittedSize.Width, fittedSize.Height);

                var grayImage = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
                if (grayImage) {

                    g.DrawImage(buttonImage, imageRectangle, 0, 0, buttonImage.Width, buttonImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
                } else {
                    g.DrawImage(buttonImage, imageRectangle);
                }
            } else {
                var isCentered = imageAlignment == Alignments.IconAlign.Center;
                if (isCentered) {
                    imageX = (int)(bounds.X + ((float)bounds.Width - imageSize.Width) / 2);
                } else {
                    var isRight = imageAlignment == Alignments.IconAlign.Right;
                    if (isRight) {
                        imageX = (int)(bounds.X + bounds.Width - imageSize.Width);
                    }
                }
                // Unscaled images keep their own size; one larger than the inner bounds extends
                // past them and is cut by the circle clip.
                var imageRectangle = new Rectangle(imageX, (int)(bounds.Y + ((float)bounds.Height - imageSize.Height) / 2), imageSize.Width, imageSize.Height);

                var grayImage = !GetOwner().Enabled && GetOwner().GrayWhenDisabled;
                if (grayImage) {

                    g.DrawImage(buttonImage, imageRectangle, 0, 0, buttonImage.Width, buttonImage.Height, GraphicsUnit.Pixel, GrayscaleHelper.CreateGrayscaleAttributes());
                } else {
                    g.DrawImageUnscaled(buttonImage, imageRectangle);
                }
            }
            // Clearing the circle clip stops it from limiting later drawing on this Graphics.
            g.ResetClip();
        }
    }
    /// <summary>
    /// Builds a closed stadium: a half circle of diameter rectangle.Height at each end joined by
    /// straight edges. For (0,0,50,20) the left arc box is (0,0,20,20) sweeping 180 degrees from
    /// 90, and the right is (30,0,20,20) sweeping 180 from 270. The caller owns the returned path
    /// and must dispose it.
    /// </summary>
    public GraphicsPath CreateRoundedPath(Rectangle rectangle) {
        var gp = new GraphicsPath();

        gp.AddArc(rectangle.X, rectangle.Y, rectangle.Height, rectangle.Height, 90F, 180F);
        // Starting the second arc at 270 carries the path from the top of the left end across to
        // the right end; the line between them is added implicitly.
        gp.AddArc(rectangle.X + rectangle.Width - rectangle.Height, rectangle.Y, rectangle.Height, rectangle.Height, 270F, 180F);
        // Closing the figure adds the bottom straight edge from the end of the right arc back to
        // the start of the left arc.
        gp.CloseFigure();
        var path = gp;
        return path;
    }
    /// <summary>
    /// Returns a full circle whose diameter is the thumb's height, placed at GetThumbBounds(); the
    /// caller must dispose it.
    /// </summary>
    public GraphicsPath CreateCirclePath() {
        Rectangle thumbRectangle = GetThumbBounds();
        var gp = new GraphicsPath();

        gp.AddArc(thumbRectangle.X, thumbRectangle.Y, thumbRectangle.Height, thumbRectangle.Height, 0F, 360F);
        var path = gp;
        return path;
    }
    /// <summary>
    /// Returns the owner height minus 2, so a 20 px tall switch gives 18. The same figure serves as
    /// the thumb's side length (see GetThumbBounds) and as the extra width the left section's
    /// fill and lines reach past its bounds.
    /// </summary>
    public override int GetScrollPosition() {
        // An owner 2 px tall gives 0 here, and so a zero-size thumb from GetThumbBounds.
        int size = GetOwner().Height - 2;
        return size;
    }
    /// <summary>
    /// Uses GetScrollPosition as the side length, so the thumb is a square that shrinks and grows
    /// with the owner's height.
    /// </summary>
    public override Rectangle GetThumbBounds() {
        int size = GetScrollPosition();
        Rectangle rectangle = GetThumbBounds(size);
        return rectangle;
    }
    public override Rectangle GetThumbBounds(int size) {
        // X comes straight from the owner's ButtonValue and Y is fixed at 1: with height 20 and
        // ButtonValue 30 the result is (30, 1, 18, 18), leaving 1 px above and below the thumb.
        Rectangle rectangle = new Rectangle(GetOwner().ButtonValue, 1, size, size);
        var result = rectangle;
        return result;
    }
}
