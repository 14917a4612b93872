/// <summary>
/// The key parameters handed to a cipher's Init or Configure.
/// </summary>
internal interface CipherKey
{
}
