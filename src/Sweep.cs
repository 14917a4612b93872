using System;
using System.Globalization;
using System.Text;

/// <summary>
/// One spectrum sweep: start frequency and step in MHz, one level in dBm per point, the start
/// time, and the optional GPS position, product code and initials stored with sweep files.
/// </summary>
internal class Sweep : ChartMath
{
	protected double startFrequency;

	protected double stepFrequency;

	private string pdtCode = string.Empty;

	private string initials = string.Empty;

	private string gps = string.Empty;

	private bool hasTrailer;

	public Sweep()
	{
	}

	public Sweep(double start, double step, ushort points)
	{
		startFrequency = start;
		stepFrequency = step;
		pointCount = points;
		levels = new float[points];
		for (int i = 0; i < points; i++)
		{
			levels[i] = -240f;
		}
	}

	public Sweep(double start, double step, ref float[] values, DateTime time)
	{
		startFrequency = start;
		stepFrequency = step;
		pointCount = (ushort)values.Length;
		levels = (float[])values.Clone();
		SetStartTime(time);
	}

	public double GetStartFreq()
	{
		return startFrequency;
	}

	public double GetStepSize()
	{
		return stepFrequency;
	}

	/// <summary>
	/// Frequency span from the first to the last point.
	/// </summary>
	public double GetSpan()
	{
		return stepFrequency * (pointCount - 1);
	}

	public double GetFrequency(ushort index)
	{
		return startFrequency + stepFrequency * index;
	}

	/// <summary>
	/// Index of the point nearest to the frequency, within the sweep.
	/// </summary>
	public ushort GetIndexFromFreq(double frequency)
	{
		if (stepFrequency <= 0.0 || frequency <= startFrequency)
		{
			return 0;
		}
		double index = Math.Round((frequency - startFrequency) / stepFrequency);
		return (ushort)Math.Min(index, pointCount > 0 ? pointCount - 1 : 0);
	}

	public ushort GetCenterIndex()
	{
		return (ushort)(pointCount / 2);
	}

	/// <summary>
	/// The level at a point; with a profile and apply set, the profile's correction at the
	/// point's frequency (in MHz) is added.
	/// </summary>
	public float GetAmplitude(ushort index, ProfileData profile = null, bool apply = false)
	{
		if (index >= pointCount)
		{
			return -240f;
		}
		if (apply && profile != null)
		{
			return levels[index] + profile.GetPrimary((int)Math.Round(GetFrequency(index)));
		}
		return levels[index];
	}

	public bool IsSameProportionAs(Sweep other)
	{
		return other != null && other.pointCount == pointCount && other.startFrequency == startFrequency && other.stepFrequency == stepFrequency;
	}

	public bool HasGps()
	{
		return gps.Length > 0;
	}

	public string GetPdtCode()
	{
		return pdtCode;
	}

	public void SetPdtCode(string code)
	{
		pdtCode = code ?? string.Empty;
	}

	public string GetInitials()
	{
		return initials;
	}

	public void SetInitials(string text)
	{
		initials = text ?? string.Empty;
	}

	public void SetHasTrailer(bool trailer)
	{
		hasTrailer = trailer;
	}

	/// <summary>
	/// True when some point holds a level a receiver can report (above -140 dBm).
	/// </summary>
	public bool HasValidAmplitude()
	{
		for (int i = 0; i < pointCount; i++)
		{
			if (levels[i] > -140f)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasValidFrequency()
	{
		return startFrequency >= 0.0 && stepFrequency > 0.0 && pointCount > 0;
	}

	public string EnumerateValues()
	{
		StringBuilder text = new StringBuilder(GetStartTime().ToString(CultureInfo.InvariantCulture));
		for (int i = 0; i < pointCount; i++)
		{
			text.Append(' ').Append(levels[i].ToString("0.0", CultureInfo.InvariantCulture));
		}
		return text.ToString();
	}

	public string ToDebugString()
	{
		return GetStartFreq().ToString(CultureInfo.InvariantCulture) + " " + GetStepSize().ToString(CultureInfo.InvariantCulture)
			+ " " + pointCount + (hasTrailer ? " T " : " ") + EnumerateValues();
	}

	public Sweep Copy()
	{
		Sweep copy = new Sweep(startFrequency, stepFrequency, pointCount);
		Array.Copy(levels, copy.levels, pointCount);
		copy.SetStartTime(GetStartTime());
		copy.SetLevelOffset(GetLevelOffset());
		copy.pdtCode = pdtCode;
		copy.initials = initials;
		copy.gps = gps;
		copy.hasTrailer = hasTrailer;
		return copy;
	}

	/// <summary>
	/// One raw byte from the device to a level: the byte is minus twice the level in dBm, and the
	/// offset (the device's amplitude offset and gain step) is added.
	/// </summary>
	public float ToLevel(ushort index, byte raw, float offset, bool unused, ConnectionMode mode)
	{
		return raw / -2f + offset;
	}

	/// <summary>
	/// Loads the whole sweep from one received byte segment and the optional wrapped rest of it;
	/// the bytes beyond the point count are ignored.
	/// </summary>
	public bool TryLoad(Segment<byte> first, Segment<byte>? second, float offset, out string error, bool reconnect, bool paused, ConnectionMode mode)
	{
		error = string.Empty;
		SetLevelOffset(offset);
		try
		{
			Buffer2<byte> head = first.ToBuffer();
			int count = head.GetLength() + (second.HasValue ? second.Value.GetLength() : 0);
			if (count < pointCount)
			{
				error = "short sweep frame: " + count + " of " + pointCount + " points";
				return false;
			}
			for (ushort i = 0; i < pointCount; i++)
			{
				byte raw = i < head.GetLength() ? head[i] : second.Value.ToBuffer()[i - head.GetLength()];
				SetValue(i, ToLevel(i, raw, offset, false, mode));
			}
			return true;
		}
		catch (Exception ex)
		{
			error = ex.ToString();
			return false;
		}
	}
}
