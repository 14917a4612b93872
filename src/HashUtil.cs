/*
 * Provides a random per-run seed and a mixer returning (value rotated left 5 bits + value) XOR
 * seed.
 */
using System;

internal static class HashUtil
{
    public static readonly int HashSeed = Guid.NewGuid().GetHashCode();

    public static int RotateLeftXor(int value, int seed)
    {
        uint rotated = (uint)(value << 5 | (int)((uint)value >> 27));

        return (int)rotated + value ^ seed;
    }
}
