/// <summary>
/// Contract for a block cipher: Init sets direction and key; data then passes through either as
/// returned arrays or into a caller's buffer at an offset, a run ends with the Finish variants,
/// which take optional last input, and Reset is offered.
/// </summary>
internal interface IBlockCipher
{
	string GetName();

	void Init(bool forEncryption, CipherKey key);

	int GetBlockSize();

	int GetOutputSize(int length);

	int GetInputSize(int length);

	byte[] ProcessData(byte[] input);

	byte[] ProcessBlock(byte[] input, int offset, int length);

	int TransformBlock(byte[] input, byte[] output, int outputOffset);

	int TransformRange(byte[] input, int offset, int length, byte[] output, int outputOffset);

	byte[] Finish();

	byte[] FinishWith(byte[] input);

	byte[] FinishRange(byte[] input, int offset, int length);

	int ProcessInPlace(byte[] output, int outputOffset);

	int TransformBlockCopy(byte[] input, byte[] output, int outputOffset);

	int TransformRangeCopy(byte[] input, int offset, int length, byte[] output, int outputOffset);

	void Reset();
}
