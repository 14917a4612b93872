/*
 * Holds the command and bookkeeping side of DeviceSession. It provides lock-free add and remove
 * for three event fields, a text log buffer, sweep timing statistics, framed serial writes and two
 * iterative trim searches. Most outgoing commands go through SendMessage, which prefixes a
 * looked-up header and a length character and writes under a lock on the serialPort object;
 * WaitForReply and SendText lock the same object, so they serialize with it. RunCoarseSearch and
 * RunFineSearch stop motion, wait for a level window, then repeatedly sample, compute a deviation,
 * adjust baseIndex, attenuation2 or trim, and call NotifyChanged until the deviation is in
 * tolerance or attempts run out. TakeSnapshot captures settings that RestoreSnapshot later replays
 * as commands.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;

internal sealed partial class DeviceSession : IDisposable
{
	/// <summary>
	/// Adds a handler to StatusChanged without a lock. It combines onto the value last read and
	/// retries when another thread swapped the delegate in between, so no concurrent subscription
	/// is lost.
	/// </summary>
	public void AddStateChanged(EventHandler handler)
	{
		EventHandler current = this.StatusChanged;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			// CompareExchange returns the value it found; the swap happened only when that equals
			// expected, which ends the loop.
			current = Interlocked.CompareExchange<EventHandler>(ref this.StatusChanged, value, expected);
		}
		while (current != expected);
	}

	/// <summary>
	/// Same retry loop as AddStateChanged, but with Delegate.Remove; removing a handler that is not
	/// attached leaves the list as it was and the loop still ends after one successful swap.
	/// </summary>
	public void RemoveStateChanged(EventHandler handler)
	{
		EventHandler current = this.StatusChanged;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange<EventHandler>(ref this.StatusChanged, value, expected);
		}
		while (current != expected);
	}

	/// <summary>
	/// Raises StatusChanged with this session as sender, only when at least one handler is
	/// attached.
	/// </summary>
	protected void OnStateChanged2(EventArgs e)
	{
		if (this.StatusChanged != null)
		{
			this.StatusChanged(this, e);
		}
	}

	/// <summary>
	/// Subscribes the handler to the ConnectionFailed field, using the same compare-exchange retry
	/// loop as AddStateChanged.
	/// </summary>
	public void AddDataReceived2(EventHandler handler)
	{
		EventHandler current = this.ConnectionFailed;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange<EventHandler>(ref this.ConnectionFailed, value, expected);
		}
		while (current != expected);
	}

	/// <summary>
	/// Unsubscribes from ConnectionFailed using the compare-exchange retry loop.
	/// </summary>
	public void RemoveDataReceived2(EventHandler handler)
	{
		EventHandler current = this.ConnectionFailed;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange<EventHandler>(ref this.ConnectionFailed, value, expected);
		}
		while (current != expected);
	}

	/// <summary>
	/// Raises ConnectionFailed with this session as sender when it has handlers.
	/// </summary>
	private void OnDataReceived2(EventArgs e)
	{
		if (this.ConnectionFailed != null)
		{
			this.ConnectionFailed(this, e);
		}
	}

	/// <summary>
	/// Subscribes the handler to the DataUpdated field, retrying until the swap succeeds.
	/// </summary>
	public void AddErrorOccurred(EventHandler handler)
	{
		EventHandler current = this.DataUpdated;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler value = (EventHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange<EventHandler>(ref this.DataUpdated, value, expected);
		}
		while (current != expected);
	}

	/// <summary>
	/// Unsubscribes from DataUpdated with the same retry loop.
	/// </summary>
	public void RemoveErrorOccurred(EventHandler handler)
	{
		EventHandler current = this.DataUpdated;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler value = (EventHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange<EventHandler>(ref this.DataUpdated, value, expected);
		}
		while (current != expected);
	}

	/// <summary>
	/// Raises DataUpdated with this session as sender when it has handlers.
	/// </summary>
	private void OnErrorOccurred(EventArgs e)
	{
		if (this.DataUpdated != null)
		{
			this.DataUpdated(this, e);
		}
	}

	/// <summary>
	/// Returns the text accumulated in deviceName by AppendLog and AppendIdentityLog, then empties
	/// it, so each appended line is handed out once and a second call with nothing new returns an
	/// empty string.
	/// </summary>
	public string TakeLogText()
	{
		string result = this.deviceName;
		this.deviceName = string.Empty;
		return result;
	}

	/// <summary>
	/// Stores the flag in isQuiet; AppendLog appends only while it is true.
	/// </summary>
	public void SetLogging(bool enabled)
	{
		this.isQuiet = enabled;
	}

	/// <summary>
	/// Appends one line made of the event name and details, ending in a newline, to the buffer that
	/// TakeLogText drains; it is dropped entirely while isQuiet is false.
	/// </summary>
	public void AppendLog(DeviceSession.ConnectionEvent eventType, string details)
	{
		if (this.isQuiet)
		{
			this.deviceName = string.Concat(new string[]
			{
				this.deviceName,
				StringTable.Lookup(1231834444),
				eventType.ToString(),
				StringTable.Lookup(1231825129),
				details,
				Environment.NewLine
			});
		}
	}

	/// <summary>
	/// Appends the full model name and firmware version as one line, regardless of isQuiet.
	/// </summary>
	private void AppendIdentityLog()
	{
		this.deviceName = string.Concat(new string[]
		{
			this.deviceName,
			StringTable.Lookup(1231890248),
			this.GetFullModelName(),
			StringTable.Lookup(1231825129),
			this.firmwareVersion2,
			Environment.NewLine
		});
	}

	/// <summary>
	/// Resets the counter, then, while holding the gate lock, sets progress to 0 and the point
	/// count to speed + 1 (speed 3 gives 4 points). It marks isRefreshing only when asked and never
	/// clears it here.
	/// </summary>
	public void AdvanceStep(bool markPending)
	{
		this.counter.Reset();
		try
		{
			Monitor.Enter(this.gate);
			this.gate.SetProgress(0);
			this.gate.SetPointCount((ushort)((int)this.speed + 1));
			if (markPending)
			{
				this.isRefreshing = true;
			}
		}
		finally
		{
			Monitor.Exit(this.gate);
		}
	}

	/// <summary>
	/// Rebuilds the three display strings from the sweep count and time and keeps a running average
	/// of the interval between calls. Intervals are summed until ten have been collected, or after
	/// a single one when no average exists yet. For example, ten calls 0.5 s apart sum to 5 s, so
	/// averageInterval becomes 0.5; being under 1 s, it is shown as 500 in angleText and as a rate
	/// of 1/0.5 = 2 in productName.
	/// </summary>
	private void UpdateSweepTiming(uint sweepCount, DateTime time)
	{
		this.serialNumber2 = time.ToString(StringTable.Lookup(1231844301));
		this.angleText = sweepCount.ToString() + StringTable.Lookup(1231891463);
		this.productName = this.serialNumber2 + StringTable.Lookup(1231858564) + this.angleText;
		TimeSpan elapsed = time - this.lastSampleTime;
		// A gap of 60 s or more is treated as a break and resets the statistics. A negative gap,
		// from a time earlier than the previous one, still passes this test and is added to the
		// sum.
		if (elapsed.TotalSeconds < 60.0)
		{
			this.frameCount++;
			this.elapsed += elapsed;
			// The second clause lets the first interval after a reset produce an average at once
			// instead of waiting for ten.
			if (this.frameCount >= 10 || (this.frameCount >= 1 && this.averageInterval <= 0.0))
			{
				this.averageInterval = this.elapsed.TotalSeconds / (double)this.frameCount;
				this.frameCount = 0;
				this.elapsed = TimeSpan.Zero;
			}
			if (this.averageInterval > 0.0)
			{
				this.productName = this.productName + StringTable.Lookup(1231890364) + this.averageInterval.ToString(StringTable.Lookup(1231841293)) + StringTable.Lookup(1231890346);
				// Sub-second averages are shown in milliseconds and also as a per-second rate;
				// longer ones are shown in seconds only.
				if (this.averageInterval < 1.0)
				{
					this.angleText = StringTable.Lookup(1231891469) + (this.averageInterval * 1000.0).ToString(StringTable.Lookup(1231880121)) + StringTable.Lookup(1231891568) + this.angleText;
					this.productName = this.productName + StringTable.Lookup(1231890321) + (1.0 / this.averageInterval).ToString(StringTable.Lookup(1231841293));
				}
				else
				{
					this.angleText = StringTable.Lookup(1231891469) + this.averageInterval.ToString(StringTable.Lookup(1231841293)) + StringTable.Lookup(1231891559) + this.angleText;
				}
			}
		}
		else
		{
			// After a long gap, all three statistics are cleared, so the next average is taken
			// from the next single interval.
			this.frameCount = 0;
			this.elapsed = TimeSpan.Zero;
			this.averageInterval = 0.0;
		}
		// Updated on every path, so the next gap is always measured from this call, including
		// right after a reset.
		this.lastSampleTime = time;
	}

	/// <summary>
	/// Returns a looked-up placeholder string unless a firmware version is known and the session is
	/// connected; otherwise it returns whatever SetIdentity last stored.
	/// </summary>
	public string GetIdentity()
	{
		if (string.IsNullOrEmpty(this.firmwareVersion2) || !this.connected)
		{
			return StringTable.Lookup(1231896242);
		}
		return this.identity;
	}

	public void SetIdentity(string identity)
	{
		this.identity = identity;
	}

	/// <summary>
	/// True only when lastError is exactly 16 characters long and starts with the looked-up prefix.
	/// </summary>
	public bool IsKnownModel()
	{
		return this.lastError.Length == 16 && this.lastError.StartsWith(StringTable.Lookup(1231857477));
	}

	/// <summary>
	/// Writes the bytes as they are, with no header or length prefix; length must not exceed the
	/// buffer's size.
	/// </summary>
	public void WriteBytes(byte[] buffer, ushort length)
	{
		this.serialPort.Write(buffer, 0, (int)length);
	}

	/// <summary>
	/// Drops whatever is already buffered, which stops stale bytes from being taken as the reply to
	/// the next command.
	/// </summary>
	public void DiscardPendingInput()
	{
		if (this.serialPort.BytesToRead > 0)
		{
			this.serialPort.ReadExisting();
		}
	}

	public bool IsPortOpen()
	{
		return this.serialPort.IsOpen;
	}

	/// <summary>
	/// Polls in 100 ms slices until more than 4 bytes are buffered, reads one line and returns 0
	/// when it starts with the expected prefix; otherwise it returns 1 and keeps reading while
	/// slices remain. The result stays 2 only when an exception occurs before the first line is
	/// judged. timeoutMs is divided by 100 with truncation, so 250 gives two slices, about 200 ms,
	/// and anything under 100 gives a single pass with no wait.
	/// </summary>
	public int WaitForReply(int timeoutMs)
	{
		int result = 2;
		string line = string.Empty;
		try
		{
			Monitor.Enter(this.serialPort);
			int remaining = timeoutMs / 100;
			do
			{
				while (this.serialPort.BytesToRead <= 4 && remaining > 0)
				{
					Thread.Sleep(100);
					remaining--;
				}
				if (this.serialPort.BytesToRead > 0)
				{
					// ReadLine blocks until a newline arrives or the port's read timeout expires.
					line = this.serialPort.ReadLine();
				}
				if (line.StartsWith(StringTable.Lookup(1231890418)))
				{
					this.WriteLog(StringTable.Lookup(1231890425), false);
					result = 0;
				}
				else
				{
					this.WriteLog(Environment.NewLine + StringTable.Lookup(1231890413) + line, true);
					result = 1;
				}
			}
			while (result != 0 && remaining > 0);
		}
		catch (Exception ex)
		{
			this.WriteLog(StringTable.Lookup(1231890397) + ex.ToString(), true);
			// Any failure marks the session disconnected, which turns SendMessage and SendText
			// into no-ops until connected is set again.
			this.connected = false;
		}
		finally
		{
			Monitor.Exit(this.serialPort);
		}
		return result;
	}

	public bool IsBusy3()
	{
		return this.busy2;
	}

	public ushort GetStepSize()
	{
		return this.minFrequencyKhz;
	}

	public void SetStepSize(ushort value)
	{
		this.minFrequencyKhz = value;
	}

	/// <summary>
	/// The span covered by maxFrequencyKhz points spaced minFrequencyKhz apart: 101 points at 10
	/// give 1000. A count of 0 makes the int product negative, and it wraps to a large uint.
	/// </summary>
	public uint GetStepRange()
	{
		return (uint)((this.maxFrequencyKhz - 1) * (int)this.minFrequencyKhz);
	}

	public ushort GetStepCountA()
	{
		return this.maxFrequencyKhz;
	}

	public void SetStepCountA(ushort value)
	{
		this.maxFrequencyKhz = value;
	}

	public ushort GetStepSizeB()
	{
		return this.minSpan;
	}

	public void SetStepSizeB(ushort value)
	{
		this.minSpan = value;
	}

	/// <summary>
	/// Same calculation for the B pair: (maxSpan - 1) * minSpan, with the same wrap when the count
	/// is 0.
	/// </summary>
	public uint GetStepRangeB()
	{
		return (uint)((this.maxSpan - 1) * (int)this.minSpan);
	}

	public ushort GetStepCountB()
	{
		return this.maxSpan;
	}

	public void SetStepCountB(ushort value)
	{
		this.maxSpan = value;
	}

	public string GetStringA()
	{
		return this.serialText;
	}

	public string GetStringB()
	{
		return this.productCode;
	}

	public string GetStringC()
	{
		return this.hardwareRevision;
	}

	/// <summary>
	/// Parses pendingText as a decimal number and returns 0 when it is empty. Text that is not
	/// numeric, or that is above 65535, makes Convert throw to the caller.
	/// </summary>
	public ushort GetRawCode()
	{
		if (string.IsNullOrEmpty(this.pendingText))
		{
			return 0;
		}
		return Convert.ToUInt16(this.pendingText);
	}

	public ushort GetRawValue()
	{
		return this.rawValue;
	}

	public void SetRawValue(ushort value)
	{
		this.rawValue = value;
	}

	public string GetStatusText2()
	{
		return this.defaultLabel;
	}

	/// <summary>
	/// Converts degree-minute text with a trailing hemisphere letter into signed decimal degrees
	/// "lat&lt;sep&gt;lon", rounded to 5 places. The two digits before the dot begin the minutes,
	/// and the final character is left out of the number. "4807.038N" splits into 48 and 07.038,
	/// giving 48.1173; "01131.000E" gives 11 + 31/60 = 11.51667. Empty input, a value out of range
	/// or a missing dot returns the placeholder and logs the raw input; a parse exception is logged
	/// and also returns the placeholder.
	/// </summary>
	private string ParseCoordinates(string latitude, string longitude)
	{
		string text = StringTable.Lookup(1231896242);
		try
		{
			bool valid = true;
			if (string.IsNullOrEmpty(latitude) || string.IsNullOrEmpty(longitude))
			{
				valid = false;
			}
			double latitudeValue = 0.0;
			double longitudeValue = 0.0;
			if (valid)
			{
				double maxLatitude = 90.0;
				int degreesLength = latitude.IndexOf('.') - 2;
				valid = (degreesLength >= 0);
				if (valid)
				{
					double degrees = Convert.ToDouble(latitude.Substring(0, degreesLength), CultureInfo.InvariantCulture);
					double minutes = Convert.ToDouble(latitude.Substring(degreesLength, latitude.Length - degreesLength - 1), CultureInfo.InvariantCulture);
					latitudeValue = degrees + minutes / 60.0;
					// South of the equator is negative.
					if (latitude.EndsWith("S"))
					{
						latitudeValue *= -1.0;
					}
					if (latitudeValue > maxLatitude || latitudeValue < -1.0 * maxLatitude)
					{
						valid = false;
					}
				}
			}
			if (valid)
			{
				double maxLongitude = 180.0;
				int degreesLength = longitude.IndexOf('.') - 2;
				valid = (degreesLength >= 0);
				if (valid)
				{
					double degrees = Convert.ToDouble(longitude.Substring(0, degreesLength), CultureInfo.InvariantCulture);
					double minutes = Convert.ToDouble(longitude.Substring(degreesLength, longitude.Length - degreesLength - 1), CultureInfo.InvariantCulture);
					longitudeValue = degrees + minutes / 60.0;
					// West of Greenwich is negative.
					if (longitude.EndsWith("W"))
					{
						longitudeValue *= -1.0;
					}
					if (longitudeValue > maxLongitude || longitudeValue < -1.0 * maxLongitude)
					{
						valid = false;
					}
				}
			}
			if (valid)
			{
				// InvariantCulture keeps the decimal point a dot whatever the machine's locale is.
				text = Math.Round(latitudeValue, 5).ToString(StringTable.Lookup(1231888432), CultureInfo.InvariantCulture) + StringTable.Lookup(1231829322) + Math.Round(longitudeValue, 5).ToString(StringTable.Lookup(1231888432), CultureInfo.InvariantCulture);
			}
			else
			{
				text = StringTable.Lookup(1231896242);
				this.WriteLog(StringTable.Lookup(1231888441) + latitude + StringTable.Lookup(1231825129) + longitude, false);
			}
		}
		catch (Exception ex)
		{
			this.WriteLog(StringTable.Lookup(1231888387) + ex.ToString(), false);
		}
		return text;
	}

	public bool HasFlag()
	{
		return this.hasFlag;
	}

	/// <summary>
	/// Clears the identity strings and the pending code text; GetRawCode returns 0 until
	/// pendingText is set again.
	/// </summary>
	public void ResetStrings()
	{
		this.pendingText = string.Empty;
		this.hardwareRevision = string.Empty;
		this.productCode = string.Empty;
		this.serialText = string.Empty;
		this.defaultLabel = StringTable.Lookup(1231896242);
	}

	/// <summary>
	/// Passes this session, a looked-up name and a freshly opened resource stream to
	/// ResourceLoader's bvt. The search loops call it after each change to baseIndex, attenuation2
	/// or trim.
	/// </summary>
	public void NotifyChanged()
	{
		ResourceLoader.GetInstance().bvt(ResourceLoader.OpenResourceStream(), StringTable.Lookup(1231872571), new object[]
		{
			this
		});
	}

	public void StopMotion()
	{
		this.SendMessage(StringTable.Lookup(1231888477));
	}

	public void StartMotion()
	{
		this.SendMessage(StringTable.Lookup(1231888450));
	}

	/// <summary>
	/// Makes the same call as NotifyChanged.
	/// </summary>
	public void NotifyChangedAgain()
	{
		ResourceLoader.GetInstance().bvt(ResourceLoader.OpenResourceStream(), StringTable.Lookup(1231872571), new object[]
		{
			this
		});
	}

	public void OnIdle()
	{
	}

	/// <summary>
	/// Chooses between two command strings depending on IsPortClosedMode. SendReverseCommand uses
	/// the opposite pairing, so for a given mode the two methods always send different strings.
	/// </summary>
	public void SendForwardCommand()
	{
		string text = string.Empty;
		if (this.IsPortClosedMode())
		{
			text = StringTable.Lookup(1231888561);
		}
		else
		{
			text = StringTable.Lookup(1231888551);
		}
		this.WriteLog(StringTable.Lookup(1231888557) + (this.IsPortClosedMode() ? StringTable.Lookup(1231888513) : StringTable.Lookup(1231888541)), true);
		this.SendMessage(text);
	}

	/// <summary>
	/// Mirror of SendForwardCommand with the two command strings swapped.
	/// </summary>
	public void SendReverseCommand()
	{
		string text = string.Empty;
		if (this.IsPortClosedMode())
		{
			text = StringTable.Lookup(1231888551);
		}
		else
		{
			text = StringTable.Lookup(1231888561);
		}
		this.WriteLog(StringTable.Lookup(1231888629) + (this.IsPortClosedMode() ? StringTable.Lookup(1231888513) : StringTable.Lookup(1231888541)), true);
		this.SendMessage(text);
	}

	private void SendStartConfirm()
	{
		this.SendMessage(StringTable.Lookup(1231888610));
	}

	/// <summary>
	/// Sends the start or stop command, then polls every 50 ms for one of two accepted replies. It
	/// allows 30 polls (about 1.5 s), or 100 (about 5 s) when stopping on an advanced add-on or on
	/// any call for a W5 model. On success it clears calibratedLow when starting or calibratedHigh
	/// when stopping and returns true; on timeout it returns false and changes neither flag.
	/// </summary>
	public bool WaitForStart(bool starting)
	{
		string reply = string.Empty;
		bool result = false;
		if (starting)
		{
			this.SendMessage(StringTable.Lookup(1231888619));
		}
		else
		{
			this.SendMessage(StringTable.Lookup(1231888593));
		}
		this.WriteLog(StringTable.Lookup(1231888583) + starting.ToString(), false);
		this.WriteLog(StringTable.Lookup(1231893412), false);
		int maxAttempts;
		if ((!starting && this.IsAdvancedAddon()) || this.IsW5Model())
		{
			maxAttempts = 100;
		}
		else
		{
			maxAttempts = 30;
		}
		int attempt = 0;
		while (attempt < maxAttempts)
		{
			Thread.Sleep(50);
			this.ReadResponse(false, out reply);
			if (reply == StringTable.Lookup(1231888647) || reply == StringTable.Lookup(1231888650))
			{
				this.WriteLog(StringTable.Lookup(1231893502) + reply, false);
				if (starting)
				{
					// When starting, an accepted reply must be answered with a confirm command,
					// after which five reads 100 ms apart drain whatever follows.
					this.SendStartConfirm();
					string discarded = string.Empty;
					for (int i = 0; i < 5; i++)
					{
						Thread.Sleep(100);
						this.ReadResponse(true, out discarded);
					}
				}
				this.WriteLog(StringTable.Lookup(1231888753), false);
				result = true;
				if (starting)
				{
					this.calibratedLow = false;
					break;
				}
				this.calibratedHigh = false;
				break;
			}
			else
			{
				attempt++;
			}
		}
		return result;
	}

	/// <summary>
	/// Sends the code as two characters, high byte first: 0x1234 becomes the characters 0x12 and
	/// 0x34.
	/// </summary>
	public void SendCode(ushort code)
	{
		byte high = Convert.ToByte(code >> 8);
		byte low = Convert.ToByte(code & byte.MaxValue);
		this.SendMessage(StringTable.Lookup(1231888728) + Convert.ToChar(high).ToString() + Convert.ToChar(low).ToString());
	}

	/// <summary>
	/// Scales both values by 1000 and truncates them to uint before formatting, so 2.5 is sent as
	/// 2500.
	/// </summary>
	public void SendRange(double start, double end)
	{
		this.SendMessage(StringTable.Lookup(1231891022) + ((uint)(start * 1000.0)).ToString(StringTable.Lookup(1231894349)) + StringTable.Lookup(1231844216) + ((uint)(end * 1000.0)).ToString(StringTable.Lookup(1231894349)));
	}

	public void SendFlag(bool enabled)
	{
		this.SendMessage(StringTable.Lookup(1231888704) + (enabled ? StringTable.Lookup(1231852848) : StringTable.Lookup(1231825129)));
	}

	public void SetMainModule()
	{
		this.SendMessage(StringTable.Lookup(1231888713));
		this.AppendLog(DeviceSession.ConnectionEvent.MODULE_MAIN, string.Empty);
	}

	public void SendPing()
	{
		this.SendMessage(StringTable.Lookup(1231841861));
	}

	public void SetExperimentModule()
	{
		this.SendMessage(StringTable.Lookup(1231888831));
		this.AppendLog(DeviceSession.ConnectionEvent.MODULE_EXP, string.Empty);
	}

	public void SendHold()
	{
		this.SendMessage(StringTable.Lookup(1231888805));
	}

	public void SendRelease()
	{
		this.SendMessage(StringTable.Lookup(1231888810));
	}

	public void SendNorth()
	{
		this.SendMessage(StringTable.Lookup(1231888787));
	}

	public void SendSouth()
	{
		this.SendMessage(StringTable.Lookup(1231888792));
	}

	/// <summary>
	/// For an RFE-TAB Pro, speeds below 101 are raised to 101 before sending. The value then goes
	/// out as two characters, high byte first.
	/// </summary>
	public void SendSpeed(ushort speed)
	{
		if (this.IsRfetabPro() && speed < 101)
		{
			speed = 101;
		}
		this.SendMessage(StringTable.Lookup(1231888769) + Convert.ToChar((int)(speed & 65280) >> 8).ToString() + Convert.ToChar((int)(speed & 255)).ToString());
	}

	/// <summary>
	/// Encodes the resolution as one character equal to (resolution - 16) / 16, so 112 is sent as
	/// 6; a resolution below 16 gives a negative value, and Convert.ToChar throws.
	/// </summary>
	public void SendResolution(int resolution)
	{
		this.SendMessage(StringTable.Lookup(1231888886) + Convert.ToChar((resolution - 16) / 16).ToString());
		this.AppendLog(DeviceSession.ConnectionEvent.NEW_RES, resolution.ToString());
	}

	public void SendMaxHold()
	{
		this.SendMessage(StringTable.Lookup(1231888895));
	}

	public void SendReset()
	{
		this.SendMessage(StringTable.Lookup(1231888869));
	}

	/// <summary>
	/// Does nothing while disconnected. With a device attached it sends the adjusted upper limit ×
	/// 1000 and the minimum level; otherwise it sends the limit with the power-level text and sets
	/// isInverted.
	/// </summary>
	public void ReportPosition()
	{
		if (this.IsConnected(false))
		{
			if (this.hasDevice)
			{
				this.SendMessage(StringTable.Lookup(1231888875) + ((uint)(this.GetUpperLimitAdjusted() * 1000.0)).ToString(StringTable.Lookup(1231894349)) + StringTable.Lookup(1231844216) + this.GetMinLevel().ToString(StringTable.Lookup(1231890918)));
				return;
			}
			this.SendMessage(StringTable.Lookup(1231888863) + ((uint)(this.GetUpperLimitAdjusted() * 1000.0)).ToString(StringTable.Lookup(1231894349)) + this.GetPowerLevelText());
			this.isInverted = true;
		}
	}

	/// <summary>
	/// Sends an eight-part command: prefix, lower limit × 1000, power text, point count wrapped in
	/// separators, stop value × 1000, separator and sweep count. It returns without sending when
	/// the stop value is negative. Passing reset chooses a different suffix and clears
	/// operatingMode to MODE_NONE.
	/// </summary>
	public void ReportMoveStatus(bool reset)
	{
		if (this.IsConnected(false))
		{
			string separator = StringTable.Lookup(1231844216);
			ushort count = this.GetPointCount();
			string pointText = separator + count.ToString(StringTable.Lookup(1231894323)) + StringTable.Lookup(1231844216);
			double endValue = this.GetStopFrequency();
			if (endValue < 0.0)
			{
				return;
			}
			string command = StringTable.Lookup(1231888835);
			if (this.hasDevice)
			{
				command = StringTable.Lookup(1231888841);
			}
			if (reset)
			{
				command += StringTable.Lookup(1231888959);
				this.operatingMode = ChartMath.OperatingMode.MODE_NONE;
			}
			else
			{
				command += StringTable.Lookup(1231864033);
			}
			string[] parts = new string[8];
			parts[0] = command;
			parts[1] = StringTable.Lookup(1231840327);
			parts[2] = ((uint)(this.GetLowerLimitAdjusted() * 1000.0)).ToString(StringTable.Lookup(1231894349));
			parts[3] = this.GetPowerLevelText();
			parts[4] = pointText;
			parts[5] = ((uint)(endValue * 1000.0)).ToString(StringTable.Lookup(1231894349));
			parts[6] = StringTable.Lookup(1231844216);
			count = this.GetSweepCount();
			parts[7] = count.ToString(StringTable.Lookup(1231894295));
			command = string.Concat(parts);
			this.SendMessage(command);
		}
	}

	/// <summary>
	/// With a device attached, sends the upper limit with noise floor, maximum and reference
	/// levels. Otherwise it sends the upper limit, recording and muted markers with filter code and
	/// attenuation, the point count and the sweep count. Nothing is sent while disconnected.
	/// </summary>
	public void ReportFullStatus()
	{
		if (this.IsConnected(false))
		{
			string command = StringTable.Lookup(1231888935);
			ushort count = this.GetPointCount();
			string pointText = count.ToString(StringTable.Lookup(1231894323));
			if (this.hasDevice)
			{
				string[] parts = new string[10];
				parts[0] = StringTable.Lookup(1231888939);
				parts[1] = ((uint)(this.GetUpperLimitAdjusted() * 1000.0)).ToString(StringTable.Lookup(1231894349));
				parts[2] = StringTable.Lookup(1231844216);
				parts[3] = this.GetNoiseFloor2().ToString(StringTable.Lookup(1231890918));
				parts[4] = StringTable.Lookup(1231844216);
				parts[5] = this.GetMaxLevel().ToString(StringTable.Lookup(1231890918));
				parts[6] = StringTable.Lookup(1231844216);
				parts[7] = this.GetReferenceLevel().ToString(StringTable.Lookup(1231890918));
				parts[8] = StringTable.Lookup(1231844216);
				count = this.GetSweepCount();
				parts[9] = count.ToString(StringTable.Lookup(1231894295));
				command = string.Concat(parts);
			}
			else
			{
				string filterText = StringTable.Lookup(1231844216);
				if (this.IsRecording())
				{
					filterText += StringTable.Lookup(1231890900);
				}
				else
				{
					filterText += StringTable.Lookup(1231890909);
				}
				filterText = filterText + this.GetFilterCode().ToString() + StringTable.Lookup(1231844216);
				string attenuationText = StringTable.Lookup(1231844216);
				if (this.IsMuted())
				{
					attenuationText += StringTable.Lookup(1231890900);
				}
				else
				{
					attenuationText += StringTable.Lookup(1231890909);
				}
				attenuationText = attenuationText + this.GetAttenuation().ToString() + StringTable.Lookup(1231844216);
				string[] parts = new string[6];
				parts[0] = command;
				parts[1] = ((uint)(this.GetUpperLimitAdjusted() * 1000.0)).ToString(StringTable.Lookup(1231894349));
				parts[2] = filterText;
				parts[3] = pointText;
				parts[4] = attenuationText;
				count = this.GetSweepCount();
				parts[5] = count.ToString(StringTable.Lookup(1231894295));
				command = string.Concat(parts);
			}
			this.SendMessage(command);
		}
	}

	/// <summary>
	/// isInverted is cleared before the command is sent and stays cleared even if the send fails.
	/// </summary>
	public void StopTracking()
	{
		if (this.IsConnected(false))
		{
			this.isInverted = false;
			this.SendMessage(StringTable.Lookup(1231888927));
		}
	}

	/// <summary>
	/// isInverted is set before the command is sent.
	/// </summary>
	public void StartTracking()
	{
		if (this.IsConnected(false))
		{
			this.isInverted = true;
			this.SendMessage(StringTable.Lookup(1231888901));
		}
	}

	public void SendLock()
	{
		this.SendMessage(StringTable.Lookup(1231888907));
	}

	public void SendUnlockA()
	{
		this.SendMessage(StringTable.Lookup(1231889009));
	}

	public void SendUnlockB()
	{
		this.SendMessage(StringTable.Lookup(1231888999));
	}

	/// <summary>
	/// Uses the B unlock command when the low band is enabled, otherwise the A command.
	/// </summary>
	public void SendUnlock()
	{
		if (this.IsLowBandEnabled())
		{
			this.SendUnlockB();
			return;
		}
		this.SendUnlockA();
	}

	/// <summary>
	/// Maps negative slew to its two's-complement byte (-3 becomes 253) and truncates positive
	/// values. Firmware older than 1.17 is then sent a cleared flag after a 100 ms pause.
	/// </summary>
	public void SetSlew(double slew)
	{
		byte value = 0;
		if (slew < 0.0)
		{
			value = (byte)(256.0 + slew);
		}
		else
		{
			value = (byte)slew;
		}
		this.SendMessage(StringTable.Lookup(1231889005) + Convert.ToChar(value).ToString());
		if (!this.IsFirmwareAtLeast(1.17))
		{
			Thread.Sleep(100);
			this.SendFlag(false);
		}
	}

	/// <summary>
	/// Writes the first character on its own under the port lock, then sends the rest as a framed
	/// message through SendMessage. text must not be empty, because text[0] is read. If the single
	/// write throws, the shortening step is skipped and SendMessage gets the whole text, first
	/// character included.
	/// </summary>
	public void SendText(string text)
	{
		if (this.echoSend)
		{
			this.WriteLog(StringTable.Lookup(1231888978) + text[0].ToString(), true);
		}
		if (!this.connected)
		{
			return;
		}
		if (this.echoSend)
		{
			this.WriteLog(StringTable.Lookup(1231888971), true);
		}
		try
		{
			Monitor.Enter(this.serialPort);
			this.serialPort.Write(text[0].ToString());
			text = text.Substring(1);
		}
		catch (Exception ex)
		{
			this.WriteLog(StringTable.Lookup(1231889040) + ex.Message, false);
		}
		finally
		{
			Monitor.Exit(this.serialPort);
		}
		if (this.echoReceive || this.echoSend)
		{
			this.WriteLog(StringTable.Lookup(1231889139), false);
		}
		this.SendMessage(text);
	}

	/// <summary>
	/// Records the busy flag locally before sending, so IsBusy3 reflects the request even while
	/// disconnected.
	/// </summary>
	public void SetBusy3(bool busy)
	{
		this.busy2 = busy;
		this.SendMessage(StringTable.Lookup(1231889110) + (busy ? StringTable.Lookup(1231852744) : StringTable.Lookup(1231830117)));
	}

	public void ClearKnownCodes()
	{
		this.indexList.Clear();
	}

	public bool IsKnownCode(ushort code)
	{
		return this.indexList.Contains(code);
	}

	public ushort GetLastCrc()
	{
		return this.lastCrc;
	}

	public bool IsCrcEnabled()
	{
		return this.crcEnabled;
	}

	public void SetCrcEnabled(bool enabled)
	{
		this.crcEnabled = enabled;
	}

	/// <summary>
	/// Latin-1 (code page 28591) maps each character 0–255 to one byte of the same value, so the
	/// CRC covers exactly the header, length character and message written to the port.
	/// </summary>
	private ushort ComputeCrc(string frame)
	{
		byte[] bytes = Encoding.GetEncoding(28591).GetBytes(frame);
		DeviceSession.Crc16Calculator calculator = new DeviceSession.Crc16Calculator(DeviceSession.ChecksumSeed.MODEM);
		ushort crc = calculator.ComputeChecksum(bytes);
		this.WriteLog(StringTable.Lookup(1231889119) + crc.ToString(StringTable.Lookup(1231852856)) + StringTable.Lookup(1231889089) + frame + StringTable.Lookup(1231838450), true);
		return crc;
	}

	/// <summary>
	/// Builds a frame from the header, one character holding message.Length + 2, and the message,
	/// then writes it under the serialPort lock. A 5-character message carries length character 7.
	/// When connected is false it returns after the optional echo. Write failures are logged, not
	/// thrown, and lastCrc is updated only on a successful write with CRC enabled.
	/// </summary>
	public void SendMessage(string message)
	{
		if (this.echoSend)
		{
			this.WriteLog(StringTable.Lookup(1231888978) + message[0].ToString(), true);
		}
		if (!this.connected)
		{
			return;
		}
		if (this.echoReceive && this.debugLevel == 0)
		{
			this.WriteLog(StringTable.Lookup(1231888971), true);
		}
		try
		{
			string frame = StringTable.Lookup(1231889204) + Convert.ToChar(message.Length + 2).ToString() + message;
			Monitor.Enter(this.serialPort);
			this.serialPort.Write(frame);
			if (this.crcEnabled)
			{
				this.lastCrc = this.ComputeCrc(frame);
			}
		}
		catch (Exception ex)
		{
			this.WriteLog(StringTable.Lookup(1231889212) + message + StringTable.Lookup(1231878844) + ex.ToString(), false);
		}
		finally
		{
			Monitor.Exit(this.serialPort);
			if (this.echoReceive && this.debugLevel == 0)
			{
				this.WriteLog(StringTable.Lookup(1231889170), true);
			}
		}
		if (this.echoReceive || this.echoSend)
		{
			string readable = string.Empty;
			string source = message;
			// Echo form: characters below 32 or above '}' are shown as hex between markers, and
			// the rest are shown literally. A character above 255 makes Convert.ToByte throw here,
			// outside the try.
			for (int i = 0; i < source.Length; i++)
			{
				char c = source[i];
				byte value = Convert.ToByte(c);
				if (value < 32 || c > '}')
				{
					readable = readable + StringTable.Lookup(1231889279) + value.ToString(StringTable.Lookup(1231837187)) + StringTable.Lookup(1231838450);
				}
				else
				{
					readable += c.ToString();
				}
			}
			this.WriteLog(StringTable.Lookup(1231889253) + (message.Length + 2).ToString(StringTable.Lookup(1231837187)) + StringTable.Lookup(1231838450) + readable, false);
		}
	}

	/// <summary>
	/// Formats data as rows of 16 hex bytes, each followed by its printable characters, with
	/// non-printables replaced by a marker. Input longer than 16 characters starts on a new line
	/// with a header. After every full row a new offset label is added: 20 characters give a row, a
	/// label for 16 and then the last 4 bytes with their text. When the length is an exact multiple
	/// of 16, the output ends with a label that has no bytes after it.
	/// </summary>
	public static string FormatHexDump(string data)
	{
		string ascii = string.Empty;
		string dump = string.Empty;
		dump = string.Empty;
		if (data.Length > 16)
		{
			dump = Environment.NewLine + StringTable.Lookup(1231889223);
		}
		int column = 0;
		int offset = 0;
		string source = data;
		for (int i = 0; i < source.Length; i++)
		{
			char c = source[i];
			dump = dump + Convert.ToByte(c).ToString(StringTable.Lookup(1231837187)) + StringTable.Lookup(1231825129);
			if (c >= ' ' && c < '\u007f')
			{
				ascii += c.ToString();
			}
			else
			{
				ascii += StringTable.Lookup(1231831028);
			}
			column++;
			offset++;
			if (column >= 16)
			{
				column = 0;
				dump = dump + StringTable.Lookup(1231837192) + ascii + Environment.NewLine;
				dump = dump + StringTable.Lookup(1231838346) + offset.ToString(StringTable.Lookup(1231889224)) + StringTable.Lookup(1231889329);
				ascii = string.Empty;
			}
		}
		if (!string.IsNullOrEmpty(ascii))
		{
			dump = dump + StringTable.Lookup(1231837192) + ascii + Environment.NewLine;
		}
		return dump;
	}

	public byte GetSlewLow()
	{
		return this.baseIndex;
	}

	public void SetSlewLow(byte value)
	{
		this.baseIndex = value;
	}

	public byte GetSlewHigh()
	{
		return this.attenuation2;
	}

	public void SetSlewHigh(byte value)
	{
		this.attenuation2 = value;
	}

	public float GetSensorValue()
	{
		return this.gainValue;
	}

	public bool GetReverseFlag()
	{
		return this.isScanning;
	}

	public void SetReverseFlag(bool value)
	{
		this.isScanning = value;
	}

	/// <summary>
	/// Returns NONE unless the firmware is 3.31 or newer.
	/// </summary>
	public DeviceSession.Angle GetAngleValue()
	{
		if (this.SupportsAngle())
		{
			return this.angleValue;
		}
		return DeviceSession.Angle.NONE;
	}

	private bool SupportsAngle()
	{
		return this.IsFirmwareAtLeast(3.31);
	}

	/// <summary>
	/// Captures the current settings so that RestoreSnapshot can later replay only the ones that
	/// have changed.
	/// </summary>
	public void TakeSnapshot()
	{
		this.snapshot = default(DeviceSession.SettingsSnapshot);
		this.snapshot.Frequency = this.frequencyMhz;
		this.snapshot.Level = this.GetSpanFreq();
		this.snapshot.Offset = this.offsetA;
		this.snapshot.Threshold = this.lowerLimitAlt;
		this.snapshot.Sequence = (ushort)this.speed;
		this.snapshot.Dsp = this.dspMode;
		this.snapshot.Input = this.holdMode;
		this.snapshot.Lna = this.connectionMode;
		this.snapshot.Stability = this.gainOffset;
		this.snapshot.Timestamp = this.accuracy;
	}

	/// <summary>
	/// While connected, restores accuracy locally and re-sends each setting that differs from the
	/// snapshot, with 100 ms between commands. Hold mode is re-sent only when the snapshot held
	/// MAX_HOLD. The sweep and a cleared flag are always sent at the end. While disconnected it
	/// only logs.
	/// </summary>
	public void RestoreSnapshot()
	{
		if (this.connected)
		{
			if (this.accuracy != this.snapshot.Timestamp)
			{
				this.accuracy = this.snapshot.Timestamp;
			}
			if (this.speed != this.snapshot.Sequence)
			{
				this.SendResolution((int)this.snapshot.Sequence + 1);
				Thread.Sleep(100);
			}
			if (this.holdMode != this.snapshot.Input && this.snapshot.Input == ChartMath.HoldMode.MAX_HOLD)
			{
				this.SendMaxHold();
				Thread.Sleep(100);
			}
			if (this.dspMode != this.snapshot.Dsp)
			{
				this.LogStatus(this.snapshot.Dsp);
				Thread.Sleep(100);
			}
			if (this.gainOffset != this.snapshot.Stability)
			{
				this.SetSlew((double)this.snapshot.Stability);
				Thread.Sleep(100);
			}
			if (this.connectionMode != this.snapshot.Lna)
			{
				this.SetGainSetting(this.snapshot.Lna);
				Thread.Sleep(100);
			}
			this.SendStepSweep(this.snapshot.Frequency, this.snapshot.Level, this.snapshot.Offset, this.snapshot.Threshold, 0.0, 500);
			this.SendFlag(false);
			Thread.Sleep(100);
			return;
		}
		this.WriteLog(StringTable.Lookup(1231889318), false);
	}

	/// <summary>
	/// Steps baseIndex, or attenuation2 when useHighByte, in increments of step until the deviation
	/// is within 2000 or changes sign. It makes at most 256 / step passes, so step must be
	/// non-zero: 16 allows 16 passes. In high-byte mode baseIndex is put back to its original value
	/// at each step. The result is FAILED if the limit check fails, OK if a stop condition was met,
	/// and WAITING if the passes ran out.
	/// </summary>
	public DeviceSession.MeasureResult RunCoarseSearch(double frequency, int span, byte step, int delaySeconds, out double offset, bool useHighByte)
	{
		this.BeginMeasurement();
		string text = StringTable.Lookup(1231889390) + span.ToString() + StringTable.Lookup(1231894051);
		this.PostMessage(StringTable.Lookup(1231889350) + text);
		byte original = this.baseIndex;
		byte current = this.baseIndex;
		this.StopMotion();
		if (useHighByte)
		{
			current = this.attenuation2;
			frequency = this.GetTargetFrequency();
		}
		// span / 2 is integer division, so a span of 101 widens the window by 50 on each side.
		double lower = this.RoundToMilli((frequency - span / 2) / 1000.0);
		double upper = this.RoundToMilli((frequency + span / 2) / 1000.0);
		Thread.Sleep(1000);
		if (!this.WaitForLevel(lower, upper))
		{
			offset = 100.0;
			return DeviceSession.MeasureResult.FAILED;
		}
		bool found = false;
		int remaining = 256 / (int)step;
		int direction = 0;
		if (useHighByte)
		{
			this.SendForwardCommand();
			Thread.Sleep(200);
			this.StartMotion();
			Thread.Sleep(500);
		}
		do
		{
			Thread.Sleep(1000 * delaySeconds);
			this.ReadResponse(true, out text);
			this.OnStateChanged(null);
			// With frequency 433920 and currentPosition 433.921, this gives 433921000 - 433920000
			// = 1000, so offset is 1.0 and the value is within the 2000 window.
			int deviation = Convert.ToInt32(this.currentPosition * 1000.0 * 1000.0 - frequency * 1000.0);
			offset = (double)deviation / 1000.0;
			// Only a positive deviation above 500000 aborts; large negative ones keep stepping.
			if (deviation > 500000)
			{
				text = StringTable.Lookup(1231889352);
				this.WriteLog(text, false);
				this.PostError(text);
				return DeviceSession.MeasureResult.FAILED;
			}
			text = StringTable.Lookup(1231887609) + ((double)deviation / 1000.0).ToString() + StringTable.Lookup(1231887573) + this.baseIndex.ToString(StringTable.Lookup(1231837187));
			this.WriteLog(string.Concat(new string[]
			{
				text,
				StringTable.Lookup(1231887555),
				direction.ToString(),
				StringTable.Lookup(1231887678),
				remaining.ToString(),
				StringTable.Lookup(1231887649),
				step.ToString(),
				StringTable.Lookup(1231887647),
				this.bottomLevel.ToString()
			}), true);
			this.PostMessage(text);
			if (Math.Abs(deviation) <= 2000)
			{
				found = true;
				direction = 0;
			}
			else if (deviation < 0)
			{
				// The previous step moved the other way, so the sign has flipped and the target
				// has been bracketed; the search stops here.
				if (direction > 0)
				{
					found = true;
				}
				else
				{
					direction = -1;
					// A negative deviation raises baseIndex but lowers attenuation2, so the two
					// modes correct in opposite directions; the rest of the loop keeps the same
					// opposite polarity.
					if (!useHighByte)
					{
						if (current == 255)
						{
							// At the byte limit no further step is possible, and setting remaining
							// to 1 lets the decrement below end the loop.
							remaining = 1;
						}
						else
						{
							if ((int)(current + step) > 255)
							{
								current = byte.MaxValue;
							}
							else
							{
								current += step;
							}
							this.baseIndex = current;
							this.NotifyChanged();
						}
					}
					else if (current == 0)
					{
						remaining = 1;
					}
					else
					{
						if ((int)current - (int)step < 0)
						{
							current = 0;
						}
						else
						{
							current -= step;
						}
						this.attenuation2 = current;
						this.baseIndex = original;
						this.NotifyChanged();
					}
				}
			}
			else if (direction < 0)
			{
				found = true;
			}
			else
			{
				direction = 1;
				if (!useHighByte)
				{
					if (current == 0)
					{
						remaining = 1;
					}
					else
					{
						if ((int)current - (int)step < 0)
						{
							current = 0;
						}
						else
						{
							current -= step;
						}
						this.baseIndex = current;
						this.NotifyChanged();
					}
				}
				else if (current == 255)
				{
					remaining = 1;
				}
				else
				{
					if ((int)(current + step) > 255)
					{
						current = byte.MaxValue;
					}
					else
					{
						current += step;
					}
					this.attenuation2 = current;
					this.baseIndex = original;
					this.NotifyChanged();
				}
			}
			remaining--;
		}
		while (!found && remaining > 0);
		DeviceSession.MeasureResult result = DeviceSession.MeasureResult.OK;
		if (!this.CheckLimitReached(current, false))
		{
			result = DeviceSession.MeasureResult.FAILED;
		}
		else if (found)
		{
			result = DeviceSession.MeasureResult.OK;
		}
		else
		{
			result = DeviceSession.MeasureResult.WAITING;
		}
		this.ReportResult(this.currentPosition, result);
		return result;
	}

	/// <summary>
	/// Reads a sample, and when the deviation is outside bandwidth × 2,000,000, corrects trim by
	/// round(|deviation| / stepSize). With attemptsLeft starting at 2, at most two samples are
	/// taken, so a second correction is applied but never measured. A result found in tolerance is
	/// OK; running out gives NO_ACCURATE, and a failed limit check gives FAILED. Any failed read
	/// returns FAILED with offset 100.
	/// </summary>
	public DeviceSession.MeasureResult RunFineSearch(double frequency, int span, out double offset, ref byte trim, bool useHighByte)
	{
		DeviceSession.MeasureResult result = DeviceSession.MeasureResult.OK;
		this.WriteLog(StringTable.Lookup(1231887617), true);
		string text = StringTable.Lookup(1231889390) + span.ToString() + StringTable.Lookup(1231894051);
		this.PostMessage(StringTable.Lookup(1231889350) + text);
		this.StopMotion();
		Thread.Sleep(1000);
		if (useHighByte)
		{
			frequency = this.GetTargetFrequency();
		}
		double lower = this.RoundToMilli((frequency - span / 2) / 1000.0);
		double upper = this.RoundToMilli((frequency + span / 2) / 1000.0);
		this.WriteLog(text + StringTable.Lookup(1231887724) + frequency.ToString() + StringTable.Lookup(1231894051), true);
		if (!this.WaitForLevel(lower, upper))
		{
			offset = 100.0;
			return DeviceSession.MeasureResult.FAILED;
		}
		bool found = false;
		byte applied = 0;
		int attemptsLeft = 2;
		bool firstPass = true;
		double measured = 0.0;
		double tolerance = this.bandwidth * 1000.0 * 1000.0 * 2.0;
		double toleranceKhz = tolerance / 1000.0;
		this.WriteLog(StringTable.Lookup(1231887708) + toleranceKhz.ToString(StringTable.Lookup(1231841297)), false);
		int deviation = 0;
		if (useHighByte)
		{
			this.SendForwardCommand();
			Thread.Sleep(200);
			this.StartMotion();
			Thread.Sleep(500);
		}
		this.WriteLog(StringTable.Lookup(1231887795) + trim.ToString(StringTable.Lookup(1231837187)), true);
		do
		{
			this.ReportProgress(attemptsLeft);
			text = string.Empty;
			if (!firstPass)
			{
				this.StopMotion();
				Thread.Sleep(10);
				int waits = 30;
				while (applied != trim && waits > 0)
				{
					this.ReadResponse(true, out text);
					Thread.Sleep(100);
					waits--;
				}
				if (applied != trim)
				{
					this.WriteLog(StringTable.Lookup(1231887785), true);
					offset = 100.0;
					return DeviceSession.MeasureResult.FAILED;
				}
			}
			firstPass = false;
			int stepSize;
			if (!this.TryReadSample(frequency, span, trim, out measured, out deviation, out stepSize, true, false))
			{
				offset = 100.0;
				return DeviceSession.MeasureResult.FAILED;
			}
			offset = (double)deviation / 1000.0;
			bool tooHigh = deviation > 0;
			if (Math.Abs(deviation) <= tolerance)
			{
				found = true;
				result = DeviceSession.MeasureResult.OK;
			}
			else
			{
				// For a deviation of 3400 and a stepSize of 1000, delta is 3, so trim 100 becomes
				// 97 when tooHigh.
				byte delta = (byte)Math.Round((double)Math.Abs(deviation) / (double)stepSize);
				if (useHighByte)
				{
					// High-byte mode inverts the correction direction, matching the opposite
					// polarity used in RunCoarseSearch.
					tooHigh = !tooHigh;
				}
				if (tooHigh)
				{
					// Clamps trim at 0 or 255 and logs, instead of letting the byte arithmetic
					// wrap.
					if ((int)trim - (int)delta < 0)
					{
						trim = 0;
						this.WriteLog(StringTable.Lookup(1231887865), true);
					}
					else
					{
						trim = (byte)((int)trim - (int)delta);
					}
				}
				else if ((int)trim + (int)delta > 255)
				{
					trim = byte.MaxValue;
					this.WriteLog(StringTable.Lookup(1231887931), true);
				}
				else
				{
					trim = (byte)((int)trim + (int)delta);
				}
				applied = trim;
				this.NotifyChanged();
				Thread.Sleep(50);
				attemptsLeft--;
			}
		}
		while (!found && attemptsLeft > 0);
		// In low-byte mode a final trim with bit 7 clear is logged together with its hex value.
		if (!useHighByte && (int)(trim & 128) >> 7 != 1)
		{
			this.WriteLog(StringTable.Lookup(1231887997) + trim.ToString(StringTable.Lookup(1231837187)) + StringTable.Lookup(1231829435), true);
		}
		// The limit check overrides everything else; otherwise, not finding the target or using up
		// the attempts downgrades the result to NO_ACCURATE.
		if (!this.CheckLimitReached(trim, false))
		{
			result = DeviceSession.MeasureResult.FAILED;
		}
		else if (!found || attemptsLeft == 0)
		{
			this.WriteLog(StringTable.Lookup(1231888061), true);
			result = DeviceSession.MeasureResult.NO_ACCURATE;
		}
		this.ReportResult(measured, result);
		return result;
	}
}
