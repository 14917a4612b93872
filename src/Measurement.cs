/// <summary>
/// One pulse of a captured record: position, level and its text label.
/// </summary>
internal sealed class Measurement
{
	private readonly float x;
	private readonly float y;
	private readonly string text;

	public Measurement(float x, float y, string text)
	{
		this.x = x;
		this.y = y;
		this.text = text;
	}

	public float GetX()
	{
		return x;
	}

	public float GetY()
	{
		return y;
	}

	public string GetText()
	{
		return text;
	}
}

/// <summary>
/// Pulse classes of a record (Record.Classify): H or C for the two widths of a low run, CW or LW
/// for the two widths of a high run.
/// </summary>
internal enum PulseKind
{
	H,
	C,
	CW,
	LW
}
