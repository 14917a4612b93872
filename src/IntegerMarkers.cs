/*
 * Static inline helpers that turn an int into an index, count, length or size. The plain forms
 * return the value unchanged, and the Marked forms return it with the sign bit set.
 */
using System.Runtime.CompilerServices;

static class IntegerMarkers
{
    // Methods
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ToIndex(int value)
    {
        return value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ToCount(int value)
    {
        return value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ToLength(int value)
    {
        return value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ToMarkedIndex(int value)
    {
        // OR with int.MinValue sets only the top bit, so a non-negative input becomes negative: 5
        // becomes -2147483648 + 5 = -2147483643. An input that is already negative comes back
        // unchanged.
        return value | int.MinValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ToMarkedCount(int value)
    {
        return value | int.MinValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ToSize(int value)
    {
        return value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ToMarkedSize(int value)
    {
        return value | int.MinValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ToMarkedLength(int value)
    {
        return value | int.MinValue;
    }
}
