/// <summary>
/// A part of an array that can be kept and handed on; its values are read through ToBuffer().
/// </summary>
internal struct Segment<T>
{
	private readonly T[] items;

	private readonly int start;

	private readonly int length;

	public Segment(T[] items, int start, int length)
	{
		this.items = items;
		this.start = start;
		this.length = length;
	}

	/// <summary>The length.</summary>
	public int GetLength()
	{
		return length;
	}

	/// <summary>True when empty.</summary>
	public bool IsEmpty()
	{
		return length == 0;
	}

	public Buffer2<T> ToBuffer()
	{
		return new Buffer2<T>(items ?? new T[0], start, length);
	}
}
