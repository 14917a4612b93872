/// <summary>
/// Creates a reader from a size, a one-byte kind and a text encoding.
/// </summary>
internal interface IEntryReaderFactory
{
	PacketBase2 CreateReader(uint size, byte kind, System.Text.Encoding encoding);
}
