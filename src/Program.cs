using System;
using System.Windows.Forms;

internal static class Program
{
	[STAThread]
	private static void Main()
	{
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		var registration = new RegistrationManager();
		if (!registration.HasRecords())
		{
			Register(registration);
		}

		Application.Run(new MainForm());
	}

	/// <summary>
	/// Registration first; its OK leads to the activation-key dialog, whose Retry goes back to it.
	/// Cancel on either defers the registration.
	/// </summary>
	internal static void Register(RegistrationManager registration)
	{
		while (true)
		{
			using (var form = new RegistrationForm(registration.GetRecord()))
			{
				form.SetRegistration(registration);
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}
			}

			using (var config = new ConfigForm(Application.ProductName))
			{
				config.SetHandler(registration);
				if (config.ShowDialog() != DialogResult.Retry)
				{
					return;
				}
			}
		}
	}
}
