/// <summary>
/// SSH new-keys message (number 21), with no payload; visitors dispatch through imx.
/// </summary>
[SshMessage("SSH_MSG_NEWKEYS", 21)]
internal sealed class NewKeysMessage : EncoderBase, IVisitable
{
	public NewKeysMessage()
	{
	}

	protected override void OnEnter()
	{
	}

	protected override void OnExit()
	{
	}

	internal override void WriteChunk(MessageVisitor operation)
	{
		operation.imx(this);
	}
}
