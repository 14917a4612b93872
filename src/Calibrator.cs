/// <summary>
/// Calibration state of a device session; the session resets it on every connect and disconnect.
/// The first commit reads nothing from it.
/// </summary>
internal sealed class Calibrator
{
	public void Reset()
	{
	}
}
