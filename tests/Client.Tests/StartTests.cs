using System.Windows.Forms;
using Xunit;

public class StartTests
{
	[Fact]
	public void MainWindowOpensAndCloses()
	{
		using (var form = new MainForm())
		{
			form.Show();
			// Lets the queued show messages run, so Visible reflects the shown form.
			Application.DoEvents();
			Assert.True(form.Visible);
			form.Close();
		}
	}
}
