using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

/// <summary>
/// The members the other parts call and that the first commit does not hold: the log, the reply
/// handler, the flash read, the port list and the connection notices.
/// </summary>
internal sealed partial class DeviceSession : IDisposable
{
	/// <summary>
	/// Logs a line to the DataReceived listeners; verbose lines only while verbose logging is on.
	/// </summary>
	public void WriteLog(string text, bool verbose)
	{
		if (verbose && !isRetryEnabled)
		{
			return;
		}

		deviceMutex?.WaitOne();
		lastMessage = text;
		deviceMutex?.ReleaseMutex();
		OnDataReceived(new LogEventArgs(text));
	}

	/// <summary>
	/// The reply handler: takes what the worker passed on and turns it into the session's state.
	/// Sweeps go to the stored series and give the peak position, a configuration sets the range, a page goes to the page
	/// store, a flash block ('C' 'b') goes to Bands and sets the response flag, a key ('C' 'c')
	/// becomes the handshake key, and a text reply is logged (the last message). reply is the last
	/// text reply. With all, everything waiting is
	/// taken; without, it stops after the first text reply. Returns whether anything came.
	/// </summary>
	public bool ReadResponse(bool all, out string reply)
	{
		reply = string.Empty;
		bool any = false;
		var queue = frameProcessor.GetOutputQueue();
		while (queue.TryDequeue(out object item))
		{
			any = true;
			if (item is Sweep sweep)
			{
				counter.TryAdd(sweep, false);
				currentPosition = sweep.GetFrequency(sweep.GetPeakIndex());
			}
			else if (item is Command command)
			{
				frequencyMhz = command.StartFrequency;
				bandwidth = command.GetStepFrequency();
				speed = (ushort)command.GetMaxIndex();
			}
			else if (item is Page page)
			{
				capabilities.AddPage(page);
			}
			else if (item is string text)
			{
				if (text.Length >= 12 && text[1] == 'C' && text[2] == 'b')
				{
					uint address = (uint)(text[5] << 24 | text[6] << 16 | text[7] << 8 | text[8]);
					byte[] data = Encoding.GetEncoding(28591).GetBytes(text.Substring(10, text.Length - 12));
					Array.Copy(data, 0, Bands[address / 4096].GetData(), address % 4096, Math.Min(data.Length, 4096 - (int)(address % 4096)));
					hasResponse = true;
				}
				else if (text.Length >= 6 && text[1] == 'C' && text[2] == 'c')
				{
					handshakeKey = Encoding.GetEncoding(28591).GetBytes(text.Substring(4, text[3]));
				}
				else
				{
					reply = text;
					WriteLog(text, false);
					if (!all)
					{
						break;
					}
				}
			}
		}

		return any;
	}

	/// <summary>
	/// Asks the device for (pages + 1) * 16 bytes of flash at address; the reply is a 'C' 'b' block.
	/// </summary>
	private void RequestFlash(uint address, byte pages, bool log)
	{
		if (log)
		{
			WriteLog(address.ToString() + " " + pages.ToString(), true);
		}

		SendMessage("Cb" + (char)(address >> 24 & 255) + (char)(address >> 16 & 255) + (char)(address >> 8 & 255) + (char)(address & 255) + (char)pages);
	}

	/// <summary>
	/// Writes text into the device's flash at address.
	/// </summary>
	private void WeFlash(int address, string text)
	{
		SendMessage(text + (char)address);
	}

	/// <summary>
	/// Saves the downloaded sweeps of a record to a sweep file.
	/// </summary>
	private bool SaveRecordSweeps(string path, bool withProfile)
	{
		return counter.SaveBinary(path, GetIdentity(), DescribeModel(), withProfile ? calibration : null, string.Empty, string.Empty);
	}

	/// <summary>
	/// Ends a download: tells the listeners the records are saved.
	/// </summary>
	private void FinishDownload()
	{
		OnScanCompleted(EventArgs.Empty);
	}

	/// <summary>
	/// Initial state: the flash image is 512 blocks of 4096 bytes.
	/// </summary>
	private void SetDefaultState(bool clearFlash)
	{
		if (clearFlash || Bands == null)
		{
			Bands = new FlashImage[512];
			for (uint i = 0; i < Bands.Length; i++)
			{
				Bands[i] = new FlashImage(i * 4096);
			}
		}
	}

	// The device is a signal generator.
	public bool IsConnected(bool requireOpen)
	{
		return primaryModel == ChartMath.DeviceModel.MODEL_RFGEN && (!requireOpen || connected);
	}

	// The device is a spectrum analyzer.
	public bool IsDeviceReady(bool requireOpen)
	{
		return primaryModel != ChartMath.DeviceModel.MODEL_NONE && primaryModel != ChartMath.DeviceModel.MODEL_RFGEN && (!requireOpen || connected);
	}

	// The generator's power level, as the CW command sends it.
	public string GetPowerLevelText()
	{
		return StringTable.Lookup(1231844216) + GetMinLevel().ToString(StringTable.Lookup(1231890918));
	}

	// The generator's stop frequency; negative when the range is empty.
	public double GetStopFrequency()
	{
		return GetUpperLimit2() > GetLowerLimit2() ? GetUpperLimit2() : -1.0;
	}

	// The ports found by the last scan.
	public string[] GetFoundPorts()
	{
		return foundPorts;
	}

	// Scans the ports again; true when any was found.
	public bool RescanPorts(bool report)
	{
		RefreshDevices(report);
		return foundPorts != null;
	}

	private void LoadKnownDevices()
	{
		knownDevices = SerialPort.GetPortNames();
	}

	/// <summary>
	/// Opens the port again at another rate.
	/// </summary>
	private void ReopenPort(string portName, int baudRate)
	{
		lock (serialPort)
		{
			serialPort.Close();
			serialPort.BaudRate = baudRate;
			serialPort.PortName = portName;
			serialPort.Open();
		}
	}

	private void OnConnectCompleted(EventArgs e)
	{
		OnSessionStarted(e);
	}

	private void OnPortClosed(EventArgs e)
	{
		OnDisconnected(e);
	}

	private void NotifyConnectionState(bool changed)
	{
		if (changed)
		{
			OnStatusChanged(EventArgs.Empty);
		}
	}

	// Called for each sweep the reader loads: keeps the sweep timing texts.
	private void OnSweepReceived()
	{
		UpdateSweepTiming(counter.GetCount(), DateTime.Now);
	}
}
