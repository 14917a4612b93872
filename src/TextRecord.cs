/*
 * Carries the same name and value pair in a message handler whose packet type is Rename. The
 * strings are stored as encoded bytes, and WriteTag writes them after the base fields. ResetState
 * reads them back in the same order, leaving them as bytes until GetName or GetValue decodes them
 * with the stored encoding.
 */
using System.Text;

sealed class TextRecord : MessageHandlerBase
{
    private byte[] nameBytes;
    private byte[] valueBytes;
    private Encoding encoding;

    // Constructors
    public TextRecord(uint requestId, uint version, string name, string value, Encoding encoding, System.Action<ErrorInfo> errorHandler)
        : base(requestId, version, errorHandler)
    {
        SetEncoding(encoding);
        SetName(name);
        SetValue(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override SftpPacketType GetPacketType()
    {
        return SftpPacketType.Rename;
    }

    // Métodos
    public string GetName()
    {
        return GetEncoding().GetString(nameBytes, 0, nameBytes.Length);
    }

    private void SetName(string name)
    {
        nameBytes = GetEncoding().GetBytes(name);
    }

    public string GetValue()
    {
        return GetEncoding().GetString(valueBytes, 0, valueBytes.Length);
    }

    private void SetValue(string value)
    {
        valueBytes = GetEncoding().GetBytes(value);
    }

    public Encoding GetEncoding()
    {
        return encoding;
    }

    private void SetEncoding(Encoding value)
    {
        encoding = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override int GetHeaderLength()
    {
        // Adds 4 bytes plus the byte count for each field: a 3-byte name and a 9-byte value add 4
        // + 3 + 4 + 9 = 20.
        int length = base.GetHeaderLength() + 4 + nameBytes.Length + 4 + valueBytes.Length;
        return length;
    }

    protected override void ResetState()
    {
        base.ResetState();
        // Name is read before value, matching the order WriteTag writes them, so a change to
        // either order must be made in both.
        nameBytes = ReadBytes();
        valueBytes = ReadBytes();
    }

    protected override void WriteTag()
    {
        base.WriteTag();
        WriteBytes(nameBytes);
        WriteBytes(valueBytes);
    }
}
