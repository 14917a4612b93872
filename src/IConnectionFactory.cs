/*
 * Factory for the session, archive, cache, stream and reader objects used elsewhere; sessions it
 * creates are passed back into CreateArchive, CreateStream and GetEntryInfo.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal interface IConnectionFactory
{
	IChannelHandler GetChannelHandler();

	IChannelSession CreateSession(ConnectionSettings settings);

	IZipArchive CreateArchive(IChannelSession session, int mode, Encoding encoding, IEntryReaderFactory readerFactory);

	ICache CreateCache();

	IChannelSession2 BindTypes(IDictionary<string, Type> types, string[] names);

	IByteSource OpenFile(string path, IZipArchive archive, uint offset);

	IEntryReaderFactory GetFactory();

	/// <summary>
	/// Besides the session and name, CreateStream takes four unsigned values, a map from resource
	/// keys to uint, and integer flags.
	/// </summary>
	IStreamHandle CreateStream(IChannelSession session, string name, uint first, uint second, uint third, uint fourth, IDictionary<ResourceKey, uint> resources, int flags);

	IStringResolver GetOptions();

	IXmlDocumentProvider GetEntryInfo(IChannelSession session, int index);
}
