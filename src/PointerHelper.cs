/*
 * Generic inline helpers that reinterpret raw pointers as T for reading and writing, plus two
 * pass-through casts. The pointer helpers do no checks, so callers must supply memory that is
 * valid and sized for T.
 */
using System.Runtime.CompilerServices;

internal static class PointerHelper
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Inline]
    public static unsafe T ReadPointer<T>(void* source)
    {
        return *(T*)source;
    }

    /// <summary>
    /// Performs the same read as ReadPointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Inline]
    public static unsafe T PeekPointer<T>(void* source)
    {
        return *(T*)source;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Inline]
    public static unsafe void WritePointer<T>(void* destination, T value)
    {
        *((T*)destination) = value;
    }

    /// <summary>
    /// Performs the same write as WritePointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Inline]
    public static unsafe void StorePointer<T>(void* destination, T value)
    {
        *((T*)destination) = value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Inline]
    public static unsafe void WritePointerRef<T>(void* destination, ref T value)
    {
        *(T*)destination = value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Inline]
    public static unsafe void ReadPointerInto<T>(ref T target, void* source)
    {
        target = *(T*)source;
    }

    /// <summary>
    /// An ordinary cast: null passes through, and an object of another type throws
    /// InvalidCastException.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Inline]
    public static T AsClass<T>(object value) where T : class
    {
        return (T)value;
    }

    /// <summary>
    /// Returns the reference it receives, so writes through the result change the caller's
    /// variable.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [Inline]
    public static ref T AsRef<T>([Marker] ref T value)
    {
        return ref value;
    }
}
