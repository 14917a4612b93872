using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Xml;

/// <summary>
/// Remote XML command session on a polling connection. The XML provider exists only between
/// OnStarted and Dispose.
/// </summary>
internal sealed class InstrumentSession : PollingClient
{
    private int timeoutMilliseconds;

    private IXmlDocumentProvider xmlProvider;

    private bool xmlValidationEnabled;

    public InstrumentSession(ConnectionSettings settings)
		: this(settings, false)
	{
	}

    /// <summary>
    /// Settings built here belong to the session, so ownsSettings is true. Settings passed in stay
    /// owned by the caller.
    /// </summary>
    public InstrumentSession(string host, int port, string username, string password)
		: this(new PasswordConnectionSettings(host, port, username, password), true)
	{
	}

    public InstrumentSession(string host, string username, string password)
		: this(host, ConnectionSettings.DefaultPort, username, password)
	{
	}

    public InstrumentSession(string host, int port, string username, params IKeySource[] keys)
		: this(new KeyConnectionSettings(host, port, username, keys), true)
	{
	}

    public InstrumentSession(string host, string username, params IKeySource[] keys)
		: this(host, ConnectionSettings.DefaultPort, username, keys)
	{
	}

    private InstrumentSession(ConnectionSettings settings, bool ownsSettings)
		: this(settings, ownsSettings, new DefaultConnectionFactory())
	{
	}

    internal InstrumentSession(ConnectionSettings settings, bool ownsSettings, IConnectionFactory factory)
		: base(settings, ownsSettings, factory)
	{
		timeoutMilliseconds = MessageVisitor.DefaultTimeout;
		SetXmlValidation(true);
	}

    public TimeSpan GetTimeout()
    {
        return TimeSpan.FromMilliseconds(timeoutMilliseconds);
    }

    public void SetTimeout(TimeSpan value)
    {
        double totalMilliseconds = value.TotalMilliseconds;
        // -1 is accepted as the usual infinite-timeout value. Anything above int.MaxValue
        // milliseconds is rejected, so the cast cannot overflow.
        if (totalMilliseconds < -1.0 || totalMilliseconds > 2147483647.0)
        {
            throw new ArgumentOutOfRangeException(StringTable.Lookup(1231909502), StringTable.Lookup(1231912374));
        }

        timeoutMilliseconds = (int)totalMilliseconds;
    }

    public XmlDocument GetConfigurationXml()
    {
        return xmlProvider.GetConfigurationXml();
    }

    public XmlDocument GetStateXml()
    {
        return xmlProvider.GetXmlSnapshot();
    }

    public bool IsXmlValidationEnabled()
    {
        return xmlValidationEnabled;
    }

    public void SetXmlValidation(bool value)
    {
        xmlValidationEnabled = value;
    }

    public XmlDocument ExecuteXml(XmlDocument document)
    {
        return xmlProvider.MergeXml(document, IsXmlValidationEnabled());
    }

    public XmlDocument ExecuteXml(string xml)
    {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(xml);
        return ExecuteXml(xmlDocument);
    }

    public XmlDocument ExecuteDefaultXml()
    {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(StringTable.Lookup(1231909472));
        return xmlProvider.MergeXml(xmlDocument, IsXmlValidationEnabled());
    }

    protected override void OnStarted()
    {
        base.OnStarted();
        // The provider takes the timeout at start, so a later SetTimeout has no effect until the
        // session starts again.
        xmlProvider = GetConnectionFactory().CreateXmlProvider(GetConnection(), timeoutMilliseconds);
        xmlProvider.Connect();
    }

    protected override void OnStopping()
    {
        base.OnStopping();
        xmlProvider.Start();
    }

    protected override void Dispose2(bool disposing)
    {
        base.Dispose2(disposing);
        if (disposing && xmlProvider != null)
        {
            xmlProvider.Dispose();
            // Cleared so that a repeated Dispose does not dispose the provider twice.
            xmlProvider = null;
        }
    }
}
