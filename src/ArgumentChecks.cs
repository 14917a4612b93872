using System;

internal static class ArgumentChecks
{
	/// <summary>
	/// The first length bytes of data.
	/// </summary>
	public static byte[] Truncate(byte[] data, int length)
	{
		byte[] result = new byte[length];
		Buffer.BlockCopy(data, 0, result, 0, length);
		return result;
	}

	/// <summary>
	/// Throws when value does not fit a port number (0 to 65535).
	/// </summary>
	public static void CheckValue(uint value, string name)
	{
		if (value > 65535)
		{
			throw new ArgumentOutOfRangeException(name);
		}
	}
}
