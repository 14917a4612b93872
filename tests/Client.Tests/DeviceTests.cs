/*
 * Exercises MainForm and DeviceSession against the StandIn Python process. That process appears as
 * port /dev/ttyUSB9 and prints, as hex lines, the bytes the session writes to it. Tests compare
 * what arrives with Hex of the expected frame, and they poll with Wait because writes, reads and
 * status updates happen asynchronously. When a reply from the device is needed, a test either has
 * the process send text or pushes ready-made items into the session's private messageQueue with
 * Feed, the way its reader would. Private fields are reached through Dialogs.Field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class DeviceTests
{
	// The device stand-in of stubs/device, started as the README says; it prints what it receives.
	private sealed class StandIn : IDisposable
	{
		private readonly Process process;
		private readonly List<string> received = new List<string>();

		public StandIn()
		{
			// The script path climbs five directories from the test output folder, so the tests
			// depend on the usual build output layout.
			string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/device/device.py");
			process = Process.Start(new ProcessStartInfo("python3", script) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
			// Blocks until the process prints its first line, and fails the test unless that line
			// starts with ready.
			Assert.StartsWith("ready", process.StandardOutput.ReadLine());
			new Thread(() =>
			{
				string line;
				while ((line = process.StandardOutput.ReadLine()) != null)
				{
					lock (received)
					{
						// The first two characters of each line are dropped; the rest is kept for
						// comparison with Hex output.
						received.Add(line.Substring(2));
					}
				}
			}) { IsBackground = true }.Start();
		}

		public string Received
		{
			get
			{
				lock (received)
				{
					// Lines are joined with no separator, so Received reads as one growing hex
					// string; tests take Substring(before) to see only the newest bytes.
					return string.Concat(received);
				}
			}
		}

		public void Send(string line) => process.StandardInput.WriteLine(line);

		public void Dispose()
		{
			// Closing stdin ends the process's input, and the wait is capped at 5 seconds so a
			// hung process cannot stall the tests.
			process.StandardInput.Close();
			process.WaitForExit(5000);
		}
	}

	/// <summary>
	/// Code page 28591 (ISO-8859-1) turns each char below 256 into one byte of the same value, so a
	/// length char of 9 becomes the hex digits 09.
	/// </summary>
	private static string Hex(string text) => BitConverter.ToString(System.Text.Encoding.GetEncoding(28591).GetBytes(text)).Replace("-", "").ToLowerInvariant();

	private static void Wait(Func<bool> done)
	{
		// Polls at most 100 times at 50 ms, about 5 seconds, and pumps WinForms messages each
		// time; on timeout it returns quietly and leaves the failure to the next assertion.
		for (int i = 0; i < 100 && !done(); i++)
		{
			Application.DoEvents();
			Thread.Sleep(50);
		}
	}

	[Fact]
	public void MainWindowListsConnectsAndDisconnectsTheStandIn()
	{
		using (var form = new MainForm())
		{
			form.Show();
			Application.DoEvents();
			var panel = Dialogs.Field<ProviderPanel>(form, "providerPanel");
			var session = Dialogs.Field<DeviceSession>(form, "session");
			// Connect with no port found does nothing.
			panel._downloadButton.PerformClick();
			Assert.False(session.IsRunning());
			using (var device = new StandIn())
			{
				panel._refreshButton.PerformClick();
				// Refresh has to list the port before the download button can connect to it.
				Assert.Contains("/dev/ttyUSB9", panel._itemCombo.Items.Cast<object>().Select(o => o.ToString()));
				panel._downloadButton.PerformClick();
				Assert.True(session.IsRunning());
				Wait(() => device.Received.Length > 0);
				// The flag command the code sends on connect arrives, framed by prefix and length.
				Assert.StartsWith(Hex(StringTable.Lookup(1231889204)), device.Received);
				Assert.Contains(Hex(StringTable.Lookup(1231888704)), device.Received);
				// The status text is read from the private text field of the group box's status
				// helper.
				var status = Dialogs.Field<SizedGroupBox>(panel, "_groupBox")._statusHelper;
				Wait(() => Dialogs.Field<string>(status, "text").EndsWith("Open Successfully"));
				Assert.EndsWith("Open Successfully", Dialogs.Field<string>(status, "text"));
				int before = device.Received.Length;
				panel._resetButton.PerformClick();
				// Reset stops the session at once; the commands it sends on the way out are waited
				// for afterwards.
				Assert.False(session.IsRunning());
				// Disconnect sends its hold and north commands before it closes.
				Wait(() => device.Received.Length > before);
				Assert.Contains(Hex(StringTable.Lookup(1231888805)), device.Received.Substring(before));
				Wait(() => Dialogs.Field<string>(status, "text").EndsWith("Closed"));
				Assert.EndsWith("Closed", Dialogs.Field<string>(status, "text"));
			}
		}
	}

	private static DeviceSession Connected(StandIn device)
	{
		// RescanPorts must find the port before Connect. Waiting for the first bytes makes sure
		// the connect-time command has arrived, so later Substring(before) slices hold only what
		// the test itself sent.
		var session = new DeviceSession(true, true);
		Assert.True(session.RescanPorts(false));
		session.Connect("/dev/ttyUSB9", 500000, false, false);
		Assert.True(session.IsRunning());
		Wait(() => device.Received.Length > 0);
		return session;
	}

	[Fact]
	public void TextFromTheDeviceReachesTheReplyHandlerThroughReaderAndWorker()
	{
		using (var device = new StandIn())
		{
			var session = Connected(device);
			string line = StringTable.Lookup(1231889204) + "reply";
			// The process is told to send the line over the port; ReadResponse is polled until it
			// yields a non-empty reply, which must equal the line and also become the last
			// message.
			device.Send("text " + line);
			string reply = string.Empty;
			Wait(() => session.ReadResponse(true, out reply) && reply.Length > 0);
			Assert.Equal(line, reply);
			Assert.Equal(line, session.GetLastMessage());
			session.Dispose();
		}
	}

	[Fact]
	public void EachSenderWritesPrefixLengthAndPayload()
	{
		using (var device = new StandIn())
		{
			var session = Connected(device);
			// Each entry pairs a sender with the payload expected after the prefix and length
			// char; for example, SendCode(0x0102) must append the bytes 0x01 and 0x02, high byte
			// first.
			var senders = new (Action send, string payload)[]
			{
				(() => session.SendHold(), StringTable.Lookup(1231888805)),
				(() => session.SendPing(), StringTable.Lookup(1231841861)),
				(() => session.SendCode(0x0102), StringTable.Lookup(1231888728) + "\x01\x02"),
				(() => session.SendResolution(48), StringTable.Lookup(1231888886) + "\x02"),
				(() => session.SendRange(100, 200), StringTable.Lookup(1231891022) + 100000.ToString(StringTable.Lookup(1231894349)) + StringTable.Lookup(1231844216) + 200000.ToString(StringTable.Lookup(1231894349))),
			};
			foreach (var (send, payload) in senders)
			{
				int before = device.Received.Length;
				send();
				Wait(() => device.Received.Length > before);
				// The whole slice since before must equal one frame: the prefix, a length char of
				// payload length plus 2, then the payload, so any extra byte fails the test.
				Assert.Equal(Hex(StringTable.Lookup(1231889204) + (char)(payload.Length + 2) + payload), device.Received.Substring(before));
			}
			session.Dispose();
		}
	}

	// What the device would send, put into the session's queue as the reader would.
	private static void Feed(DeviceSession session, params object[] items)
	{
		// Enqueues straight into the session's private messageQueue, so the items never pass
		// through the port.
		var queue = Dialogs.Field<System.Collections.Concurrent.ConcurrentQueue<object>>(session, "messageQueue");
		foreach (object item in items)
		{
			queue.Enqueue(item);
		}
	}

	private static Command Range(double startMhz, double stopMhz, int points)
	{
		var command = new Command();
		// Multiplies MHz by 1000 for the command text and formats with the invariant culture, so
		// the decimal separator is a point on every machine.
		byte[] line = System.Text.Encoding.ASCII.GetBytes(string.Format(System.Globalization.CultureInfo.InvariantCulture, "c:{0},{1},{2},0", startMhz * 1000, stopMhz * 1000, points));
		Assert.True(command.TryParse(new Buffer2<byte>(line, 0, line.Length)));
		return command;
	}

	private static Sweep Peak(double startMhz, double stepMhz, int points, double peakMhz)
	{
		// A point gets -30 when it lies within half a step of peakMhz and -90 otherwise, so
		// Peak(539.944, 0.001, 113, 540.002) puts the -30 at index 58.
		float[] levels = Enumerable.Range(0, points).Select(i => Math.Abs(startMhz + stepMhz * i - peakMhz) < stepMhz / 2 ? -30f : -90f).ToArray();
		return new Sweep(startMhz, stepMhz, ref levels, DateTime.Now);
	}

	[Fact]
	public void FlashLogDownloadReadsStatusRecordsAndSavesTheirSweeps()
	{
		// The flash: status byte in block 1, a record header at the start of block 256 and again
		// 32 bytes in, its 10 rows of 112 levels in block 257; the rest erased.
		byte[] flash = Enumerable.Repeat((byte)255, 512 * 4096).ToArray();
		// ReadStatus is expected to return this byte, 7.
		flash[4096] = 7;
		var header = new byte[35];
		header[0] = (byte)HeaderMode.Record;
		header[1] = 1;
		BitConverter.GetBytes((ushort)10).CopyTo(header, 2);
		BitConverter.GetBytes((ushort)112).CopyTo(header, 4);
		BitConverter.GetBytes((ushort)128).CopyTo(header, 6);
		header[8] = 4;
		BitConverter.GetBytes(2400000u).CopyTo(header, 9);
		BitConverter.GetBytes(500000u).CopyTo(header, 13);
		BitConverter.GetBytes((ushort)4096).CopyTo(header, 17);
		System.Text.Encoding.ASCII.GetBytes("TEST").CopyTo(header, 19);
		header.CopyTo(flash, 256 * 4096);
		header.CopyTo(flash, 256 * 4096 + 32);
		// Each row takes 128 bytes from the start of block 257: zeros, byte 1 set to 8, then 112
		// level bytes from byte 2 holding 2 × (60 + row), so row 0 holds 120s, and the test
		// expects -60 from them.
		for (int row = 0; row < 10; row++)
		{
			int at = 257 * 4096 + row * 128;
			Array.Clear(flash, at, 128);
			flash[at + 1] = 8;
			for (int v = 0; v < 112; v++)
			{
				flash[at + 2 + v] = (byte)(2 * (60 + row));
			}
		}

		using (var device = new StandIn())
		{
			var session = Connected(device);
			string prefix = Hex(StringTable.Lookup(1231889204));
			int seen = 0;
			bool done = false;
			// Answers each flash-read request ("Cb", address, pages) with the block it asks for.
			var responder = new Thread(() =>
			{
				while (!done)
				{
					string received = device.Received;
					// A length byte of 9 followed by "Cb" marks a read request: 7 payload bytes
					// (Cb, four address bytes, one page count) plus 2 gives 9.
					int at = received.IndexOf(prefix + "094362", seen);
					// Waits until the 5 request bytes after Cb, 10 hex digits, have arrived.
					if (at < 0 || received.Length < at + prefix.Length + 16)
					{
						Thread.Sleep(20);
						continue;
					}
					// seen moves past this request, so each request is answered only once.
					seen = at + prefix.Length + 16;
					string request = received.Substring(at + prefix.Length + 6, 10);
					uint address = Convert.ToUInt32(request.Substring(0, 8), 16);
					int pages = Convert.ToInt32(request.Substring(8, 2), 16);
					// The reply carries (pages + 1) × 16 bytes from the requested address, one
					// char per byte.
					var block = new string(flash.Skip((int)address).Take((pages + 1) * 16).Select(b => (char)b).ToArray());
					// The reply echoes the page count and the address big-endian, followed by a
					// zero, the block and a CRLF, and goes straight into the session's queue.
					Feed(session, "BCb\0" + (char)pages + (char)(address >> 24) + (char)(address >> 16 & 255) + (char)(address >> 8 & 255) + (char)(address & 255) + "\0" + block + "\r\n");
				}
			}) { IsBackground = true };
			responder.Start();
			try
			{
				string folder = Path.Combine(Path.GetTempPath(), "flash" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(folder);
				// Before the records are read there is nothing to save.
				Assert.True(session.SaveRecords(0, folder));
				Assert.Empty(Directory.GetFiles(folder));
				Assert.Equal(7, session.ReadStatus());
				Assert.True(session.ReadAllSweeps());
				Assert.Equal(1, session.GetRecordCount());
				// The header is written twice in block 256, yet one record is expected, and saving
				// record 1 writes one file.
				Assert.True(session.SaveRecords(1, folder));
				Assert.Single(Directory.GetFiles(folder));
				// After saving, the session's sweep data holds the record's 10 rows.
				Assert.Equal(10u, session.GetSweepData().GetCount());
				Assert.Equal(-60.0, session.GetSweepData().GetBar(0).GetAmplitude(0), 3);
				Assert.Equal(2400.5, session.GetSweepData().GetBar(0).GetFrequency(1), 3);
				Directory.Delete(folder, true);
			}
			finally
			{
				// Setting done ends the responder loop even when an assertion failed.
				done = true;
				session.Dispose();
			}
		}
	}

	[Fact]
	public void TrimSearchesAndBandPowerWorkOnTheSweepsTheDeviceSends()
	{
		var session = new DeviceSession(true, true);
		// Offline with no stored sweep, the band holds no power.
		Assert.Equal(session.GetLowerLimit(), session.MeasureLevel(0, 539.995, 540.006, ChartMath.MeasureMode.TD_WIFI_6GHZ_RESULTS, ChartMath.MeasureKind.DATA_MILLIWATTS), 6);
		bool done = false;
		double peak = 540.002;
		// The device keeps sending the 539.944-540.056 MHz range and sweeps with one peak.
		var feeder = new Thread(() =>
		{
			while (!done)
			{
				// A range command and a sweep are queued every 30 ms; peak is read on each round,
				// so changing it later moves the peak in the next sweep.
				Feed(session, Range(539.944, 540.056, 113), Peak(539.944, 0.001, 113, peak));
				Thread.Sleep(30);
			}
		}) { IsBackground = true };
		feeder.Start();
		try
		{
			Assert.Equal(DeviceSession.MeasureResult.OK, session.AlignLevel());
			session.SetSlewLow(175);
			// The 540.002 MHz peak lies 2 kHz above 540 MHz, which matches the expected offset of
			// 2.0.
			Assert.Equal(DeviceSession.MeasureResult.OK, session.TuneBaseIndex(540000, 112, out double offset));
			Assert.Equal(2.0, offset, 3);
			// A peak 20 kHz off cannot be pulled in (the device ignores the trim codes here), so
			// the search steps the code to its bound and gives up.
			peak = 540.020;
			Assert.Equal(DeviceSession.MeasureResult.NO_ACCURATE, session.SearchLowRange(112, 0));
			Assert.Equal(31, session.GetSlewHigh());
			done = true;
			// The 100 ms pause lets a feeder round already under way finish before the queue is
			// read and the single sweep below is fed.
			Thread.Sleep(100);
			session.ReadResponse(true, out _);
			session.AdvanceStep(false);
			Feed(session, Peak(539.944, 0.001, 113, 540.0));
			// Waits until the fed sweep has been read into the session's sweep data.
			Wait(() => session.ReadResponse(true, out _) && session.GetSweepData().GetCount() > 0);
			// The band holds the -30 dBm peak and ten -90 dBm points: about 1.0e-3 mW.
			double band = session.MeasureLevel(0, 539.995, 540.006, ChartMath.MeasureMode.TD_WIFI_6GHZ_RESULTS, ChartMath.MeasureKind.DATA_LOG);
			// Compared to 9 decimal places, which still catches the ten -90 dBm points: 10 × 1e-9
			// = 1e-8 mW.
			Assert.Equal(ChartMath.DbmToMilliwatts(-30) + 10 * ChartMath.DbmToMilliwatts(-90), band, 9);
		}
		finally
		{
			done = true;
			session.Dispose();
		}
	}
}
