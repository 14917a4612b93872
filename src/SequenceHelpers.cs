using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// Helpers that unpack a Segment's backing object. The top bit of start or length is used as a flag
/// and masked off before use.
/// </summary>
internal static class SequenceHelpers
{
	/// <summary>
	/// Try to get the array segment backing the given segment.
	/// </summary>
	public static bool TryGetArraySegment<T>(Segment<T> source, out ArraySegment<T> segment)
	{
		int start;
		int length;
		object _array_ = source.GetObjectStartLength(out start, out length);
		// A negative start, meaning the top bit is set, marks a SegmentSourceBase backing object.
		if (start < 0)
		{
			// the backing array is an array segment
			if (((SegmentSourceBase<T>)_array_).TryGetSegment(out var innerSegment))
			{
				// Example: start = int.MinValue | 3 adds 3 to the inner offset.
				segment = new ArraySegment<T>(innerSegment.Array, innerSegment.Offset + (start & int.MaxValue), length);
				return true;
			}
		}
		// the backing array is a simple array
		else if (_array_ is T[] array)
		{
			segment = new ArraySegment<T>(array, start, length & int.MaxValue);
			return true;
		}
		// A zero-length segment maps to the empty array whatever backs it. A non-empty
		// string-backed segment returns false.
		if ((length & int.MaxValue) == 0)
		{
			// the backing array is the empty array
			segment = new ArraySegment<T>(Array.Empty<T>());
			return true;
		}
		segment = default;
		return false;
	}

	/// <summary>
	/// Try to get the backing object of the given segment, as an instance of a specific type.
	/// </summary>
	/// <param name="source">The segment to retrieve the backing object for.</param>
	/// <param name="manager">When this function returns, the manager that was found.</param>
	/// <typeparam name="T">The element type of the segment.</typeparam>
	/// <typeparam name="TManager">The type of the manager to retrieve.</typeparam>
	/// <returns><see langword="true"/> if the backing object is an instance of the given type; <see langword="false"/> otherwise.</returns>
	public static bool TryGetManager<T, TManager>(Segment<T> source, out TManager manager) where TManager : SegmentSourceBase<T>
	{
		int start;
		int length;
		// The range is ignored; only the backing object's type is checked.
		manager = source.GetObjectStartLength(out start, out length) as TManager;
		return manager != null;
	}

	/// <summary>
	/// Try to get the backing object of the given segment, as an instance of a specific type, together with the range inside it.
	/// </summary>
	/// <param name="source">The segment to retrieve the backing object for.</param>
	/// <param name="manager">When this function returns, the manager that was found.</param>
	/// <param name="start">When this function returns, the offset of the segment inside the manager.</param>
	/// <param name="length">When this function returns, the length of the segment inside the manager.</param>
	/// <typeparam name="T">The element type of the segment.</typeparam>
	/// <typeparam name="TManager">The type of the manager to retrieve.</typeparam>
	/// <returns><see langword="true"/> if the backing object is an instance of the given type; <see langword="false"/> otherwise.</returns>
	public static bool TryGetManagerWithRange<T, TManager>(Segment<T> source, out TManager manager, out int start, out int length) where TManager : SegmentSourceBase<T>
	{
		manager = source.GetObjectStartLength(out start, out length) as TManager;
		// The flag bit is cleared so callers get a plain offset.
		start &= int.MaxValue;

		if (manager == null)
		{
			start = 0;
			length = 0;
			return false;
		}
		return true;
	}

	public static IEnumerable<T> AsEnumerable<T>(Segment<T> source)
	{
		for (int i = 0; i < source.GetLength(); i++)
		{
			// A span cannot be kept across a yield, so it is fetched again for each item.
			yield return source.GetSpan()[i];
		}
	}

	/// <summary>
	/// Try to get the string backing the given segment.
	/// </summary>
	/// <param name="source">The segment to retrieve the backing string for.</param>
	/// <param name="text">When this function returns, the backing string.</param>
	/// <param name="start">When this function returns, the offset of the segment into <paramref name="text"/>.</param>
	/// <param name="length">When this function returns, the length of the segment into <paramref name="text"/>.</param>
	/// <returns><see langword="true"/> if the segment is backed by a string; <see langword="false"/> otherwise.</returns>
	/// <remarks>The throughput of this method is O(1).</remarks>
	public static bool TryGetString(Segment<char> source, out string text, out int start, out int length)
	{
		object _array_ = source.GetObjectStartLength(out int foundStart, out int foundLength);
		if (_array_ is string backingText)
		{
			text = backingText;
			start = foundStart;
			length = foundLength;
			return true;
		}
		text = null;
		start = 0;
		length = 0;
		return false;
	}

	/// <summary>
	/// Create a <see cref="Span{T}"/> from an array.
	/// </summary>
	/// <param name="_array_">The array to back the span.</param>
	/// <param name="start">The offset of the first item.</param>
	/// <param name="length">The positive number of items.</param>
	/// <typeparam name="T">The element type of the array.</typeparam>
	/// <returns>A new <see cref="Span{T}"/>.</returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static Span<T> CreateSegment<T>(T[] _array_, int start, int length)
	{
		if (_array_ == null)
		{
			// A null array is accepted only for the empty range, giving a default span.
			if (start != 0 || length != 0)
			{
				ThrowHelper.ThrowArgumentOutOfRangeException();
			}

			return default;
		}

		// A null type is only assignable from array types
		if (default(T) == null && _array_.GetType() != typeof(T[]))
		{
			ThrowHelper.ThrowArrayTypeMismatchException();
		}

		// The unsigned casts also catch negatives. Example: start -1 becomes 4294967295, which
		// exceeds any length.
		if ((uint)start > (uint)_array_.Length || (uint)length > (uint)(_array_.Length - start))
		{
			ThrowHelper.ThrowArgumentOutOfRangeException();
		}

		return new Span<T>(_array_, start, length);
	}
}
