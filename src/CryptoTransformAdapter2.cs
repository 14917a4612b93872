/*
 * Adapts a .NET ICryptoTransform to CryptoTransformBase2 by forwarding each member to the wrapped
 * transform. The adapter owns that transform, because Dispose disposes it.
 */
using System.Security.Cryptography;

/// <summary>
/// Wrapper class for .Net transforms
/// </summary>
internal sealed class CryptoTransformAdapter2
	: CryptoTransformBase2
{
	private ICryptoTransform transform;

	public CryptoTransformAdapter2(ICryptoTransform transform)
	{
		this.transform = transform;
	}

	public override void Dispose()
	{
		transform.Dispose();
	}

	public override bool CanReuseTransform()
	{
		return transform.CanReuseTransform;
	}

	public override int InputBlockSize()
	{
		return transform.InputBlockSize;
	}

	/// <summary>
	/// The return value is the number of bytes written to outputBuffer.
	/// </summary>
	public override int __n00446e9366e2a49ac305fadf(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		return transform.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
	}

	public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
	{
		return transform.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
	}
}
