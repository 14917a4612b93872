/*
 * Sealed ProtocolException subtype whose four constructors, including a private serialization one,
 * forward the message, inner exception or serialized data to the base.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal sealed class ProcessingException2 : ProtocolException
{
    public ProcessingException2()
    {
    }

    public ProcessingException2(string message) : base(message)
    {
    }

    public ProcessingException2(string message, Exception innerException) : base(message, innerException)
    {
    }

    private ProcessingException2(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
