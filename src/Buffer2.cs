/// <summary>
/// A read-only view of part of an array.
/// </summary>
internal sealed class Buffer2<T>
{
	private readonly T[] items;

	private readonly int start;

	private readonly int length;

	public Buffer2(T[] items, int start, int length)
	{
		// The array itself is kept, not copied, so later writes to it show through; start and
		// length are not checked here.
		this.items = items;
		this.start = start;
		this.length = length;
	}

	public T this[int index]
	{
		get
		{
			// The unsigned cast rejects a negative index and one at or past length in one test,
			// keeping reads inside the view.
			if ((uint)index >= (uint)length)
			{
				throw new System.IndexOutOfRangeException();
			}
			return items[start + index];
		}
	}

	public int GetLength()
	{
		return length;
	}

	public T[] ToArray()
	{
		T[] copy = new T[length];
		System.Array.Copy(items, start, copy, 0, length);
		return copy;
	}
}
