/*
 * Blocking socket helpers: a TCP connect bounded by a wait handle, receives and sends that loop
 * until a count is met, and a receive loop that passes each chunk to a callback. Receive timeouts
 * are set through Socket.ReceiveTimeout, which each receive helper overwrites, and a timed-out
 * receive is rethrown as TimeoutException. IsRetryableError decides which socket errors lead to
 * another attempt instead of an exception.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;

internal static class AsyncIO
{
    /// <summary>
    /// Poll with -1 blocks until the socket is readable; a readable socket with Available of 0
    /// means the peer closed or failed, so only queued bytes count as data.
    /// </summary>
    public static bool HasDataAvailable(Socket socket)
    {
        return socket.Connected && socket.Poll(-1, SelectMode.SelectRead) && socket.Available > 0;
    }
    public static bool IsWritable(Socket socket)
    {
        return socket != null && socket.Connected && socket.Poll(-1, SelectMode.SelectWrite);
    }
    /// <summary>
    /// Returns a connected TCP socket with Nagle disabled, or throws TimeoutException if the
    /// connect is still pending after timeout, or SocketException carrying the connect's error.
    /// </summary>
    public static Socket ConnectWithTimeout(IPEndPoint endPoint, TimeSpan timeout)
    {
        Socket socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp)
        {
            NoDelay = true
        };
        ManualResetEvent manualResetEvent = new ManualResetEvent(false);
        SocketAsyncEventArgs socketAsyncEventArgs = new SocketAsyncEventArgs
        {
            UserToken = manualResetEvent,
            RemoteEndPoint = endPoint
        };
        socketAsyncEventArgs.Completed += OnConnectCompleted;
        // ConnectAsync returns false when it finished synchronously, so Completed never fires and
        // the wait is skipped; the result is then read straight from the args.
        if (socket.ConnectAsync(socketAsyncEventArgs) && !manualResetEvent.WaitOne(timeout))
        {
            socketAsyncEventArgs.Completed -= OnConnectCompleted;
            socket.Dispose();
            manualResetEvent.Dispose();
            socketAsyncEventArgs.Dispose();
            throw new TimeoutException(string.Format(CultureInfo.InvariantCulture, StringTable.Lookup(1231883213), timeout.TotalMilliseconds));
        }
        manualResetEvent.Dispose();
        if (socketAsyncEventArgs.SocketError != SocketError.Success)
        {
            SocketError socketError = socketAsyncEventArgs.SocketError;
            socket.Dispose();
            socketAsyncEventArgs.Dispose();
            throw new SocketException((int)socketError);
        }
        socketAsyncEventArgs.Dispose();
        return socket;
    }
    /// <summary>
    /// Reads and discards 256-byte chunks until Receive returns 0 on close; if nothing arrives for
    /// 500 ms, ReceiveWithTimeout throws TimeoutException out of this method.
    /// </summary>
    public static void DrainSocket(Socket socket)
    {
        TimeSpan timeout = TimeSpan.FromMilliseconds(500.0);
        byte[] array = new byte[256];
        int num;
        do
        {
            num = ReceiveWithTimeout(socket, array, 0, array.Length, timeout);
        }
        while (num > 0);
    }
    /// <summary>
    /// A single Receive, so it may return fewer than count bytes, and 0 means orderly close; the
    /// timeout stays set on the socket afterwards.
    /// </summary>
    public static int ReceiveWithTimeout(Socket socket, byte[] buffer, int offset, int count, TimeSpan timeout)
    {
        socket.ReceiveTimeout = (int)timeout.TotalMilliseconds;
        int result;
        try
        {
            result = socket.Receive(buffer, offset, count, SocketFlags.None);
        }
        catch (SocketException ex)
        {
            if (ex.SocketErrorCode == SocketError.TimedOut)
            {
                throw new TimeoutException(string.Format(CultureInfo.InvariantCulture, StringTable.Lookup(1231881226), timeout.TotalMilliseconds));
            }
            throw;
        }
        return result;
    }
    /// <summary>
    /// Runs until the peer closes, the socket reports disconnected, or an error ends it; onReceived
    /// gets the same buffer each time, so it must take its bytes before returning.
    /// </summary>
    public static void ReceiveLoop(Socket socket, byte[] buffer, int offset, int count, Action<byte[], int, int> onReceived)
    {
        socket.ReceiveTimeout = 0;
        while (socket.Connected)
        {
            try
            {
                int num = socket.Receive(buffer, offset, count, SocketFlags.None);
                if (num == 0)
                {
                    break;
                }
                onReceived(buffer, offset, num);
            }
            catch (SocketException ex)
            {
                // Retryable errors loop again with no pause; interrupted, aborted and reset
                // connections end the loop quietly; any other error is rethrown.
                if (!IsRetryableError(ex.SocketErrorCode))
                {
                    SocketError socketErrorCode = ex.SocketErrorCode;
                    if (socketErrorCode == SocketError.Interrupted || socketErrorCode == SocketError.ConnectionAborted || socketErrorCode == SocketError.ConnectionReset)
                    {
                        break;
                    }
                    throw;
                }
            }
        }
    }
    public static int ReadByte(Socket socket, TimeSpan timeout)
    {
        byte[] array = new byte[1];
        if (ReceiveExactly(socket, array, 0, 1, timeout) == 0)
        {
            return -1;
        }
        return array[0];
    }
    public static void SendByte(Socket socket, byte value)
    {
        byte[] array = new byte[]
        {
            value
        };
        SendAll(socket, array, 0, 1);
    }
    /// <summary>
    /// Loops until count bytes are stored at offset and returns count; if the peer closes at any
    /// point it returns 0 even when some bytes were already stored. The timeout applies to each
    /// Receive, not to the whole read.
    /// </summary>
    public static int ReceiveExactly(Socket socket, byte[] buffer, int offset, int count, TimeSpan timeout)
    {
        int num = 0;
        int num2 = count;
        socket.ReceiveTimeout = (int)timeout.TotalMilliseconds;
        do
        {
            try
            {
                int num3 = socket.Receive(buffer, offset + num, num2 - num, SocketFlags.None);
                if (num3 == 0)
                {
                    return 0;
                }
                num += num3;
                continue;
            }
            catch (SocketException ex)
            {
                if (IsRetryableError(ex.SocketErrorCode))
                {
                    ThreadHelper.Pause(30);
                    continue;
                }
                if (ex.SocketErrorCode == SocketError.TimedOut)
                {
                    throw new TimeoutException(string.Format(CultureInfo.InvariantCulture, StringTable.Lookup(1231881226), timeout.TotalMilliseconds));
                }
                throw;
            }
        }
        while (num < num2);
        return num;
    }
    public static void SendAll(Socket socket, byte[] buffer)
    {
        SendAll(socket, buffer, 0, buffer.Length);
    }
    /// <summary>
    /// Resends the remainder after partial sends until the whole range is accepted; a send that
    /// accepts 0 bytes is raised as ProtocolException2 with ConnectionLost.
    /// </summary>
    public static void SendAll(Socket socket, byte[] buffer, int offset, int count)
    {
        int num = 0;
        int num2 = count;
        do
        {
            try
            {
                int num3 = socket.Send(buffer, offset + num, num2 - num, SocketFlags.None);
                if (num3 == 0)
                {
                    throw new ProtocolException2(StringTable.Lookup(1231881399), DisconnectReason.ConnectionLost);
                }
                num += num3;
            }
            catch (SocketException ex)
            {
                if (!IsRetryableError(ex.SocketErrorCode))
                {
                    throw;
                }
                ThreadHelper.Pause(30);
            }
        }
        while (num < num2);
    }
    /// <summary>
    /// The transient conditions the helpers retry: pending I/O, would-block and no buffer space.
    /// </summary>
    public static bool IsRetryableError(SocketError error)
    {
        switch (error)
        {
            case SocketError.IOPending:
            case SocketError.WouldBlock:
            case SocketError.NoBufferSpaceAvailable:
                return true;
        }
        return false;
    }
    /// <summary>
    /// Releases the WaitOne in ConnectWithTimeout by setting the event carried in UserToken.
    /// </summary>
    private static void OnConnectCompleted(object sender, SocketAsyncEventArgs e)
    {
        ManualResetEvent manualResetEvent = (ManualResetEvent)e.UserToken;
        if (manualResetEvent != null)
        {
            manualResetEvent.Set();
        }
    }
}
