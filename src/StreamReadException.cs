using System;

/// <summary>
/// A stream did not hold what a reader expected (FileNames).
/// </summary>
internal sealed class StreamReadException : Exception
{
	public StreamReadException(string message) : base(message)
	{
	}
}
