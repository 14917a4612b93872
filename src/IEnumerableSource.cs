/// <summary>
/// Exposes a single IStateReader through GetSource.
/// </summary>
internal interface IEnumerableSource
{
	IStateReader GetSource();
}
