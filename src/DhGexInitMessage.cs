/// <summary>
/// Message with code 32 carrying one length-prefixed blob, the client number, which ReadPayload
/// fills and WritePayload sends.
/// </summary>
[SshMessage("SSH_MSG_KEX_DH_GEX_INIT", 32)]
sealed class DhGexInitMessage : EncoderBase, IVisitable
{
    private byte[] clientNumber;

    public Block GetClientNumber()
    {
        return ArgumentChecks.etv(clientNumber);
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override int ChunkLength()
    {
        // Counts 4 bytes for the blob's length field plus its contents.
        return base.ChunkLength() + 4 + clientNumber.Length;
    }

    protected override void ReadPayload() { clientNumber = ReadBlob(); }
    protected override void WritePayload() { WriteBlob(clientNumber); }
}
