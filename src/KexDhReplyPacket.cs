/// <summary>
/// Represents an SSH key exchange reply holding an ephemeral key, a host key and a signature.
/// ReadFields and WriteFields handle them in that order, as consecutive blobs after the base
/// fields.
/// </summary>
[SshMessage("SSH_MSG_KEXDH_REPLY", (byte)31)]
internal sealed class KexDhReplyPacket : EncoderBase
{
    private byte[] hostKey;
    private byte[] ephemeralKey;
    private byte[] signature;

    public KexDhReplyPacket()
    {
    }

    public byte[] EphemeralKey2()
    {
        return ephemeralKey;
    }

    private void SetEphemeralKey2(byte[] value)
    {
        ephemeralKey = value;
    }

    public Block ParseHostKey()
    {
        return ArgumentChecks.etv(hostKey);
    }

    public byte[] Signature2()
    {
        return signature;
    }

    private void SetSignature2(byte[] value)
    {
        signature = value;
    }

    protected override int ChunkLength()
    {
        // Each blob adds a 4-byte length prefix. For example, a 32-byte ephemeral key, a 51-byte
        // host key and an 83-byte signature add 166 + 12 = 178 to the base length.
        return base.ChunkLength() + 4 + EphemeralKey2().Length + 4 + hostKey.Length + 4 + Signature2().Length;
    }

    protected override void ReadFields()
    {
        // Blobs carry no tags, so this order must match WriteFields.
        SetEphemeralKey2(ReadBlob());
        hostKey = ReadBlob();
        SetSignature2(ReadBlob());
    }

    protected override void WriteFields()
    {
        WriteBlob(EphemeralKey2());
        WriteBlob(hostKey);
        WriteBlob(Signature2());
    }

    internal override void WriteChunk(MessageVisitor visitor)
    {
        visitor.imw(this);
    }
}
