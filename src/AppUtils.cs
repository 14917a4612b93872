using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

/// <summary>
/// Program-wide helpers: message boxes, help and licence files, the data folder, downloads and
/// file writing.
/// </summary>
internal static class AppUtils
{
	internal enum MessageKind
	{
		Information,
		Help
	}

	internal enum UpdateTarget
	{
		RFETOUCH_SOFTWARE,
		RFEWIN_SOFTWARE
	}

	internal static class Images
	{
		// Blank placeholder for the update dialog's picture.
		public static object UpdateConfirmation => new Bitmap(330, 220);
	}

	/// <summary>
	/// Shows a message box and returns true when the user answers OK or Yes.
	/// </summary>
	public static bool ShowMessage(string text, IWin32Window owner, MessageKind kind, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool _, MessageBoxDefaultButton defaultButton)
	{
		DialogResult result = MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
		return result == DialogResult.OK || result == DialogResult.Yes;
	}

	/// <summary>
	/// Folder of the program's own data files (registration, licence data).
	/// </summary>
	public static string ixp()
	{
		return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName);
	}

	/// <summary>
	/// Opens the licence text that ships beside the program; throws when it can't.
	/// </summary>
	public static void ShowLicense(Form owner)
	{
		OpenFile(Path.Combine(Application.StartupPath, "License.txt"));
	}

	/// <summary>
	/// Opens the help file (the one the update dialog also uses); throws when it can't.
	/// </summary>
	public static void ShowHelp(Form owner)
	{
		OpenFile(Path.Combine(Application.StartupPath, StringTable.Lookup(1231856670)));
	}

	/// <summary>
	/// Opens a help file beside the program at a topic, and tells the user when it can't.
	/// </summary>
	public static void ShowHtmlHelp(string topic, IWin32Window owner, string helpFile, bool _)
	{
		try
		{
			OpenFile(Path.Combine(Application.StartupPath, helpFile));
		}
		catch (Exception ex)
		{
			ShowMessage(ex.Message, owner, MessageKind.Help, topic, MessageBoxButtons.OK, MessageBoxIcon.Error, false, MessageBoxDefaultButton.Button1);
		}
	}

	private static void OpenFile(string path)
	{
		if (!File.Exists(path))
		{
			throw new FileNotFoundException(null, path);
		}

		Process.Start(path);
	}

	public static bool Is64BitTouchApp()
	{
		return Environment.Is64BitProcess;
	}

	/// <summary>
	/// Downloads url, or altUrl when that fails. Returns null when both fail; msg then says why.
	/// </summary>
	public static byte[] DownloadClient(string url, out string msg, string altUrl, bool _)
	{
		msg = string.Empty;
		foreach (string address in new[] { url, altUrl })
		{
			try
			{
				using (var client = new WebClient())
				{
					return client.DownloadData(address);
				}
			}
			catch (Exception ex)
			{
				msg += address + ": " + ex.Message + Environment.NewLine;
			}
		}

		return null;
	}

	/// <summary>
	/// Writes data to path. On failure returns false and msg says why.
	/// </summary>
	public static bool WriteFile(string name, byte[] data, string path, out string msg, bool _)
	{
		msg = string.Empty;
		try
		{
			File.WriteAllBytes(path, data);
			return true;
		}
		catch (Exception ex)
		{
			msg = name + ": " + ex.Message;
			return false;
		}
	}

	/// <summary>
	/// The update texts are stored as base64 of their UTF-8 bytes.
	/// </summary>
	public static string DecodeMessage(string message)
	{
		return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(message));
	}
}
