/*
 * Returns an HMAC-SHA512 digest cut to HashSize / 8 bytes; for example, 256 bits gives 32 of the
 * 64 bytes.
 */
using System.Security.Cryptography;

/// <summary>
/// HMAC-SHA512 whose output is cut to the requested hash size.
/// </summary>
internal sealed class TruncatedHmacSha512 : HMACSHA512
{
    private readonly int hashSize;

    public TruncatedHmacSha512(byte[] key)
        : base(key)
    {
        // Keeps the base 512-bit size, so this constructor yields the full digest.
        this.hashSize = base.HashSize;
    }

    public TruncatedHmacSha512(byte[] key, int hashSize)
        : base(key)
    {
        this.hashSize = hashSize;
    }

    public override int HashSize
    {
        get { return this.hashSize; }
    }

    protected override byte[] HashFinal()
    {
        return ArgumentChecks.Truncate(base.HashFinal(), this.HashSize / 8);
    }
}
