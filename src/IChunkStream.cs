/// <summary>
/// Openable, path-bearing stream that reads chunks into a buffer at an offset and writes whole
/// buffers.
/// </summary>
internal interface IChunkStream
{
	void Open();

	string GetPath();

	int ReadChunk(byte[] buffer, int offset);

	int WriteChunk(byte[] buffer);
}
