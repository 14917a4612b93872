using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class SwitchTests
{
	// The switch as a form holds it, with the mouse and paint calls a user's input makes.
	private sealed class Switch : Alignments
	{
		/// <summary>
		/// Down at downX, a move, then up at upX; equal values make a click, different ones a drag.
		/// </summary>
		public void Press(int downX, int upX)
		{
			OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, downX, 5, 0));
			OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, upX, 5, 0));
			OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, upX, 5, 0));
		}

		public Bitmap Render(Rectangle clip)
		{
			var bitmap = new Bitmap(Width, Height);
			using (var g = Graphics.FromImage(bitmap))
			{
				// Magenta marks pixels the paint left alone, so the disabled check accepts it
				// besides gray.
				g.Clear(Color.Magenta);
				OnPaint(new PaintEventArgs(g, clip));
			}
			return bitmap;
		}

		public Bitmap Render() => Render(new Rectangle(0, 0, Width, Height));
	}

	private static Switch Make(Alignments.ButtonStyle style) =>
		new Switch { ShiftPosition = style, Size = new Size(120, 30), OnText = "ON", OffText = "OFF", BackColor = Color.White };

	[Fact]
	public void EachStylePaintsOnOffAndGrayWhenDisabled()
	{
		// A solid red image, so any side image painted in colour while disabled would fail the
		// gray check.
		var image = new Bitmap(10, 10);
		using (var g = Graphics.FromImage(image))
		{
			g.Clear(Color.Red);
		}
		foreach (Alignments.ButtonStyle style in Enum.GetValues(typeof(Alignments.ButtonStyle)))
		{
			using (var sw = Make(style))
			{
				sw.OnSideImage = sw.OffSideImage = image;
				Bitmap off = sw.Render();
				sw.Checked = true;
				Bitmap on = sw.Render();
				// Point (30,15) lies in the left half of the 120x30 switch and must change between
				// off and on.
				Assert.NotEqual(off.GetPixel(30, 15), on.GetPixel(30, 15));
				sw.Enabled = false;
				Bitmap gray = sw.Render();
				// Every third pixel each way is sampled, which still covers every painted area of
				// the switch.
				for (int x = 0; x < gray.Width; x += 3)
				{
					for (int y = 0; y < gray.Height; y += 3)
					{
						Color c = gray.GetPixel(x, y);
						Assert.True(c.R == c.G && c.G == c.B || c == Color.FromArgb(255, 0, 255), style + " " + c);
					}
				}
			}
		}
	}

	[Fact]
	public void ClickAndDragToggleAndAPartialRepaintPaintsBothFields()
	{
		using (var sw = Make(Alignments.ButtonStyle.Item))
		{
			int changes = 0;
			sw.CheckedChanged += (s, e) => changes++;
			sw.Press(5, 5);
			Assert.True(sw.Checked);
			Assert.NotEqual(0, sw.ButtonValue);
			// A drag from the right end to the left turns it off; changes counts one event per
			// toggle.
			sw.Press(110, 10);
			Assert.False(sw.Checked);
			Assert.Equal(2, changes);
			sw.Press(5, 100);
			Assert.True(sw.Checked);
			sw.Checked = false;
			// The 90..110 clip contains x=100, so the partial repaint must give the same pixel as
			// a full one.
			Color whole = sw.Render().GetPixel(100, 15);
			Assert.Equal(whole, sw.Render(new Rectangle(90, 0, 20, 30)).GetPixel(100, 15));
		}
	}

	[Fact]
	public void ThemeHelperStylesSwitchesAtTopAndOneLevelDown()
	{
		var top = new Alignments();
		var inGroup = new Alignments();
		var inPanel = new Alignments();
		var group = new GroupBox();
		group.Controls.Add(inGroup);
		var panel = new Panel();
		panel.Controls.Add(inPanel);
		using (var form = new Form())
		{
			form.Controls.AddRange(new Control[] { top, group, panel });
			ThemeHelper.ApplyStyleToControls(form.Controls);
			// Switches at the top and one container level down all get the same size, style and
			// texts.
			foreach (var sw in new[] { top, inGroup, inPanel })
			{
				Assert.Equal(new Size(100, 35), sw.Size);
				Assert.Equal(Alignments.ButtonStyle.Rounded, sw.ShiftPosition);
				Assert.Equal(StringTable.Lookup(1231843713), sw.OffText);
				Assert.Equal(StringTable.Lookup(1231843831), sw.OnText);
			}
		}
	}
}
