using System.Windows.Forms;

internal sealed class MainForm : Form
{
	public MainForm()
	{
		Text = "RF Client";
		ClientSize = new System.Drawing.Size(1024, 700);
	}
}
