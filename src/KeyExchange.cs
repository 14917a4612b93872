/// <summary>
/// Abstract key-exchange contract: subclasses provide a public key, derive a shared secret from
/// input and verify signatures, while the base keeps the algorithm name given at construction.
/// </summary>
internal abstract class KeyExchange
{
    private string algorithmName;

    public abstract byte[] GetPublicKey();

    public abstract byte[] ComputeSharedSecret(byte[] input);

    public abstract bool VerifySignature(byte[] s, byte[] sig);

    protected KeyExchange(string algorithmName)
    {
        SetAlgorithmName(algorithmName);
    }

    public string GetAlgorithmName()
    {
        return algorithmName;
    }

    private void SetAlgorithmName(string value)
    {
        algorithmName = value;
    }
}
