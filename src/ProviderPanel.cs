/*
 * Windows Forms control for choosing a port and a baud rate and for connecting or disconnecting a
 * DeviceSession. SetProvider supplies the session. Download and ResetSelection call Connect and
 * Disconnect, PopulateItems fills the port list from the session's found ports, and UpdateButtons
 * enables controls by whether the session is running. BindGroup lets the group box create the
 * status helper used by ShowProgress and HideProgress. ValueChanged fires after a connect and
 * SelectionChanged after a disconnect. Failures in these actions are only written to the trace.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;


internal sealed class ProviderPanel : UserControl
{
	private DeviceSession _session;
	/// <summary>
	/// Baud rate text for the size combo; it is assigned only in SetSelectedItem.
	/// </summary>
	private string _selectedItem;
	/// <summary>
	/// Port name to show in the item combo. SetSelectedValue and Download write it, and Refresh
	/// reads it back after a rescan.
	/// </summary>
	private string _selectedValue;
	private bool _advanced;
	private DateTime _lastUpdated;
	/// <summary>
	/// These backing delegates are replaced lock-free by the Add and Remove methods below.
	/// </summary>
	private EventHandler _valueChanged;
	private EventHandler _selectionChanged;
	private IContainer components;
	private SizedGroupBox _groupBox;
	internal Button _refreshButton;
	internal ComboBox _sizeCombo;
	internal Button _downloadButton;
	internal Button _resetButton;
	internal ComboBox _itemCombo;
	private ToolTip _toolTip;

    /// <summary>
    /// Until SetProvider supplies a session, UpdateButtons disables the whole control.
    /// </summary>
    public ProviderPanel()
	{
		this.InitializeComponent();

		// Default size. Do not allow the user to reduce it beyond this default
		this.Size = new Size(195, 116);

        this.UpdateButtons();
	}

    public DeviceSession GetProvider()
    {
        return this._session;
    }

    /// <summary>
    /// Each call registers Session_BaudRateChanged through AddOpened on the given session, so the
    /// baud combo follows that session. A null value disables the control through UpdateButtons.
    /// </summary>
    public void SetProvider(DeviceSession value)
	{
		this._session = value;
		if (this._session != null)
		{
            this._session.AddOpened(Session_BaudRateChanged);
		}

        this.UpdateButtons();
	}

    public void SetGroupText(string a)
    {
        _groupBox.Text = a;
    }

    public string GetSelectedItem()
    {
        return this._selectedItem;
    }

    public void SetSelectedItem(string value)
	{
		this._selectedItem = value;

		// And select the corresponding item, so that the property change is
		// actually visible in the interface
        this._sizeCombo.SelectedItem = this._selectedItem;
	}

    public bool HasSelectedItem()
    {
        return this._sizeCombo.SelectedItem != null;
    }

    public string GetSelectedItemText()
    {
        if (HasSelectedItem())
        {
            return this._sizeCombo.SelectedItem.ToString();
        }

        return string.Empty;
    }

    public string GetSelectedValue()
    {
        return this._selectedValue;
    }

    public void SetSelectedValue(string value)
	{
		this._selectedValue = value;

		// And select the corresponding item, so that the property change is
		// actually visible in the interface
		if ((this._itemCombo != null) && (this._selectedValue != null) && this._itemCombo.Items.Contains(this._selectedValue))
		{
			this._itemCombo.SelectedItem = this._selectedValue;
		}
	}

    /// <summary>
    /// SelectedValue is filled only for data-bound items. This is therefore true once PopulateItems
    /// has set a DataSource and a port is selected.
    /// </summary>
    public bool HasSelectedValue()
    {
        return this._itemCombo.Items.Count > 0 && this._itemCombo.SelectedValue != null;
    }

    public string GetSelectedValueText()
    {
        if (HasSelectedValue())
        {
            return this._itemCombo.SelectedValue.ToString();
        }
        return string.Empty;
    }

    public bool IsAdvanced()
    {
        return this._advanced;
    }

    /// <summary>
    /// Rebuilds the baud list on every call. It adds 2400 and 500000 and selects 500000 before
    /// adding the advanced rates. More rates follow when the environment variable below is
    /// non-empty. Selecting first keeps 500000 as the choice, and clearing first discards the
    /// designer's 57600 and 115200 entries.
    /// </summary>
    public void SetAdvanced(bool value)
	{
		this._advanced = value;

		// Refresh baud rate combo box
		this._sizeCombo.Items.Clear();
		this._sizeCombo.Items.Add("2400");
		this._sizeCombo.Items.Add("500000");
		this._sizeCombo.SelectedIndex = 1;

		if (this._advanced)
		{
			this._sizeCombo.Items.Add("300");
			this._sizeCombo.Items.Add("1200");
			this._sizeCombo.Items.Add("4800");

			this._sizeCombo.Items.Add("9600");
			this._sizeCombo.Items.Add("115200");
			this._sizeCombo.Items.Add("57600");

			string COM_BAUD = Environment.GetEnvironmentVariable("IXREZO_COM_BAUDS");
			if (!string.IsNullOrEmpty(COM_BAUD))
			{
				this._sizeCombo.Items.Add("14400");
				this._sizeCombo.Items.Add("19200");
				this._sizeCombo.Items.Add("38400");

				this._sizeCombo.Items.Add("128000");
				this._sizeCombo.Items.Add("152000");
				this._sizeCombo.Items.Add("153600");
				this._sizeCombo.Items.Add("230400");
				this._sizeCombo.Items.Add("256000");
			}
		}
	}

    public void SetLastUpdated(DateTime value)
    {
        this._lastUpdated = value;
    }

    public DateTime GetLastUpdated()
    {
        return this._lastUpdated;
    }

    /// <summary>
    /// Combines the handler into a snapshot and swaps it in with CompareExchange. If another thread
    /// replaced the delegate in between, the loop retries, so no subscription is lost.
    /// </summary>
    public void AddValueChanged(EventHandler value)
	{
		EventHandler handler = this._valueChanged;
		EventHandler current;
		EventHandler newDelegate;
		do
		{
			current = handler;
			newDelegate = (EventHandler)Delegate.Combine(current, value);
            handler = Interlocked.CompareExchange<EventHandler>(ref this._valueChanged, newDelegate, current);
		}
		while ((object)handler != current);
	}

    /// <summary>
    /// Same retry loop, but removing; a handler that was never added leaves the list unchanged.
    /// </summary>
    public void RemoveValueChanged(EventHandler value)
	{
		EventHandler handler = this._valueChanged;
		EventHandler current;
		EventHandler newDelegate;
		do
		{
			current = handler;
			newDelegate = (EventHandler)Delegate.Remove(current, value);
            handler = Interlocked.CompareExchange<EventHandler>(ref this._valueChanged, newDelegate, current);
		}
		while ((object)handler != current);
	}

    /// <summary>
    /// Raises the event with this control as sender, and does nothing without subscribers.
    /// </summary>
    private void OnValueChanged(EventArgs eventArgs)
    {
        if (this._valueChanged != null)
        {
            this._valueChanged(this, eventArgs);
        }
    }

    /// <summary>
    /// Same lock-free pattern as AddValueChanged, here for SelectionChanged.
    /// </summary>
    public void AddSelectionChanged(EventHandler value)
	{
		EventHandler handler = this._selectionChanged;
		EventHandler current;
		EventHandler newDelegate;
		do
		{
			current = handler;
			newDelegate = (EventHandler)Delegate.Combine(current, value);
            handler = Interlocked.CompareExchange<EventHandler>(ref this._selectionChanged, newDelegate, current);
		}
		while ((object)handler != current);
	}

    public void RemoveSelectionChanged(EventHandler value)
	{
		EventHandler handler = this._selectionChanged;
		EventHandler current;
		EventHandler newDelegate;
		do
		{
			current = handler;
			newDelegate = (EventHandler)Delegate.Remove(current, value);
            handler = Interlocked.CompareExchange<EventHandler>(ref this._selectionChanged, newDelegate, current);
		}
		while ((object)handler != current);
	}

    private void OnSelectionChanged(EventArgs eventArgs)
    {
        if (this._selectionChanged != null)
        {
            this._selectionChanged(this, eventArgs);
        }
    }

    /// <summary>
    /// Opens the port corresponding to the currently selected platform.
    /// </summary>
    public void Download()
	{
		// Every failure is caught and traced, including a missing or non-numeric baud selection.
		// Callers then get no exception and no ValueChanged event.
		try
		{
			// When already connected, nothing happens and the wait cursor is never shown.
			if (this._session.IsRunning())
			{
				return;
			}

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			string platformToOpen = string.Empty;
			// With exactly one found port, that port is used unless it already equals the
			// session's port label, in which case the name stays empty. With several ports, the
			// combo's value is matched ignoring " [Default]". For example, "COM3 [Default]"
			// matches "COM3", and "COM3" is opened.
			if ((this._session.GetFoundPorts() != null) && (this._session.GetFoundPorts().Length != 0))
			{
                if (this._session.GetFoundPorts().Length == 1)
                {
                    if (this._session.GetPortLabel() != this._session.GetFoundPorts()[0])
                    {
                        platformToOpen = this._session.GetFoundPorts()[0];
                        // The single port also becomes the remembered value shown in the item
                        // combo.
                        this._selectedValue = platformToOpen;
                        if ((this._itemCombo != null) && this._itemCombo.Items.Contains(this._selectedValue))
                        {
                            this._itemCombo.SelectedItem = _selectedValue;
                        }
                    }
                }
				else if ((this._itemCombo != null) && this._itemCombo.Items.Count > 0 && this._itemCombo.SelectedValue != null)
				{
					foreach (string port in this._session.GetFoundPorts())
					{
						if (port.Replace(" [Default]", string.Empty) == this._itemCombo.SelectedValue.ToString().Replace(" [Default]", string.Empty))
						{
							platformToOpen = port.Replace(" [Default]", string.Empty);
							break;
						}
					}
				}
			}

			// The combo's selection overwrites this starting value at once.
			int baudRate = 500000;

            baudRate = Convert.ToInt32(this._sizeCombo.SelectedItem.ToString());
            // If no port matched, Connect receives an empty name.
            this._session.Connect(platformToOpen, baudRate, false, false);
            this._session.SetPaused(false);

			// Update our display
			this.UpdateButtons();

            // Notify subscribers
            this.OnValueChanged(new EventArgs());
		}
		catch (Exception exception)
		{
			Trace.WriteLine(exception.ToString());
		}
		finally
		{
            Cursor.Current = Cursors.Default;
		}
	}

	/// <summary>
	/// Closes the port corresponding to the currently selected platform.
	/// </summary>
	public void ResetSelection()
	{
		// PopulateItems does nothing while the session reports running, so it must follow
		// Disconnect. HideProgress throws if no status helper exists yet; the catch then skips the
		// list rebuild, the button update and the event.
		try
		{
            Cursor.Current = Cursors.WaitCursor;

            this._session.Disconnect(true);

			this.HideProgress();
			this.PopulateItems();

			// Update our display
			this.UpdateButtons();

            // Notify subscribers
            this.OnSelectionChanged(new EventArgs());
        }
		catch (Exception exception)
		{
			Trace.WriteLine(exception.ToString());
		}
		finally
		{
            Cursor.Current = Cursors.Default;
        }
	}

	/// <summary>
	/// Forces a reload of the available COM ports on the system.
	/// </summary>
	public new void Refresh()
	{
		try
		{
            Cursor.Current = Cursors.WaitCursor;
            // Update the available com port list (this gets done if user pressed "Refresh" button)
            if ((this._session != null) && this._session.RescanPorts(true))
            {
                this.PopulateItems();

                // Prefers the remembered port. Otherwise it selects the first port, or nothing
                // (index -1) when the list is empty.
                if (!string.IsNullOrEmpty(this._selectedValue) && this._itemCombo.Items.Contains(this._selectedValue))
                {
                    this._itemCombo.SelectedItem = this._selectedValue;
                }
                else
                {
                    this._itemCombo.SelectedIndex = this._itemCombo.Items.Count > 0 ? 0 : -1;
                }
            }
            else
            {
                // A rescan that returns false clears the list by dropping its data source.
                this._itemCombo.DataSource = null;
            }
            this.UpdateButtons();
        }
		catch (Exception exception)
		{
            Trace.WriteLine(exception.ToString());
        }
		finally
		{
            Cursor.Current = Cursors.Default;
        }
	}

    /// <summary>
    /// Works only when a session exists and is not running; otherwise the list is left as it is.
    /// The port equal to the session's label is left out: found COM1 and COM3 with label COM3 gives
    /// just COM1. The earlier selection is kept if it is still listed; otherwise the first port is
    /// selected.
    /// </summary>
    public void PopulateItems()
	{
		var filter = new ItemFilter();
		if ((this._session != null) && !this._session.IsRunning())
		{
			if (this._session.GetFoundPorts() != null)
			{
				var text = string.Empty;
                if (this._itemCombo.SelectedItem != null)
				{
					text = this._itemCombo.SelectedItem.ToString();
				}
				// ItemFilter holds this name for the Where predicate below.
				filter._filterName = this._session.GetPortLabel();
				string[] ports = null;
				if (!string.IsNullOrEmpty(filter._filterName))
				{
					ports = this._session.GetFoundPorts().Where(filter.IsOtherThan).ToArray();
				}
				else
				{
					ports = this._session.GetFoundPorts().ToArray();
				}
				if (ports.Length != 0)
				{
                    this._itemCombo.DataSource = ports;
					if (ports.Contains(text))
					{
                        this._itemCombo.SelectedItem = text;
					}
					else
					{
                        this._itemCombo.SelectedIndex = 0;
					}
				}
				else
				{
                    // An empty result clears the list, which keeps the connect button disabled at
                    // the next UpdateButtons.
                    this._itemCombo.DataSource = null;
				}
			}
			else
			{
                this._itemCombo.DataSource = null;
			}
		}
	}

    /// <summary>
    /// While the session runs, only the disconnect button is usable. When idle, connecting also
    /// needs at least one listed port. Without a session the whole control is disabled.
    /// </summary>
    public void UpdateButtons()
	{
		if (this._session != null)
		{
			this.Enabled = true;
            this._downloadButton.Enabled = !_session.IsRunning() && _itemCombo.Items.Count > 0;
			this._resetButton.Enabled = this._session.IsRunning();
			this._itemCombo.Enabled = !this._session.IsRunning();

			this._refreshButton.Enabled = !this._session.IsRunning();
			this._sizeCombo.Enabled = !this._session.IsRunning();
		}
		else
		{
			this.Enabled = false;
		}
	}

	/// <summary>
	/// Attach returns early when the owner is null, so the owner must be set first. Attach then
	/// lays out the child controls and creates the status helper only on its first complete run.
	/// </summary>
	public void BindGroup()
	{
        _groupBox._owner = this;
        _groupBox.Attach();
    }

	public void ShowProgress()
	{
        _groupBox._statusHelper.ShowProgress(true);
    }

	public void HideProgress()
	{
        _groupBox._statusHelper.ShowProgress(false);
    }

	/// <summary>
	/// After a failed rescan, Refresh clears the list, but PopulateItems here can refill it from
	/// the session's found ports.
	/// </summary>
	private void ReloadAll()
	{
		this.Refresh();
		this.PopulateItems();
		this.UpdateButtons();
	}

	/// <summary>
	/// Acts only when the button is enabled, as set by UpdateButtons.
	/// </summary>
	private void DownloadButton_Click(object sender, EventArgs e)
	{
        if (this._downloadButton.Enabled)
        {
            this.Download();
        }
    }

	private void ResetButton_Click(object sender, EventArgs e)
	{
        if (this._resetButton.Enabled)
        {
            this.ResetSelection();
        }
    }

	/// <summary>
	/// The width is the reset button's right edge plus the connect button's left offset, which
	/// gives equal side margins. With the designer sizes that is 105 + 83 + 5 = 193.
	/// </summary>
	private void ProviderPanel_Load(object sender, EventArgs e)
	{
        var width = this._resetButton.Right + this._downloadButton.Left;
        this.Size = new Size(width, this.Height);

        this.ReloadAll();
    }

	/// <summary>
	/// Registered through the session's AddOpened, it shows the session's baud rate. Any failure is
	/// ignored, which leaves the combo as it was.
	/// </summary>
	private void Session_BaudRateChanged(object sender, EventArgs e)
	{
        try
        {
            this._sizeCombo.SelectedItem = this._session.GetBaudRate().ToString();
        }
        catch
        {
        }
    }

#pragma warning disable CA1816
#pragma warning disable IDE0079
#pragma warning disable IDE1006
	/// <summary>
	/// Disposes the designer's component container, which holds the tooltip, before the base
	/// control cleanup.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (this.components != null))
		{
            this.components.Dispose();
		}
		base.Dispose(disposing);
	}
#pragma warning restore CA1816
#pragma warning restore IDE0079, IDE1006

    /// <summary>
    /// Designer layout. SetAdvanced later replaces the two baud entries set here, and the refresh
    /// button runs ReloadAll only while enabled.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        this._toolTip = new ToolTip(this.components);
        this._refreshButton = new Button();
        this._sizeCombo = new ComboBox();
        this._itemCombo = new ComboBox();
        this._downloadButton = new Button();
        this._resetButton = new Button();
        this._groupBox = new SizedGroupBox();
        this._groupBox.SuspendLayout();
        this.SuspendLayout();
        // _toolTip
        // 
        this._toolTip.AutomaticDelay = 1500;
        this._toolTip.AutoPopDelay = 15000;
        this._toolTip.InitialDelay = 500;
        this._toolTip.ReshowDelay = 300;
        // 
        // _refreshButton
        // 
        this._refreshButton.AutoSize = true;
        this._refreshButton.Location = new Point(93, 23);
        this._refreshButton.MaximumSize = new Size(23, 21);
        this._refreshButton.Name = "Button3";
        this._refreshButton.Size = new Size(23, 21);
        this._refreshButton.TabIndex = 11;
        this._refreshButton.Text = ".";
        this._toolTip.SetToolTip(this._refreshButton, "Refresh COM ports");
        this._refreshButton.UseVisualStyleBackColor = true;
        this._refreshButton.Click += delegate (object sender, EventArgs e) { if (this._refreshButton.Enabled) { this.ReloadAll(); } };
        // 
        // _sizeCombo
        // 
        this._sizeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
        this._sizeCombo.Items.AddRange(new object[] { "57600", "115200" });
        this._sizeCombo.Location = new Point(123, 23);
        this._sizeCombo.Name = "_Baud";
        this._sizeCombo.Size = new Size(65, 21);
        this._sizeCombo.TabIndex = 12;
        this._toolTip.SetToolTip(this._sizeCombo, "Baud Rate. ");
        // 
        // _itemCombo
        // 
        this._itemCombo.DropDownStyle = ComboBoxStyle.DropDownList;
        this._itemCombo.Location = new Point(6, 23);
        this._itemCombo.MinimumSize = new Size(73, 0);
        this._itemCombo.Name = "ComboBox1";
        this._itemCombo.Size = new Size(82, 21);
        this._itemCombo.TabIndex = 10;
        this._toolTip.SetToolTip(this._itemCombo, "Communications Port to Use");
        // 
        // _downloadButton
        // 
        this._downloadButton.AutoSize = true;
        this._downloadButton.FlatStyle = FlatStyle.System;
        this._downloadButton.Font = new Font("Tahoma", 8.75f);
        this._downloadButton.Location = new Point(5, 49);
        this._downloadButton.Name = "_connectButton";
        this._downloadButton.Size = new Size(94, 43);
        this._downloadButton.TabIndex = 13;
        this._downloadButton.Text = "Connect";
        this._toolTip.SetToolTip(this._downloadButton, "Connect to robot");
        this._downloadButton.Click += new EventHandler(DownloadButton_Click);
        // 
        // _resetButton
        // 
        this._resetButton.AutoSize = true;
        this._resetButton.FlatStyle = FlatStyle.System;
        this._resetButton.Font = new Font("Tahoma", 8.75f);
        this._resetButton.Location = new Point(105, 49);
        this._resetButton.Name = "_disconnectButton";
        this._resetButton.Size = new Size(83, 43);
        this._resetButton.TabIndex = 41;
        this._resetButton.Text = "Disable";
        this._toolTip.SetToolTip(this._resetButton, "Disconnect from robot and " + Environment.NewLine + "close the serial port.");
        this._resetButton.Click += new EventHandler(ResetButton_Click);
        // 
        // _groupBox
        // 
        this._groupBox.AutoSize = true;
        this._groupBox.Controls.Add(this._refreshButton);
        this._groupBox.Controls.Add(this._sizeCombo);
        this._groupBox.Controls.Add(this._itemCombo);
        this._groupBox.Controls.Add(this._downloadButton);
        this._groupBox.Controls.Add(this._resetButton);
        this._groupBox.Dock = DockStyle.Fill;
        this._groupBox.FlatStyle = FlatStyle.System;
        this._groupBox.Location = new Point(0, 0);
        this._groupBox.Margin = new Padding(0);
        this._groupBox.Name = "infoBox";
        this._groupBox.Padding = new Padding(0);
        this._groupBox.Size = new Size(195, 133);
        this._groupBox.TabIndex = 51;
        this._groupBox.TabStop = false;
        this._groupBox.Text = "_Info";
        // 
        // UC_BR_DetectSerialPortBlock4
        // 
        this.AutoScaleDimensions = new SizeF(96f, 96f);
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.AutoSize = true;
        this.Controls.Add(this._groupBox);
        this.Margin = new Padding(0);
        this.MinimumSize = new Size(195, 116);
        this.Name = "UC_BR_DetectSerialPortBlock4";
        this.Size = new Size(195, 133);
        this.Load += new EventHandler(ProviderPanel_Load);
        this._groupBox.ResumeLayout(false);
        this._groupBox.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Predicate holder for PopulateItems: it keeps every port name that differs from _filterName
    /// by exact, case-sensitive comparison.
    /// </summary>
    private sealed class ItemFilter
    {
        public string _filterName;

        internal bool IsOtherThan(string value)
        {
            return value != _filterName;
        }
    }
}
#pragma warning restore 1591
