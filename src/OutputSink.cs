/*
 * Holds three settable references: a change handler for OperationRequest events, a TextWriter and
 * an Encoding. All three start null and have plain getters and setters, and nothing here
 * validates, combines or disposes them.
 */
using System;
using System.Text;
using System.Windows.Forms;
#pragma warning disable 1591

internal sealed class OutputSink
{
	private EventHandler<OperationRequest> changeHandler;

	private System.IO.TextWriter writer;

	private Encoding encoding;

	public OutputSink()
	{
	}

	public EventHandler<OperationRequest> GetChangeHandler()
	{
		return changeHandler;
	}

	public void SetChangeHandler(EventHandler<OperationRequest> value)
	{
		changeHandler = value;
	}

	public System.IO.TextWriter GetWriter()
	{
		return writer;
	}

	public void SetWriter(System.IO.TextWriter value)
	{
		writer = value;
	}

	public Encoding GetEncoding()
	{
		return encoding;
	}

	public void SetEncoding(Encoding value)
	{
		encoding = value;
	}
}
