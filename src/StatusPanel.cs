using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Paints a status line at the bottom of its host control. Twice a second it asks its handler to
/// refresh the text, so the line follows the port's state.
/// </summary>
internal sealed class StatusPanel
{
	private readonly Control host;
	private readonly Timer timer = new Timer { Interval = 500 };
	private string text = string.Empty;
	private bool progress;

	public StatusPanel(Control host)
	{
		this.host = host;
		host.Disposed += (s, e) => timer.Dispose();
	}

	// Hooks the handler that refreshes the status.
	public void AddRefreshHandler(EventHandler handler)
	{
		timer.Tick += handler;
		timer.Start();
	}

	// Sets the status text.
	public void SetText(string value)
	{
		if (value != text)
		{
			text = value;
			host.Invalidate();
		}
	}

	// Paints the status text, with a bar under it while progress is shown.
	public void PaintStatus(Graphics g)
	{
		Size size = TextRenderer.MeasureText(text, host.Font);
		int top = host.Height - size.Height - 6;
		TextRenderer.DrawText(g, text, host.Font, new Point(6, top), host.ForeColor);
		if (progress)
		{
			g.FillRectangle(SystemBrushes.Highlight, 6, top + size.Height, host.Width - 12, 2);
		}
	}

	// Shows or hides the progress bar.
	public void ShowProgress(bool show)
	{
		progress = show;
		host.Invalidate();
	}
}
