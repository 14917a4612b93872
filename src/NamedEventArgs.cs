/*
 * Base for event arguments that carry a name, set once at construction and read through GetName.
 */
using System;

internal abstract class NamedEventArgs : EventArgs
{
    private string name;

    protected NamedEventArgs(string name)
    {
        SetName(name);
    }

    public string GetName()
    {
        return name;
    }

    private void SetName(string value)
    {
        name = value;
    }
}
