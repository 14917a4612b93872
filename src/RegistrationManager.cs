using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// The user's registration: kept in a file in the data folder, reported (exported) to a file on
/// request. The activation-key checks are licence checks whose rules are not in this program:
/// they refuse every key.
/// </summary>
internal sealed class RegistrationManager
{
	internal sealed class RegistrationRecord
	{
		public string SerialNumber;
		public string UserName;
		// The entry of the country list (RegistrationForm selects it there).
		public string ProductName;
		public string ProductVersion;
		public string Edition;
		public string Country;
		public string Region;
		public string CompanyName;
	}

	private static bool suspended;

	private readonly string file;

	private readonly RegistrationRecord record = new RegistrationRecord();

	private bool reportEnabled;

	public RegistrationManager() : this(Path.Combine(AppUtils.ixp(), "Registration.txt"))
	{
	}

	public RegistrationManager(string file)
	{
		this.file = file;
		if (!File.Exists(file))
		{
			return;
		}

		var values = new Dictionary<string, string>();
		foreach (string line in File.ReadAllLines(file))
		{
			int at = line.IndexOf('=');
			if (at > 0)
			{
				values[line.Substring(0, at)] = line.Substring(at + 1);
			}
		}

		foreach (var field in typeof(RegistrationRecord).GetFields())
		{
			if (values.TryGetValue(field.Name, out string value))
			{
				field.SetValue(record, value);
			}
		}

		reportEnabled = values.TryGetValue("Report", out string report) && report == bool.TrueString;
	}

	/// <summary>
	/// The user postponed the registration.
	/// </summary>
	public static void SetSuspended(bool value)
	{
		suspended = value;
	}

	public RegistrationRecord GetRecord()
	{
		return record;
	}

	public string GetSerial()
	{
		return record.SerialNumber;
	}

	public void SetSerial(string serial)
	{
		record.SerialNumber = serial;
	}

	public bool HasRecords()
	{
		return File.Exists(file);
	}

	public bool IsReportEnabled()
	{
		return reportEnabled;
	}

	public void SetReportEnabled(bool value)
	{
		reportEnabled = value;
	}

	public bool SaveRegistration(string name, string company, string country, string version, string countryText, string region, string edition)
	{
		record.UserName = name;
		record.CompanyName = company;
		record.ProductName = country;
		record.ProductVersion = version;
		record.Country = countryText;
		record.Region = region;
		record.Edition = edition;
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, BuildReport() + "Report=" + reportEnabled + Environment.NewLine);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// The registration as text, a "Field=value" line each.
	/// </summary>
	public string BuildReport()
	{
		var text = new StringBuilder();
		foreach (var field in typeof(RegistrationRecord).GetFields())
		{
			text.Append(field.Name).Append('=').Append(field.GetValue(record)).Append(Environment.NewLine);
		}

		return text.ToString();
	}

	/// <summary>
	/// Writes the report to target ("" for the data folder). alreadyReported tells a failed
	/// export that was already shown to the user; this one shows none.
	/// </summary>
	public bool ExportRegistration(string target, out bool alreadyReported)
	{
		alreadyReported = false;
		if (target.Length == 0)
		{
			target = Path.Combine(Path.GetDirectoryName(file), "RegistrationReport.txt");
		}

		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.WriteAllText(target, BuildReport());
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public void ShowReport(Form owner)
	{
		ShowReportDialog(owner, true);
	}

	/// <summary>
	/// Shows the report in a ReportForm: modal with its OK, else beside the owner without one.
	/// </summary>
	public void ShowReportDialog(Form owner, bool showOk)
	{
		var form = new ReportForm();
		form.SetMessage(BuildReport());
		form.SetButtonState(showOk);
		if (showOk)
		{
			using (form)
			{
				form.ShowDialog(owner);
			}
		}
		else
		{
			form.Show(owner);
		}
	}

	// Licence checks: their rules are not in the program, so every key is refused.
	public bool ValidateSerial(string key, string productName)
	{
		return false;
	}

	public bool UpdateControlState(bool reportEnabled, Form owner)
	{
		return false;
	}

	public bool CheckPayload()
	{
		return false;
	}
}
