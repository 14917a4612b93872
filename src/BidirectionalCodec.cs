internal abstract class BidirectionalCodec : CodecBase, System.IDisposable
{
	private readonly StreamCodec encoder;

	private readonly StreamCodec decoder;

	private System.IO.MemoryStream encodeBuffer;

	private System.IO.MemoryStream decodeBuffer;

	private bool enabled;

	private MessageVisitor listener;

	private bool disposed;

	protected BidirectionalCodec()
	{
		encodeBuffer = new System.IO.MemoryStream();
		decodeBuffer = new System.IO.MemoryStream();
		encoder = new StreamCodec(encodeBuffer, CodecMode.Encode);
		decoder = new StreamCodec(decodeBuffer, CodecMode.Decode);
	}

	protected bool IsEnabled()
	{
		return enabled;
	}

	protected void SetEnabled(bool value)
	{
		enabled = value;
	}

	protected MessageVisitor GetListener()
	{
		return listener;
	}

	private void SetListener(MessageVisitor value)
	{
		listener = value;
	}

	public virtual void AttachListener(MessageVisitor visitor)
	{
		SetListener(visitor);
	}

	public virtual byte[] Encode(byte[] data)
	{
		return Encode(data, 0, data.Length);
	}

	/// <summary>
	/// When the codec is disabled the data passes through unchanged. For a whole array the same
	/// instance is returned, so a caller that changes the result also changes its input.
	/// </summary>
	public virtual byte[] Encode(byte[] data, int offset, int count)
	{
		if (IsEnabled())
		{
			// The shared buffer is emptied first so output from an earlier call does not leak in.
			// ToArray copies, so the result stays valid after the buffer is reused.
			encodeBuffer.SetLength(0L);
			encoder.ltl(data, offset, count);
			return encodeBuffer.ToArray();
		}
		if (offset == 0 && count == data.Length)
		{
			return data;
		}
		byte[] array = new byte[count];
		System.Buffer.BlockCopy(data, offset, array, 0, count);
		return array;
	}

	public virtual byte[] Decode(byte[] data)
	{
		return Decode(data, 0, data.Length);
	}

	public virtual byte[] Decode(byte[] data, int offset, int count)
	{
		if (IsEnabled())
		{
			decodeBuffer.SetLength(0L);
			decoder.ltl(data, offset, count);
			return decodeBuffer.ToArray();
		}
		if (offset == 0 && count == data.Length)
		{
			return data;
		}
		byte[] array = new byte[count];
		System.Buffer.BlockCopy(data, offset, array, 0, count);
		return array;
	}

	public void Dispose()
	{
		ReleaseResources(disposing: true);
		System.GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Only managed streams are held, so the finalizer path, where disposing is false, releases
	/// nothing. The disposed flag makes repeated Dispose calls harmless.
	/// </summary>
	protected virtual void ReleaseResources(bool disposing)
	{
		if (!disposed && disposing)
		{
			encodeBuffer?.Dispose();
			encodeBuffer = null;
			decodeBuffer?.Dispose();
			decodeBuffer = null;
			disposed = true;
		}
	}

	~BidirectionalCodec()
	{
		ReleaseResources(disposing: false);
	}
}
