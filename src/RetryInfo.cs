/// <summary>
/// Implements SSH_MSG_CHANNEL_SUCCESS message.
/// </summary>
[SshMessage("SSH_MSG_CHANNEL_SUCCESS", 99)]
internal sealed class RetryInfo : ChannelMessageBase
{
    public RetryInfo()
    {
    }

    /// <summary>
    /// Binds the message to the given channel number through the base constructor.
    /// </summary>
    public RetryInfo(uint channel)
        : base(channel)
    {
    }

    /// <summary>
    /// Dispatches to the visitor's OnChannelSuccess callback.
    /// </summary>
    internal override void WriteChunk(MessageVisitor visitor)
    {
        visitor.OnChannelSuccess(this);
    }
}
