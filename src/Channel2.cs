/// <summary>
/// Abstract CoderBase subtype whose content read and write steps are empty; subclasses supply a
/// display name.
/// </summary>
internal abstract class Channel2 : CoderBase
{
    public abstract string GetDisplayName();

    protected Channel2()
    {
    }

    protected override void ReadContent()
    {
    }

    protected override void WriteContent()
    {
    }
}
