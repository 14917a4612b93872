using System;
using System.Globalization;

/// <summary>
/// Base of the stored series (sweeps, captures): the slot count, the index of the newest entry
/// (-1 when empty), whether a full series grows or drops its oldest entry, and the file header
/// with its file type.
/// </summary>
internal class SeriesBase
{
	public enum FormatVersion : ushort
	{
		// Older files store one point less than the sweep holds.
		V0 = 0,
		V1 = 1
	}

	private const string FileHeader = "RFSeries:";

	// The file type written by this program; sweep files of types 1 to 8 still load.
	private const ushort FileType = 9;

	protected uint bufferSize;

	private int lastIndex = -1;

	private bool continuous;

	private FormatVersion formatVersion = FormatVersion.V1;

	public int GetNumberSpectrum()
	{
		return lastIndex;
	}

	public void SetNumberSpectrum(int index)
	{
		lastIndex = index;
	}

	public uint GetCount()
	{
		return (uint)(lastIndex + 1);
	}

	/// <summary>
	/// True: a full series grows; false: it drops its oldest entry.
	/// </summary>
	public void SetHasGps(bool grow)
	{
		continuous = grow;
	}

	public bool IsContinuous()
	{
		return continuous;
	}

	public void SetFormatVersion(FormatVersion version)
	{
		formatVersion = version;
	}

	public FormatVersion GetFormatVersion()
	{
		return formatVersion;
	}

	public static string GetVersion()
	{
		return FileHeader + FileType.ToString("00", CultureInfo.InvariantCulture);
	}

	public static bool IsSDKVersion(string header)
	{
		ushort type = GetFileType(header);
		return type >= 1 && type <= FileType;
	}

	/// <summary>
	/// The file type from a header, 0 when the header is not one of ours.
	/// </summary>
	public static ushort GetFileType(string header)
	{
		ushort type;
		if (header == null || !header.StartsWith(FileHeader, StringComparison.Ordinal)
			|| !ushort.TryParse(header.Substring(FileHeader.Length), NumberStyles.None, CultureInfo.InvariantCulture, out type))
		{
			return 0;
		}
		return type;
	}
}
