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
			string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/device/device.py");
			process = Process.Start(new ProcessStartInfo("python3", script) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
			Assert.StartsWith("ready", process.StandardOutput.ReadLine());
			new Thread(() =>
			{
				string line;
				while ((line = process.StandardOutput.ReadLine()) != null)
				{
					lock (received)
					{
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
					return string.Concat(received);
				}
			}
		}

		public void Send(string line) => process.StandardInput.WriteLine(line);

		public void Dispose()
		{
			process.StandardInput.Close();
			process.WaitForExit(5000);
		}
	}

	private static string Hex(string text) => BitConverter.ToString(System.Text.Encoding.GetEncoding(28591).GetBytes(text)).Replace("-", "").ToLowerInvariant();

	private static void Wait(Func<bool> done)
	{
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
				Assert.Contains("/dev/ttyUSB9", panel._itemCombo.Items.Cast<object>().Select(o => o.ToString()));
				panel._downloadButton.PerformClick();
				Assert.True(session.IsRunning());
				Wait(() => device.Received.Length > 0);
				// The flag command the code sends on connect arrives, framed by prefix and length.
				Assert.StartsWith(Hex(StringTable.Lookup(1231889204)), device.Received);
				Assert.Contains(Hex(StringTable.Lookup(1231888704)), device.Received);
				var status = Dialogs.Field<SizedGroupBox>(panel, "_groupBox")._statusHelper;
				Wait(() => Dialogs.Field<string>(status, "text").EndsWith("Open Successfully"));
				Assert.EndsWith("Open Successfully", Dialogs.Field<string>(status, "text"));
				int before = device.Received.Length;
				panel._resetButton.PerformClick();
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
		var session = new DeviceSession(true, true);
		Assert.True(session.lgz(false));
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
				Assert.Equal(Hex(StringTable.Lookup(1231889204) + (char)(payload.Length + 2) + payload), device.Received.Substring(before));
			}
			session.Dispose();
		}
	}
}
