using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class RegistrationTests : IDisposable
{
	private readonly string folder = Path.Combine(Path.GetTempPath(), "reg" + Guid.NewGuid().ToString("N"));

	private RegistrationManager Stored(string serial)
	{
		// Saves through one manager and returns a fresh one on the same file, so callers see only
		// what was written.
		var manager = new RegistrationManager(Path.Combine(folder, "Registration.txt"));
		manager.SetSerial(serial);
		Assert.True(manager.SaveRegistration("Doe" + StringTable.Lookup(1231829322) + "John", "ACME", StringTable.Lookup(1231863233), "1.0", "", "", "Pro"));
		return new RegistrationManager(Path.Combine(folder, "Registration.txt"));
	}

	public void Dispose()
	{
		// Each test has its own temp folder, removed here.
		if (Directory.Exists(folder))
		{
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void RegistrationFormFillsRelabelsAndKeepsOkShutForARefusedSerial()
	{
		var manager = Stored("AB-123");
		using (var form = new RegistrationForm(new RegistrationManager.RegistrationRecord()))
		{
			form.SetRegistration(manager);
			form.Show();
			Application.DoEvents();
			// Created after Show so the form itself is not answered; it OKs the window opened
			// next.
			var dialogs = new Dialogs(Dialogs.Answer(DialogResult.OK));
			Assert.Equal("AB-123", Dialogs.Field<TextBox>(form, "m_SerialTextBox").Text);
			var country = Dialogs.Field<ComboBox>(form, "m_CountryComboBox");
			Assert.True(country.SelectedIndex > 0);
			Assert.Contains((string)country.SelectedItem, form.TakeLog());
			// Labels carry their translation key once the language is applied.
			Assert.Equal(StringTable.Lookup(1231832002), Dialogs.Field<Label>(form, "m_SerialLabel").Text);

			var accept = Dialogs.Field<CheckBox>(form, "m_AcceptCheckBox");
			Assert.False(accept.Enabled);
			Dialogs.Field<Button>(form, "m_LicenseButton").PerformClick();
			Assert.True(accept.Enabled);
			// Stopped here so no later window gets an answer.
			dialogs.Dispose();
			accept.Checked = true;
			// The refused serial keeps OK and Send shut, and so does an empty one.
			Assert.False(Dialogs.Field<Button>(form, "m_OkButton").Enabled);
			Dialogs.Field<TextBox>(form, "m_SerialTextBox").Text = "";
			Assert.False(Dialogs.Field<Button>(form, "m_SendButton").Enabled);

			var flag = Dialogs.Field<PictureBox>(form, "m_FlagPictureBox");
			var before = flag.Image;
			Dialogs.Field<ComboBox>(form, "m_LanguageComboBox").SelectedIndex = (int)Localizer.Language.GERMAN;
			Assert.NotSame(before, flag.Image);
			Assert.Contains("GERMAN", form.TakeLog());
			// The language is static and shared, so it is set back for the following tests.
			Localizer.SetLanguage(Localizer.Language.ENGLISH);
		}
	}

	[Fact]
	public void CancelDefersAndTheStartGoesOn()
	{
		// Cleared first so the assert below shows Register set it.
		RegistrationManager.SetSuspended(false);
		// Cancel on the registration window defers, and Register must then return.
		using (new Dialogs(form => Dialogs.Field<Button>(form, "m_CancelButton").PerformClick()))
		{
			Program.Register(new RegistrationManager(Path.Combine(folder, "Registration.txt")));
		}

		// Read through the private static field suspended.
		Assert.True((bool)typeof(RegistrationManager).GetField("suspended", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
	}

	[Fact]
	public void BehindTheChecksTheRegistrationIsSavedSentAndRefused()
	{
		var manager = Stored("AB-123");
		Assert.Equal("AB-123", manager.GetSerial());
		Assert.Equal("Doe" + StringTable.Lookup(1231829322) + "John", manager.GetRecord().UserName);
		Assert.Equal(StringTable.Lookup(1231863233), manager.GetRecord().ProductName);

		// Send, past the serial check: the prompt, then the serial typed again.
		using (var form = new RegistrationForm(manager.GetRecord()))
		using (new Dialogs(Dialogs.Answer(DialogResult.Yes), Dialogs.Type("ab-123")))
		{
			form.SetRegistration(manager);
			// The serial is retyped in lower case and still accepted.
			Dialogs.Call(form, "SendButton_Click");
			Assert.Equal(DialogResult.OK, form.DialogResult);
		}
		// The report file beside the registration file holds the serial.
		Assert.Contains("SerialNumber=AB-123", File.ReadAllText(Path.Combine(folder, "RegistrationReport.txt")));
		Assert.True(manager.IsReportEnabled());

		using (var config = new ConfigForm("P"))
		{
			config.SetHandler(new RegistrationManager(Path.Combine(folder, "Registration.txt")));
			config.Show();
			Application.DoEvents();
			using (var dialogs = new Dialogs(Dialogs.Answer(DialogResult.OK)))
			{
				Dialogs.Field<Button>(config, "okButton").PerformClick();
				Assert.Contains(dialogs.Texts, t => t.Contains(StringTable.Lookup(1231835067)));
				Assert.Equal(DialogResult.Cancel, config.DialogResult);
			}
		}

		using (var config = new ConfigForm("P"))
		{
			config.SetHandler(manager);
			config.Show();
			Application.DoEvents();
			Assert.Equal("AB-123", Dialogs.Field<TextBox>(config, "serialTextBox").Text);
			string report = null;
			// The first window is answered Yes; the report window's text is taken before it closes
			// with OK.
			manager.SetReportEnabled(false);
			using (new Dialogs(Dialogs.Answer(DialogResult.Yes), form => { report = ((ReportForm)form).MessageLabel.Text; form.DialogResult = DialogResult.OK; }))
			{
				Dialogs.Field<Button>(config, "reportButton").PerformClick();
			}
			Assert.Equal(manager.BuildReport(), report);
			using (var dialogs = new Dialogs(Dialogs.Answer(DialogResult.Yes)))
			{
				// The retry prompt shows the serial; Yes closes the config with Retry.
				Dialogs.Field<Button>(config, "retryButton").PerformClick();
				Assert.Contains(dialogs.Texts, t => t.Contains("AB-123"));
			}
			Assert.Equal(DialogResult.Retry, config.DialogResult);
		}
	}

	[Fact]
	public void ReportFormShowsItsMessageWithAndWithoutOk()
	{
		// The OK button's visibility must follow SetButtonState either way.
		foreach (bool ok in new[] { true, false })
		{
			using (var form = new ReportForm())
			{
				form.SetMessage("report text");
				form.SetButtonState(ok);
				form.Show();
				Application.DoEvents();
				Assert.Equal("report text", form.MessageLabel.Text);
				Assert.Equal(ok, Dialogs.Field<Button>(form, "okButton").Visible);
			}
		}
	}

	[Fact]
	public void HelpAndLicenceButtonsSayWhenTheirFilesAreMissing()
	{
		using (var config = new ConfigForm("P"))
		using (var form = new RegistrationForm(new RegistrationManager.RegistrationRecord()))
		{
			config.SetHandler(new RegistrationManager(Path.Combine(folder, "Registration.txt")));
			config.Show();
			form.Show();
			Application.DoEvents();
			// One answer per window; Texts keeps them in click order, so index 0 is the help
			// button's message.
			using (var dialogs = new Dialogs(Dialogs.Answer(DialogResult.OK), Dialogs.Answer(DialogResult.OK), Dialogs.Answer(DialogResult.OK)))
			{
				Dialogs.Field<Button>(config, "helpButton").PerformClick();
				Dialogs.Field<Button>(config, "contactButton").PerformClick();
				Dialogs.Field<Button>(form, "m_HelpButton").PerformClick();
				Assert.Contains(StringTable.Lookup(1231833206), dialogs.Texts[0]);
				Assert.Contains(StringTable.Lookup(1231833321), dialogs.Texts[1]);
				Assert.Contains(StringTable.Lookup(1231833321), dialogs.Texts[2]);
			}
		}
	}
}
