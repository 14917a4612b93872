internal sealed class FStatMessage : MessageHandlerBase
{
	private readonly System.Action<StatResponse> statusHandler;

	private byte[] payload;

	[System.Runtime.CompilerServices.SpecialName]
	public override SftpPacketType __nddb2eacc7ff52db6551661d3()
	{
		return SftpPacketType.FStat;
	}

	public FStatMessage(uint protocolVersion, uint requestId, byte[] data, System.Action<StatResponse> statusAction, System.Action<ErrorInfo> errorHandler)
		: base(protocolVersion, requestId, errorHandler)
	{
		SetPayload(data);
		statusHandler = statusAction;
	}

	public byte[] GetPayload()
	{
		return payload;
	}

	private void SetPayload(byte[] value)
	{
		payload = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected override int GetHeaderLength()
	{
		// The header adds a 4-byte length prefix plus the payload bytes. For example, a 10-byte
		// payload adds 14 bytes.
		return base.GetHeaderLength() + 4 + GetPayload().Length;
	}

	protected override void ResetState()
	{
		base.ResetState();
		SetPayload(ReadBlob());
	}

	protected override void WriteTag()
	{
		base.WriteTag();
		WriteBlob(GetPayload());
	}

	/// <summary>
	/// A StatResponse goes to the stat callback; every other reply, including errors, falls through
	/// to the base handling.
	/// </summary>
	public override void __n09e28948ed6bcecec7988601(MessageBase message)
	{
		if (message is StatResponse obj)
		{
			statusHandler(obj);
		}
		else
		{
			base.__n09e28948ed6bcecec7988601(message);
		}
	}
}
