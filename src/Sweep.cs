using System;
using System.Globalization;
using System.Text;

/// <summary>
/// One spectrum sweep: start frequency and step in MHz, one level in dBm per point, the start
/// time, and the optional GPS position, product code and initials stored with sweep files.
/// </summary>
internal class Sweep : ChartMath
{
	protected double hud;

	protected double hue;

	private string pdtCode = string.Empty;

	private string initials = string.Empty;

	private string gps = string.Empty;

	private bool hasTrailer;

	public Sweep()
	{
	}

	public Sweep(double start, double step, ushort points)
	{
		hud = start;
		hue = step;
		nwd = points;
		nwf = new float[points];
		for (int i = 0; i < points; i++)
		{
			nwf[i] = -240f;
		}
	}

	public Sweep(double start, double step, ref float[] values, DateTime time)
	{
		hud = start;
		hue = step;
		nwd = (ushort)values.Length;
		nwf = (float[])values.Clone();
		SetStartTime(time);
	}

	public double GetStartFreq()
	{
		return hud;
	}

	public double GetStepSize()
	{
		return hue;
	}

	/// <summary>
	/// Frequency span from the first to the last point.
	/// </summary>
	public double GetSpan()
	{
		return hue * (nwd - 1);
	}

	public double GetFrequency(ushort index)
	{
		return hud + hue * index;
	}

	/// <summary>
	/// Index of the point nearest to the frequency, within the sweep.
	/// </summary>
	public ushort GetIndexFromFreq(double frequency)
	{
		if (hue <= 0.0 || frequency <= hud)
		{
			return 0;
		}
		double index = Math.Round((frequency - hud) / hue);
		return (ushort)Math.Min(index, nwd > 0 ? nwd - 1 : 0);
	}

	public ushort GetCenterIndex()
	{
		return (ushort)(nwd / 2);
	}

	/// <summary>
	/// The level at a point; with a profile and apply set, the profile's correction at the
	/// point's frequency (in MHz) is added.
	/// </summary>
	public float GetAmplitude(ushort index, ProfileData profile = null, bool apply = false)
	{
		if (index >= nwd)
		{
			return -240f;
		}
		if (apply && profile != null)
		{
			return nwf[index] + profile.GetPrimary((int)Math.Round(GetFrequency(index)));
		}
		return nwf[index];
	}

	public bool IsSameProportionAs(Sweep other)
	{
		return other != null && other.nwd == nwd && other.hud == hud && other.hue == hue;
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
		for (int i = 0; i < nwd; i++)
		{
			if (nwf[i] > -140f)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasValidFrequency()
	{
		return hud >= 0.0 && hue > 0.0 && nwd > 0;
	}

	public string EnumerateValues()
	{
		StringBuilder text = new StringBuilder(GetStartTime().ToString(CultureInfo.InvariantCulture));
		for (int i = 0; i < nwd; i++)
		{
			text.Append(' ').Append(nwf[i].ToString("0.0", CultureInfo.InvariantCulture));
		}
		return text.ToString();
	}

	public string ToDebugString()
	{
		return GetStartFreq().ToString(CultureInfo.InvariantCulture) + " " + GetStepSize().ToString(CultureInfo.InvariantCulture)
			+ " " + nwd + (hasTrailer ? " T " : " ") + EnumerateValues();
	}

	public Sweep Copy()
	{
		Sweep copy = new Sweep(hud, hue, nwd);
		Array.Copy(nwf, copy.nwf, nwd);
		copy.SetStartTime(GetStartTime());
		copy.nwm(nwl());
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
	public float huy(ushort index, byte raw, float offset, bool unused, ConnectionMode mode)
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
		nwm(offset);
		try
		{
			Buffer2<byte> head = first.ToBuffer();
			int count = head.GetLength() + (second.HasValue ? second.Value.kgz() : 0);
			if (count < nwd)
			{
				error = "short sweep frame: " + count + " of " + nwd + " points";
				return false;
			}
			for (ushort i = 0; i < nwd; i++)
			{
				byte raw = i < head.GetLength() ? head[i] : second.Value.ToBuffer()[i - head.GetLength()];
				SetValue(i, huy(i, raw, offset, false, mode));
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
