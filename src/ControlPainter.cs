/*
 * Base for painters that draw a slider-like control owned by an Alignments instance that is
 * attached through SetOwner. Paint fills the background and then draws the track. PaintWithThumb
 * splits the owner's width into the part left of the thumb, the part right of it and the thumb
 * itself, then draws them in that order. Subclasses supply the drawing primitives and the thumb
 * geometry. Both entry points draw nothing until an owner is set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

internal abstract class ControlPainter
{
    private Alignments owner;

    public abstract void PaintTrack(Graphics g, Rectangle bounds);

    public abstract void PaintLeftSection(Graphics g, Rectangle bounds, int range);

    public abstract void PaintRightSection(Graphics g, Rectangle bounds, int range);

    public abstract void PaintThumb(Graphics g, Rectangle bounds);

    public abstract int GetScrollPosition();

    public abstract Rectangle GetThumbBounds();

    public abstract Rectangle GetThumbBounds(int position);

    protected ControlPainter()
    {
    }

    internal void SetOwner(Alignments control)
    {
        owner = control;
    }

    internal Alignments GetOwner()
    {
        return owner;
    }

    public void Paint(PaintEventArgs e)
    {
        if (owner == null)
        {
            return;
        }
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        Rectangle bounds = new Rectangle(0, 0, owner.Width, owner.Height);
        // The background goes first so that the track is drawn over it.
        FillBackground(e.Graphics, bounds);
        PaintTrack(e.Graphics, bounds);
    }

    public void PaintWithThumb(PaintEventArgs e)
    {
        if (owner == null)
        {
            return;
        }
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        Rectangle thumb = GetThumbBounds();
        // This is how far the thumb can travel. For a 200-pixel-wide owner and a 20-pixel thumb it
        // is 180, and both side sections receive that same value.
        int range = GetOwner().Width - thumb.Width;
        // The left section spans from the owner's left edge to the thumb's left edge. It is
        // skipped when the thumb sits at X 0.
        if (thumb.X > 0)
        {
            Rectangle left = new Rectangle(0, 0, thumb.X, GetOwner().Height);
            if (left.Width > 0)
            {
                PaintLeftSection(e.Graphics, left, range);
            }
        }
        int thumbRight = thumb.X + thumb.Width;
        // The right section runs from the thumb's right edge to the owner's right edge. It is
        // skipped when the thumb touches or passes that edge.
        if (thumbRight < GetOwner().Width)
        {
            Rectangle right = new Rectangle(thumb.X + thumb.Width, 0, GetOwner().Width - thumb.X - thumb.Width, GetOwner().Height);
            if (right.Width > 0)
            {
                PaintRightSection(e.Graphics, right, range);
            }
        }
        // The thumb is drawn last, over both sections.
        PaintThumb(e.Graphics, thumb);
    }

    public void FillBackground(Graphics g, Rectangle bounds)
    {
        // Requires an owner, which Paint checks before calling here. A disabled owner with
        // GrayWhenDisabled set gets a grayscale version of its back colour; otherwise the back
        // colour is used unchanged.
        Color color = !GetOwner().Enabled && GetOwner().GrayWhenDisabled ? ColorExtensions.ToGrayscale(GetOwner().BackColor) : GetOwner().BackColor;
        Brush brush = new SolidBrush(color);
        try
        {
            g.FillRectangle(brush, bounds);
        }
        finally
        {
            // The brush is disposed in finally, so it is released even if FillRectangle throws.
            brush.Dispose();
        }
    }
}
