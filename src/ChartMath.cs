using System;

/// <summary>
/// Base of one series of levels (a sweep or a capture): the point count, the values, the start
/// time and the level offset added to decoded readings. Also holds the shared enums and the
/// level unit conversions.
/// </summary>
internal class ChartMath
{
	// The order is load-bearing: ChartWorker uses the first five values as trace slots.
	public enum MeasureMode
	{
		Realtime,
		Average,
		Max,
		Min,
		MaxHold,
		TD_WIFI_6GHZ_RESULTS
	}

	public enum MeasureKind
	{
		Dbm,
		Watt,
		DATA_MILLIWATTS,
		DATA_LOG = Dbm,
		DATA_WATTS = Watt
	}

	// The values index DeviceSession's gain table.
	public enum ConnectionMode
	{
		Direct,
		Attenuator_30dB,
		LNA_25dB,
		Attenuator_60dB,
		LNA_12dB,
		Total_Inputs
	}

	// The byte values index DeviceSession's model names.
	public enum DeviceModel : byte
	{
		MODEL_433 = 0,
		MODEL_868 = 1,
		MODEL_915 = 2,
		MODEL_WSUB1G = 3,
		MODEL_2400 = 4,
		MODEL_WSUB3G = 5,
		MODEL_6G = 6,
		MODEL_WSUB1G_PLUS = 10,
		MODEL_AUDIOPRO = 11,
		MODEL_2400_PLUS = 12,
		MODEL_4G_PLUS = 13,
		MODEL_6G_PLUS = 14,
		MODEL_W5G3G = 16,
		MODEL_W5G4G = 17,
		MODEL_W5G5G = 18,
		MODEL_RFETABPRO = 20,
		MODEL_RFGEN = 60,
		MODEL_RFGEN_EXPANSION = 61,
		MODEL_NONE = 255
	}

	public enum HoldMode
	{
		NONE,
		DISABLED,
		MAX_HOLD
	}

	public enum OperatingMode
	{
		MODE_NONE,
		MODE_WIFI_ANALYZER,
		MODE_SNIFFER
	}

	public enum SweepMode
	{
		Live,
		Replay
	}

	public enum SweepMode2
	{
		Live,
		Replay
	}

	protected ushort pointCount;

	protected float[] levels;

	private DateTime startTime = DateTime.Now;

	private float levelOffset;

	public ushort GetPointCount()
	{
		return pointCount;
	}

	public DateTime GetStartTime()
	{
		return startTime;
	}

	public void SetStartTime(DateTime time)
	{
		startTime = time;
	}

	public void SetValue(ushort index, float value)
	{
		if (index < pointCount)
		{
			levels[index] = value;
		}
	}

	public float GetLevelOffset()
	{
		return levelOffset;
	}

	public void SetLevelOffset(float offset)
	{
		levelOffset = offset;
	}

	/// <summary>
	/// Index of the highest value; the first one when several are equal.
	/// </summary>
	public ushort GetPeakIndex()
	{
		ushort peak = 0;
		for (ushort i = 1; i < pointCount; i++)
		{
			if (levels[i] > levels[peak])
			{
				peak = i;
			}
		}
		return peak;
	}

	/// <summary>
	/// Sets the point count; the values array grows when needed, new points start at -240.
	/// </summary>
	public void SetPointCount(ushort count)
	{
		if (levels == null || levels.Length < count)
		{
			float[] values = new float[count];
			for (int i = 0; i < count; i++)
			{
				values[i] = (levels != null && i < levels.Length) ? levels[i] : -240f;
			}
			levels = values;
		}
		pointCount = count;
	}

	public static double ConvertAmplitude(MeasureKind from, double value, MeasureKind to)
	{
		if (from == to)
		{
			return value;
		}
		double dbm = value;
		if (from == MeasureKind.Watt)
		{
			dbm = MilliwattsToDbm(value * 1000.0);
		}
		else if (from == MeasureKind.DATA_MILLIWATTS)
		{
			dbm = MilliwattsToDbm(value);
		}
		switch (to)
		{
			case MeasureKind.Watt:
				return DbmToWatts(dbm);
			case MeasureKind.DATA_MILLIWATTS:
				return DbmToMilliwatts(dbm);
			default:
				return dbm;
		}
	}

	public static string GetAmplitudeFormat(MeasureKind kind)
	{
		return kind == MeasureKind.Dbm ? "0.0" : "0.00E+00";
	}

	public static string GetUnitLabel(MeasureKind kind)
	{
		switch (kind)
		{
			case MeasureKind.Watt:
				return "W";
			case MeasureKind.DATA_MILLIWATTS:
				return "mW";
			default:
				return "dBm";
		}
	}

	/// <summary>dBm to milliwatts.</summary>
	public static double DbmToMilliwatts(double dbm)
	{
		return Math.Pow(10.0, dbm / 10.0);
	}

	/// <summary>Milliwatts to dBm.</summary>
	public static double MilliwattsToDbm(double milliwatts)
	{
		return 10.0 * Math.Log10(milliwatts);
	}

	/// <summary>dBm to watts.</summary>
	public static double DbmToWatts(double dbm)
	{
		return DbmToMilliwatts(dbm) / 1000.0;
	}
}
