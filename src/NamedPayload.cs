/*
 * Adds a byte array to NamedEventArgs. SetData stores the reference, and GetData returns it, or
 * null if never set.
 */
#pragma warning disable 1591



internal sealed class NamedPayload : NamedEventArgs
{
    private byte[] _data;

    public NamedPayload(string displayName) : base(displayName)
	{
    }

    public byte[] GetData()
    {
        return this._data;
    }

    public void SetData(byte[] value)
	{
		this._data = value;
	}
}
#pragma warning restore 1591
