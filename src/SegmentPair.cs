/// <summary>
/// Bytes read from the ring buffer: the first part, and the part that wrapped to the ring's start.
/// </summary>
internal sealed class SegmentPair
{
	private readonly Segment<byte> first;

	private readonly Segment<byte>? second;

	public SegmentPair(Segment<byte> first, Segment<byte>? second)
	{
		this.first = first;
		this.second = second;
	}

	public Segment<byte> GetFirstSegment()
	{
		return first;
	}

	public Segment<byte>? GetSecondSegment()
	{
		return second;
	}
}
