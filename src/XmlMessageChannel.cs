/*
 * Exchanges XML documents over a message transport. SendStartMessage sends a snapshot document
 * with a terminator and blocks until ProcessReceivedBytes has parsed the peer's greeting. That
 * greeting decides whether later messages are length-prefixed chunks or terminator-delimited text.
 * MergeXml then sends one request, blocks until ProcessReceivedBytes signals a complete response,
 * and parses it. pendingText carries partial input between received chunks, and responseText
 * accumulates the current response.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

internal sealed class XmlMessageChannel : MessageTransport, IXmlDocumentProvider, IChannelCounter, IDisposable
{
    private readonly StringBuilder pendingText = new StringBuilder();
    private bool lengthPrefixed;
    private EventWaitHandle greetingReceived = new AutoResetEvent(false);
    private EventWaitHandle responseReceived = new AutoResetEvent(false);
    private StringBuilder responseText = new StringBuilder();
    /// <summary>
    /// Incremented only for numbered requests; it is written into the request and must come back
    /// unchanged in the response.
    /// </summary>
    private int sequenceNumber;
    private XmlDocument greeting;
    private XmlDocument snapshot;

    public XmlMessageChannel(IChannelSession session, int timeout) : base(session, StringTable.Lookup(1231910862), timeout)
    {
        SetXmlSnapshot(new XmlDocument());
        GetXmlSnapshot().LoadXml(StringTable.Lookup(1231908912));
    }

    public XmlDocument GetGreeting()
    {
        return greeting;
    }

    private void SetGreeting(XmlDocument value)
    {
        greeting = value;
    }

    public XmlDocument GetXmlSnapshot()
    {
        return snapshot;
    }

    private void SetXmlSnapshot(XmlDocument value)
    {
        snapshot = value;
    }

    public XmlDocument MergeXml(XmlDocument request, bool numbered)
    {
        pendingText.Clear();
        XmlNamespaceManager namespaces = null;
        if (numbered)
        {
            sequenceNumber++;
            namespaces = new XmlNamespaceManager(request.NameTable);
            namespaces.AddNamespace(StringTable.Lookup(1231909118), StringTable.Lookup(1231909095));
            request.SelectSingleNode(StringTable.Lookup(1231909065), namespaces).Value = sequenceNumber.ToString(CultureInfo.InvariantCulture);
        }
        // The buffer and event are reset before sending, so bytes or a signal left from an earlier
        // exchange are not taken as this response.
        responseText = new StringBuilder();
        responseReceived.Reset();
        XmlDocument response = new XmlDocument();
        if (lengthPrefixed)
        {
            StringBuilder message = new StringBuilder(request.InnerXml.Length + 10);
            // The prefix counts the UTF-8 bytes of InnerXml, as they are sent.
            message.AppendFormat(StringTable.Lookup(1231909167), Encoding.UTF8.GetByteCount(request.InnerXml));
            message.Append(request.InnerXml);
            message.Append(StringTable.Lookup(1231909136));
            SendBytes(Encoding.UTF8.GetBytes(message.ToString()));
            Wait(responseReceived, GetCount());
            response.LoadXml(responseText.ToString());
        }
        else
        {
            SendBytes(Encoding.UTF8.GetBytes(request.InnerXml + StringTable.Lookup(1231909127)));
            Wait(responseReceived, GetCount());
            response.LoadXml(responseText.ToString());
        }
        // A numbered response must echo the same sequence number in the same node; otherwise
        // ProcessingException is thrown.
        if (numbered && response.SelectSingleNode(StringTable.Lookup(1231909065), namespaces).Value != sequenceNumber.ToString(CultureInfo.InvariantCulture))
        {
            throw new ProcessingException(StringTable.Lookup(1231909128));
        }
        return response;
    }

    protected override void SendStartMessage()
    {
        pendingText.Clear();
        string message = string.Format(StringTable.Lookup(1231909302), GetXmlSnapshot().InnerXml, StringTable.Lookup(1231909127));
        SendBytes(Encoding.UTF8.GetBytes(message));
        Wait(greetingReceived, GetCount());
    }

    protected override void ProcessReceivedBytes(byte[] data)
    {
        string text = Encoding.UTF8.GetString(data);
        // Until a greeting exists, text is buffered until a chunk containing the terminator
        // arrives. The terminator is then stripped and the whole buffer parsed, and parse failures
        // are rethrown as ProcessingException.
        if (GetGreeting() == null)
        {
            pendingText.Append(text);
            if (!text.Contains(StringTable.Lookup(1231909127)))
            {
                return;
            }
            try
            {
                text = pendingText.ToString();
                pendingText.Clear();
                SetGreeting(new XmlDocument());
                GetGreeting().LoadXml(text.Replace(StringTable.Lookup(1231909127), string.Empty));
            }
            catch (XmlException ex)
            {
                throw new ProcessingException(StringTable.Lookup(1231909307), ex);
            }
            XmlNamespaceManager namespaces = new XmlNamespaceManager(GetGreeting().NameTable);
            namespaces.AddNamespace(StringTable.Lookup(1231909118), StringTable.Lookup(1231909095));
            // If this node is present in the greeting, all later responses use length-prefixed
            // framing.
            lengthPrefixed = GetGreeting().SelectSingleNode(StringTable.Lookup(1231909374), namespaces) != null;
            greetingReceived.Set();
            return;
        }
        if (lengthPrefixed)
        {
            pendingText.Append(text);
            text = pendingText.ToString();
            pendingText.Clear();
            // Walks the buffered text header by header: each header's captured length gives the
            // size of the body that follows it. A body not yet fully received stops the loop, and
            // its header stays in the buffer. For example, at position 0, a header matched at
            // index 0 with length 6 that declares 20 needs 26 characters; with only 15 available,
            // it waits for more.
            int position = 0;
            while (true)
            {
                Match match = Regex.Match(text.Substring(position), StringTable.Lookup(1231909399));
                if (!match.Success)
                {
                    break;
                }
                int length = Convert.ToInt32(match.Groups[StringTable.Lookup(1231826639)].Value);
                if (position + match.Index + match.Length + length > text.Length)
                {
                    break;
                }
                responseText.Append(text, position + match.Index + match.Length, length);
                position += match.Index + match.Length + length;
            }
            // If what remains matches the end pattern, the response is complete and nothing is
            // kept; otherwise the unconsumed tail waits for the next chunk.
            if (Regex.IsMatch(text.Substring(position), StringTable.Lookup(1231909389)))
            {
                responseReceived.Set();
                return;
            }
            pendingText.Append(text, position, text.Length - position);
        }
        else
        {
            // Without length prefixes, a response ends at the terminator and is handled the same
            // way as the greeting.
            pendingText.Append(text);
            if (!text.Contains(StringTable.Lookup(1231909127)))
            {
                return;
            }
            text = pendingText.ToString();
            pendingText.Clear();
            responseText.Append(text.Replace(StringTable.Lookup(1231909127), string.Empty));
            responseReceived.Set();
        }
    }

    /// <summary>
    /// The events are disposed only on explicit disposal and set to null so that a second call
    /// skips them.
    /// </summary>
    protected override void ReleaseHandles(bool disposing)
    {
        base.ReleaseHandles(disposing);
        if (disposing)
        {
            if (greetingReceived != null)
            {
                greetingReceived.Dispose();
                greetingReceived = null;
            }
            if (responseReceived != null)
            {
                responseReceived.Dispose();
                responseReceived = null;
            }
        }
    }
}
