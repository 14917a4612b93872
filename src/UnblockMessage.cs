internal sealed class UnblockMessage : MessageHandlerBase
{
	private byte[] payload;

	private ulong startTick;

	private ulong endTick;

	[System.Runtime.CompilerServices.SpecialName]
	public override SftpPacketType __nddb2eacc7ff52db6551661d3()
	{
		return SftpPacketType.Unblock;
	}

	public UnblockMessage(uint protocolVersion, uint requestId, byte[] data, ulong start, ulong end, System.Action<ErrorInfo> errorHandler)
		: base(protocolVersion, requestId, errorHandler)
	{
		SetPayload(data);
		SetStartTick(start);
		SetEndTick(end);
	}

	public byte[] GetPayload()
	{
		return payload;
	}

	private void SetPayload(byte[] value)
	{
		payload = value;
	}

	public ulong GetStartTick()
	{
		return startTick;
	}

	private void SetStartTick(ulong value)
	{
		startTick = value;
	}

	public ulong GetEndTick()
	{
		return endTick;
	}

	private void SetEndTick(ulong value)
	{
		endTick = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected override int GetHeaderLength()
	{
		// The header adds a 4-byte length prefix and the payload bytes, then two 8-byte tick
		// values. For example, a 6-byte payload adds 4 + 6 + 8 + 8 = 26 bytes to the base length.
		return base.GetHeaderLength() + 4 + GetPayload().Length + 8 + 8;
	}

	/// <summary>
	/// Fields are read back in the same order WriteTag writes them: payload, start tick, end tick.
	/// Changing one order without the other shifts every field.
	/// </summary>
	protected override void ResetState()
	{
		base.ResetState();
		SetPayload(ReadBlob());
		SetStartTick(ReadUInt64());
		SetEndTick(ReadUInt64());
	}

	protected override void WriteTag()
	{
		base.WriteTag();
		WriteBlob(GetPayload());
		Write(GetStartTick());
		Write(GetEndTick());
	}
}
