using System;

internal sealed class LogEventArgs : EventArgs
{
	/// <summary>
	/// RecordStore.ReportError passes its error text here.
	/// </summary>
	public LogEventArgs(string message)
	{
		Message = message;
	}

	public string Message { get; }
}
