/// <summary>
/// Labelled, sized transform configured with a direction and key, writing from input to output
/// offsets.
/// </summary>
internal interface IStateMachine
{
	string GetLabel();

	void Configure(bool forEncryption, CipherKey key);

	int GetSize();

	bool IsInitialized();

	int ComputeHash(byte[] input, int inputOffset, byte[] output, int outputOffset);

	void Flush();
}
