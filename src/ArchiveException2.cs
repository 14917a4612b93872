/*
 * Sealed ArchiveException subtype with a default, a message and a private serialization
 * constructor, each passing its arguments unchanged to the base.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

[Serializable]
[Guid("ebc25cf6-9120-4283-b972-0e5520d00008")]
internal sealed class ArchiveException2 : ArchiveException
{
    public ArchiveException2()
    {
    }

    public ArchiveException2(string message) : base(message)
    {
    }

    private ArchiveException2(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
