/// <summary>
/// The serial check is a licence check whose rules are not in this program: it refuses every
/// serial.
/// </summary>
internal static class KeyValidator
{
	public static bool IsValid(string serial, bool _)
	{
		return false;
	}
}
