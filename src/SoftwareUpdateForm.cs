/*
 * Dialog that asks the user to confirm a software update, then downloads an installer for the
 * chosen target, saves it locally and starts it. The constructor stores the DataSet and the
 * target. On Load, the confirmation texts, label text and help file name are read from the first
 * row of a table, and then LoadPresetPhoto sizes and places the controls. The Yes button runs
 * DownloadFile inside a ProgressScope and closes the dialog with OK or Abort. Progress and errors
 * are sent as LogEventArgs to the handlers registered through AddCompletedHandler.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Drawing;

/// <summary>
/// Dialog for upgrading the Windows software.
/// </summary>
internal sealed class SoftwareUpdateForm : Form
{
    /// <summary>
    /// Decoded texts from the data row; an empty string means the column was missing, which hides
    /// the message toggles in LoadPresetPhoto.
    /// </summary>
    private string m_sUpgradeRestoreMessageOriginal = string.Empty;
    private string m_sUpgradeRestoreMessageShort = string.Empty;
    /// <summary>
    /// Help topic suffix for rbMessageHelp_Click. It is set per target on Load and replaced by the
    /// row's value when that value is present.
    /// </summary>
    private string m_sFileName = string.Empty;
    private AppUtils.UpdateTarget m_ApplicationType;
    private DataSet m_dsPMgrData;
    /// <summary>
    /// Handler list changed only through the compare-and-swap loops in AddCompletedHandler and
    /// RemoveCompletedHandler.
    /// </summary>
    private EventHandler OnEvent;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label lblWaitForDownload;
    private System.Windows.Forms.Button btnYes;
    private System.Windows.Forms.Button btnNo;
    private System.Windows.Forms.PictureBox pbPresetMgrConfirmation;
    private System.Windows.Forms.RadioButton rbMessageShort;
    private System.Windows.Forms.RadioButton rbMessageOriginal;
    private System.Windows.Forms.RadioButton rbMessageHelp;
    private System.Windows.Forms.GroupBox gbDescription;
    private System.Windows.Forms.TextBox txtDescription;
    private System.Windows.Forms.Button btnHelp;

    /// <summary>
    /// Initializes a new instance of the <see cref="SoftwareUpdateForm"/> class.
    /// </summary>
    /// <param name="dsPMgrData">The ds PMgr data.</param>
    /// <param name="kAppType">Type of the k application.</param>
    public SoftwareUpdateForm(DataSet dsPMgrData, AppUtils.UpdateTarget kAppType)
    {
        // Controls must exist before the size and fields below are set.
        InitializeComponent();

        // Equal minimum and maximum sizes stop the user from resizing the dialog.
        Size = new Size(550, 520);
        MaximumSize = Size;
        MinimumSize = Size;
        m_ApplicationType = kAppType;
        m_dsPMgrData = dsPMgrData;

        LogMessage(StringTable.Lookup(1231859479));
    }

    private void Formatting()
    {
        // Chained assignment gives all six controls the same 122x56 size, which LoadPresetPhoto
        // relies on for its layout.
        btnYes.Size =
        btnNo.Size =
            rbMessageOriginal.Size =
                rbMessageShort.Size =
                    rbMessageHelp.Size =
                        btnHelp.Size = new Size(122, 56);

        // photo button
        btnYes.Image = (Image)StringResources.LocalizedImage08();
        // Images replace the captions. btnYes is styled first because the other controls copy its
        // flat style and zero border.
        btnYes.Text = string.Empty;
        btnYes.FlatStyle = FlatStyle.Flat;
        btnYes.FlatAppearance.BorderSize = 0;

        // cancel button
        btnNo.Image = (Image)StringResources.LocalizedImage03();
        btnNo.FlatStyle = this.btnYes.FlatStyle;
        btnNo.FlatAppearance.BorderSize = this.btnYes.FlatAppearance.BorderSize;
        btnNo.Text = string.Empty;

        btnHelp.Image = (Image)StringResources.LocalizedImage04();
        btnHelp.FlatStyle = this.btnYes.FlatStyle;
        btnHelp.FlatAppearance.BorderSize = this.btnYes.FlatAppearance.BorderSize;
        btnHelp.Text = string.Empty;

        rbMessageOriginal.Image = (Image)StringResources.LocalizedImage05();
        rbMessageOriginal.FlatStyle = this.btnYes.FlatStyle;
        rbMessageOriginal.Text = string.Empty;
        // Keeping the checked background at the normal control colour means the selection is shown
        // only by the image swap in ToggleAndRestoreMessage.
        rbMessageOriginal.FlatAppearance.CheckedBackColor = SystemColors.Control;
        rbMessageOriginal.FlatAppearance.BorderSize = this.btnYes.FlatAppearance.BorderSize;

        rbMessageShort.Image = (Image)StringResources.LocalizedImage02();
        rbMessageShort.FlatStyle = this.btnYes.FlatStyle;
        rbMessageShort.FlatAppearance.BorderSize = this.btnYes.FlatAppearance.BorderSize;
        rbMessageShort.Text = string.Empty;
        rbMessageShort.FlatAppearance.CheckedBackColor = SystemColors.Control;

        rbMessageHelp.Image = (Image)StringResources.LocalizedImage07();
        rbMessageHelp.FlatStyle = this.btnYes.FlatStyle;
        rbMessageHelp.FlatAppearance.BorderSize = this.btnYes.FlatAppearance.BorderSize;
        rbMessageHelp.Text = string.Empty;
    }

    private void LoadPresetPhoto()
    {
        Size = new Size(550, 520);
        MaximumSize = Size;
        MinimumSize = Size;

        // Must run before the layout below, because the positions use the new 56-pixel button
        // height.
        Formatting();

        // The group fills the client width less 5 pixels on each side and leaves a band at the
        // bottom for the buttons.
        gbDescription.Size = new Size(ClientSize.Width - 10, ClientSize.Height - 20 - btnYes.Height);
        gbDescription.Location = new Point(5, 0);

        // Centres the buttons in the band between the group's bottom and the outer form height,
        // e.g. bottom 415, height 520, button 56: 415 + 52 - 28 = 439.
        int nButtonYLocation = gbDescription.Bottom + (Height - gbDescription.Bottom) / 2 - btnYes.Height / 2;

        btnYes.Location = new Point(gbDescription.Right - btnYes.Width, nButtonYLocation);
        btnNo.Location = new Point(gbDescription.Left, nButtonYLocation);
        // Centred using the group's width, e.g. width 534 and button 122 give X 206.
        btnHelp.Location = new Point(UpgradeButtonXLoc(btnHelp.Width), nButtonYLocation);

        lblWaitForDownload.Location = new Point(UpgradeButtonXLoc(lblWaitForDownload.Width), 20);

        // With no short text the toggles are hidden and the original text set on Load stays. With
        // only the short text it is shown instead. With both, the toggles stay visible and the
        // original text is the default, because rbMessageOriginal starts checked.
        if (string.IsNullOrEmpty(m_sUpgradeRestoreMessageShort))
        {
            rbMessageShort.Visible = false;
            rbMessageOriginal.Visible = false;
        }
        else if (string.IsNullOrEmpty(m_sUpgradeRestoreMessageOriginal))
        {
            txtDescription.Text = m_sUpgradeRestoreMessageShort;
            rbMessageShort.Visible = false;
            rbMessageOriginal.Visible = false;
        }

        pbPresetMgrConfirmation.Size = new Size(330, 220);
        pbPresetMgrConfirmation.Location = new Point(5, lblWaitForDownload.Bottom + 10);
        // Centres the message toggles in the space to the right of the picture, starting at the
        // picture's top.
        rbMessageOriginal.Location = new Point(pbPresetMgrConfirmation.Right + (gbDescription.Width - pbPresetMgrConfirmation.Right) / 2 - rbMessageOriginal.Width / 2,
            pbPresetMgrConfirmation.Top);
        rbMessageShort.Location = new Point(rbMessageOriginal.Location.X, rbMessageOriginal.Bottom + 10);
        txtDescription.Location = new Point(5, pbPresetMgrConfirmation.Bottom + 10);
        // The text box takes the rest of the group below the picture, less a 20-pixel margin.
        txtDescription.Size = new Size(gbDescription.Width - 10, gbDescription.Height - pbPresetMgrConfirmation.Bottom - 20);
        // Bottom-aligns the help toggle with the picture.
        rbMessageHelp.Location = new Point(rbMessageOriginal.Left, pbPresetMgrConfirmation.Bottom - rbMessageHelp.Height);

        // The designer starts the group hidden, so it appears only after the layout is done.
        gbDescription.Visible = true;
    }

    private void btnYes_Click(object sender, System.EventArgs e)
    {
        bool bStatus = false;

        LogMessage(StringTable.Lookup(1231857897));

        // The scope is stopped in finally. Setting DialogResult there closes the modal dialog: OK
        // only when the download and launch succeeded, Abort on an unknown target or an exception.
        using (ProgressScope state = new ProgressScope())
        {
            try
            {
                state.Start(this, true);
                // Each supported target passes its own remote action and local file name to
                // DownloadFile.
                switch (m_ApplicationType)
                {
                    case AppUtils.UpdateTarget.RFETOUCH_SOFTWARE:
                        bStatus = DownloadFile(StringTable.Lookup(1231857979),
                                                    StringTable.Lookup(1231857923));
                        LogBuffer.LogSent(AppCommand.UPDATE_SW, string.Empty);
                        break;

                    case AppUtils.UpdateTarget.RFEWIN_SOFTWARE:
                        bStatus = DownloadFile(StringTable.Lookup(1231858018),
                                                    StringTable.Lookup(1231857987));
                        LogBuffer.LogSent(AppCommand.UPDATE_SW, string.Empty);
                        break;
                    default:
                        LogMessage(StringTable.Lookup(1231858105));
                        break;
                }

                // Logged whatever the outcome.
                LogMessage(StringTable.Lookup(1231857732) + m_ApplicationType.ToString() +
                                StringTable.Lookup(1231858163));
            }
            catch (Exception ee)
            {
                LogMessage(StringTable.Lookup(1231839299)
                    + m_ApplicationType.ToString() + StringTable.Lookup(1231858154) + ee.ToString());
            }
            finally
            {
                state.Stop();
                DialogResult = bStatus ? DialogResult.OK : DialogResult.Abort;
            }
        }
    }

    /// <summary>
    /// Downloads the file and executes it
    /// </summary>
    /// <param name="getAppAction">The get app action.</param>
    /// <param name="localFile">The local file.</param>
    /// <returns>true if success</returns>
    private bool DownloadFile(string getAppAction, string localFile)
    {
        bool bStatus = true;
        try
        {
            string sMsg = string.Empty;
            // The local path joins the directory held in an environment variable with the file
            // name. If the variable is not set, Path.Combine throws on null, and the general catch
            // below returns false.
            string sLocalFile = Path.Combine(Environment.GetEnvironmentVariable(StringTable.Lookup(1231858118)), localFile);

            if (AppUtils.Is64BitTouchApp())
            {
                // On a 64-bit app part of the action string is replaced, so the download fetches a
                // different file.
                getAppAction = getAppAction.Replace(StringTable.Lookup(1231858125), StringTable.Lookup(1231858224));
            }

            byte[] targetClientData;
            string sDownloadMsg = string.Empty;

            // Any message from the download is collected in sMsg and logged once at the end,
            // together with the write message.
            targetClientData = AppUtils.DownloadClient(StringTable.Lookup(1231858223) + getAppAction, out sDownloadMsg,
                StringTable.Lookup(1231858294) + getAppAction, false);

            if (!string.IsNullOrEmpty(sDownloadMsg))
            {
                sMsg = sMsg + sDownloadMsg + Environment.NewLine;
            }

            // Null or empty data counts as a failed download.
            if (targetClientData != null && targetClientData.Length > 0)
            {
                LogMessage(StringTable.Lookup(1231858283) + getAppAction);
                // The result of the write decides whether the file is started below.
                bStatus = AppUtils.WriteFile(Path.GetFileName(getAppAction), targetClientData, sLocalFile, out string sWriteMsg, false);
                sMsg += sWriteMsg;
                if (bStatus)
                {
                    LogMessage(StringTable.Lookup(1231858355) + m_ApplicationType.ToString() + StringTable.Lookup(1231858346) + sLocalFile);
                }
            }
            else
            {
                bStatus = false;
                LogMessage(StringTable.Lookup(1231858316)
                    + m_ApplicationType.ToString() + StringTable.Lookup(1231858385));
            }

            if (!string.IsNullOrEmpty(sMsg))
            {
                LogMessage(sMsg);
            }

            if (bStatus)
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(sLocalFile);
                // The downloaded file is started only after it has been written successfully.
                Process.Start(startInfo);
                LogMessage(StringTable.Lookup(1231858377) + m_ApplicationType.ToString() + StringTable.Lookup(1231858455));
            }
            else
            {
                // Any failure before the launch is reported to the user here, and the method
                // returns false.
                AppUtils.ShowMessage(StringTable.Lookup(1231858434),
                                                    this, AppUtils.MessageKind.Help, StringTable.Lookup(1231858519),
                                                    MessageBoxButtons.OK, MessageBoxIcon.None, false, MessageBoxDefaultButton.Button2);
            }
        }
        catch (Win32Exception exWin32)
        {
            bStatus = false;
            // Native error 1223 is only logged; any other Win32 error is also shown to the user.
            if (exWin32.NativeErrorCode == 1223)
            {
                LogMessage(StringTable.Lookup(1231858501) + exWin32.ToString());
            }
            else
            {
                LogMessage(StringTable.Lookup(1231858614) + getAppAction + StringTable.Lookup(1231858564) + exWin32.ToString());
                AppUtils.ShowMessage(StringTable.Lookup(1231858570) + exWin32.Message,
                    this, AppUtils.MessageKind.Help, StringTable.Lookup(1231858519),
                    MessageBoxButtons.OK, MessageBoxIcon.None, false, MessageBoxDefaultButton.Button2);
            }
        }
        catch (Exception exx)
        {
            // Every other exception is caught here too, so DownloadFile reports failure only
            // through its return value.
            bStatus = false;
            LogMessage(StringTable.Lookup(1231858614) + getAppAction + StringTable.Lookup(1231858564) + exx.ToString());
            AppUtils.ShowMessage(StringTable.Lookup(1231858570) + exx.Message,
                this, AppUtils.MessageKind.Help, StringTable.Lookup(1231858519),
                MessageBoxButtons.OK, MessageBoxIcon.None, false, MessageBoxDefaultButton.Button2);
        }
        return bStatus;
    }

    /// <summary>
    /// Toggles the AND restores the message of the upgrade.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param> 
    private void ToggleAndRestoreMessage(object sender, System.EventArgs e)
    {
        // Both toggles share this handler. The checked one decides which text is shown, and the
        // two images are swapped as a pair to mark the selection; Formatting's starting pair
        // matches the default original-checked state.
        if (rbMessageOriginal.Checked)
        {
            txtDescription.Text = m_sUpgradeRestoreMessageOriginal;
            rbMessageOriginal.Image = (Image)StringResources.LocalizedImage05();
            rbMessageShort.Image = (Image)StringResources.LocalizedImage02();
        }
        else
        {
            txtDescription.Text = m_sUpgradeRestoreMessageShort;
            rbMessageOriginal.Image = (Image)StringResources.LocalizedImage06();
            rbMessageShort.Image = (Image)StringResources.LocalizedImage01();
        }
    }

    /// <summary>
    /// Computes The X location of the upgrade pictures.
    /// </summary>
    /// <param name="buttonWidth">Width of the button.</param>
    /// <returns>X location</returns>
    private int UpgradeButtonXLoc(int buttonWidth)
    {
        // Result is relative to the group's left edge, e.g. (534 - 122) / 2 = 206.
        return ((gbDescription.Width - (buttonWidth)) / 2);
    }

    /// <summary>
    /// Adds a handler for the log message event
    /// </summary>
    /// <param name="value">The event data.</param>
    public void AddCompletedHandler(EventHandler value)
    {
        // Lock-free add: read the current list, combine, and swap it in only if the field still
        // holds what was read; otherwise retry with the newer value.
        EventHandler handler = this.OnEvent;
        EventHandler comparand;
        do
        {
            comparand = handler;
            EventHandler newDelegate = (EventHandler)System.Delegate.Combine(comparand, value);
            handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.OnEvent, newDelegate, comparand);
        }
        while (handler != comparand);
    }

    /// <summary>
    /// Removes a handler of the log message event
    /// </summary>
    /// <param name="value">The event data.</param>
    public void RemoveCompletedHandler(EventHandler value)
    {
        EventHandler handler = this.OnEvent;
        EventHandler comparand;
        do
        {
            comparand = handler;
            // Same retry loop as AddCompletedHandler. Removing a handler that is not in the list
            // leaves the list unchanged.
            EventHandler newDelegate = (EventHandler)System.Delegate.Remove(comparand, value);
            handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.OnEvent, newDelegate, comparand);
        }
        while (handler != comparand);
    }

    /// <summary>
    /// Notifies a event change
    /// </summary>
    /// <param name="e">The information about the event.</param>
    private void RaiseEvent(LogEventArgs e)
    {
        // With no handler registered, the message is dropped.
        if (OnEvent != null)
        {
            OnEvent(this, e);
        }
    }

    protected void LogMessage(string msg)
    {
        RaiseEvent(new LogEventArgs(msg));
    }

    private void btnHelp_Click(object sender, EventArgs e)
    {
        AppUtils.ShowHtmlHelp(StringTable.Lookup(1231858642), this, StringTable.Lookup(1231856670), true);
    }

    private void rbMessageHelp_Click(object sender, System.EventArgs e)
    {
        // The help topic is built from m_sFileName, so it depends on the target and the data row.
        AppUtils.ShowHtmlHelp(StringTable.Lookup(1231856767) + m_sFileName, this, StringTable.Lookup(1231856670), false);
    }

    private void pbPresetMgrConfirmation_Click(object sender, EventArgs e)
    {
        if (pbPresetMgrConfirmation.Image != null)
        {
            // Only opens when an image is loaded; the viewer is disposed after its modal window
            // closes.
            using (ImageViewer viewer = new ImageViewer(pbPresetMgrConfirmation.Image))
            {
                viewer.ShowDialog(this);
            }
        }
    }

    private void SoftwareUpdateForm_Load(object sender, EventArgs e)
    {
        // Precondition: the table must exist and hold at least one row; only the first row is
        // read.
        DataRow row = m_dsPMgrData.Tables[StringTable.Lookup(1231859464)].Rows[0];

        // DBNull is checked before the cast because casting DBNull to string throws. Both DBNull
        // and an empty string count as missing: the field stays empty and the gap is logged.
        if (row[StringTable.Lookup(1231859579)] != DBNull.Value && !string.IsNullOrEmpty((string)row[StringTable.Lookup(1231859579)]))
        {
            m_sUpgradeRestoreMessageShort = AppUtils.DecodeMessage((string)row[StringTable.Lookup(1231859579)]);
        }
        else
        {
            LogMessage(StringTable.Lookup(1231859560));
        }

        if (row[StringTable.Lookup(1231859644)] != DBNull.Value && !string.IsNullOrEmpty((string)row[StringTable.Lookup(1231859644)]))
        {
            m_sUpgradeRestoreMessageOriginal = AppUtils.DecodeMessage((string)row[StringTable.Lookup(1231859644)]);
        }
        else
        {
            LogMessage(StringTable.Lookup(1231859627));
        }

        // Only the two supported targets get a label text and a default help file; any other
        // target leaves the label blank.
        if (m_ApplicationType == AppUtils.UpdateTarget.RFETOUCH_SOFTWARE || m_ApplicationType == AppUtils.UpdateTarget.RFEWIN_SOFTWARE)
        {
            lblWaitForDownload.Text = StringTable.Lookup(1231859709) + Environment.NewLine + StringTable.Lookup(1231859665);
            m_sFileName = StringTable.Lookup(1231857723);
        }
        else
        {
            lblWaitForDownload.Text = string.Empty;
            LogMessage(StringTable.Lookup(1231857691));
        }

        if (row[StringTable.Lookup(1231857750)] != DBNull.Value)
        {
            // Appended whenever the column is not DBNull, even if it is empty.
            lblWaitForDownload.Text += (string)row[StringTable.Lookup(1231857750)];
        }
        LogMessage(StringTable.Lookup(1231857732) + lblWaitForDownload.Text);
        // The original text is the default; LoadPresetPhoto may replace it with the short text.
        txtDescription.Text = m_sUpgradeRestoreMessageOriginal;

        if (row[StringTable.Lookup(1231857852)] != DBNull.Value && !string.IsNullOrEmpty((string)row[StringTable.Lookup(1231857852)]))
        {
            m_sFileName = (string)row[StringTable.Lookup(1231857852)];
        }
        else
        {
            LogMessage(StringTable.Lookup(1231857836));
        }

        // The image is set before layout so the picture box shows it once the group becomes
        // visible.
        pbPresetMgrConfirmation.Image = (Image)AppUtils.Images.UpdateConfirmation;
        LoadPresetPhoto();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. Formatting and LoadPresetPhoto later overwrite most sizes, positions and
    /// captions. btnNo carries DialogResult.Cancel and is the CancelButton, so No or Escape closes
    /// the dialog without running any handler.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoftwareUpdateForm));
        this.lblWaitForDownload = new System.Windows.Forms.Label();
        this.btnYes = new System.Windows.Forms.Button();
        this.btnNo = new System.Windows.Forms.Button();
        this.pbPresetMgrConfirmation = new System.Windows.Forms.PictureBox();
        this.rbMessageOriginal = new System.Windows.Forms.RadioButton();
        this.rbMessageShort = new System.Windows.Forms.RadioButton();
        this.rbMessageHelp = new System.Windows.Forms.RadioButton();
        this.gbDescription = new System.Windows.Forms.GroupBox();
        this.txtDescription = new System.Windows.Forms.TextBox();
        this.btnHelp = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)(this.pbPresetMgrConfirmation)).BeginInit();
        this.gbDescription.SuspendLayout();
        this.SuspendLayout();
        // 
        // lblWaitForDownload
        // 
        this.lblWaitForDownload.AutoSize = true;
        this.lblWaitForDownload.Font = new System.Drawing.Font(StringTable.Lookup(1231837570), 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblWaitForDownload.ForeColor = System.Drawing.Color.Blue;
        this.lblWaitForDownload.Location = new System.Drawing.Point(25, 16);
        this.lblWaitForDownload.Name = StringTable.Lookup(1231856750);
        this.lblWaitForDownload.Size = new System.Drawing.Size(187, 36);
        this.lblWaitForDownload.TabIndex = 0;
        this.lblWaitForDownload.Text = StringTable.Lookup(1231856729);
        this.lblWaitForDownload.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // btnYes
        // 
        this.btnYes.AutoSize = true;
        this.btnYes.Font = new System.Drawing.Font(StringTable.Lookup(1231837570), 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnYes.Location = new System.Drawing.Point(348, 444);
        this.btnYes.Name = StringTable.Lookup(1231856784);
        this.btnYes.Size = new System.Drawing.Size(135, 44);
        this.btnYes.TabIndex = 1;
        this.btnYes.Text = StringTable.Lookup(1231856783);
        this.btnYes.UseVisualStyleBackColor = true;
        this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
        // 
        // btnNo
        // 
        this.btnNo.AutoSize = true;
        this.btnNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnNo.Font = new System.Drawing.Font(StringTable.Lookup(1231837570), 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnNo.Location = new System.Drawing.Point(32, 444);
        this.btnNo.Name = StringTable.Lookup(1231834058);
        this.btnNo.Size = new System.Drawing.Size(135, 44);
        this.btnNo.TabIndex = 2;
        this.btnNo.Text = StringTable.Lookup(1231831756);
        this.btnNo.UseVisualStyleBackColor = true;
        // 
        // pbPresetMgrConfirmation
        // 
        this.pbPresetMgrConfirmation.Location = new System.Drawing.Point(17, 64);
        this.pbPresetMgrConfirmation.Name = StringTable.Lookup(1231856894);
        this.pbPresetMgrConfirmation.Size = new System.Drawing.Size(152, 86);
        this.pbPresetMgrConfirmation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this.pbPresetMgrConfirmation.TabIndex = 10;
        this.pbPresetMgrConfirmation.TabStop = false;
        this.pbPresetMgrConfirmation.Click += new System.EventHandler(this.pbPresetMgrConfirmation_Click);
        // 
        // rbMessageOriginal
        // 
        this.rbMessageOriginal.Appearance = System.Windows.Forms.Appearance.Button;
        this.rbMessageOriginal.AutoSize = true;
        this.rbMessageOriginal.Checked = true;
        this.rbMessageOriginal.Font = new System.Drawing.Font(StringTable.Lookup(1231837570), 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.rbMessageOriginal.Location = new System.Drawing.Point(278, 64);
        this.rbMessageOriginal.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
        this.rbMessageOriginal.Name = StringTable.Lookup(1231856852);
        this.rbMessageOriginal.Size = new System.Drawing.Size(135, 33);
        this.rbMessageOriginal.TabIndex = 119;
        this.rbMessageOriginal.TabStop = true;
        this.rbMessageOriginal.Text = StringTable.Lookup(1231856846);
        this.rbMessageOriginal.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.rbMessageOriginal.UseVisualStyleBackColor = false;
        this.rbMessageOriginal.Click += new System.EventHandler(this.ToggleAndRestoreMessage);
        // 
        // rbMessageShort
        // 
        this.rbMessageShort.Appearance = System.Windows.Forms.Appearance.Button;
        this.rbMessageShort.AutoSize = true;
        this.rbMessageShort.Font = new System.Drawing.Font(StringTable.Lookup(1231837570), 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.rbMessageShort.Location = new System.Drawing.Point(278, 105);
        this.rbMessageShort.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
        this.rbMessageShort.Name = StringTable.Lookup(1231856954);
        this.rbMessageShort.Size = new System.Drawing.Size(100, 33);
        this.rbMessageShort.TabIndex = 120;
        this.rbMessageShort.Text = StringTable.Lookup(1231856916);
        this.rbMessageShort.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.rbMessageShort.UseVisualStyleBackColor = false;
        this.rbMessageShort.Click += new System.EventHandler(this.ToggleAndRestoreMessage);
        // 
        // rbMessageHelp
        // 
        this.rbMessageHelp.Appearance = System.Windows.Forms.Appearance.Button;
        this.rbMessageHelp.AutoSize = true;
        this.rbMessageHelp.Font = new System.Drawing.Font(StringTable.Lookup(1231837570), 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.rbMessageHelp.Location = new System.Drawing.Point(278, 146);
        this.rbMessageHelp.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
        this.rbMessageHelp.Name = StringTable.Lookup(1231856901);
        this.rbMessageHelp.Size = new System.Drawing.Size(137, 33);
        this.rbMessageHelp.TabIndex = 121;
        this.rbMessageHelp.Text = StringTable.Lookup(1231857009);
        this.rbMessageHelp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.rbMessageHelp.UseVisualStyleBackColor = false;
        this.rbMessageHelp.Click += new System.EventHandler(this.rbMessageHelp_Click);
        // 
        // gbDescription
        // 
        this.gbDescription.Controls.Add(this.txtDescription);
        this.gbDescription.Controls.Add(this.rbMessageHelp);
        this.gbDescription.Controls.Add(this.lblWaitForDownload);
        this.gbDescription.Controls.Add(this.rbMessageShort);
        this.gbDescription.Controls.Add(this.pbPresetMgrConfirmation);
        this.gbDescription.Controls.Add(this.rbMessageOriginal);
        this.gbDescription.Location = new System.Drawing.Point(43, 30);
        this.gbDescription.Name = StringTable.Lookup(1231857002);
        this.gbDescription.Size = new System.Drawing.Size(460, 398);
        this.gbDescription.TabIndex = 122;
        this.gbDescription.TabStop = false;
        this.gbDescription.Visible = false;
        // 
        // txtDescription
        // 
        this.txtDescription.BackColor = System.Drawing.Color.White;
        this.txtDescription.Font = new System.Drawing.Font(StringTable.Lookup(1231837727), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.txtDescription.Location = new System.Drawing.Point(29, 218);
        this.txtDescription.Multiline = true;
        this.txtDescription.Name = StringTable.Lookup(1231856963);
        this.txtDescription.ReadOnly = true;
        this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.txtDescription.Size = new System.Drawing.Size(411, 158);
        this.txtDescription.TabIndex = 124;
        // 
        // btnHelp
        // 
        this.btnHelp.AutoSize = true;
        this.btnHelp.Font = new System.Drawing.Font(StringTable.Lookup(1231837570), 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnHelp.Location = new System.Drawing.Point(187, 444);
        this.btnHelp.Name = StringTable.Lookup(1231836154);
        this.btnHelp.Size = new System.Drawing.Size(135, 44);
        this.btnHelp.TabIndex = 123;
        this.btnHelp.Text = StringTable.Lookup(1231832406);
        this.btnHelp.UseVisualStyleBackColor = true;
        this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
        // 
        // SoftwareUpdateForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btnNo;
        this.ClientSize = new System.Drawing.Size(547, 494);
        this.ControlBox = false;
        this.Controls.Add(this.btnHelp);
        this.Controls.Add(this.gbDescription);
        this.Controls.Add(this.btnNo);
        this.Controls.Add(this.btnYes);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.Lookup(1231834211))));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.Lookup(1231857085);
        this.ShowIcon = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Load += new System.EventHandler(this.SoftwareUpdateForm_Load);
        ((System.ComponentModel.ISupportInitialize)(this.pbPresetMgrConfirmation)).EndInit();
        this.gbDescription.ResumeLayout(false);
        this.gbDescription.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
