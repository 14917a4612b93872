/*
 * Carries a failure message and a numeric error code as event data. The constructor rejects a null
 * message and passes the code through ArgumentChecks.CheckValue before storing both values, and
 * only the getters are public.
 */
using System;
#pragma warning disable 1591

internal sealed class FailureArgs : EventArgs
{
	private string message;

	private uint errorCode;

	internal FailureArgs(string message, uint errorCode)
	{
		if (message == null)
		{
			throw new ArgumentNullException(StringTable.Lookup(1231912198));
		}
		ArgumentChecks.CheckValue(errorCode, StringTable.Lookup(1231912205));
		SetMessage(message);
		SetErrorCode(errorCode);
	}

	public string GetMessage()
	{
		return message;
	}

	private void SetMessage(string value)
	{
		message = value;
	}

	public uint GetErrorCode()
	{
		return errorCode;
	}

	private void SetErrorCode(uint value)
	{
		errorCode = value;
	}
}
