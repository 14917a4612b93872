/*
 * Describes a disposable session that raises data events carrying CipherBuffer, exposes a session
 * id and key, accepts a MessageVisitor, and hands out byte transforms, hash algorithms and codecs
 * separately for each direction.
 */
using System;
using System.Security.Cryptography;

internal interface IChannelSession2 : IDisposable {
    void SubscribeDataReceived(EventHandler<CipherBuffer> handler);
    void UnsubscribeDataReceived(EventHandler<CipherBuffer> handler);
    string GetSessionId();
    byte[] GetSessionKey();
    void Accept(MessageVisitor visitor, RenderContext context);
    void Open();
    ByteTransform GetInputStream();
    ByteTransform GetOutputStream();
    /// <summary>
    /// Inbound and outbound get separate members, so each direction can keep its own HashAlgorithm
    /// state.
    /// </summary>
    HashAlgorithm GetInboundHash();
    HashAlgorithm GetOutboundHash();
    BidirectionalCodec GetInboundCipher();
    BidirectionalCodec GetOutboundCipher();
}
