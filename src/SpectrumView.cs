using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The spectrum view of the main window: on a timer it reads the results ChartWorker hands to
/// its ChartSettings, and draws the visible traces (or the Wi-Fi channel traces, or the history
/// rows), the marker texts and the waterfall image.
/// </summary>
internal sealed class SpectrumView : Control
{
	private static readonly Color[] TraceColors = { Color.Yellow, Color.Lime, Color.Red, Color.DeepSkyBlue, Color.Orange };

	private readonly Timer timer = new Timer();

	private ChartWorker worker;

	private int shownUpdate = -1;

	private Bitmap waterfall;

	public SpectrumView()
	{
		DoubleBuffered = true;
		BackColor = Color.Black;
		ForeColor = Color.Gainsboro;
		// The Windows Forms timer ticks on the UI thread, so RefreshFromWorker can invalidate
		// directly.
		timer.Interval = 200;
		timer.Tick += (sender, e) => RefreshFromWorker();
		timer.Start();
	}

	public void SetWorker(ChartWorker chartWorker)
	{
		worker = chartWorker;
		// -1 makes the next tick repaint even when the new worker's update count matches the old
		// one.
		shownUpdate = -1;
	}

	/// <summary>
	/// Repaints when the worker handed over new results since the last paint.
	/// </summary>
	public void RefreshFromWorker()
	{
		if (worker == null || worker.GetSettings().GetUpdateCount() == shownUpdate)
		{
			return;
		}
		shownUpdate = worker.GetSettings().GetUpdateCount();
		// The view disposes each bitmap it replaces, and the last one on Dispose, so a bitmap
		// taken here belongs to the view.
		waterfall?.Dispose();
		waterfall = worker.GetSettings().GetBitmap();
		Invalidate();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			timer.Dispose();
			waterfall?.Dispose();
		}
		base.Dispose(disposing);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);
		if (worker == null)
		{
			return;
		}
		ChartSettings settings = worker.GetSettings();
		// 40 px on the left hold the amplitude labels and 260 px on the right hold the texts. An
		// 800 x 600 view gives a 540 x 280 plot at (40, 10) and a 540 x 290 waterfall at y = 300.
		Rectangle plot = new Rectangle(40, 10, Math.Max(10, Width - 260), Math.Max(10, Height / 2 - 20));
		Rectangle image = new Rectangle(plot.Left, plot.Bottom + 10, plot.Width, Math.Max(10, Height - plot.Bottom - 20));
		using (Pen grid = new Pen(Color.FromArgb(60, 60, 60)))
		{
			e.Graphics.DrawRectangle(grid, plot);
		}
		float top = settings.GetAmplitudeTop();
		float bottom = settings.GetAmplitudeBottom();
		e.Graphics.DrawString(top.ToString("0"), Font, Brushes.Gray, 2, plot.Top);
		e.Graphics.DrawString(bottom.ToString("0"), Font, Brushes.Gray, 2, plot.Bottom - Font.Height);
		// Wi-Fi mode wins over the history view, which wins over the normal traces.
		if (settings.IsModeActive() && settings.GetOperatingMode() == ChartMath.OperatingMode.MODE_WIFI_ANALYZER)
		{
			DrawTraces(e.Graphics, plot, settings.GetWifiTraces(), top, bottom);
			DrawTexts(e.Graphics, plot, WifiTexts(settings.GetWifiLabels()));
		}
		else if (settings.IsHistoryView() && settings.GetHistory() != null)
		{
			DrawHistory(e.Graphics, plot, settings.GetHistory(), settings.GetHistoryDepth());
		}
		else
		{
			ZedGraph.PointPairList[] traces = settings.GetTraces();
			bool[] visible = settings.GetTraceVisibility();
			if (traces != null)
			{
				ZedGraph.PointPairList[] shown = new ZedGraph.PointPairList[traces.Length];
				for (int i = 0; i < traces.Length; i++)
				{
					// visible needs at least one entry per trace. A hidden trace becomes null but
					// keeps its slot, so the other traces keep their colours.
					shown[i] = visible[i] ? traces[i] : null;
				}
				DrawTraces(e.Graphics, plot, shown, top, bottom);
			}
			ChartSettings2 markers = settings.GetMarkers();
			if (markers != null)
			{
				List<string> texts = new List<string>();
				for (ushort marker = 0; marker < ChartSettings2.MarkerCount; marker++)
				{
					if (markers.IsMarkerSet(marker))
					{
						texts.Add(markers.GetText(marker));
					}
				}
				DrawTexts(e.Graphics, plot, texts);
			}
		}
		// The waterfall is drawn in every mode.
		if (waterfall != null)
		{
			e.Graphics.DrawImage(waterfall, image);
		}
	}

	private static void DrawTraces(Graphics graphics, Rectangle plot, ZedGraph.PointPairList[] traces, float top, float bottom)
	{
		if (traces == null)
		{
			return;
		}
		for (int i = 0; i < traces.Length; i++)
		{
			ZedGraph.PointPairList trace = traces[i];
			// DrawLines needs at least two points.
			if (trace == null || trace.Count < 2)
			{
				continue;
			}
			double first = trace[0].x;
			double last = trace[trace.Count - 1].x;
			PointF[] points = new PointF[trace.Count];
			for (int p = 0; p < trace.Count; p++)
			{
				// Equal first and last X put every point on the left edge.
				double x = last > first ? (trace[p].x - first) / (last - first) : 0.0;
				// Levels are clamped to bottom..top. With top -20 and bottom -120, a level of -70
				// lands half way down.
				double y = (top - Math.Max(bottom, Math.Min(top, trace[p].y))) / (top - bottom);
				points[p] = new PointF((float)(plot.Left + x * plot.Width), (float)(plot.Top + y * plot.Height));
			}
			// Colours repeat by index, so a sixth trace is yellow again.
			using (Pen pen = new Pen(TraceColors[i % TraceColors.Length]))
			{
				graphics.DrawLines(pen, points);
			}
		}
	}

	private static void DrawHistory(Graphics graphics, Rectangle plot, SpectrumHistory history, ushort depth)
	{
		List<float[]> rows = history.GetValues();
		// Rows are drawn from the highest index down, so row 0 comes last, in yellow, over the
		// others.
		for (int row = rows.Count - 1; row >= 0; row--)
		{
			float[] values = rows[row];
			if (values.Length < 2)
			{
				continue;
			}
			PointF[] points = new PointF[values.Length];
			// Each row rises by half the plot height times row/depth, and values scale by the same
			// step. A depth of 0 counts as 1. With height 200 and depth 10, row 4 rises 40 px and
			// a value of 1 adds 10 px.
			float shift = plot.Height * 0.5f * row / Math.Max(1, (int)depth);
			for (int p = 0; p < values.Length; p++)
			{
				points[p] = new PointF(plot.Left + plot.Width * p / (float)(values.Length - 1), plot.Bottom - shift - values[p] * plot.Height * 0.5f / Math.Max(1, (int)depth));
			}
			graphics.DrawLines(row == 0 ? Pens.Yellow : Pens.DimGray, points);
		}
	}

	private static List<string> WifiTexts(List<string>[] labels)
	{
		List<string> texts = new List<string>();
		if (labels != null)
		{
			foreach (List<string> width in labels)
			{
				texts.AddRange(width);
			}
		}
		return texts;
	}

	private void DrawTexts(Graphics graphics, Rectangle plot, List<string> texts)
	{
		float y = plot.Top;
		using (Brush brush = new SolidBrush(ForeColor))
		{
			foreach (string text in texts)
			{
				graphics.DrawString(text, Font, brush, plot.Right + 10, y);
				// Texts stack 4 px apart with no height limit.
				y += graphics.MeasureString(text, Font).Height + 4;
			}
		}
	}
}
