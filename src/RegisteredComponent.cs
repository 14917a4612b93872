/// <summary>
/// Abstract component that passes the session, size and two more values to ComponentBase, then the
/// rest to Initialize. Register sends an attachment through the session and then marks the
/// component completed.
/// </summary>
internal abstract class RegisteredComponent : ComponentBase
{
	protected RegisteredComponent(IChannelSession sync, uint size, uint epoch, uint target, uint streamOffset, uint bytes, uint specifier)
		: base(sync, size, epoch, target)
	{
		Initialize(streamOffset, bytes, specifier);
	}

	protected void Register(Attachment attachment)
	{
		GetSession().SendPacket(attachment);
		// This runs only after SendPacket returns, so a send that throws leaves the component not
		// completed.
		SetCompleted(true);
	}
}
