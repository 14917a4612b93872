using System.Globalization;
using System.Windows.Forms;

/// <summary>
/// Interface language. A control's Tag is its translation key; translations come from the
/// StringResources set in the language's culture, and a key without one stands for itself.
/// </summary>
internal static class Localizer
{
	// The order of the language combo box.
	internal enum Language
	{
		ENGLISH,
		SPANISH,
		GERMAN,
		FRENCH
	}

	private static readonly string[] Cultures = { "en", "es", "de", "fr" };

	private static Language language;

	public static Language GetLanguage()
	{
		return language;
	}

	public static void SetLanguage(Language value)
	{
		language = value;
		StringResources.SetCulture(CultureInfo.GetCultureInfo(Cultures[(int)value]));
	}

	public static string Translate(string key)
	{
		return StringResources.GetResourceManager().GetString(key, StringResources.GetCulture()) ?? key;
	}

	/// <summary>
	/// Re-labels the control and everything in it from the Tags; text boxes keep what they hold.
	/// </summary>
	public static void LocalizeForm(Control control)
	{
		if (control.Tag is string key && key.Length != 0 && !(control is TextBoxBase))
		{
			control.Text = Translate(key);
		}

		foreach (Control child in control.Controls)
		{
			LocalizeForm(child);
		}
	}
}
