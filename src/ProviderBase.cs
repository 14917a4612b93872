using System;
using System.Threading;

/// <summary>
/// Represents a class that provides a base for polling a channel session.
/// </summary>
internal abstract class ProviderBase : ISimpleEventSource
{
    /// <summary>
    /// Represents the source session.
    /// </summary>
    private IChannelSession? _source;

    /// <summary>
    /// Represents the handler for the refreshed event.
    /// </summary>
    private EventHandler? _refreshedHandler;

    /// <summary>
    /// Represents the handler for the failed event.
    /// </summary>
    private EventHandler<FinishInfo>? _failedHandler;

    /// <summary>
    /// Represents the handler for the status changed event.
    /// </summary>
    private EventHandler<FailureArgs>? _statusChangedHandler;

    /// <summary>
    /// Gets a value indicating whether the provider is active.
    /// </summary>
    /// <returns><see langword="true"/> if the provider is active; otherwise, <see langword="false"/>.</returns>
    public abstract bool IsActive();

    /// <summary>
    /// Called after the provider has started.
    /// </summary>
    protected abstract void OnStarted();

    /// <summary>
    /// Validates the state of the provider.
    /// </summary>
    protected abstract void ValidateState();

    /// <summary>
    /// Initializes a new instance of the <see cref="ProviderBase"/> class.
    /// </summary>
    protected ProviderBase()
    {
    }

    /// <summary>
    /// Gets the source session.
    /// </summary>
    /// <returns><see cref="IChannelSession"/>.</returns>
    internal IChannelSession? GetSource() => _source;

    /// <summary>
    /// Sets the source session.
    /// </summary>
    /// <param name="value"><see cref="IChannelSession"/>.</param>
    internal void SetSource(IChannelSession? value) => _source = value;

