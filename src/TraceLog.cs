/*
 * Exposes a SourceSwitch check for trace levels. DebugLog is conditional on DEBUG, so its calls
 * vanish in other builds, and where kept it does nothing.
 */
using System.Diagnostics;
using System.Linq;

internal static class TraceLog
{
	private static readonly SourceSwitch s_Switch = new SourceSwitch(StringTable.Lookup(1231883262));
	private static readonly TraceSource s_Source = new TraceSource(StringTable.Lookup(1231883245));
	public static bool ShouldTrace(TraceEventType eventtype)
	{
		return s_Switch.ShouldTrace(eventtype);
	}

	[Conditional("DEBUG")]
	public static void DebugLog(string message)
	{
	}
}
