using System;
using System.Threading;

/// <summary>
/// Base class controlling a session opened on a connection source.
/// </summary>
/// <remarks>
/// <para>
/// This class wraps an <see cref="IChannelSession"/> providing the following
/// additional functionality:
/// <list type="bullet">
/// <item>
/// <description>
/// It creates the session through an <see cref="IConnectionFactory"/> when
/// started and releases it when stopped or disposed.
/// </description>
/// </item>
/// <item>
/// <description>
/// It reports events from the session to hooked event handlers.
/// </description>
/// </item>
/// <item>
/// <description>
/// It offers a periodic poll timer that sends poll requests to the session.
/// </description>
/// </item>
/// </list>
/// </para>
/// </remarks>
internal abstract class PollingClient : IDisposable
{
    /// <summary>
    /// Flag indicating if the source should be disposed.
    /// </summary>
    readonly bool ownsSource;

    /// <summary>
    /// Thread synchronization.
    /// </summary>
    readonly object syncObject = new object();

    /// <summary>
    /// The factory for creating sessions.
    /// </summary>
    readonly IConnectionFactory connectionFactory;

    /// <summary>
    /// The poll interval. Periodic polling is disabled when this field
    /// equals <see cref="MessageVisitor.DisabledInterval"/>.
    /// </summary>
    TimeSpan pollInterval;

    /// <summary>
    /// Timer allowing for periodic polling.
    /// </summary>
    System.Threading.Timer pollTimer;

    /// <summary>
    /// The connection source.
    /// </summary>
    ConnectionSettings source;

    /// <summary>
    /// The underlying session.
    /// </summary>
    IChannelSession connection;

    /// <summary>
    /// Message received event.
    /// </summary>
    EventHandler<FinishInfo> messageReceived;

    /// <summary>
    /// State changed event.
    /// </summary>
    EventHandler<CipherBuffer> stateChanged;

    /// <summary>
    /// Disposal flag.
    /// </summary>
    bool disposed;

    /// <summary>
    /// Initializes a new instance of the <see cref="PollingClient"/>
    /// class.
    /// </summary>
    /// <param name="settings">The connection source.</param>
    /// <param name="ownsSettings">if set to <c>true</c> the source is disposed with this instance.</param>
    protected PollingClient(
        ConnectionSettings settings,
        bool ownsSettings)
        : this(settings, ownsSettings, new DefaultConnectionFactory())
    {}

