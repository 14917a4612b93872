using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks the user to type the serial again.
/// </summary>
internal sealed class IdentityDialog : Form
{
	private readonly TextBox identityTextBox = new TextBox { Location = new Point(12, 12), Width = 260 };

	public IdentityDialog()
	{
		var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(116, 44) };
		var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(197, 44) };
		Controls.AddRange(new Control[] { identityTextBox, okButton, cancelButton });
		// Enter closes the dialog with OK, and Escape closes it with Cancel.
		AcceptButton = okButton;
		CancelButton = cancelButton;
		ClientSize = new Size(284, 79);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		StartPosition = FormStartPosition.CenterParent;
		MaximizeBox = false;
		MinimizeBox = false;
	}

	public string GetIdentity()
	{
		// Surrounding spaces are dropped, and an empty box gives an empty string.
		return identityTextBox.Text.Trim();
	}
}
