/*
 * Exception derived from ProtocolException with the usual constructors, plus a private one that
 * restores an instance from serialized data.
 */
using System;

[Serializable]
internal sealed class ResolutionError : ProtocolException
{

	public ResolutionError() : base()
	{
	}
	public ResolutionError(string message) : base(message)
	{
	}
	public ResolutionError(string message, Exception innerException) : base(message, innerException)
	{
	}
	private ResolutionError(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
	{
	}
}
