/*
 * Manages a serial-port device link. Connect configures and opens the shared serialPort under its
 * monitor, can switch to a higher baud rate, and raises opened and completion events. Disconnect
 * can send a shutdown command sequence, then closes the port, empties messageQueue and resets the
 * per-device state. Registry scans compare port names found under a machine key with knownDevices
 * and collect the matches in foundPorts. Most remaining members are add/remove pairs that update
 * event delegate fields with a compare-and-swap retry loop, plus raisers that invoke those fields
 * when they are non-null.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

internal sealed partial class DeviceSession : IDisposable
{
    /// <summary>
    /// Opens portName with 8 data bits, one stop bit, no parity and a 100 ms read timeout, then
    /// runs the post-open steps outside the lock. A baudRate of -1 keeps whatever rate the port
    /// already has. deferBaud also keeps the current rate at open time and leaves the requested
    /// rate to the reopen step. A null or empty portName returns at once without touching state or
    /// raising events. Every other call ends with OnConnectCompleted, even when opening failed and
    /// was only logged.
    /// </summary>
    public void Connect(string portName, int baudRate, bool switchBaud, bool deferBaud)
    {
        if (string.IsNullOrEmpty(portName))
        { return; }
        // Cleared before the attempt so that a failed open leaves connected false; only the
        // success path below sets it to true.
        connected = false;
        isBusy = false;
        try
        {
            // The lock is the port object itself and is released in finally, so the settings and
            // Open run as one unit against Disconnect, which locks the same object.
            Monitor.Enter(serialPort);
            // A value of -1 means keep the current rate; with deferBaud the rate is likewise left
            // alone here and is applied only by ReopenPort further down.
            if (baudRate != -1)
            {
                if (!deferBaud)
                {
                    serialPort.BaudRate = baudRate;
                }
            }
            serialPort.DataBits = 8;
            serialPort.StopBits = StopBits.One;
            serialPort.Parity = Parity.None;
            serialPort.PortName = portName;
            serialPort.ReadTimeout = 100;
            serialPort.WriteBufferSize = 1024;
            serialPort.ReadBufferSize = 8192;
            serialPort.Open();
            serialPort.Handshake = Handshake.None;
            // Code page 28591 is the single-byte Latin-1 encoding, so each byte value from 0 to
            // 255 maps to exactly one char and raw bytes survive string reads and writes
            // unchanged.
            serialPort.Encoding = System.Text.Encoding.GetEncoding(28591);
            connected = true;
            AppendLog(ConnectionEvent.CONNECT, string.Empty);
            // These fields are reset only after a successful open; when Open throws they keep
            // their previous values.
            isPaused2 = false;
            isActive = false;
            connectionMode = ChartMath.ConnectionMode.Direct;
            WriteLog(StringTable.Lookup(1231891286) + serialPort.PortName + StringTable.Lookup(1231829322) + serialPort.BaudRate + StringTable.Lookup(1231891268), false);
        }
        catch (Exception ex)
        {
            // Any failure in configuring or opening is logged with the port name, the requested
            // rate and the exception. It is not rethrown, so the code after finally still runs
            // with the port closed.
            WriteLog(StringTable.Lookup(1231891273) + portName + StringTable.Lookup(1231825145) + baudRate + StringTable.Lookup(1231891368) + ex, false);
        }
        finally
        {
            Monitor.Exit(serialPort);
        }
        // When the rate is deferred, the opened event waits until after ReopenPort, so subscribers
        // see it only at the final rate. With deferBaud set but switchBaud clear, it is not raised
        // at all.
        if (!deferBaud && serialPort.IsOpen)
        {
            OnOpened(EventArgs.Empty);
        }
        // This half-second pause on the calling thread is unconditional, so it also happens when
        // the open failed.
        Thread.Sleep(500);
        // With autoRefresh set, one SendFlag(false) goes out at the opening rate, followed by
        // another half-second wait, but only when the rate was not deferred.
        if (autoRefresh)
        {
            if (!deferBaud && serialPort.IsOpen)
            {
                SendFlag(false);
                Thread.Sleep(500);
            }
        }
        // The port is reopened only when it is open, switchBaud is set, and either the target rate
        // is above 115200 or it was deferred. For example, baudRate 230400 with switchBaud true
        // and deferBaud false first opens at 230400 and then reopens through ReopenPort. baudRate
        // 57600 with deferBaud false skips this block.
        if (serialPort.IsOpen && (baudRate > 115200 | deferBaud) & switchBaud)
        {
            // OnOpened fires again after the reopen, so in the non-deferred high-rate case
            // subscribers see it twice, once for each open.
            ReopenPort(portName, baudRate);
            OnOpened(EventArgs.Empty);
            Thread.Sleep(500);
            if (autoRefresh)
            {
                SendFlag(false);
                Thread.Sleep(500);
            }
            if (echoReceive)
            {
                WriteLog(StringTable.Lookup(1231891359) + baudRate, false);
            }
        }
        // Raised on every path past the empty-name check, so subscribers must check the port state
        // themselves instead of assuming success.
        OnConnectCompleted(EventArgs.Empty);
    }
    /// <summary>
    /// Tears the session down in three stages. Under the serialPort lock it closes an open port,
    /// after an optional command sequence, and marks the session disconnected. Outside the lock it
    /// then resets all device and calibration state. With the port already closed, the resets still
    /// happen. Subscriber-facing events are raised only when the caller is the thread recorded in
    /// ownerThreadId.
    /// </summary>
    public void Disconnect(bool sendCommands)
    {
        // Starts as true, so if an exception skips the capture below, the final notification still
        // treats the session as having been connected.
        bool wasConnected = true;
        try
        {
            Monitor.Enter(serialPort);
            if (serialPort.IsOpen)
            {
                try
                {
                    // OnClosed runs before any command is sent and before Close, so its handlers
                    // still see an open port; callers on other threads skip it.
                    if (ownerThreadId == Thread.CurrentThread.ManagedThreadId)
                    {
                        OnClosed(EventArgs.Empty);
                    }
                    AppendLog(ConnectionEvent.DISCONNECT, string.Empty);
                }
                catch (Exception ex)
                {
                    WriteLog(ex.ToString(), true);
                }
                // The command sequence runs only on request. Fixed sleeps between writes give the
                // device time to handle each one, and at rates below 115200 an extra two seconds
                // follow the ping.
                if (sendCommands)
                {
                    Thread.Sleep(200);
                    // IsDeviceReady(false) picks the path. A ready device gets mode-specific
                    // commands and a ping; otherwise StopTracking is called instead. Both paths
                    // then end with ResetDevice, SendHold and SendNorth.
                    if (IsDeviceReady(false))
                    {
                        if (operatingMode == ChartMath.OperatingMode.MODE_SNIFFER)
                        {
                            // In sniffer mode the message carries the frequency and the span, each
                            // multiplied by 1000, plus offsetA and lowerLimitAlt, joined by the
                            // same separator string. With frequencyMhz at 433.92, for example, the
                            // first number is 433920.
                            SendMessage(StringTable.Lookup(1231894361) + frequencyMhz * 1000d + StringTable.Lookup(1231844216) + GetSpanFreq() * 1000d + StringTable.Lookup(1231844216) + offsetA + StringTable.Lookup(1231844216) + lowerLimitAlt);
                        }
                        // SendFlag(false) goes out for every mode except none and sniffer; sniffer
                        // mode gets the message above instead.
                        if (operatingMode != ChartMath.OperatingMode.MODE_NONE)
                        {
                            if (operatingMode != ChartMath.OperatingMode.MODE_SNIFFER)
                            {
                                SendFlag(false);
                            }
                        }
                        Thread.Sleep(200);
                        SendPing();
                        Thread.Sleep(200);
                        if (serialPort.BaudRate < 115200)
                        {
                            Thread.Sleep(2000);
                        }
                    }
                    else
                    {
                        StopTracking();
                        Thread.Sleep(200);
                    }
                    Thread.Sleep(200);
                    ResetDevice();
                    SendHold();
                    SendNorth();
                }
                WriteLog(StringTable.Lookup(1231891426), false);
                // The port is closed inside the lock, after the commands. The dequeue loop then
                // discards every item still in messageQueue, leaving it empty for the next
                // session.
                serialPort.Close();
                object pending;
                while (messageQueue.TryDequeue(out pending))
                {
                }
            }
            // wasConnected keeps the flag as it was before clearing, and decides whether the state
            // notification at the end is raised.
            wasConnected = connected;
            connected = false;
            // This runs whether or not the port was open, but only on the owner thread.
            if (Volatile.Read(ref ownerThreadId) == Thread.CurrentThread.ManagedThreadId)
            {
                OnPortClosed(EventArgs.Empty);
            }
        }
        catch (Exception ex)
        {
            // Errors from the closing steps are logged and swallowed. The finally block releases
            // the lock, and the resets below still run.
            WriteLog(StringTable.Lookup(1231891422) + ex, false);
        }
        finally
        {
            Monitor.Exit(serialPort);
        }
        // The reset happens outside the lock and unconditionally. connected and isBusy are cleared
        // again here, so they end up false even when the try above failed before reaching them.
        connected = false;
        isBusy = false;
        primaryModel = ChartMath.DeviceModel.MODEL_NONE;
        secondaryModel = ChartMath.DeviceModel.MODEL_NONE;
        calibratedLow = false;
        hasDevice = false;
        calibratedHigh = false;
        isCalibrated = false;
        deviceModel = ChartMath.DeviceModel.MODEL_NONE;
        deviceLabel = string.Empty;
        firmwareVersion = string.Empty;
        connectionMode = ChartMath.ConnectionMode.Direct;
        lastSampleTime = new DateTime(2000, 1, 1);
        calibrationIndex = 0;
        isLogging = false;
        modelCode = string.Empty;
        lastError = string.Empty;
        isDemo = false;
        firmwareVersion2 = StringTable.Lookup(1231896242);
        calibrationTable = null;
        scaleTable = null;
        samples = null;
        // ClearSession drops currentCapture and activeSession; the calibrator and the records are
        // reset right after.
        ClearSession();
        calibrator.Reset();
        ClearRecords();
        channelIndex = 0;
        isSuspended = false;
        // Setting isKeyAssigned back to true lets OnSessionStarted send its one-time message again
        // in the next session.
        isKeyAssigned = true;
        // The non-short-circuit & evaluates both sides, and the notification needs both the owner
        // thread and a session that was connected. A second Disconnect in a row therefore does not
        // notify again, because connected is already false, unless an exception skipped the
        // capture of wasConnected.
        if (ownerThreadId == Thread.CurrentThread.ManagedThreadId & wasConnected)
        {
            NotifyConnectionState(true);
        }
    }
    /// <summary>
    /// Writes diagnostic details about the subkeys of a registry key to the log: how many there
    /// are, each name, one value from each, and three or four more values for entries whose first
    /// value contains a given substring. It only writes to the log and changes no fields.
    /// </summary>
    public void ScanRegistryPorts()
    {
        // OpenSubKey returns null when the key is missing, and the scan then returns early,
        // because GetSubKeyNames is outside the per-entry try.
        var root = Registry.LocalMachine.OpenSubKey(StringTable.Lookup(1231889459), RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys);
        if (root == null)
        {
            return;
        }
        var subKeyNames = root.GetSubKeyNames();
        WriteLog(StringTable.Lookup(1231889519) + subKeyNames.Length, false);
        foreach (var name in subKeyNames)
        {
            try
            {
                // Each entry has its own try, so one unreadable or malformed entry is handled
                // there and the loop continues with the next.
                var subKey = root.OpenSubKey(name, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues);
                WriteLog(StringTable.Lookup(1231889477) + name, false);

                if (subKey != null)
                {
                    // A missing value here makes ToString throw; the per-entry catch logs that and
                    // moves on to the next entry.
                    string description = subKey.GetValue(StringTable.Lookup(1231889596)).ToString();
                    WriteLog(StringTable.Lookup(1231889581) + description, false);

                    if (description.Contains(StringTable.Lookup(1231889543)))
                    {
                        // The first extra value is null-checked and simply not logged when it is
                        // absent. The other three are converted with ToString directly, so a
                        // missing one ends that entry through the catch.
                        object firstValue = subKey.GetValue(StringTable.Lookup(1231889544));
                        if (firstValue != null)
                        {
                            WriteLog(StringTable.Lookup(1231889642) + firstValue, false);
                        }
                        var secondValue = subKey.GetValue(StringTable.Lookup(1231889609));
                        WriteLog(StringTable.Lookup(1231889701) + secondValue.ToString(), false);
                        var thirdValue = subKey.GetValue(StringTable.Lookup(1231889690));
                        WriteLog(StringTable.Lookup(1231889675) + thirdValue.ToString(), false);
                        var fourthValue = subKey.GetValue(StringTable.Lookup(1231889765));
                        WriteLog(StringTable.Lookup(1231889756) + fourthValue.ToString(), false);
                    }
                }
            }
            catch (System.Security.SecurityException)
            { }
            catch (Exception ex)
            {
                // Entries the process may not read raise SecurityException and are skipped without
                // a log line; any other exception is logged in full here.
                WriteLog(ex.ToString(), false);
            }
        }
    }
    /// <summary>
    /// Linear scan of knownDevices using string ==, which is ordinal and case-sensitive, so "COM3"
    /// and "com3" do not match.
    /// </summary>
    private bool ContainsKnown(string value)
    {
        foreach (var item in knownDevices)
        {
            if (item == value)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Uses the same ordinal comparison against foundPorts. A null foundPorts, which ScanDevices
    /// leaves when nothing matched, counts as no match.
    /// </summary>
    private bool ContainsMatched(string value)
    {
        if (foundPorts == null)
        {
            return false;
        }
        foreach (var item in foundPorts)
        {
            if (item == value)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the isRetryEnabled flag, which ScanDevices combines with its report argument to
    /// decide whether per-entry detail is logged.
    /// </summary>
    public bool IsVerboseLogging()
    {
        return isRetryEnabled;
    }
    public void SetVerboseLogging(bool value)
    {
        isRetryEnabled = value;
    }
    /// <summary>
    /// Reloads knownDevices, then either takes that list as the result when isBusyWait is set or
    /// rebuilds foundPorts from the registry. In the isBusyWait case foundPorts and knownDevices
    /// refer to the same array object, and every known name counts as found without any registry
    /// check.
    /// </summary>
    private void RefreshDevices(bool report)
    {
        LoadKnownDevices();
        if (isBusyWait)
        {
            foundPorts = knownDevices;
            return;
        }
        ScanDevices(report);
    }
    /// <summary>
    /// Reports whether the registry key that ScanDevices enumerates can be opened with query and
    /// enumerate rights. Any exception from the open is swallowed and counts as not installed, the
    /// same as a missing key.
    /// </summary>
    public static bool IsDriverInstalled()
    {
        RegistryKey key = null;
        try
        {
            key = Registry.LocalMachine.OpenSubKey(
                StringTable.Lookup(1231889840),
                RegistryKeyPermissionCheck.ReadSubTree,
                RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys);
        }
        catch { }
        bool available = key != null;
        return available;
    }
    /// <summary>
    /// Rebuilds foundPorts from the registry. The list holds only port names that appear in
    /// knownDevices, each once. It is left null, not empty, when nothing matches or the key is
    /// absent.
    /// </summary>
    private void ScanDevices(bool report)
    {
        // Cleared first, so a scan that finds nothing or returns early leaves null instead of the
        // previous result.
        foundPorts = null;
        string portName;
        RegistryKey key = Registry.LocalMachine.OpenSubKey(
                StringTable.Lookup(1231889840),
                RegistryKeyPermissionCheck.ReadSubTree,
                RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys);
        // Without the key there is nothing to enumerate; the absence is logged only when report is
        // set.
        if (key == null)
        {
            if (report)
            {
                WriteLog(StringTable.Lookup(1231889910), false);
            }
            return;
        }
        var names = key.GetSubKeyNames();
        // Detail logging needs both flags, while the summary count at the end needs only report.
        if (isRetryEnabled & report)
        {
            WriteLog(StringTable.Lookup(1231889873) + names.Length, false);
        }
        foreach (var item in names)
        {
            try
            {
                // Each entry is read in three levels: the device subkey, a named value that must
                // be present, and a nested subkey holding the port name. An entry missing any
                // level is skipped silently, and an exception at any level is handled per entry.
                RegistryKey deviceKey = key.OpenSubKey(item, RegistryKeyPermissionCheck.ReadSubTree,
                    RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys);
                if (deviceKey != null)
                {
                    object deviceName = deviceKey.GetValue(StringTable.Lookup(1231889980));
                    if (deviceName != null)
                    {
                        if (isRetryEnabled & report)
                        {
                            WriteLog(StringTable.Lookup(1231889963) + deviceName, false);
                        }
                        RegistryKey portKey = deviceKey.OpenSubKey(StringTable.Lookup(1231889923), RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues);
                        if (portKey != null)
                        {
                            // A missing port value makes ToString throw; the catch below then logs
                            // the exception and the entry is skipped.
                            portName = portKey.GetValue(StringTable.Lookup(1231890043)).ToString();
                            if (isRetryEnabled & report)
                            {
                                WriteLog(StringTable.Lookup(1231890026) + portName, false);
                            }
                            // A port is added only if knownDevices lists it and foundPorts does
                            // not hold it yet, so two registry entries naming the same port yield
                            // one element. For example, known {COM3, COM5} and entries naming
                            // COM3, COM4 and COM3 give foundPorts {COM3}.
                            if (ContainsKnown(portName) && !ContainsMatched(portName))
                            {
                                if (isRetryEnabled & report)
                                {
                                    WriteLog(portName + StringTable.Lookup(1231889990), false);
                                }
                                if (foundPorts == null)
                                {
                                    foundPorts = new string[] { portName };
                                }
                                else
                                {
                                    // Array.Resize allocates a new array one element longer and
                                    // copies the old elements into it, so foundPorts keeps the
                                    // order in which the registry entries were enumerated.
                                    Array.Resize(ref foundPorts, foundPorts.Length + 1);
                                    foundPorts[foundPorts.Length - 1] = portName;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Security.SecurityException)
            { }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), false);
            }
        }
        {
            // count stays 0 when foundPorts is null, so the summary logs zero instead of reading
            // the length of a null array.
            long count = 0L;
            if (foundPorts != null)
            {
                count = foundPorts.Length;
            }

            if (report)
            {
                WriteLog(StringTable.Lookup(1231890084) + count, false);
            }
        }
    }
    /// <summary>
    /// Prefixes a fixed string to the name returned by GetWindowsVersionName.
    /// </summary>
    public static string GetPlatformName()
    {
        return StringTable.Lookup(1231858564) + GetWindowsVersionName();
    }
    /// <summary>
    /// Picks a name string from Environment.OSVersion. Majors 3 and 4 map directly, majors 5 and 6
    /// choose by minor number, and major 10 maps whatever the minor is. Any other combination, such
    /// as 5.3 or 7.0, keeps the default set before the switch.
    /// </summary>
    public static string GetWindowsVersionName()
    {
        OperatingSystem operatingsystem = Environment.OSVersion;

        string result = StringTable.Lookup(1231890074);
        int major = operatingsystem.Version.Major;
        switch (major)
        {
            case 3:
                {
                    result = StringTable.Lookup(1231890060);
                    break;
                }
            case 4:
                {
                    result = StringTable.Lookup(1231890150);
                    break;
                }
            case 5:
                // Minor values outside 0 to 2 fall through the inner switch and keep the default;
                // the break after it then leaves the outer switch.
                switch (operatingsystem.Version.Minor)
                {
                    case 0:
                        {
                            result = StringTable.Lookup(1231890131);
                            break;
                        }
                    case 1:
                        {
                            result = StringTable.Lookup(1231890126);
                            break;
                        }
                    case 2:
                        {
                            result = StringTable.Lookup(1231890239);
                            break;
                        }
                }
                break;
            case 6:
                // Major 6 follows the same pattern with minors 0 to 3. For example, 6.1 selects
                // the second entry, while 6.4 keeps the default.
                switch (operatingsystem.Version.Minor)
                {
                    case 0:
                        {
                            result = StringTable.Lookup(1231890218);
                            break;
                        }
                    case 1:
                        {
                            result = StringTable.Lookup(1231890182);
                            break;
                        }
                    case 2:
                        {
                            result = StringTable.Lookup(1231890294);
                            break;
                        }
                    case 3:
                        {
                            result = StringTable.Lookup(1231890278);
                            break;
                        }
                }
                break;
            case 10:
                result = StringTable.Lookup(1231890260);
                break;
        }

        return result;
    }
    /// <summary>
    /// Adds a handler to connectionChanged without a lock. It combines the current list with
    /// handler and publishes the result with CompareExchange, retrying with the fresh value if
    /// another thread changed the field in between. Adding the same handler twice makes it run
    /// twice per raise.
    /// </summary>
    public void AddConnectionChanged(EventHandler handler)
    {
        EventHandler eventHandler = connectionChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref connectionChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    /// <summary>
    /// Mirrors the add loop with Delegate.Remove. Removing a handler that is not subscribed leaves
    /// the list unchanged, and removing the last one sets the field to null.
    /// </summary>
    public void RemoveConnectionChanged(EventHandler handler)
    {
        EventHandler eventHandler = connectionChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref connectionChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    /// <summary>
    /// Invokes the subscribers synchronously on the calling thread; when none are registered,
    /// nothing happens.
    /// </summary>
    private void OnConnectionChanged(LogEventArgs channel)
    {
        if (connectionChanged != null)
        {
            connectionChanged(this, channel);
        }
    }
    /// <summary>
    /// Uses the same compare-and-swap loop as AddConnectionChanged, applied to the dataReceived
    /// field.
    /// </summary>
    public void AddDataReceived(EventHandler handler)
    {
        EventHandler eventHandler = dataReceived;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref dataReceived, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveDataReceived(EventHandler handler)
    {
        EventHandler eventHandler = dataReceived;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref dataReceived, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    /// <summary>
    /// Delivers a data event, buffering it while nobody is subscribed. With no dataReceived
    /// subscribers and a non-null channels array, the argument is stored and bufferIndex advances.
    /// Once subscribers exist, the buffered items are replayed in order first, and then the current
    /// one is delivered.
    /// </summary>
    private void OnDataReceived(LogEventArgs channel)
    {
        if (dataReceived != null)
        {
            if (channels != null)
            {
                // The loop runs up to and including bufferIndex and nulls each slot. Afterwards
                // channels is set to null, so buffering stops until the array is assigned again.
                for (int i = 0; i <= bufferIndex; i++)
                {
                    var buffered = channels[i];
                    if (buffered != null)
                    {
                        dataReceived(this, buffered);
                    }
                    channels[i] = null;
                }
                channels = null;
                bufferIndex = 0;
            }
            dataReceived(this, channel);
            return;
        }
        if (channels != null)
        { 
            // This bound keeps at most channels.Length - 1 entries, and events arriving after that
            // are dropped until a subscriber appears. With a length-4 array, for example, the
            // first three events are kept and the fourth and later are lost.
            if(bufferIndex < channels.Length - 1)
            {
                channels[bufferIndex] = channel;
                bufferIndex++;
            }
        }
    }
    /// <summary>
    /// This pair updates the onData field, which OnStatusChanged raises, using the same
    /// compare-and-swap loop as the others.
    /// </summary>
    public void AddStatusChanged(EventHandler handler)
    {
        EventHandler eventHandler= onData;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onData, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveStatusChanged(EventHandler handler)
    {
        EventHandler eventHandler = onData; 
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onData, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    private void OnStatusChanged(EventArgs e)
    {
        if (onData != null)
        {
            onData(this, e);
        }
    }
    public void AddErrorRaised(EventHandler handler)
    {
        EventHandler eventHandler = errorRaised;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref errorRaised, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveErrorRaised(EventHandler handler)
    {
        EventHandler eventHandler = errorRaised;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref errorRaised, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    private void OnErrorRaised(EventArgs e)
    {
        if (errorRaised != null)
        {
            errorRaised(this, e);
        }
    }
    public void AddModeChanged(EventHandler handler)
    {
        EventHandler eventHandler = modeChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref modeChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveModeChanged(EventHandler handler)
    {
        EventHandler eventHandler = modeChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref modeChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    private void OnModeChanged(EventArgs e)
    {
        if (modeChanged != null)
        {
            modeChanged(this, e);
        }
    }
    /// <summary>
    /// This pair updates onSettingsChanged, which OnSessionStarted raises.
    /// </summary>
    public void AddSessionStarted(EventHandler handler)
    {
        EventHandler eventHandler = onSettingsChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onSettingsChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveSessionStarted(EventHandler handler)
    {
        EventHandler eventHandler = onSettingsChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onSettingsChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    /// <summary>
    /// Before notifying subscribers, sends a one-time message when isKeyAssigned is still set,
    /// isSuspended is clear and IsWideband returns true. Clearing isKeyAssigned makes later calls
    /// skip the send until Disconnect sets it back to true.
    /// </summary>
    private void OnSessionStarted(EventArgs e)
    {
        if (isKeyAssigned && (!isSuspended && IsWideband()))
        {
            SendMessage(StringTable.Lookup(1231890245));
            this.isKeyAssigned = false;
        }
        if (onSettingsChanged != null)
        {
            onSettingsChanged(this, e);
        }
    }
    /// <summary>
    /// Backed by the onGainChanged field, which OnPacketCaptured raises.
    /// </summary>
    public void AddPacketCaptured(EventHandler handler)
    {
        EventHandler eventHandler = onGainChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onGainChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemovePacketCaptured(EventHandler handler)
    {
        EventHandler eventHandler = onGainChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onGainChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    private void OnPacketCaptured(EventArgs e)
    {
        if (onGainChanged != null)
        {
            onGainChanged(this, e);
        }
    }
    public void AddChannelChanged(EventHandler handler)
    {
        EventHandler eventHandler = channelChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref channelChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveChannelChanged(EventHandler handler)
    {
        EventHandler eventHandler = channelChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref channelChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    private void OnChannelChanged(EventArgs e)
    {
        if (channelChanged != null)
        {
            channelChanged(this, e);
        }
    }
    /// <summary>
    /// Backed by the onTraceUpdated field, which OnSampleReady raises.
    /// </summary>
    public void AddSampleReady(EventHandler handler)
    {
        EventHandler eventHandler = onTraceUpdated;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onTraceUpdated, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveSampleReady(EventHandler handler)
    {
        EventHandler eventHandler = onTraceUpdated;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onTraceUpdated, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    private void OnSampleReady(EventArgs e)
    {
        if (onTraceUpdated != null)
        {
            onTraceUpdated(this, e);
        }
    }
    public void AddDeviceFound(EventHandler handler)
    {
        EventHandler eventHandler = deviceFound;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref deviceFound, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveDeviceFound(EventHandler handler)
    {
        EventHandler eventHandler = deviceFound;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref deviceFound, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    private void OnDeviceFound(EventArgs e)
    {
        if (deviceFound != null)
        {
            deviceFound(this, e);
        }
    }
    /// <summary>
    /// Backed by the onAlarm field, which OnSignalUpdated raises.
    /// </summary>
    public void AddSignalUpdated(EventHandler handler)
    {
        EventHandler eventHandler = onAlarm;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onAlarm, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveSignalUpdated(EventHandler handler)
    {
        EventHandler eventHandler = onAlarm;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onAlarm, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    private void OnSignalUpdated(EventArgs e)
    {
        if (onAlarm != null)
        {
            onAlarm(this, e);
        }
    }
    public void AddDisconnected(EventHandler handler)
    {
        EventHandler eventHandler = disconnectedEvent;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref disconnectedEvent, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveDisconnected(EventHandler handler)
    {
        EventHandler eventHandler = disconnectedEvent;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref disconnectedEvent, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    protected void OnDisconnected(EventArgs e)
    {
        if (disconnectedEvent != null)
        {
            disconnectedEvent(this, e);
        }
    }
    /// <summary>
    /// Returns activeSession as it is; ClearSession sets it to null.
    /// </summary>
    public BarSeries GetActiveSession()
    {
        return activeSession;
    }
    public Sweep GetCurrentCapture()
    {
        return currentCapture;
    }
    public void SetCurrentCapture(Sweep value)
    {
        currentCapture = value;
    }
    /// <summary>
    /// Reads and writes isPaused directly; the setter has no side effects and raises no event.
    /// </summary>
    public bool GetScanEnabled()
    {
        return isPaused;
    }
    public void SetScanEnabled(bool value)
    {
        isPaused = value;
    }
    public bool GetAutoReconnect()
    {
        return autoReconnect;
    }
    public void SetAutoReconnect(bool value)
    {
        autoReconnect = value;
    }
    public bool GetIsActive()
    {
        return isActive2;
    }
    public void SetIsActive(bool value)
    {
        isActive2 = value;
    }
    /// <summary>
    /// True only when a capture exists, has at least one point, and its peak amplitude is strictly
    /// above -80 plus gainOffset plus the gain converted to int. With gainOffset 5 and a gain of
    /// 10, the threshold is -65, so a peak of -60 counts and a peak of exactly -65 does not.
    /// </summary>
    public bool HasSignal()
    {
        bool hasSignal = false;
        if (currentCapture != null)
        {
            hasSignal = currentCapture.GetPointCount() > 0 && currentCapture.GetAmplitude(currentCapture.GetPeakIndex()) > (-80d + gainOffset + Convert.ToInt32(GetGain()));
        }

        return hasSignal;
    }
    /// <summary>
    /// Drops both references; Disconnect calls this as part of its reset.
    /// </summary>
    public void ClearSession()
    {
        currentCapture = null;
        activeSession = null;
    }
    public void AddConfigChanged(EventHandler handler)
    {
        EventHandler eventHandler = configChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref configChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveConfigChanged(EventHandler handler)
    {
        EventHandler eventHandler = configChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref configChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    protected void OnConfigChanged(EventArgs e)
    {
        if (configChanged != null)
        {
            configChanged(this, e);
        }
    }
    /// <summary>
    /// Backed by the onRangeChanged field, which OnProgressChanged raises.
    /// </summary>
    public void AddProgressChanged(EventHandler handler)
    {
        EventHandler eventHandler = onRangeChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onRangeChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveProgressChanged(EventHandler handler)
    {
        EventHandler eventHandler = onRangeChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onRangeChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    protected void OnProgressChanged(EventArgs e)
    {
        if (onRangeChanged != null)
        {
            onRangeChanged(this, e);
        }
    }
    /// <summary>
    /// Backed by the onLockChanged field, which OnScanCompleted raises.
    /// </summary>
    public void AddScanCompleted(EventHandler handler)
    {
        EventHandler eventHandler = onLockChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onLockChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveScanCompleted(EventHandler handler)
    {
        EventHandler eventHandler = onLockChanged;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onLockChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    protected void OnScanCompleted(EventArgs e)
    {
        if (onLockChanged != null)
        {
            onLockChanged(this, e);
        }
    }
    public void AddFrameDecoded(EventHandler handler)
    {
        EventHandler eventHandler = frameDecoded;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref frameDecoded, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveFrameDecoded(EventHandler handler)
    {
        EventHandler eventHandler = frameDecoded;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref frameDecoded, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    protected void OnFrameDecoded(EventArgs e)
    {
        if (frameDecoded != null)
        {
            frameDecoded(this, e);
        }
    }
    public void AddLinkLost(EventHandler handler)
    {
        EventHandler eventHandler = linkLost;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref linkLost, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveLinkLost(EventHandler handler)
    {
        EventHandler eventHandler = linkLost;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref linkLost, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    protected void OnLinkLost(EventArgs e)
    {
        if (linkLost != null)
        {
            linkLost(this, e);
        }
    }
    /// <summary>
    /// Backed by the onPollDone field. OnOpened raises it from Connect after an open: once or twice
    /// per call, or not at all when the rate is deferred without a switch.
    /// </summary>
    public void AddOpened(EventHandler handler)
    {
        EventHandler eventHandler = onPollDone;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onPollDone, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveOpened(EventHandler handler)
    {
        EventHandler eventHandler = onPollDone;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref onPollDone, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    protected void OnOpened(EventArgs e)
    {
        if (onPollDone != null)
        {
            onPollDone(this, e);
        }
    }
    /// <summary>
    /// Backed by the closed field, which OnClosed raises from Disconnect on the owner thread while
    /// the port is still open.
    /// </summary>
    public void AddClosed(EventHandler handler)
    {
        EventHandler eventHandler = closed;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref closed, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    public void RemoveClosed(EventHandler handler)
    {
        EventHandler eventHandler = closed;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref closed, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }
    protected void OnClosed(EventArgs e)
    {
        if (closed != null)
        {
            closed(this, e);
        }
    }
}
