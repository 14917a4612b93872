/*
 * Declares a disposable relay whose SendTo takes an IPEndPoint and an ISimpleEventSource, and
 * which reports errors to subscribed FinishInfo handlers.
 */
using System;
using System.Net;

internal interface IPacketRelay : IDisposable {
    void SubscribeErrorRaised(EventHandler<FinishInfo> handler);
    void UnsubscribeErrorRaised(EventHandler<FinishInfo> handler);
    void SendTo(IPEndPoint endPoint, ISimpleEventSource source);
}
