/*
 * Loads a text profile of indexed samples into two arrays of 8001 floats, indices 0 to 8000: a
 * primary column and an optional secondary column. The value -1E+10 marks an index with no data.
 * Reset fills both arrays with it, Load parses lines into them and then interpolates the primary
 * gaps and sets missing secondary ends to -10.
 */
using System;
using System.Globalization;
using System.IO;

internal sealed class ProfileData
{
	private string sourceName = string.Empty;

	private bool hasSecondary;

	private bool loaded;

	public float[] PrimaryValues;

	public float[] SecondaryValues;

	public ProfileData()
	{
		PrimaryValues = new float[8001];
		SecondaryValues = new float[8001];
		hasSecondary = false;
		Reset();
	}

	public bool HasSecondaryValues()
	{
			return hasSecondary;
	}

	public bool IsLoaded()
	{
			return loaded;
	}

	public string GetSourceName()
    {
            return sourceName;
    }

	/// <summary>
	/// Returns 0 for an index outside 0..8000 or one still holding the marker; after a successful
	/// Load the primary array holds no markers.
	/// </summary>
	public float GetPrimary(int index)
	{
		if (index >= 0 && index < 8001 && PrimaryValues != null && PrimaryValues.Length > index && PrimaryValues[index] != -1E+10f)
		{
			return PrimaryValues[index];
		}
		return 0f;
	}

	/// <summary>
	/// Secondary gaps are not interpolated, so interior indices without data read back as -10.
	/// </summary>
	public float GetSecondary(int index)
	{
		if (index >= 0 && index < 8001 && SecondaryValues != null && SecondaryValues.Length > index && SecondaryValues[index] != -1E+10f)
		{
			return SecondaryValues[index];
		}
		return -10f;
	}

	private string GetHeader()
	{
		return StringTable.Lookup(1231844099);
	}

	private void Reset()
	{
		sourceName = string.Empty;
		hasSecondary = false;
		loaded = false;
		for (int a = 0; a < PrimaryValues.Length; a++)
		{
			PrimaryValues[a] = -1E+10f;
            SecondaryValues[a] = -1E+10f;
        }
    }

	/// <summary>
	/// A single pass replaces every marker. Entries before the first known value become 0, and each
	/// entry after a known value is first set to that value, then overwritten linearly once the
	/// next known value appears. Known 10 at index 2 and 40 at index 5 give 0, 0, 10, 20, 30, 40
	/// and then 40 to the end.
	/// </summary>
	private void Interpolate(ref float[] values)
	{
		float previous = -1E+10f;
		int i;
		float next = -1E+10f;
		int nextIndex;
		int previousIndex = -1;
		nextIndex = -1;
		for (i = 0; i < values.Length; i++)
		{
			float level = values[i];
			if (previous == -1E+10f)
			{
				if (level != -1E+10f)
				{
					previous = level;
					previousIndex = i;
				}
				else
				{
					values[i] = 0f;
				}
			}
			else if (next == -1E+10f)
			{
				if (level != -1E+10f)
				{
					next = level;
					nextIndex = i;
					if (nextIndex - previousIndex > 1)
					{
						float step = (next - previous) / (nextIndex - previousIndex);
						int stepCount = 1;
						int j = previousIndex + 1;
						while (j < nextIndex)
						{
							values[j] = previous + stepCount * step;
							j++;
							stepCount++;
						}
					}
					previous = next;
					previousIndex = nextIndex;
					next = -1E+10f;
					nextIndex = 0;
				}
				else
				{
					values[i] = previous;
				}
			}
		}
	}

	private void InterpolatePrimary()
	{
		Interpolate(ref PrimaryValues);
	}

	/// <summary>
	/// Only indices 0 and 8000 change; other missing secondary entries keep the marker.
	/// </summary>
	private void FixSecondaryEnds()
	{
		if (SecondaryValues[0] == -1E+10f)
		{
			SecondaryValues[0] = -10f;
		}
		if (SecondaryValues[8000] == -1E+10f)
		{
			SecondaryValues[8000] = -10f;
		}
	}

	/// <summary>
	/// Returns false and keeps the current data when the first line, without leading spaces, is not
	/// the header. Otherwise it clears both arrays and parses each later line into an index and one
	/// or two values, skipping lines that start with the prefix text. A line with fewer than two
	/// fields, or one containing the rejecting text, clears the data and returns false. Any
	/// exception also returns false, for example a missing file, a bad number or an index outside
	/// 0..8000.
	/// </summary>
	public bool Load(string path)
	{
		bool ok = true;
		try
		{
			StreamReader streamReader = new StreamReader(path);
			try
			{
					if (streamReader.ReadLine().TrimStart(' ') != GetHeader())
					{
							return false;
					}
					Reset();
					string[] pathParts;
					do
					{
							string text = streamReader.ReadLine().TrimStart(' ');
							text = text.TrimEnd(' ');
							text = text.Replace('\t', ' ');
                            while (text.Contains(StringTable.Lookup(1231844211)))
							{
									text = text.Replace(StringTable.Lookup(1231844211), StringTable.Lookup(1231825129));
							}
							if (!text.StartsWith(StringTable.Lookup(1231821118)))
							{
                                    if (text.Contains(StringTable.Lookup(1231844216)))
							        {
								        Reset();
								        return false;
							        }
									string[] fields = text.Split(' ');
									if (fields.Length >= 2)
									{
											int index = Convert.ToInt16(fields[0]);
											PrimaryValues[index] = (float) double.Parse(fields[1], CultureInfo.InvariantCulture);
											if (fields.Length >= 3)
											{
												SecondaryValues[index] = (float) double.Parse(fields[2], CultureInfo.InvariantCulture);
												hasSecondary = true;
											}
									}
									else
									{
											ok = false;
									}
							}
					}
					while (ok && !streamReader.EndOfStream);
					if (ok)
					{
							// The source name is the last backslash-separated part of the path,
							// upper-cased, with the lookup text removed.
							pathParts = path.Split('\\');
							if (pathParts.Length != 0)
							{
                                    sourceName = pathParts[pathParts.Length - 1].ToUpper().Replace(StringTable.Lookup(1231844192), 
									string.Empty);
							}
							loaded = true;
							InterpolatePrimary();
							FixSecondaryEnds();
					}
					else
					{
							Reset();
					}
			}
			finally
			{
					if (streamReader != null)
					{
							streamReader.Dispose();
					}
			}
		}
		catch
		{
				ok = false;
		}
		return ok;
	}
}
