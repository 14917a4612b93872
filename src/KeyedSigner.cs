using System;

/// <summary>
/// The key is passed unchanged to the KeyExchange constructor as the algorithm name. It holds no
/// key material, so the key, shared-secret and signature members throw NotImplementedException.
/// </summary>
internal sealed class KeyedSigner : KeyExchange
{
    public KeyedSigner(string key) : base(key)
    {
    }

    public override byte[] GetPublicKey()
    {
        throw new NotImplementedException();
    }

    public override byte[] ComputeSharedSecret(byte[] input)
    {
        throw new NotImplementedException();
    }

    public override bool VerifySignature(byte[] s, byte[] sig)
    {
        throw new NotImplementedException();
    }
}
