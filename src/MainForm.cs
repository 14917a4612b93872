using System.Windows.Forms;

internal sealed class MainForm : Form
{
	private readonly SpectrumView spectrumView = new SpectrumView();

	private readonly ProviderPanel providerPanel = new ProviderPanel();

	private readonly DeviceSession session = new DeviceSession(true, true);

	/// <summary>
	/// Ticks every 100 ms on the UI thread.
	/// </summary>
	private readonly Timer replyTimer = new Timer { Interval = 100 };

	public MainForm()
	{
		Text = "RF Client";
		ClientSize = new System.Drawing.Size(1024, 700);
		spectrumView.Dock = DockStyle.Fill;
		providerPanel.Dock = DockStyle.Top;
		Controls.Add(spectrumView);
		// Added after the Fill view, so this panel docks first and the view fills what is left.
		Controls.Add(providerPanel);
		providerPanel.SetProvider(session);
		providerPanel.SetAdvanced(false);
		spectrumView.SetWorker(session.GetPoller());
		// The reply handler turns what the device sent into the session's state.
		replyTimer.Tick += (sender, e) => session.ReadResponse(true, out _);
		replyTimer.Start();
	}

	protected override void OnShown(System.EventArgs e)
	{
		base.OnShown(e);
		providerPanel.BindGroup();
	}

	protected override void OnFormClosed(FormClosedEventArgs e)
	{
		// Stopped before disconnecting, so no tick reads from a closed session.
		replyTimer.Stop();
		session.Disconnect(true);
		session.Dispose();
		base.OnFormClosed(e);
	}
}