    /// <summary>
    /// Adds a delegate to the refreshed event.
    /// </summary>
    /// <param name="value">The delegate.</param>
    internal void AddRefreshedHandler(EventHandler? value)
    {
        // Lock-free add. Delegates are immutable, so each attempt builds a new combined list and
        // publishes it only if the field still holds the list it was built from.
        EventHandler? current = _refreshedHandler;

        while (true)
        {
            EventHandler? comparand = current;
            EventHandler? newValue = (EventHandler?)Delegate.Combine(comparand, value);
            // CompareExchange returns the value it found. After a lost race that value becomes the
            // next comparand, so no concurrent add or remove is dropped.
            current = Interlocked.CompareExchange(ref _refreshedHandler, newValue, comparand);

            if (ReferenceEquals(current, comparand))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Removes a delegate from the refreshed event.
    /// </summary>
    /// <param name="value">The delegate.</param>
    internal void RemoveRefreshedHandler(EventHandler? value)
    {
        // Same retry loop as the add. Removing a delegate that is not subscribed leaves the list
        // unchanged, and removing the last one sets the field to null.
        EventHandler? current = _refreshedHandler;

        while (true)
        {
            EventHandler? comparand = current;
            EventHandler? newValue = (EventHandler?)Delegate.Remove(comparand, value);
            current = Interlocked.CompareExchange(ref _refreshedHandler, newValue, comparand);

            if (ReferenceEquals(current, comparand))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Adds a delegate to the refreshed event.
    /// </summary>
    /// <param name="value">The delegate.</param>
    void ISimpleEventSource.AddChanged(EventHandler value)
        => AddRefreshedHandler(value);

    /// <summary>
    /// Removes a delegate from the refreshed event.
    /// </summary>
    /// <param name="value">The delegate.</param>
    void ISimpleEventSource.RemoveChanged(EventHandler value)
        => RemoveRefreshedHandler(value);

    /// <summary>
    /// Adds a delegate to the failed event.
    /// </summary>
    /// <param name="value">The delegate.</param>
    public void AddFailedHandler(EventHandler<FinishInfo>? value)
    {
        // Same compare-and-swap pattern as the refreshed handler. A null value combines to the
        // existing list and changes nothing.
        EventHandler<FinishInfo>? current = _failedHandler;

        while (true)
        {
            EventHandler<FinishInfo>? comparand = current;
            EventHandler<FinishInfo>? newValue = (EventHandler<FinishInfo>?)Delegate.Combine(comparand, value);
            current = Interlocked.CompareExchange(ref _failedHandler, newValue, comparand);

            if (ReferenceEquals(current, comparand))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Removes a delegate from the failed event.
    /// </summary>
    /// <param name="value">The delegate.</param>
    public void RemoveFailedHandler(EventHandler<FinishInfo>? value)
    {
        // Same retry loop; the failed list becomes null once its last delegate is removed.
        EventHandler<FinishInfo>? current = _failedHandler;

        while (true)
        {
            EventHandler<FinishInfo>? comparand = current;
            EventHandler<FinishInfo>? newValue = (EventHandler<FinishInfo>?)Delegate.Remove(comparand, value);
            current = Interlocked.CompareExchange(ref _failedHandler, newValue, comparand);

            if (ReferenceEquals(current, comparand))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Adds a delegate to the status changed event.
    /// </summary>
    /// <param name="value">The delegate.</param>
    public void AddStatusChangedHandler(EventHandler<FailureArgs>? value)
    {
        // Same compare-and-swap pattern as the refreshed handler.
        EventHandler<FailureArgs>? current = _statusChangedHandler;

        while (true)
        {
            EventHandler<FailureArgs>? comparand = current;
            EventHandler<FailureArgs>? newValue = (EventHandler<FailureArgs>?)Delegate.Combine(comparand, value);
            current = Interlocked.CompareExchange(ref _statusChangedHandler, newValue, comparand);

            if (ReferenceEquals(current, comparand))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Removes a delegate from the status changed event.
    /// </summary>
    /// <param name="value">The delegate.</param>
    public void RemoveStatusChangedHandler(EventHandler<FailureArgs>? value)
    {
        EventHandler<FailureArgs>? current = _statusChangedHandler;

        while (true)
        {
            EventHandler<FailureArgs>? comparand = current;
            EventHandler<FailureArgs>? newValue = (EventHandler<FailureArgs>?)Delegate.Remove(comparand, value);
            current = Interlocked.CompareExchange(ref _statusChangedHandler, newValue, comparand);

            if (ReferenceEquals(current, comparand))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Starts the provider on the source session.
    /// </summary>
    public virtual void Start()
    {
        // Ensure that everything is initialized.
        ValidateState();

        // An active provider is rejected before the source is examined, so Start on an active
        // provider throws before subscribing again.
        if (IsActive())
        {
            throw new InvalidOperationException(StringTable.Lookup(1231911812));
        }

        if (GetSource() is null)
        {
            throw new InvalidOperationException(StringTable.Lookup(1231911917));
        }

        // A source that is set but not connected fails with ProtocolException2 rather than
        // InvalidOperationException.
        if (!GetSource()!.IsConnected())
        {
            throw new ProtocolException2(StringTable.Lookup(1231909948));
        }

        // The subscription comes before OnStarted, so a finish the session raises while the
        // derived start runs already reaches the failed event.
        GetSource()!.AddFinished(OnSourceFinished);

        OnStarted();
    }

    /// <summary>
    /// Schedules the provider when it is active.
    /// </summary>
    public virtual void Poll()
    {
        // An inactive provider ignores Poll, and the timeout is read from the session
        // configuration only when active.
        if (IsActive())
        {
            Schedule(GetSource()!.GetConfiguration().__n9172df1ce036ba8493483449());
        }
    }

    /// <summary>
    /// Raises the refreshed event and unsubscribes the events of the source session.
    /// </summary>
    /// <param name="timeout">The timeout.</param>
    protected virtual void Schedule(TimeSpan timeout)
    {
        // Listeners are notified first; the finished subscription made in Start is removed
        // afterwards.
        RaiseRefreshed();

        // Unsubscribe the events.
        IChannelSession? source = GetSource();

        if (source is not null)
        {
            source.RemoveFinished(OnSourceFinished);
        }
    }

    /// <summary>
    /// Releases the source session.
    /// </summary>
    /// <param name="disposing">A value indicating whether the managed resources are to be disposed.</param>
    protected virtual void ReleaseSource(bool disposing)
    {
        // With disposing false, nothing is released and the source stays set.
        if (disposing)
        {
            // Unsubscribe the events.
            IChannelSession? source = GetSource();

            if (source is not null)
            {
                // Schedule runs before the source is cleared because it reads the source to detach
                // the finished handler. Clearing first would leave that handler attached.
                Schedule(source.GetConfiguration().__n9172df1ce036ba8493483449());

                SetSource(null);
            }
        }
    }

    /// <summary>
    /// Raises the failed event.
    /// </summary>
    /// <param name="ex">The inner exception.</param>
    protected void OnFailed(Exception ex)
    {
        // The handler field is read once, so a concurrent removal cannot null it between the check
        // and the call. Handlers run on the calling thread.
        _failedHandler?.Invoke(this, new FinishInfo(ex));
    }

    /// <summary>
    /// Raises the status changed event.
    /// </summary>
    protected void OnStatusChanged(string message, uint messageId)
    {
        _statusChangedHandler?.Invoke(this, new FailureArgs(message, messageId));
    }

    /// <summary>
    /// Raises the refreshed event.
    /// </summary>
    private void RaiseRefreshed()
    {
        _refreshedHandler?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Handles the finished event of the source session.
    /// </summary>
    private void OnSourceFinished(object? sender, FinishInfo e)
    {
        // Turns the session's finish notification into the failed event, passing on the exception
        // taken from its arguments.
        OnFailed(e.ive());
    }
}
