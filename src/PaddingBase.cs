/// <summary>
/// Base class for padding transformations.
/// </summary>
internal abstract class PaddingBase
{
    public abstract byte[] Transform(int size, byte[] data, int offset, int count);

    public abstract byte[] Transform(byte[] data, int offset, int count, int size);

    protected PaddingBase()
    {
    }

    /// <summary>
    /// Covers the whole array through the size-first overload; a null data throws here, because
    /// Length is read.
    /// </summary>
    public byte[] Transform(int size, byte[] data)
    {
        return this.Transform(size, data, 0, data.Length);
    }

    /// <summary>
    /// Same for the size-last overload, from offset 0 to Length.
    /// </summary>
    public byte[] Transform(byte[] data, int size)
    {
        return this.Transform(data, 0, data.Length, size);
    }
}
