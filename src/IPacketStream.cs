/*
 * Describes a disposable, writable packet stream that reports status changes, errors, progress,
 * closing and timeouts through paired subscribe and unsubscribe methods, and exposes byte counters
 * and a readiness check.
 */
using System;

internal interface IPacketStream : IDisposable {
    void SubscribeStatusChanged(EventHandler<StatusChangedEventArgs> handler);
    void UnsubscribeStatusChanged(EventHandler<StatusChangedEventArgs> handler);
    void SubscribeErrorRaised(EventHandler<FinishInfo> handler);
    void UnsubscribeErrorRaised(EventHandler<FinishInfo> handler);
    void SubscribeProgress(EventHandler<ProgressEventArgs> handler);
    void UnsubscribeProgress(EventHandler<ProgressEventArgs> handler);
    void SubscribeClosed(EventHandler<RecordEventArgs> handler);
    void UnsubscribeClosed(EventHandler<RecordEventArgs> handler);
    void SubscribeTimeout(EventHandler<TimeoutEventArgs> handler);
    void UnsubscribeTimeout(EventHandler<TimeoutEventArgs> handler);
    /// <summary>
    /// The counters are unsigned 32-bit values, so no total above 4,294,967,295 bytes can be
    /// represented.
    /// </summary>
    uint BytesSent();
    uint BytesReceived();
    uint BytesQueued();
    bool IsReady();
    void Write(byte[] buffer);
    void Write(byte[] buffer, int offset, int count);
    void Flush();
}
