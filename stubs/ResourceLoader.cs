// Stand-in for the program's hidden-code runner (not the real one). The real runner executes
// method bodies kept in an encrypted resource of the program; none of that is run here. A void
// call does nothing, and a query answers no: false where a bool is asked, empty where a string is.
using System.IO;

internal static class ResourceLoader
{
	private static readonly HandlerRegistry Instance = new HandlerRegistry();

	public static HandlerRegistry GetInstance()
	{
		return Instance;
	}

	public static Stream OpenResourceStream()
	{
		return Stream.Null;
	}
}

internal sealed class HandlerRegistry
{
	public HiddenAnswer Invoke(Stream code, string method, object[] args)
	{
		return new HiddenAnswer();
	}

	public void bvt(Stream code, string method, object[] args)
	{
	}
}

internal sealed class HiddenAnswer
{
	public static explicit operator bool(HiddenAnswer answer)
	{
		return false;
	}

	public static explicit operator string(HiddenAnswer answer)
	{
		return string.Empty;
	}
}
