/// <summary>
/// Base class for signature algorithms.
/// </summary>
internal abstract class CursorBase
{
    /// <summary>
    /// Checks a signature produced by Sign over the same data.
    /// </summary>
    public abstract bool Verify(byte[] data, byte[] signature);

    public abstract byte[] Sign(byte[] data);

    protected CursorBase()
    {
    }
}
