/// <summary>
/// Reports a count and a long position, and returns bytes as an array.
/// </summary>
internal interface IStreamReader
{
	int GetCount();

	byte[] ReadBytes();

	long GetPosition();
}
