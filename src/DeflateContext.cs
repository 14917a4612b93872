/// <summary>
/// Holds an input buffer, an output buffer sized with extra room beyond the input, and a Deflater
/// set up with the given options and bound to both buffers.
/// </summary>
internal sealed class DeflateContext
{
	public byte[] inputBuffer;

	public byte[] outputBuffer;

	public int bufferOffset;

	public int chunkSize;

	public int unusedCount;

	public int count;

	public int index;

	public Deflater deflater;

	public DeflateContext(int bufferSize, DeflateOptions options, Cursor2 cursor, int chunkLength)
	{
		inputBuffer = new byte[bufferSize];
		// Adds 10 bytes for each started 32768-byte block of input; for example, bufferSize 65536
		// gives 65536 + (2 + 1) * 10 = 65566.
		int num = bufferSize + (bufferSize / 32768 + 1) * 5 * 2;
		outputBuffer = new byte[num];
		deflater = new Deflater();
		deflater.Initialize(options, false);
		deflater.OutputBuffer = outputBuffer;
		deflater.InputBuffer = inputBuffer;
		chunkSize = chunkLength;
	}
}
