/*
 * Runs a fixed dialog that shows a serial and a report text taken from a RegistrationManager,
 * accepts a key typed into a multiline box, and closes with a DialogResult picked by the button
 * used. OK validates the key and checks the payload. Retry asks for confirmation first, and Cancel
 * also marks the manager suspended. Every handler appends to a shared text log, which TakeLog
 * hands out and resets. SetHandler must run before the form is shown.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

internal sealed class ConfigForm : Form
{
    /// <summary>
    /// The log starts with a header line, and TakeLog puts the same header back, so every log it
    /// hands out begins the same way.
    /// </summary>
    string log = StringTable.Lookup(1231834628) + Environment.NewLine;

    string productName;

    /// <summary>
    /// Load checks this for null, but OkClick, RetryClick, ReportClick and FormShown call it
    /// directly, so it must be set through SetHandler before the form is shown.
    /// </summary>
    RegistrationManager registration;

    System.ComponentModel.IContainer components;

    TextBox serialTextBox;

    Label serialLabel;

    Label keyLabel;

    TextBox keyTextBox;

    TextBox reportTextBox;

    Button okButton;

    Button cancelButton;

    Button helpButton;

    Button retryButton;

    Button reportButton;

    Label reportLabel;

    Button contactButton;

    public ConfigForm(string name) : base()
    {
        log += StringTable.Lookup(1231834750) + name + Environment.NewLine;

        productName = name;

        InitializeComponent();

        // After InitializeComponent, which sets FixedDialog.
        FormBorderStyle = FormBorderStyle.FixedToolWindow;

        log += StringTable.Lookup(1231834704) + Environment.NewLine;

        // Runs after InitializeComponent, because the controls it localizes must already exist.
        Localizer.LocalizeForm(this);
    }

    public void SetHandler(RegistrationManager manager)
    {
        registration = manager;
    }

    /// <summary>
    /// Hands back everything logged since construction or since the previous call, then starts a
    /// new log with the header alone.
    /// </summary>
    public string TakeLog()
    {
        string result = log;

        log = StringTable.Lookup(1231834628) + Environment.NewLine;

        return result;
    }

    /// <summary>
    /// DialogResult is set to Cancel first, so every branch that does not reach the innermost
    /// check, and any exception, closes with Cancel. OK requires three things: ValidateSerial
    /// accepts the key box text for this product, then UpdateControlState returns true or reporting
    /// is enabled, then CheckPayload returns true.
    /// </summary>
    void OkClick(object _, EventArgs __)
    {
        log += StringTable.Lookup(1231834830) + registration.IsReportEnabled() + Environment.NewLine;

        DialogResult = DialogResult.Cancel;

        try
        {
            if (registration.ValidateSerial(keyTextBox.Text, productName))
            {
                log += StringTable.Lookup(1231834920) + Environment.NewLine;

                var reportEnabled = registration.IsReportEnabled();

                // UpdateControlState always runs. When it returns false, IsReportEnabled is asked
                // again, so a change the update made to reporting still counts.
                if (true == registration.UpdateControlState(reportEnabled, this) || registration.IsReportEnabled())
                {
                    log += StringTable.Lookup(1231834893) + Environment.NewLine;

                    if (registration.CheckPayload())
                    {
                        log += StringTable.Lookup(1231834979) + Environment.NewLine;

                        DialogResult = DialogResult.OK;
                    }
                }
            }
            else
            {
                log += StringTable.Lookup(1231834950) + Environment.NewLine;

                AppUtils.ShowMessage(
                    Localizer.Translate(StringTable.Lookup(1231835067)),
                    this,
                    default,
                    Localizer.Translate(StringTable.Lookup(1231835048)),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.None,
                    default,
                    MessageBoxDefaultButton.Button2);
            }
        }
        catch (Exception ex)
        {
            log += StringTable.Lookup(1231835017) + ex.ToString() + Environment.NewLine;
        }

        // Reached on every path, including after a caught exception, which goes into the log and
        // is not rethrown.
        Close();

        log += StringTable.Lookup(1231835107) + Environment.NewLine;
    }

    /// <summary>
    /// Clears the key box only while it still holds the initial text that InitializeComponent
    /// assigned, and swaps the blue text colour for the form's colour. Text the user typed is kept.
    /// </summary>
    void KeyEnter(object sender, EventArgs _)
    {
        log += StringTable.Lookup(1231833136) + Environment.NewLine;

        var control = (TextBox)sender;

        if (control.Text.Contains(StringTable.Lookup(1231834032)))
        {
            control.Text = string.Empty;

            control.ForeColor = ForeColor;
        }
    }

    /// <summary>
    /// Any failure from ShowLicense is shown to the user as a message instead of propagating.
    /// </summary>
    void HelpClick(object _, EventArgs __)
    {
        log += StringTable.Lookup(1231833106) + Environment.NewLine;

        try
        {
            AppUtils.ShowLicense(this);
        }
        catch
        {
            AppUtils.ShowMessage(
                Localizer.Translate(StringTable.Lookup(1231833206)),
                this,
                default,
                Localizer.Translate(StringTable.Lookup(1231835048)),
                MessageBoxButtons.OK,
                MessageBoxIcon.None,
                default,
                MessageBoxDefaultButton.Button2);
        }
    }

    /// <summary>
    /// The serial is embedded in a Yes/No prompt. Only when ShowMessage returns true does the form
    /// close with Retry; otherwise it stays open.
    /// </summary>
    void RetryClick(object _, EventArgs __)
    {
        log += StringTable.Lookup(1231833194) + Environment.NewLine;

        if (AppUtils.ShowMessage(
            Localizer.Translate(StringTable.Lookup(1231833162)) + registration.GetSerial() + Localizer.Translate(StringTable.Lookup(1231833273)),
            this,
            default,
            Localizer.Translate(StringTable.Lookup(1231835048)),
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question,
            default,
            MessageBoxDefaultButton.Button2))
        {
            log += StringTable.Lookup(1231833237) + Environment.NewLine;

            DialogResult = DialogResult.Retry;

            Close();
        }

        log += StringTable.Lookup(1231833335) + Environment.NewLine;
    }

    /// <summary>
    /// If reporting is already enabled, this shows the report dialog and a message. If not, it asks
    /// first, enables reporting and exports the registration.
    /// </summary>
    void ReportClick(object _, EventArgs __)
    {
        log += StringTable.Lookup(1231833360) + Environment.NewLine;

        if (registration.IsReportEnabled())
        {
            registration.ShowReportDialog(this, true);

            AppUtils.ShowMessage(
                Localizer.Translate(StringTable.Lookup(1231833446)),
                this,
                default,
                Localizer.Translate(StringTable.Lookup(1231833427)),
                MessageBoxButtons.OK,
                MessageBoxIcon.None,
                default,
                MessageBoxDefaultButton.Button2);

            log += StringTable.Lookup(1231833421) + Environment.NewLine;
        }
        else
        {
            try
            {
                if(!AppUtils.ShowMessage(
                    Localizer.Translate(StringTable.Lookup(1231833568)),
                    this,
                    default,
                    Localizer.Translate(StringTable.Lookup(1231833427)),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.None,
                    default,
                    MessageBoxDefaultButton.Button2))
                {
                    log += StringTable.Lookup(1231833562) + Environment.NewLine;

                    return;
                }

                // Enabling happens before the export and is not undone if the export returns false
                // or throws.
                registration.SetReportEnabled(true);

                // On success the report is shown. On false with error false a message is shown. On
                // false with error true nothing is shown.
                if (registration.ExportRegistration(string.Empty, out var error))
                {
                    log += StringTable.Lookup(1231833661) + Environment.NewLine;

                    registration.ShowReport(this);
                }
                else if (!error)
                {
                    log += StringTable.Lookup(1231833603) + Environment.NewLine;

                    AppUtils.ShowMessage(
                        Localizer.Translate(StringTable.Lookup(1231833677)),
                        this,
                        default,
                        Localizer.Translate(StringTable.Lookup(1231833427)),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.None,
                        default,
                        MessageBoxDefaultButton.Button2);
                }
            }
            catch (Exception ex)
            {
                log += ex.ToString() + Environment.NewLine;

                // The result is set to Cancel, but the form stays open.
                DialogResult = DialogResult.Cancel;
            }
        }

        log += StringTable.Lookup(1231833760) + Environment.NewLine;
    }

    /// <summary>
    /// Opens the report dialog with false when the form first appears, while ReportClick passes
    /// true.
    /// </summary>
    void FormShown(object _, EventArgs __)
    {
        if (registration.IsReportEnabled())
        {
            registration.ShowReportDialog(this, false);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && default != components)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds and wires the controls. The Load handler appends the product name to the caption and,
    /// when the manager has records, fills the serial and report boxes. It then stretches the
    /// serial box from 5 pixels past the label to the key box's right edge. For example, label
    /// right 121 and key box right 502 give left 126 and width 376. Any language other than 0
    /// shrinks the report button font to 7. Cancel also calls SetSuspended(true) before closing.
    /// </summary>
    void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigForm));

        serialTextBox = new TextBox();
        serialLabel = new Label();
        keyLabel = new Label();
        keyTextBox = new TextBox();
        reportTextBox = new TextBox();
        okButton = new Button();
        cancelButton = new Button();
        helpButton = new Button();
        retryButton = new Button();
        reportButton = new Button();
        reportLabel = new Label();
        contactButton = new Button();

        SuspendLayout();

        serialTextBox.Location = new Point(127, 16);
        serialTextBox.Name = StringTable.Lookup(1231833736);
        serialTextBox.ReadOnly = true;
        serialTextBox.Size = new Size(373, 20);
        serialTextBox.TabIndex = 2;
        serialTextBox.Text = StringTable.Lookup(1231833134);
        serialTextBox.TextAlign = HorizontalAlignment.Center;
        serialLabel.AutoSize = true;
        serialLabel.Location = new Point(15, 19);
        serialLabel.Name = StringTable.Lookup(1231833848);
        serialLabel.Size = new Size(106, 13);
        serialLabel.TabIndex = 3;
        serialLabel.Tag = StringTable.Lookup(1231833808);
        serialLabel.Text = StringTable.Lookup(1231833804);
        keyLabel.AutoSize = true;
        keyLabel.Location = new Point(16, 48);
        keyLabel.Name = StringTable.Lookup(1231833890);
        keyLabel.Size = new Size(72, 13);
        keyLabel.TabIndex = 4;
        keyLabel.Tag = StringTable.Lookup(1231833885);
        keyLabel.Text = StringTable.Lookup(1231833864);
        keyTextBox.AllowDrop = true;
        keyTextBox.Font = new Font(StringTable.Lookup(1231833959), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        keyTextBox.ForeColor = Color.Blue;
        keyTextBox.Location = new Point(18, 65);
        keyTextBox.Multiline = true;
        keyTextBox.Name = StringTable.Lookup(1231833941);
        keyTextBox.Size = new Size(484, 40);
        keyTextBox.TabIndex = 1;
        keyTextBox.Tag = StringTable.Lookup(1231833923);
        keyTextBox.Text = StringTable.Lookup(1231834032);
        keyTextBox.Enter += KeyEnter;
        reportTextBox.Location = new Point(18, 133);
        reportTextBox.Multiline = true;
        reportTextBox.Name = StringTable.Lookup(1231833986);
        reportTextBox.ReadOnly = true;
        reportTextBox.ScrollBars = ScrollBars.Vertical;
        reportTextBox.Size = new Size(482, 79);
        reportTextBox.TabIndex = 5;
        okButton.Location = new Point(427, 231);
        okButton.Name = StringTable.Lookup(1231834107);
        okButton.Size = new Size(69, 42);
        okButton.TabIndex = 2;
        okButton.Tag = StringTable.Lookup(1231834089);
        okButton.Text = StringTable.Lookup(1231834075);
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += OkClick;
        cancelButton.Location = new Point(354, 231);
        cancelButton.Name = StringTable.Lookup(1231834058);
        cancelButton.Size = new Size(69, 42);
        cancelButton.TabIndex = 0;
        cancelButton.Tag = StringTable.Lookup(1231832120);
        cancelButton.Text = StringTable.Lookup(1231832109);
        cancelButton.UseVisualStyleBackColor = true;
        cancelButton.Click += (_, __) =>
        {
            log += StringTable.Lookup(1231835096) + Environment.NewLine;

            RegistrationManager.SetSuspended(true);

            DialogResult = DialogResult.Cancel;

            Close();
        };
        helpButton.Location = new Point(196, 231);
        helpButton.Name = StringTable.Lookup(1231832095);
        helpButton.Size = new Size(81, 42);
        helpButton.TabIndex = 3;
        helpButton.Tag = StringTable.Lookup(1231832180);
        helpButton.Text = StringTable.Lookup(1231832163);
        helpButton.UseVisualStyleBackColor = true;
        helpButton.Click += HelpClick;
        retryButton.Location = new Point(18, 231);
        retryButton.Name = StringTable.Lookup(1231832134);
        retryButton.Size = new Size(75, 42);
        retryButton.TabIndex = 2;
        retryButton.Tag = StringTable.Lookup(1231832241);
        retryButton.Text = StringTable.Lookup(1231832239);
        retryButton.UseVisualStyleBackColor = true;
        retryButton.Click += RetryClick;
        reportButton.Location = new Point(97, 231);
        reportButton.Name = StringTable.Lookup(1231832217);
        reportButton.Size = new Size(95, 42);
        reportButton.TabIndex = 3;
        reportButton.Tag = StringTable.Lookup(1231832294);
        reportButton.Text = StringTable.Lookup(1231832285);
        reportButton.UseVisualStyleBackColor = true;
        reportButton.Click += ReportClick;
        reportLabel.AutoSize = true;
        reportLabel.Location = new Point(16, 117);
        reportLabel.Name = StringTable.Lookup(1231832356);
        reportLabel.Size = new Size(77, 13);
        reportLabel.TabIndex = 6;
        reportLabel.Tag = StringTable.Lookup(1231832349);
        reportLabel.Text = StringTable.Lookup(1231832438);
        contactButton.Location = new Point(281, 231);
        contactButton.Name = StringTable.Lookup(1231836154);
        contactButton.Size = new Size(69, 42);
        contactButton.TabIndex = 7;
        contactButton.Tag = StringTable.Lookup(1231832419);
        contactButton.Text = StringTable.Lookup(1231832406);
        contactButton.UseVisualStyleBackColor = true;
        contactButton.Click += (_, __) =>
        {
            try
            {
                AppUtils.ShowHelp(this);
            }
            catch
            {
                AppUtils.ShowMessage(
                    Localizer.Translate(StringTable.Lookup(1231833321)),
                    this,
                    default,
                    StringTable.Lookup(1231833290) + Localizer.Translate(StringTable.Lookup(1231833401)),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.None,
                    default,
                    MessageBoxDefaultButton.Button2);
            }
        };
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(514, 298);
        ControlBox = false;
        Controls.Add(contactButton);
        Controls.Add(reportLabel);
        Controls.Add(reportButton);
        Controls.Add(helpButton);
        Controls.Add(cancelButton);
        Controls.Add(retryButton);
        Controls.Add(okButton);
        Controls.Add(reportTextBox);
        Controls.Add(keyLabel);
        Controls.Add(serialLabel);
        Controls.Add(keyTextBox);
        Controls.Add(serialTextBox);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Icon = (Icon)resources.GetObject(StringTable.Lookup(1231834211));
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringTable.Lookup(1231832410);
        StartPosition = FormStartPosition.CenterParent;
        Tag = StringTable.Lookup(1231832395);
        Text = StringTable.Lookup(1231832483);
        Load += (_, __) =>
        {
            log += StringTable.Lookup(1231834807) + Environment.NewLine;

            Text += productName;

            if (default != registration)
            {
                log += StringTable.Lookup(1231834795) + Environment.NewLine;

                if (registration.HasRecords())
                {
                    log += StringTable.Lookup(1231834752) + Environment.NewLine;

                    serialTextBox.Text = registration.GetSerial();

                    reportTextBox.Text = registration.BuildReport();
                }
            }

            serialTextBox.Left = serialLabel.Right + 5;

            serialTextBox.Width = keyTextBox.Right - serialLabel.Right - 5;

            if (Localizer.GetLanguage() != 0)
            {
                reportButton.Font = new Font(reportButton.Font.FontFamily, 7f);
            }

            log += StringTable.Lookup(1231834856) + Environment.NewLine;
        };
        Shown += FormShown;
        ResumeLayout(false);
        PerformLayout();
    }
}
