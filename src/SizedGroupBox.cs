#pragma warning disable 1591

using System;
using System.Windows.Forms;
using System.Drawing;

internal sealed class SizedGroupBox : GroupBox
{
    internal ProviderPanel _owner;
    internal StatusPanel _statusHelper;
    string _portLabel = string.Empty;

    public SizedGroupBox()
    {
    }

    internal void Attach()
    {
        if (_owner == null)
            return;  // Nothing to do in this case

        // Layout needs the grandparent, so the method returns until the control is fully parented.
        if (this.Parent.Parent == null)
            return;  // Have not been added to the parent control yet

        this.AutoSize = true;

        // Needed only when the control is hosted in a tool strip
        if (this.Parent.Height > this.Parent.Parent.Height)
        {
            this.Parent.MinimumSize = new Size(this.Width + 1, this.Parent.Parent.Height - 1);
            this.Parent.MaximumSize = new Size(this.Width + 2, this.Parent.Parent.Height);
            this.Parent.Height = this.Parent.Parent.Height;
        }

        // FormatControls
        int step = (_owner.Height - (_owner._downloadButton.Height + _owner._itemCombo.Height)) / 4;
        if (step < 10)
        {
            // In case of toolstrip, the "Parent" is present, and the height computation for
            // "Parent" is wrong, which results in the control to be clipped 
            // off at the button level. To resolve this problem, increase the height of the buttons.
            _owner._downloadButton.Height = (int)(1.5 * _owner._itemCombo.Height);
            _owner._resetButton.Height = _owner._downloadButton.Height;
            step = (_owner.Height - (_owner._downloadButton.Height + _owner._itemCombo.Height)) / 4;
        }
        this.MaximumSize = new Size(this.Width, this.Parent.Height);
        this.MinimumSize = this.MaximumSize;
        _owner._itemCombo.Top = (2 * step);
        _owner._sizeCombo.Top = (2 * step);
        _owner._refreshButton.Top = (2 * step) - 1;

        _owner._downloadButton.Top = _owner._itemCombo.Bottom + step;
        _owner._resetButton.Top = _owner._downloadButton.Top;
        _owner._refreshButton.Height = _owner._itemCombo.Height;
        _owner._refreshButton.Top = _owner._itemCombo.Top;

        if (_statusHelper == null)
        {
            _statusHelper = new StatusPanel(this);

            #region Add COM Port/Com Port Setting Status Text (Found/Not found)

            // A title containing an underscore yields the label "COM", any other non-empty title
            // "Com", and an empty title leaves the label empty.
            if (!string.IsNullOrEmpty(this.Text))
            {
                if (this.Text.Contains("_"))
                    this._portLabel = "COM";
                else
                    this._portLabel = "Com";
            }

            this.UpdateStatus(null, null);
            this.Paint += new PaintEventHandler(this.PaintStatus);

            #endregion

            #region Register event handlers

            _statusHelper.AddRefreshHandler(this.UpdateStatus);
            #endregion
        }
    }

    #region Helpers/Events that display COM Port/Com Port Setting Status

    private void UpdateStatus(object sender, EventArgs e)
    {
        this._owner.MinimumSize = this.MinimumSize;
        this._owner.MaximumSize = this.MaximumSize;

        // Throws NullReferenceException if the owner has no session.
        if (_owner.GetProvider().IsRunning())
        {
            // Port must be connected properly (but could still fail if there is no
            // device attached, or the device is off-line
            this._statusHelper.SetText(_portLabel + " Open Successfully");
        }
        else
        {
            // Port not connected
            this._statusHelper.SetText(_portLabel + " Closed");
        }
    }

    private void PaintStatus(object sender, PaintEventArgs e)
    {
        this._statusHelper.PaintStatus(e.Graphics);
    }

    #endregion
}
#pragma warning restore 1591
