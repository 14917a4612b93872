/// <summary>
/// Reads the current state of a source; Cursor3 hides GetState with a typed version.
/// </summary>
internal interface IStateReader
{
	object GetState();
}
