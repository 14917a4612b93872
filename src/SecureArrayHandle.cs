/*
 * Keeps an array alongside a payload and shared state. On finalization it records ArrayUtil.asn of
 * the data and zeroes the array, once per shared state.
 */
using System;

internal sealed class SecureArrayHandle
{
	public readonly Array Data;
	public readonly Payload Handle;
	public readonly SharedState State;

	public SecureArrayHandle(Array data, Payload handle, SharedState state)
	{
		this.Data = data;
		this.Handle = handle;
		this.State = state;
	}

	~SecureArrayHandle()
	{
		lock (this.State.ckq)
		{
			// The flag, checked under the shared lock, limits this work to the first finalizer.
			if (!this.State.ckv)
			{
				this.State.ckr = ArrayUtil.asn(this.Data);
				this.State.ckv = true;
				Array.Clear(this.Data, 0, this.Data.Length);
			}
		}
	}
}
