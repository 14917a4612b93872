/*
 * HMAC-SHA1 whose reported hash size can be set in bits. HashFinal cuts the result to HashSize / 8
 * bytes; for example, 96 bits gives 12 of the 20 bytes.
 */
using System.Security.Cryptography;

internal sealed class TruncatedHmacSha1 : HMACSHA1
{
	private readonly int _hashSize;

	public TruncatedHmacSha1(byte[] key) : base(key)
    {
        this._hashSize = base.HashSize;
    }

    public TruncatedHmacSha1(byte[] key, int hashSizeBits) : base(key)
    {
        this._hashSize = hashSizeBits;
    }

    public override int HashSize => this._hashSize;

    protected override byte[] HashFinal()
	{
		return ArgumentChecks.Truncate(base.HashFinal(), this.HashSize / 8);
	}
}
