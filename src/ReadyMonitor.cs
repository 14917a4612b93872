/// <summary>
/// Codec that hands OnChannelClosed to the attached visitor through imd; on a ChannelCloseInfo
/// payload the handler enables the codec and passes itself to the listener's ime method.
/// </summary>
internal sealed class ReadyMonitor : BidirectionalCodec
{
    public ReadyMonitor() { }

    public override void AttachListener(MessageVisitor visitor)
    {
        base.AttachListener(visitor);
        visitor.imd(OnChannelClosed);
    }

    private void OnChannelClosed(object sender, PayloadEventArgs<ChannelCloseInfo> e)
    {
        SetEnabled(true);
        GetListener().ime(OnChannelClosed);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetDisplayName()
    {
        return StringTable.Lookup(1231912720);
    }
}
