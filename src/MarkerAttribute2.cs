/*
 * Declares an empty attribute, applied to itself, holding no data.
 */
using System;

[MarkerAttribute2]
internal sealed class MarkerAttribute2 : Attribute
{
    public MarkerAttribute2()
    {
    }
}
