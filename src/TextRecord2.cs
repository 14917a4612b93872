/// <summary>
/// Record carrying a text payload held as bytes from CoderBase.AsciiEncoding. The constructors set
/// the base flag and encode the text, the capacity estimate adds 4 plus the byte count, and reading
/// and writing handle the bytes as one blob after the base content.
/// </summary>
internal sealed class TextRecord2 : ChannelSettings
{
    private byte[] data;

    public TextRecord2()
    {
        SetFlag(true);
    }

    public TextRecord2(string text) : this()
    {
        SetText(text);
    }

    public override string GetTypeName()
    {
        return StringTable.Lookup(1231911742);
    }

    public string GetText()
    {
        return CoderBase.AsciiEncoding.GetString(data, 0, data.Length);
    }

    private void SetText(string value)
    {
        data = CoderBase.AsciiEncoding.GetBytes(value);
    }

    protected override int GetInitialCapacity()
    {
        return base.GetInitialCapacity() + 4 + data.Length;
    }

    protected override void ReadContent()
    {
        base.ReadContent();
        data = ReadBlob();
    }

    protected override void WriteContent()
    {
        base.WriteContent();
        WriteBlob(data);
    }
}
