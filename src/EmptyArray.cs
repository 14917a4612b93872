/// <summary>
/// Holds one zero-length array for each element type T, created once and shared by every reader.
/// </summary>
internal static class EmptyArray<T>
{
	public static readonly T[] Empty = new T[0];
}
