/// <summary>
/// Indexed collection with removal, returning entries as Span&lt;T&gt; or FixedSpan&lt;T&gt;
/// values.
/// </summary>
internal interface IIndexedCollection<T>
{
	void RemoveAt(int index);

	Span<T> GetEntry(int index);

	FixedSpan<T> GetItem(int index);
}
