using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows one image in a resizable window.
/// </summary>
internal sealed class ImageViewer : Form
{
	public ImageViewer(Image image)
	{
		Controls.Add(new PictureBox { Image = image, Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom });
		ClientSize = image.Size;
		StartPosition = FormStartPosition.CenterParent;
	}
}
