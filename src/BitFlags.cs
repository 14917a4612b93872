/*
 * Packs values into the first of four 32-bit words. Bit 31 holds a boolean and bits 16–23 hold a
 * byte; the other words are plain fields.
 */
#pragma warning disable 1591

internal struct BitFlags
{
    public uint _header;
    public uint _data;
    public uint _extra;
    public uint _reserved;

    public bool IsHighBitSet()
    {
        return (_header & 0x80000000u) != 0u;
    }

    public void SetHighBit(bool value)
    {
        _header = (_header & 0x7FFFFFFFu) | (value ? 0x80000000u : 0u);
    }

    public int GetByteField()
    {
        // Only bits 16–23 are read. For example, a _header of 0x00AB0000 gives 0xAB, which is 171.
        return (byte)(_header >> 16);
    }

    public void SetByteField(int value)
    {
        _header = (_header & 0xFF00FFFFu) | (uint)(value << 16);
    }
}
#pragma warning restore 1591
