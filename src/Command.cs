using System;
using System.Globalization;
using System.Text;

/// <summary>
/// The device's sweep configuration reply: after the reply head and a ':' come the start and
/// stop frequency in kHz, the point count and the amplitude offset in dB, separated by ','.
/// </summary>
internal sealed class Command
{
	public double StartFrequency;

	public double StopFrequency;

	public float AmplitudeOffset;

	private ushort pointCount;

	public Command()
	{
	}

	public Command(Command other)
	{
		StartFrequency = other.StartFrequency;
		StopFrequency = other.StopFrequency;
		AmplitudeOffset = other.AmplitudeOffset;
		pointCount = other.pointCount;
	}

	/// <summary>
	/// Index of the last point.
	/// </summary>
	public ushort GetMaxIndex()
	{
		return (ushort)(pointCount - 1);
	}

	/// <summary>
	/// Frequency step in MHz between two points.
	/// </summary>
	public double GetStepFrequency()
	{
		return pointCount > 1 ? (StopFrequency - StartFrequency) / (pointCount - 1) : 0.0;
	}

	public bool TryParse(Buffer2<byte> line)
	{
		string text = Encoding.GetEncoding(28591).GetString(line.ToArray());
		string[] fields = text.Substring(text.IndexOf(':') + 1).Split(',');
		double start, stop, offset;
		ushort points;
		if (text.IndexOf(':') < 0 || fields.Length < 4
			|| !double.TryParse(fields[0], NumberStyles.Float, CultureInfo.InvariantCulture, out start)
			|| !double.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out stop)
			|| !ushort.TryParse(fields[2], NumberStyles.None, CultureInfo.InvariantCulture, out points)
			|| !double.TryParse(fields[3], NumberStyles.Float, CultureInfo.InvariantCulture, out offset)
			|| points < 2 || stop < start)
		{
			return false;
		}
		StartFrequency = start / 1000.0;
		StopFrequency = stop / 1000.0;
		pointCount = points;
		AmplitudeOffset = (float)offset;
		return true;
	}
}
