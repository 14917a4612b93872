/*
 * A message that carries a link name and a target as byte arrays encoded with a chosen Encoding.
 * It reads and writes them after the base fields and counts them in the header length.
 */
using System;
using System.Text;

internal sealed class SymbolicLinkEntry : MessageHandlerBase
{
    private byte[] nameBytes;

    private byte[] targetBytes;

    private Encoding encoding;

    public SymbolicLinkEntry(uint id, uint version, string name, string target, Encoding textEncoding, Action<ErrorInfo> onError)
        : base(id, version, onError)
    {
        // The encoding must be set first, because SetName and SetTarget encode through
        // GetEncoding.
        SetEncoding(textEncoding);
        SetName(name);
        SetTarget(target);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override SftpPacketType __nddb2eacc7ff52db6551661d3()
    {
        return SftpPacketType.SymLink;
    }

    public string GetName()
    {
        return GetEncoding().GetString(nameBytes, 0, nameBytes.Length);
    }

    private void SetName(string value)
    {
        nameBytes = GetEncoding().GetBytes(value);
    }

    public string GetTarget()
    {
        return GetEncoding().GetString(targetBytes, 0, targetBytes.Length);
    }

    private void SetTarget(string value)
    {
        targetBytes = GetEncoding().GetBytes(value);
    }

    public Encoding GetEncoding()
    {
        return encoding;
    }

    public void SetEncoding(Encoding value)
    {
        encoding = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override int GetHeaderLength()
    {
        // Each array is counted with 4 extra bytes; for example, a name of 3 bytes and a target of
        // 5 bytes add 4 + 3 + 4 + 5 = 16.
        return base.GetHeaderLength() + 4 + nameBytes.Length + 4 + targetBytes.Length;
    }

    protected override void ResetState()
    {
        base.ResetState();
        // The read order matches WriteTag: name, then target.
        nameBytes = ReadBlob();
        targetBytes = ReadBlob();
    }

    protected override void WriteTag()
    {
        base.WriteTag();
        WriteBlob(nameBytes);
        WriteBlob(targetBytes);
    }
}
