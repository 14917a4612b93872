/// <summary>
/// Rectangle stored as four integer edges rather than origin and size.
/// </summary>
internal struct IntRect
{
	public int Left;

	public int Top;

	public int Right;

	public int Bottom;
}
