/// <summary>
/// Mutable pair of integer X and Y coordinates.
/// </summary>
internal struct IntPoint
{
	public int X;

	public int Y;
}
