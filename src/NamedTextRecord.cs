/*
 * Holds a name and a value as bytes in a chosen encoding and writes them after the PacketBase
 * fields. The base class is built with a string-table entry. SetName and SetValue encode through
 * GetEncoding, so the encoding must be set first, which is why the constructor calls SetEncoding
 * before them.
 */
using System.Text;

sealed class NamedTextRecord : PacketBase
{
    // Fields
    private byte[] nameBytes;
    private byte[] valueBytes;
    private Encoding encoding;

    // Constructors
    public NamedTextRecord(uint requestId, uint version, string name, string value, Encoding encoding, System.Action<ErrorInfo> errorHandler)
        : base(requestId, version, errorHandler, StringTable.Lookup(1231904722))
    {
        SetEncoding(encoding);
        SetName(name);
        SetValue(value);
    }

    // Methods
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
    protected override int ComputeSize()
    {
        // Adds 4 bytes plus the byte count for each of name and value: a 5-byte name and a 7-byte
        // value add 4 + 5 + 4 + 7 = 20 to the base size.
        int size = base.ComputeSize() + 4 + nameBytes.Length + 4 + valueBytes.Length;
        return size;
    }

    protected override void WriteFields()
    {
        base.WriteFields();
        WriteBytes(nameBytes);
        WriteBytes(valueBytes);
    }
}
