/*
 * Extends IChannelCounter with getting, snapshotting and merging XmlDocument objects; MergeXml
 * takes an overwrite flag.
 */
using System;
using System.Xml;

internal interface IXmlDocumentProvider : IChannelCounter, IDisposable {
    XmlDocument GetXmlDocument();
    XmlDocument GetXmlSnapshot();
    XmlDocument MergeXml(XmlDocument document, bool overwrite);
}
