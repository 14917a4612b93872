/*
 * Packet base that carries a sender and a recipient id and adds the recipient id to the header.
 * HandleMessage passes ErrorInfo messages to the callback given at construction and throws for any
 * other message type. ResetState throws on every call, so subclasses must not let it run.
 */
using System;

internal abstract class MessageHandlerBase : PacketBase2
{
    private readonly Action<ErrorInfo> errorHandler;

    private uint recipientId;

    private uint senderId;

    protected MessageHandlerBase(uint sender, uint recipient, Action<ErrorInfo> handler)
    {
		SetRecipientId(recipient);
		SetSenderId(sender);
        errorHandler = handler;
    }

	public uint GetRecipientId()
    {
        return recipientId;
    }

    private void SetRecipientId(uint a)
    {
        recipientId = a;
    }

    public uint GetSenderId()
    {
        return senderId;
    }

    private void SetSenderId(uint a)
    {
        senderId = a;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override int GetHeaderLength()
    {
        // The extra 4 matches the size of the uint recipient id that WriteTag appends after the
        // base tag.
        return base.GetHeaderLength() + 4;
    }

    public virtual void HandleMessage(MessageBase operation)
    {
        ErrorInfo error = operation as ErrorInfo;
        if (error != null)
        {
            // Errors end up in the callback and are not thrown.
            errorHandler(error);
            return;
        }
        throw new InvalidOperationException(string.Format(StringTable.Lookup(1231902776), operation.GetType().Name));
    }
    protected override void ResetState()
    {
        throw new InvalidOperationException(StringTable.Lookup(1231902730));
    }

    protected override void WriteTag()
    {
        // The base tag comes first so the recipient id follows it; the sender id is not written
        // here.
        base.WriteTag();
        Write(GetRecipientId());
    }
}
