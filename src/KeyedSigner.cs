/// <summary>
/// Adds no members. The key is passed unchanged to the KeyExchange constructor.
/// </summary>
internal sealed class KeyedSigner : KeyExchange
{
    public KeyedSigner(string key) : base(key)
    {
    }
}
