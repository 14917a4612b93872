using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

public class UpdateDialogTests
{
	private static SoftwareUpdateForm Open()
	{
		var data = new DataSet();
		var table = data.Tables.Add(StringTable.Lookup(1231859464));
		foreach (int column in new[] { 1231859579, 1231859644, 1231857750, 1231857852 })
		{
			table.Columns.Add(StringTable.Lookup(column));
		}
		// The texts are stored as base64 of their UTF-8 bytes; the dialog shows them decoded.
		Func<string, string> encode = text => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		table.Rows.Add(encode("short"), encode("original"), DBNull.Value, "help.chm");
		var form = new SoftwareUpdateForm(data, AppUtils.UpdateTarget.RFEWIN_SOFTWARE);
		form.Show();
		Application.DoEvents();
		return form;
	}

	[Fact]
	public void ShowsTheTextsSwitchesThemAndNoCancels()
	{
		using (var form = Open())
		{
			var text = Dialogs.Field<TextBox>(form, "txtDescription");
			Assert.Equal("original", text.Text);
			Assert.EndsWith(StringTable.Lookup(1231859665), Dialogs.Field<Label>(form, "lblWaitForDownload").Text);
			Dialogs.Field<RadioButton>(form, "rbMessageShort").PerformClick();
			Assert.Equal("short", text.Text);
			Dialogs.Field<RadioButton>(form, "rbMessageOriginal").PerformClick();
			Assert.Equal("original", text.Text);
			Assert.Equal(DialogResult.Cancel, Dialogs.Field<Button>(form, "btnNo").DialogResult);
		}
	}

	[Fact]
	public void YesTriesTheHiddenAddressesLogsWhyAndAborts()
	{
		string folder = Path.GetTempPath();
		Environment.SetEnvironmentVariable(StringTable.Lookup(1231858118), folder);
		using (var form = Open())
		using (var dialogs = new Dialogs(Dialogs.Answer(DialogResult.OK)))
		{
			var log = new StringBuilder();
			// Collects each completed message so the reason logged for each tried address can be
			// checked.
			form.AddCompletedHandler((s, e) => log.AppendLine(((LogEventArgs)e).Message));
			Dialogs.Field<Button>(form, "btnYes").PerformClick();
			// With no download succeeding, Yes closes the form with Abort.
			Assert.Equal(DialogResult.Abort, form.DialogResult);
			Assert.Contains(StringTable.Lookup(1231858223) + StringTable.Lookup(1231858018), log.ToString());
			Assert.Contains(StringTable.Lookup(1231858294) + StringTable.Lookup(1231858018), log.ToString());
			Assert.Contains(StringTable.Lookup(1231858434), dialogs.Texts[0]);
			// The attempt also goes into the shared LogBuffer as an UPDATE_SW command.
			Assert.Contains("UPDATE_SW", LogBuffer.TakeBuffer());
		}
	}
}
