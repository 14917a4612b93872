/*
 * Serializable exception that adds no members to Exception. Its constructors pass the message, the
 * inner exception or the serialization data straight to the base class.
 */
#pragma warning disable CS8618

using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;


[global::System.Runtime.InteropServices.Guid("EBC25CF6-9120-4283-B972-0E5520D00006")]
[global::System.Serializable]
internal class ArchiveException : Exception
{
	public ArchiveException()
	{
	}

	public ArchiveException(string message) : base(message)
	{
	}

	public ArchiveException(string message, Exception e) : base(message, e)
	{
	}

	protected ArchiveException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
#pragma warning restore CS8618
