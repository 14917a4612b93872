// Stand-in for the program's hidden string table (not the real one).
// The real table is encoded by the program and is not decoded here: every id
// gives one opaque token, always the same: the id's decimal digits.
internal static class StringTable
{
	public static string Lookup(int id)
	{
		return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
