using System.Windows.Forms;

internal sealed class MainForm : Form
{
	private readonly SpectrumView spectrumView = new SpectrumView();

	public MainForm()
	{
		Text = "RF Client";
		ClientSize = new System.Drawing.Size(1024, 700);
		spectrumView.Dock = DockStyle.Fill;
		Controls.Add(spectrumView);
	}
}