    /// <summary>
    /// Initializes a new instance of the <see cref="PollingClient"/>
    /// class.
    /// </summary>
    /// <param name="settings">The connection source.</param>
    /// <param name="ownsSettings">if set to <c>true</c> the source is disposed with this instance.</param>
    /// <param name="factory">A <see cref="IConnectionFactory"/> to use to create the
    /// underlying session.</param>
    internal PollingClient(
        ConnectionSettings settings,
        bool ownsSettings,
        IConnectionFactory factory)
    {
        if (settings == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231881440));
        }
        if (factory == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231881431));
        }
        // Both arguments are checked before any field is assigned, so a failed construction leaves
        // nothing set.
        SetSource(settings);
        ownsSource = ownsSettings;
        connectionFactory = factory;
        // New instances start with periodic polling disabled until SetPollInterval is called.
        pollInterval = MessageVisitor.DisabledInterval;
    }

    /// <summary>
    /// Gets the underlying session.
    /// </summary>
    /// <returns>The underlying session.</returns>
    internal IChannelSession GetConnection()
    {
        return connection;
    }

    /// <summary>
    /// Sets the underlying session.
    /// </summary>
    /// <param name="session">Session.</param>
    void SetConnection(IChannelSession session)
    {
        connection = session;
    }

    /// <summary>
    /// Gets the connection factory.
    /// </summary>
    /// <returns>The connection factory.</returns>
    internal IConnectionFactory GetConnectionFactory()
    {
        return connectionFactory;
    }

    /// <summary>
    /// Gets the connection source.
    /// </summary>
    public ConnectionSettings GetSource()
    {
        ThrowIfDisposed();
        return source;
    }

    /// <summary>
    /// Sets the connection source.
    /// </summary>
    /// <param name="settings">Connection source.</param>
    void SetSource(ConnectionSettings settings)
    {
        source = settings;
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="PollingClient"/> is connected.
    /// </summary>
    /// <value>
    /// <c>true</c> if connected; otherwise, <c>false</c>.
    /// </value>
    public bool IsConnected()
    {
        ThrowIfDisposed();
        // Returns false, and does not throw, when Start has not run or Stop has cleared the
        // session.
        return GetConnection() != null
            && GetConnection().IsConnected();
    }

    /// <summary>
    /// Gets the poll interval. A value of
    /// <see cref="MessageVisitor.DisabledInterval"/> represents disabled periodic polling.
    /// </summary>
    /// <value>
    /// The poll interval.
    /// </value>
    public TimeSpan GetPollInterval()
    {
        ThrowIfDisposed();
        return pollInterval;
    }

    /// <summary>
    /// Sets the poll interval. A value of
    /// <see cref="MessageVisitor.DisabledInterval"/> disables periodic polling.
    /// </summary>
    /// <value>
    /// The poll interval.
    /// </value>
    public void SetPollInterval(TimeSpan interval)
    {
        ThrowIfDisposed();
        // Setting the current value again does nothing. Without this check the timer would be
        // rescheduled and its pending tick pushed back.
        if (interval == pollInterval) return;
        // The timer is disposed and not just paused, so enabling polling again only creates a
        // timer at the next Start. Until then a changed interval is only stored.
        if (interval == MessageVisitor.DisabledInterval) DisposeTimer();
        else if (pollTimer != null)
        {
            // This runs only while a timer exists. Due time and period are both set to the new
            // interval, so the first tick comes one full interval after the change.
            pollTimer.Change(interval, interval);
        }
        // The field is updated after the timer is handled, so InitializeTimer reads the new value
        // on the next Start.
        pollInterval = interval;
    }

    /// <summary>
    /// Hooks a message received event.
    /// </summary>
    /// <param name="handler">
    /// The event handler. The sender is the <see cref="PollingClient"/>.
    /// </param>
    public void AddMessageReceived(
        EventHandler<FinishInfo> handler)
    {
        EventHandler<FinishInfo> current = messageReceived;
        EventHandler<FinishInfo> previous;
        do
        {
            previous = current;
            var combined = (EventHandler<FinishInfo>)Delegate.Combine(previous, handler);
            // The compare-exchange loop adds the handler without a lock. If another thread
            // replaced the delegate since it was read, the exchange returns that newer value and
            // the loop combines again from it, so no concurrent subscription is lost.
            current = Interlocked.CompareExchange(ref messageReceived, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Unhooks a message received event.
    /// </summary>
    /// <param name="handler">
    /// The event handler. The sender is the <see cref="PollingClient"/>.
    /// </param>
    public void RemoveMessageReceived(EventHandler<FinishInfo> handler)
    {
        EventHandler<FinishInfo> current = messageReceived;
        EventHandler<FinishInfo> previous;
        do
        {
            previous = current;
            var combined = (EventHandler<FinishInfo>)Delegate.Remove(previous, handler);
            // Delegate.Remove drops only the last matching entry, so a handler added twice must be
            // removed twice. Removing a handler that was never added leaves the list unchanged and
            // the loop ends after one pass.
            current = Interlocked.CompareExchange(ref messageReceived, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Hooks a state changed event.
    /// </summary>
    /// <param name="handler">
    /// The event handler. The sender is the <see cref="PollingClient"/>.
    /// </param>
    public void AddStateChanged(EventHandler<CipherBuffer> handler)
    {
        EventHandler<CipherBuffer> current = stateChanged;
        EventHandler<CipherBuffer> previous;
        do
        {
            previous = current;
            var combined = (EventHandler<CipherBuffer>)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref stateChanged, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Unhooks a state changed event.
    /// </summary>
    /// <param name="handler">
    /// The event handler. The sender is the <see cref="PollingClient"/>.
    /// </param>
    public void RemoveStateChanged(EventHandler<CipherBuffer> handler)
    {
        EventHandler<CipherBuffer> current = stateChanged;
        EventHandler<CipherBuffer> previous;
        do
        {
            previous = current;
            var combined = (EventHandler<CipherBuffer>)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref stateChanged, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Performs the actual start process.
    /// </summary>
    public void Start()
    {
        ThrowIfDisposed();
        // Starting again while the session is connected is rejected. A session that exists but is
        // not connected is detached and disposed before it is replaced.
        if (GetConnection() != null && GetConnection().IsConnected())
        {
            throw new InvalidOperationException(StringTable.Lookup(1231881434));
        }
        if (GetConnection() != null)
        {
            GetConnection().RemoveFinished(OnSessionFinished);
            GetConnection().RemoveExited(OnSessionExited);
            GetConnection().Dispose();
            SetConnection(null);
        }
        OnStarting();
        // The session is created from the current source on every Start, so a restart after Stop
        // gets a fresh session.
        SetConnection(connectionFactory.CreateSession(GetSource()));
        GetConnection().AddExited(OnSessionExited);
        GetConnection().AddFinished(OnSessionFinished);
        // Both handlers are attached before AutoConnect, so notifications raised during connecting
        // are forwarded.
        GetConnection().AutoConnect();
        // The timer starts only after the session exists, so the first tick has a session to poll.
        InitializeTimer();
        OnStarted();
    }

    /// <summary>
    /// Performs the actual stop process.
    /// </summary>
    public void Stop()
    {
        ThrowIfDisposed();
        // OnStopping runs before the timer and session are released. The base version stops the
        // session first, so overrides should call it.
        OnStopping();
        // The timer is disposed before the session. A tick that is already running may still reach
        // Poll, which checks for a null session.
        DisposeTimer();
        if (GetConnection() != null)
        {
            // The handlers are detached before the session is disposed, so late notifications from
            // a closing session are not forwarded.
            GetConnection().RemoveFinished(OnSessionFinished);
            GetConnection().RemoveExited(OnSessionExited);
            GetConnection().Dispose();
            SetConnection(null);
        }
        OnStopped();
    }

    /// <summary>
    /// Sends a poll request immediately.
    /// </summary>
    public void Refresh()
    {
        ThrowIfDisposed();
        // A manual refresh uses the same lock as the timer, so it is skipped while a timer poll is
        // sending.
        Poll();
    }

    /// <summary>
    /// Virtual hook where by derived classes can perform initialization
    /// before the session is created.
    /// </summary>
    protected virtual void OnStarting()
    {}

    /// <summary>
    /// Virtual hook where by derived classes can perform final
    /// initialization after the session is started.
    /// </summary>
    protected virtual void OnStarted()
    {}

    /// <summary>
    /// Virtual hook where by derived classes can perform cleanup before
    /// the session is released.
    /// </summary>
    protected virtual void OnStopping()
    {
        // Stopping the session before Stop disposes it allows it to end its work before release.
        if (GetConnection() != null)
        {
            GetConnection().Stop();
        }
    }

    /// <summary>
    /// Virtual hook where by derived classes can perform final
    /// cleanup after the session is released.
    /// </summary>
    protected virtual void OnStopped()
    {}

    /// <summary>
    /// Handles a finished notification of the session.
    /// </summary>
    /// <param name="sender">Sender of event.</param>
    /// <param name="info">Event data.</param>
    void OnSessionFinished(object sender, FinishInfo info)
    {
        // The delegate is copied to a local first, so a handler removed on another thread between
        // the null check and the call cannot cause a null invocation.
        EventHandler<FinishInfo> handler = messageReceived;
        if (handler != null)
        {
            handler(this, info);
        }
    }

    /// <summary>
    /// Handles an exited notification of the session.
    /// </summary>
    /// <param name="sender">Sender of event.</param>
    /// <param name="buffer">Event data.</param>
    void OnSessionExited(object sender, CipherBuffer buffer)
    {
        EventHandler<CipherBuffer> handler = stateChanged;
        if (handler != null)
        {
            handler(this, buffer);
        }
    }

    /// <summary>
    /// Performs virtual dispose.
    /// </summary>
    public void Dispose()
    {
        Dispose2(true);
        // Finalization is no longer needed once managed cleanup has run.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Performs virtual dispose.
    /// </summary>
    /// <param name="disposing">
    /// Flag indicating whether this instance is disposing.
    /// </param>
    protected virtual void Dispose2(bool disposing)
    {
        // Repeated Dispose calls return here and have no effect.
        if (disposed) return;
        if (disposing)
        {
            // Stop runs while the disposed flag is still false; otherwise its ThrowIfDisposed call
            // would throw.
            Stop();
            // The source is released only when this instance owns it and it implements
            // IDisposable.
            if (ownsSource && source != null)
            {
                var disposable = source as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                source = null;
            }
            // The flag is set only on the disposing path. The finalizer path does nothing, because
            // managed members may already be finalized at that point.
            disposed = true;
        }
    }

    /// <summary>
    /// Validates this instance. If this instance is disposed
    /// a <see cref="ObjectDisposedException"/> is thrown.
    /// </summary>
    protected void ThrowIfDisposed()
    {
        if (disposed) throw new ObjectDisposedException(GetType().FullName);
    }

    /// <summary>
    /// Finalize implementation.
    /// </summary>
    ~PollingClient()
    {
        // Finalization passes false, so it never stops the session or disposes the source.
        Dispose2(false);
    }

    /// <summary>
    /// Disposes the poll timer (if any).
    /// </summary>
    void DisposeTimer()
    {
        if (pollTimer == null) return;
        pollTimer.Dispose();
        pollTimer = null;
    }

    /// <summary>
    /// Sends a poll request to the session unless one is already in progress.
    /// </summary>
    void Poll()
    {
        // Stop clears the session, so a tick that fires just before the timer is disposed sends
        // nothing.
        IChannelSession session = GetConnection();
        if (session == null) return;
        // TryEnter does not wait. A timer tick that arrives while a refresh or an earlier tick is
        // still sending is skipped, so polls never queue up behind a slow send.
        if (Monitor.TryEnter(syncObject))
        {
            try
            {
                session.TrySendPacket(new PollRequest());
            }
            finally
            {
                Monitor.Exit(syncObject);
            }
        }
    }

    /// <summary>
    /// Initializes the poll timer (if enabled and not
    /// already initialized).
    /// </summary>
    void InitializeTimer()
    {
        if (pollInterval == MessageVisitor.DisabledInterval) return;
        // An existing timer is kept as it is, so this never replaces a running timer.
        if (pollTimer != null) return;
        pollTimer = new Timer(
            OnTimer,
            null,
            pollInterval,
            pollInterval);
    }

    /// <summary>
    /// Handles periodic poll timer events.
    /// </summary>
    /// <param name="state">State.</param>
    void OnTimer(object state)
    {
        Poll();
    }
}
