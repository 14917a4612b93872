using System;
using System.Windows.Forms;

/// <summary>
/// Shows the wait cursor on a control (and keeps it from input) while a long step runs.
/// </summary>
internal sealed class ProgressScope : IDisposable
{
	private Control control;
	private bool wasEnabled;

	public void Start(Control target, bool disable)
	{
		control = target;
		wasEnabled = target.Enabled;
		target.Cursor = Cursors.WaitCursor;
		if (disable)
		{
			target.Enabled = false;
		}

		Application.DoEvents();
	}

	public void Stop()
	{
		if (control != null)
		{
			control.Cursor = Cursors.Default;
			control.Enabled = wasEnabled;
			control = null;
		}
	}

	public void Dispose()
	{
		Stop();
	}
}
