using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Owner-drawn two-state switch: an "on" field left of the thumb, an "off" field right of it.
/// Click or drag the thumb to toggle. The style picks one of the seven ControlPainter renderers.
/// </summary>
internal class Alignments : Control
{
	internal enum Alignment
	{
		Near,
		Center,
		Far
	}

	internal enum IconAlign
	{
		Left,
		Center,
		Right
	}

	internal enum ButtonStyle
	{
		Item,
		ArrowTab,
		Button,
		Rounded,
		DropDownButton,
		ToggleSwitch,
		SlantedTab
	}

	private ControlPainter renderer;
	private ButtonStyle style;
	private bool isChecked;
	private bool dragged;
	private int dragOffset;

	public event EventHandler CheckedChanged;

	public Alignments()
	{
		// Double buffering with all painting in OnPaint keeps the redraws during a drag from
		// flickering.
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		Size = new Size(50, 19);
		OnFont = OffFont = Font;
		// Setting the style creates the renderer, so it is never null after construction; OnPaint,
		// the mouse handlers and Checked rely on that.
		ShiftPosition = ButtonStyle.Item;
	}

	public bool GrayWhenDisabled { get; set; } = true;
	public bool ShowToolTips { get; set; }
	public int ButtonValue { get; set; }
	public bool IsButtonPressed { get; private set; }
	public bool IsButtonHovered { get; private set; }
	public bool IsLeftSidePressed { get; private set; }
	public bool IsLeftSideHovered { get; private set; }
	public bool IsRightSidePressed { get; private set; }
	public bool IsRightSideHovered { get; private set; }
	public string OnText { get; set; } = "";
	public string OffText { get; set; } = "";
	public Font OnFont { get; set; }
	public Font OffFont { get; set; }
	public Color OnForeColor { get; set; } = Color.Black;
	public Color OffForeColor { get; set; } = Color.Black;
	public Image OnSideImage { get; set; }
	public Image OffSideImage { get; set; }
	public bool OnSideScaleImageToFit { get; set; }
	public bool OffSideScaleImageToFit { get; set; }
	public Alignment OnSideAlignment { get; set; } = Alignment.Center;
	public Alignment OffSideAlignment { get; set; } = Alignment.Center;
	public Image ButtonImage { get; set; }
	public Image OnButtonImage { get; set; }
	public Image OffButtonImage { get; set; }
	public bool ButtonScaleImageToFit { get; set; }
	public bool OnButtonScaleImageToFit { get; set; }
	public bool OffButtonScaleImageToFit { get; set; }
	public IconAlign ButtonAlignment { get; set; } = IconAlign.Center;
	public IconAlign OnButtonAlignment { get; set; } = IconAlign.Center;
	public IconAlign OffButtonAlignment { get; set; } = IconAlign.Center;

	/// <summary>
	/// The style, which picks the renderer.
	/// </summary>
	public ButtonStyle ShiftPosition
	{
		get => style;
		set
		{
			style = value;
			// The array order must follow ButtonStyle, because the enum value indexes it; a value
			// outside the seven throws IndexOutOfRangeException.
			ControlPainter[] renderers = { new ItemRenderer(), new ArrowTabRenderer(), new ButtonRenderer(), new TabRenderer(), new DropDownButtonRenderer(), new ToggleSwitchRenderer(), new SlantedTabRenderer() };
			UpdateStateColors(renderers[(int)value]);
		}
	}

	public bool Checked
	{
		get => isChecked;
		set
		{
			// The event fires only on a real change, but the thumb position and repaint are
			// refreshed on every set.
			bool changed = value != isChecked;
			isChecked = value;
			// ButtonValue is the thumb's left edge: 0 when off, Width minus GetScrollPosition when
			// on. If that returns 20 on a 50-wide control, the checked thumb sits at 30.
			ButtonValue = value ? Width - renderer.GetScrollPosition() : 0;
			Invalidate();
			if (changed)
			{
				CheckedChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Paints with the given renderer from now on.
	/// </summary>
	public void UpdateStateColors(ControlPainter painter)
	{
		(renderer as IDisposable)?.Dispose();
		renderer = painter;
		renderer.SetOwner(this);
		ButtonValue = isChecked ? Width - renderer.GetScrollPosition() : 0;
		Invalidate();
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		renderer.Paint(e);
		renderer.PaintWithThumb(e);
	}

	protected override void OnSizeChanged(EventArgs e)
	{
		base.OnSizeChanged(e);
		// Setting Size in the constructor raises this before any renderer exists.
		if (renderer != null)
		{
			ButtonValue = isChecked ? Width - renderer.GetScrollPosition() : 0;
		}
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		Rectangle thumb = renderer.GetThumbBounds();
		IsButtonPressed = thumb.Contains(e.Location);
		IsLeftSidePressed = !IsButtonPressed && e.X < thumb.X;
		IsRightSidePressed = !IsButtonPressed && e.X >= thumb.Right;
		dragged = false;
		// Keeps where inside the thumb the press landed, so the thumb does not jump to the pointer
		// on the first move.
		dragOffset = e.X - ButtonValue;
		Invalidate();
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		Rectangle thumb = renderer.GetThumbBounds();
		if (IsButtonPressed)
		{
			// Clamped to 0 through Width minus the thumb width: on a 50-wide control with a
			// 20-wide thumb, 0 to 30.
			int value = Math.Max(0, Math.Min(Width - thumb.Width, e.X - dragOffset));
			// Any change of position marks the press as a drag until mouse up; a press that never
			// moves is a click.
			dragged |= value != ButtonValue;
			ButtonValue = value;
		}

		IsButtonHovered = thumb.Contains(e.Location);
		IsLeftSideHovered = !IsButtonHovered && e.X < thumb.X;
		IsRightSideHovered = !IsButtonHovered && e.X >= thumb.Right;
		Invalidate();
	}

	/// <summary>
	/// A drag snaps to the nearer end; a click toggles.
	/// </summary>
	protected override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);
		// After a drag the switch goes on when the thumb has passed half of the on position: with
		// an on position of 30, ButtonValue 15 gives 30 >= 30, so on.
		bool value = dragged ? ButtonValue * 2 >= Width - renderer.GetScrollPosition() : !isChecked;
		// The flags are cleared before Checked is set, because its Invalidate should paint the
		// unpressed state.
		IsButtonPressed = IsLeftSidePressed = IsRightSidePressed = false;
		dragged = false;
		Checked = value;
	}

	protected override void OnMouseLeave(EventArgs e)
	{
		base.OnMouseLeave(e);
		IsButtonHovered = IsLeftSideHovered = IsRightSideHovered = false;
		Invalidate();
	}
}
