/*
 * Runs one user-auth info exchange over a MessageVisitor and blocks until it settles. Execute
 * subscribes three handlers, sends the request, and waits on an auto-reset event that a channel
 * close, an exit status or a publishing failure sets. Each info request becomes a CommandResult
 * that PublishResult hands to Completed subscribers, and their answers go back sorted by entry
 * index. The status and failure fields carry the outcome back to the waiting thread.
 */
using System;
using System.Linq;
using System.Threading;

/// <summary>
/// Performs keyboard-interactive authentication and answers the server prompts.
/// </summary>
internal sealed class RemoteCommand : CommandBase, IDisposable
{
    private MessageVisitor visitor;
    private Exception failure;
    private readonly UserAuthRequestMessage request;
    private EventHandler<CommandResult> completed;
    private bool disposed;
    private ChannelHandle status = ChannelHandle.PartialSuccess;
    private EventWaitHandle signal = new AutoResetEvent(false);

    public RemoteCommand(string userName)
        : base(userName)
    {
        this.request = new BinaryPayload(ConnectionPurpose.Connection, userName);
    }

    public override string CommandText
    {
        get { return this.request.GetMethodName(); }
    }

    /// <summary>
    /// Subscribes a handler that receives the server prompts.
    /// </summary>
    public void AddCompleted(EventHandler<CommandResult> handler)
    {
        // Lock-free subscribe: if another thread replaced the delegate between the read and
        // CompareExchange, the returned value differs from expected and the combine is retried on
        // the newer list.
        EventHandler<CommandResult> seen = this.completed;
        EventHandler<CommandResult> expected;
        do
        {
            expected = seen;
            EventHandler<CommandResult> updated = (EventHandler<CommandResult>)Delegate.Combine(expected, handler);
            seen = Interlocked.CompareExchange(ref this.completed, updated, expected);
        }
        while (seen != expected);
    }

    /// <summary>
    /// Unsubscribes a handler added by <see cref="AddCompleted"/>.
    /// </summary>
    public void RemoveCompleted(EventHandler<CommandResult> handler)
    {
        // Same retry loop using Delegate.Remove; removing a handler never added leaves the list
        // unchanged.
        EventHandler<CommandResult> seen = this.completed;
        EventHandler<CommandResult> expected;
        do
        {
            expected = seen;
            EventHandler<CommandResult> updated = (EventHandler<CommandResult>)Delegate.Remove(expected, handler);
            seen = Interlocked.CompareExchange(ref this.completed, updated, expected);
        }
        while (seen != expected);
    }

    public override ChannelHandle Execute(MessageVisitor visitor)
    {
        this.visitor = visitor;
        // Handlers are attached before the request is sent, so an immediate reply is still seen.
        // The finally block detaches them and unregisters the operation even when sending or
        // waiting throws.
        visitor.AddChannelClosedHandler(this.OnChannelClosed);
        visitor.AddExitStatusHandler(this.OnExitStatus);
        visitor.AddInfoRequestHandler(this.OnInfoRequest);
        visitor.RegisterOperation(StringTable.Lookup(1231910456));
        try
        {
            visitor.SendMessage(this.request);
            visitor.WaitFor(this.signal);
        }
        finally
        {
            visitor.UnregisterOperation(StringTable.Lookup(1231910456));
            visitor.RemoveChannelClosedHandler(this.OnChannelClosed);
            visitor.RemoveExitStatusHandler(this.OnExitStatus);
            visitor.RemoveInfoRequestHandler(this.OnInfoRequest);
        }

        if (this.failure != null)
        {
            // A failure recorded by PublishResult surfaces here, on the caller's thread, after the
            // wait ends.
            throw this.failure;
        }

        return this.status;
    }

    private void OnChannelClosed(object sender, PayloadEventArgs<ChannelCloseInfo> e)
    {
        this.status = ChannelHandle.Failed;
        this.signal.Set();
    }

    private void OnExitStatus(object sender, PayloadEventArgs<ExitStatusInfo> e)
    {
        // A non-success exit yields PartialSuccess; only a channel close sets Failed.
        if (e.GetValue().IsSuccess())
        {
            this.status = ChannelHandle.Success;
        }
        else
        {
            this.status = ChannelHandle.PartialSuccess;
        }

        this.SetMessage(e.GetValue().GetDescription());
        this.signal.Set();
    }

    private void OnInfoRequest(object sender, PayloadEventArgs<UserAuthInfoRequest> e)
    {
        UserAuthInfoRequest info = e.GetValue();
        CommandResult outcome = new CommandResult(this.GetUserName(), info.GetInstruction(), info.GetLanguageTag(), info.GetPrompts());
        // Publishing goes through ThreadHelper.QueueTask instead of running handlers inside the
        // event callback.
        ThreadHelper.QueueTask(() => this.PublishResult(outcome));
    }

    private void PublishResult(CommandResult outcome)
    {
        try
        {
            // Reads the delegate once, so a concurrent unsubscribe cannot change which handlers
            // run after the null check.
            EventHandler<CommandResult> handler = this.completed;
            if (handler != null)
            {
                handler(this, outcome);
            }

            UserAuthInfoResponse response = new UserAuthInfoResponse();
            // Answers are sent in entry index order, whatever order GetEntries yields.
            foreach (string answer in outcome.GetEntries()
                .OrderBy(entry => entry.GetIndex())
                .Select(entry => entry.GetResponse()))
            {
                response.GetResponses().Add(answer);
            }

            this.visitor.SendMessage(response);
        }
        catch (Exception ex)
        {
            // Exceptions from a handler or from sending are stored and the signal set, so Execute
            // stops waiting and rethrows.
            this.failure = ex;
            this.signal.Set();
        }
    }

    public void Dispose()
    {
        this.ReleaseHandles(true);
        GC.SuppressFinalize(this);
    }

    protected void ReleaseHandles(bool disposing)
    {
        // Only the disposing path releases the event and marks the object disposed; the finalizer
        // call does nothing.
        if (this.disposed)
        {
            return;
        }

        if (disposing)
        {
            EventWaitHandle handle = this.signal;
            if (handle != null)
            {
                this.signal = null;
                handle.Dispose();
            }

            this.disposed = true;
        }
    }

    ~RemoteCommand()
    {
        this.ReleaseHandles(false);
    }
}
