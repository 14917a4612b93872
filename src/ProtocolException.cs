using System;
using System.Runtime.Serialization;

/// <summary>
/// Base of the protocol errors (ProcessingException, ResolutionError).
/// </summary>
[Serializable]
internal class ProtocolException : Exception
{
	public ProtocolException()
	{
	}

	public ProtocolException(string message) : base(message)
	{
	}

	public ProtocolException(string message, Exception innerException) : base(message, innerException)
	{
	}

	/// <summary>
	/// Used when a serialized exception is read back.
	/// </summary>
	protected ProtocolException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
