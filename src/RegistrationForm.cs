/*
 * Runs a modal registration dialog that collects a serial, a name, a company, a country and a few
 * product fields, then passes them to a RegistrationManager. The constructor fills each text box
 * from a RegistrationRecord, and an empty field gets a placeholder string instead. Each Enter
 * handler clears a field only while it still shows its placeholder, and StoreRegistration turns
 * any remaining placeholder back into an empty string before saving. OK and Send are enabled only
 * by UpdateControls, and both go through ConfirmSerial, so SetRegistration has to supply the
 * manager before either can succeed. Every step appends a line to m_Log, which TakeLog returns and
 * resets.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

#endregion //Using Directives

/// <summary>
///     Registration dialog.
/// </summary>
internal sealed class RegistrationForm : Form
{
    #region Fields

    /// <summary>
    /// Lookup keys that fill the country combo box in this order. The item at index 0 counts as "no
    /// country chosen": UpdateControls keeps OK disabled on it and StoreRegistration sends an empty
    /// country for it. Several keys also appear in RegionSelection's GeoId table, so the text
    /// looked up there matches a combo item exactly.
    /// </summary>
    private static readonly int[] CountryKeys =
    {
        1231863248, 1231863233, 1231863359, 1231863329, 1231863315, 1231863308,
        1231863422, 1231863395, 1231863378, 1231863371, 1231863483, 1231863469,
        1231832933, 1231832917, 1231863441, 1231863438, 1231863536, 1231863522,
        1231863507, 1231863490, 1231832903, 1231863604, 1231863609, 1231863597,
        1231863583, 1231863552, 1231863666, 1231863652, 1231863640, 1231832905,
        1231863627, 1231863722, 1231863711, 1231863694, 1231863805, 1231863791,
        1231863774, 1231833018, 1231863745, 1231861818, 1231861803, 1231861764,
        1231861863, 1231861866, 1231833007, 1231832979, 1231861828, 1231861951,
        1231832967, 1231861930, 1231861916, 1231861888, 1231862015, 1231861996,
        1231861976, 1231861962, 1231862065, 1231862051, 1231833078, 1231833059,
        1231862036, 1231862023, 1231862134, 1231862127, 1231862108, 1231862094,
        1231862194, 1231862176, 1231862168, 1231862154, 1231862268, 1231862255,
        1231862214, 1231862322, 1231833045, 1231833031, 1231862329, 1231862293,
        1231862284, 1231862370, 1231862358, 1231862363, 1231833032, 1231862349,
        1231862449, 1231862433, 1231862429, 1231862414, 1231862526, 1231862496,
        1231862481, 1231862468, 1231862580, 1231862585, 1231862570, 1231862558,
        1231862531, 1231831098, 1231831082, 1231862642, 1231831068, 1231831040,
        1231862628, 1231862635, 1231831152, 1231862622, 1231831138, 1231831127,
        1231862604, 1231831131, 1231862718, 1231862691, 1231862672, 1231862660,
        1231862775, 1231831119, 1231862757, 1231862742, 1231862727, 1231862730,
        1231860799, 1231860769, 1231860755, 1231860741, 1231860745, 1231860837,
        1231860821, 1231860802, 1231860918, 1231860902, 1231860887, 1231860870,
        1231860875, 1231860986, 1231860961, 1231860949, 1231860940, 1231861053,
        1231861034, 1231861018, 1231831229, 1231861004, 1231861113, 1231861099,
        1231861084, 1231861071, 1231861180, 1231861166, 1231861151, 1231861121,
        1231861234, 1231861222, 1231861226, 1231831214, 1231861184, 1231861300,
        1231831178, 1231861280, 1231861264, 1231861252, 1231861366, 1231861373,
        1231831288, 1231861334, 1231861341, 1231861324, 1231861435, 1231861419,
        1231861404, 1231861495, 1231861478, 1231861485, 1231861467, 1231831277,
        1231831262, 1231861557, 1231861539, 1231861527, 1231861512, 1231861601,
        1231861587, 1231831233, 1231861573, 1231861686, 1231861666, 1231861649,
        1231861633, 1231861754, 1231861741, 1231861722, 1231859774, 1231859729,
        1231859714, 1231859830, 1231859811, 1231859792, 1231859895, 1231859874,
        1231859860, 1231859865, 1231859958, 1231831346, 1231859941, 1231859924,
        1231859911, 1231860017, 1231831330, 1231831313, 1231860003, 1231859987,
        1231859975, 1231860086, 1231831301, 1231831414, 1231860070, 1231860074,
        1231831396, 1231860063, 1231860044, 1231860159, 1231860142, 1231860117,
        1231860103, 1231860107, 1231860192, 1231860178, 1231860167, 1231860274,
        1231860267, 1231860252, 1231831401, 1231860225, 1231831387, 1231831476,
        1231860324, 1231860310, 1231860295, 1231860297, 1231860398, 1231860382,
        1231860352, 1231860452, 1231860443, 1231860425, 1231860527, 1231860499,
        1231860487, 1231860488
    };

    /// <summary>
    /// Maps a region GeoId to a country lookup result. It is filled only by RegionSelection, which
    /// the constructor calls at most once per instance.
    /// </summary>
    private readonly Dictionary<int, string> m_GeoRegions = new Dictionary<int, string>();

    /// <summary>
    /// Diagnostic trace that starts with a header line, and each step appends one line to it.
    /// TakeLog returns it and restores the same header.
    /// </summary>
    private string m_Log = $"{StringTable.Lookup(1231832639)}{Environment.NewLine}";

    /// <summary>
    /// Set by the license button and never cleared, so after one click the accept check box stays
    /// enabled for the life of the form.
    /// </summary>
    private bool m_LicenseRead;

    /// <summary>
    /// Assigned by SetRegistration after construction. Load checks it for null, but ConfirmSerial,
    /// StoreRegistration and SendButton_Click use it directly. A null there ends up in their catch
    /// blocks.
    /// </summary>
    private RegistrationManager m_RegistrationManager;

    /// <summary>
    /// Owns the tooltip component and is disposed in Dispose.
    /// </summary>
    private IContainer components;
    private Button m_OkButton;
    private Button m_CancelButton;
    private TextBox m_SerialTextBox;
    private CheckBox m_AcceptCheckBox;
    private Label m_SerialLabel;
    private Label m_NameLabel;
    private TextBox m_FirstNameTextBox;
    private TextBox m_LastNameTextBox;
    private TextBox m_VersionTextBox;
    private TextBox m_EditionTextBox;
    private TextBox m_CountryTextBox;
    private TextBox m_RegionTextBox;
    private ComboBox m_CountryComboBox;
    private Button m_LicenseButton;
    private Label m_LicenseLabel;
    private TextBox m_CompanyTextBox;
    private Button m_HelpButton;
    private ToolTip m_ToolTip;
    private Button m_SendButton;
    private PictureBox m_FlagPictureBox;
    private ComboBox m_LanguageComboBox;
    private Label m_LanguageLabel;

    #endregion //Fields

    #region Constructors

    /// <summary>
    /// Creates a new instance of RegistrationForm
    /// </summary>
    /// <param name="p_Data">Data of the dialog</param>
    public RegistrationForm(RegistrationManager.RegistrationRecord p_Data)
    {
        // The controls must exist before anything below writes to them, and this call also fills
        // the country list that the selections below match against.
        this.InitializeComponent();

        // Replaces the FixedDialog border set inside InitializeComponent, because this line runs
        // after it.
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;

        // Follows the placeholder pattern: the record value or a looked-up placeholder.
        // SerialTextBox_Enter clears the same placeholder key, so the two keys must stay in step.
        this.m_SerialTextBox.Text = !string.IsNullOrEmpty(p_Data.SerialNumber) ? p_Data.SerialNumber : StringTable.Lookup(1231833134);

        // Logs whatever the box now holds, which is the placeholder text when the record had no
        // serial.
        this.m_Log = this.m_Log + StringTable.Lookup(1231832595) + this.m_SerialTextBox.Text + Environment.NewLine;
        // Placeholders for both name parts; the split below may overwrite either one.
        this.m_FirstNameTextBox.Text = StringTable.Lookup(1231832581);
        this.m_LastNameTextBox.Text = StringTable.Lookup(1231832690);

        if (!string.IsNullOrEmpty(p_Data.UserName))
        {
            // The name is stored as two comma separated parts
            string[] _Parts = p_Data.UserName.Split(',');
            // The stored name is last name first. "Doe, John" gives last "Doe" and first "John". A
            // name with no comma or with two commas splits into a different count, so both
            // placeholders stay.
            if (_Parts.Length == 2)
            {
                // An empty or blank part keeps its placeholder. For example, ", John" sets only
                // the first name.
                if (!string.IsNullOrEmpty(_Parts[0].Trim()))
                {
                    this.m_LastNameTextBox.Text = _Parts[0].Trim();
                }

                if (!string.IsNullOrEmpty(_Parts[1].Trim()))
                {
                    this.m_FirstNameTextBox.Text = _Parts[1].Trim();
                }
            }
        }

        if (!string.IsNullOrEmpty(p_Data.ProductName))
        {
            // The record's ProductName is taken as the country choice. If it matches no item, Load
            // finds no selection and picks index 0. The log line is written whether or not it
            // matched.
            this.m_CountryComboBox.SelectedItem = p_Data.ProductName;
            this.m_Log = this.m_Log + StringTable.Lookup(1231832674) + p_Data.ProductName + StringTable.Lookup(1231829435) + Environment.NewLine;
        }
        else
        {
            // Only when the record names nothing does the country come from the operating system's
            // region settings.
            this.RegionSelection();
        }

        // The remaining fields use the same placeholder pattern. Each lookup key must match the
        // one in that field's Enter handler and in StoreRegistration, or a placeholder would be
        // saved as real data.
        this.m_VersionTextBox.Text = !string.IsNullOrEmpty(p_Data.ProductVersion) ? p_Data.ProductVersion : StringTable.Lookup(1231832757);

        this.m_EditionTextBox.Text = !string.IsNullOrEmpty(p_Data.Edition) ? p_Data.Edition : StringTable.Lookup(1231832739);

        this.m_CountryTextBox.Text = !string.IsNullOrEmpty(p_Data.Country) ? p_Data.Country : StringTable.Lookup(1231829462);

        this.m_RegionTextBox.Text = !string.IsNullOrEmpty(p_Data.Region) ? p_Data.Region : StringTable.Lookup(1231832723);

        this.m_CompanyTextBox.Text = !string.IsNullOrEmpty(p_Data.CompanyName) ? p_Data.CompanyName : StringTable.Lookup(1231832830);
    }

    #endregion //Constructors

    #region Methods

    /// <summary>
    /// Get a copy of the log and reset it
    /// </summary>
    /// <returns>The log</returns>
    public string TakeLog()
    {
        // Reads the log and then resets it, so a second call right away returns only the header
        // line.
        var log = this.m_Log;
        this.m_Log = StringTable.Lookup(1231832639) + Environment.NewLine;
        return log;
    }

    /// <summary>
    /// Set the registration manager
    /// </summary>
    /// <param name="a">Registration manager to set</param>
    public void SetRegistration(RegistrationManager a)
    {
        // A null manager makes Load skip the stored serial, and it makes the OK and Send paths
        // fail inside their try blocks.
        this.m_RegistrationManager = a;
    }

    /// <summary>
    /// Clean up any resources being used
    /// </summary>
    /// <param name="disposing">True if managed resources should be disposed</param>
    protected override void Dispose(bool disposing)
    {
        // The container holds only the tooltip; the controls themselves are disposed by the base
        // Form.
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// On form load
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void RegistrationForm_Load(object sender, EventArgs e)
    {
        // Load the stored serial
        if (this.m_RegistrationManager != null && !string.IsNullOrEmpty(this.m_RegistrationManager.GetSerial()))
        {
            // A serial already stored by the manager replaces the record or placeholder value.
            // Changing Text raises TextChanged, which runs UpdateControls.
            this.m_SerialTextBox.Text = this.m_RegistrationManager.GetSerial();
        }

        // Init dialog
        if (KeyValidator.IsValid(this.m_SerialTextBox.Text.Trim(), false))
        {
            // The lasting effect here is the colour reset. The serial box starts blue, and its
            // Enter handler resets the colour only when the text equals the placeholder, so a
            // valid stored serial would otherwise stay blue. UpdateControls just below recomputes
            // Enabled anyway.
            this.m_OkButton.Enabled = true;
            this.m_SerialTextBox.ForeColor = this.ForeColor;
        }

        // Casting a null SelectedItem gives null, so "nothing selected" passes this test.
        if (string.IsNullOrEmpty((string)this.m_CountryComboBox.SelectedItem))
        {
            // Falls back to the "no country" entry. This raises SelectedIndexChanged and so runs
            // UpdateControls.
            this.m_CountryComboBox.SelectedIndex = 0;
        }

        // Recomputes button states now that the serial and country are settled.
        this.UpdateControls();

        // Load language and apply it
        this.m_LanguageComboBox.SelectedIndex = (int)Localizer.GetLanguage();
        // The language items must be in the same order as the Localizer.Language values, because
        // the index is a cast of the enum. Moving from the initial -1 raises
        // LanguageComboBox_SelectedIndexChanged, which sets the flag and resizes.
        Localizer.LocalizeForm(this);

        // The layout hangs off the accept check box's Bottom, so it runs after localization may
        // have changed that auto-sized box.
        this.ResizeDialog();
    }

    /// <summary>
    /// Store the registration data before closing the dialog
    /// </summary>
    private void StoreRegistration()
    {
        // Join both name parts
        string _Name = this.m_LastNameTextBox.Text != StringTable.Lookup(1231832690) ? this.m_LastNameTextBox.Text : string.Empty;
        // Writes last name, separator, first name, the same order the constructor splits on a
        // comma. A part still showing its placeholder contributes an empty string, so with neither
        // name entered only the separator is saved.
        _Name = _Name + StringTable.Lookup(1231829322) + (this.m_FirstNameTextBox.Text != StringTable.Lookup(1231832581) ? this.m_FirstNameTextBox.Text : string.Empty);

        // Every field still showing its placeholder is sent as empty, and so is the country at
        // index 0. The save result becomes DialogResult, which closes the form when it is shown
        // modally.
        if (this.m_RegistrationManager.SaveRegistration(
            _Name,
             this.m_CompanyTextBox.Text != StringTable.Lookup(1231832830) ? this.m_CompanyTextBox.Text : string.Empty,
             this.m_CountryComboBox.SelectedIndex != 0 ? (string)this.m_CountryComboBox.SelectedItem : string.Empty,
             this.m_VersionTextBox.Text != StringTable.Lookup(1231832757) ? this.m_VersionTextBox.Text : string.Empty,
             this.m_CountryTextBox.Text != StringTable.Lookup(1231829462) ? this.m_CountryTextBox.Text : string.Empty,
             this.m_RegionTextBox.Text != StringTable.Lookup(1231832723) ? this.m_RegionTextBox.Text : string.Empty,
             this.m_EditionTextBox.Text != StringTable.Lookup(1231832739) ? this.m_EditionTextBox.Text : string.Empty))
        {
            this.DialogResult = DialogResult.OK;
        }
        else
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }

    /// <summary>
    /// Ask the user to confirm the serial and store the registration
    /// </summary>
    /// <returns>(bool) True if the serial is successfully confirmed</returns>
    private bool ConfirmSerial()
    {
        // Stays false when the identity dialog is cancelled, so the caller leaves the form open.
        var verified = false;
        try
        {
            // Get serial
            string _Serial = this.m_SerialTextBox.Text.Trim();

            var _IdentityDialog = new IdentityDialog();

            // Show the dialog
            if (_IdentityDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Case-insensitive comparison of the trimmed serial with the retyped identity, so
                // "ABC-1" and "abc-1" match. The retyped text is not trimmed.
                if (_Serial.ToLower() != _IdentityDialog.GetIdentity().ToLower())
                {
                    // A mismatch shows the typed serial and leaves the form open for another try.
                    _ = AppUtils.ShowMessage(
                            Localizer.Translate(StringTable.Lookup(1231832800)) + _Serial + Environment.NewLine + Localizer.Translate(StringTable.Lookup(1231832794)),
                            this,
                            AppUtils.MessageKind.Information,
                            Localizer.Translate(StringTable.Lookup(1231832777)),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.None,
                            false,
                            MessageBoxDefaultButton.Button2);
                }
                else
                {
                    verified = true;
                }
            }

            // The serial is set, and the registration saved, only after a match. The returned
            // value reflects the match alone, not whether SaveRegistration succeeded.
            if (verified)
            {
                // Set the serial
                this.m_RegistrationManager.SetSerial(_Serial);

                // Save the registration
                this.StoreRegistration();
            }
        }
        catch
        {
            // Any exception makes the method return false with no message or log line. This
            // includes one from a null manager, from SetSerial or from StoreRegistration.
            verified = false;
        }

        return verified;
    }

    /// <summary>
    /// Update the state of the controls
    /// </summary>
    private void UpdateControls()
    {
        // The accept box is usable only once the license has been opened.
        this.m_AcceptCheckBox.Enabled = this.m_LicenseRead;
        // OK needs all four conditions: a serial that passes KeyValidator, the license opened, the
        // acceptance box ticked, and a country other than index 0. Dropping any one of them
        // disables OK again.
        this.m_OkButton.Enabled = KeyValidator.IsValid(this.m_SerialTextBox.Text.Trim(), false)
                                     && this.m_LicenseRead
                                     && this.m_AcceptCheckBox.Checked
                                     && this.m_CountryComboBox.SelectedIndex != 0;
        // Send is enabled under exactly the same rule as OK.
        this.m_SendButton.Enabled = this.m_OkButton.Enabled;
    }

    /// <summary>
    /// Resize the dialog
    /// </summary>
    private void ResizeDialog()
    {
        // Stacks the buttons in rows 5 px apart. With the designer values, the check box bottom is
        // 304+17=321, so OK and Send top is 326. Help and Cancel top is 363, and the client height
        // becomes 395+20=415.
        this.m_OkButton.Top = this.m_AcceptCheckBox.Bottom + 5;
        this.m_SendButton.Top = this.m_OkButton.Top;
        this.m_HelpButton.Top = this.m_OkButton.Bottom + 5;
        this.m_CancelButton.Top = this.m_HelpButton.Top;
        // Only the height changes; the width stays as designed.
        this.ClientSize = new Size(this.ClientSize.Width, this.m_CancelButton.Bottom + 20);
    }

    /// <summary>
    /// Select the best country according to the PC settings
    /// </summary>
    private void RegionSelection()
    {
        try
        {
            // EnglishName of the region from the operating system settings.
            string _RegionName = RegionInfo.CurrentRegion.EnglishName;

            // First match in list order wins, so a region name contained in more than one item
            // picks the earliest one.
            foreach (string _Country in this.m_CountryComboBox.Items)
            {
                // Substring test with both sides lowercased, so case does not matter.
                if (_Country.ToLower().Contains(_RegionName.ToLower()))
                {
                    this.m_CountryComboBox.SelectedItem = _Country;
                    this.m_Log = this.m_Log + StringTable.Lookup(1231832872) + this.m_CountryComboBox.SelectedItem.ToString() + StringTable.Lookup(1231825145) + _RegionName + Environment.NewLine;
                    break;
                }
            }

            // Still null means no item contained the region name, so the code falls back to
            // matching by GeoId.
            if (this.m_CountryComboBox.SelectedItem == null)
            {
                // Fall back to the geographical identifier of the current region
                var _GeoId = RegionInfo.CurrentRegion.GeoId;
                // Each entry maps a GeoId to a key also present in CountryKeys, so the looked-up
                // text equals a combo item and SelectedItem can find it. The entry order does not
                // matter for the dictionary.
                this.m_GeoRegions.Add(12, StringTable.Lookup(1231832933));
                this.m_GeoRegions.Add(14, StringTable.Lookup(1231832917));
                this.m_GeoRegions.Add(21, StringTable.Lookup(1231832903));
                this.m_GeoRegions.Add(32, StringTable.Lookup(1231832905));
                this.m_GeoRegions.Add(39, StringTable.Lookup(1231833018));
                this.m_GeoRegions.Add(46, StringTable.Lookup(1231833007));
                this.m_GeoRegions.Add(45, StringTable.Lookup(1231832979));
                this.m_GeoRegions.Add(51, StringTable.Lookup(1231832967));
                this.m_GeoRegions.Add(75, StringTable.Lookup(1231833078));
                this.m_GeoRegions.Add(61, StringTable.Lookup(1231833059));
                this.m_GeoRegions.Add(77, StringTable.Lookup(1231833045));
                this.m_GeoRegions.Add(84, StringTable.Lookup(1231833031));
                this.m_GeoRegions.Add(94, StringTable.Lookup(1231833032));
                this.m_GeoRegions.Add(104, StringTable.Lookup(1231831098));
                this.m_GeoRegions.Add(109, StringTable.Lookup(1231831082));
                this.m_GeoRegions.Add(113, StringTable.Lookup(1231831068));
                this.m_GeoRegions.Add(111, StringTable.Lookup(1231831040));
                this.m_GeoRegions.Add(68, StringTable.Lookup(1231831152));
                this.m_GeoRegions.Add(117, StringTable.Lookup(1231831138));
                this.m_GeoRegions.Add(118, StringTable.Lookup(1231831127));
                this.m_GeoRegions.Add(122, StringTable.Lookup(1231831131));
                this.m_GeoRegions.Add(134, StringTable.Lookup(1231831119));
                this.m_GeoRegions.Add(166, StringTable.Lookup(1231831229));
                this.m_GeoRegions.Add(176, StringTable.Lookup(1231831214));
                this.m_GeoRegions.Add(183, StringTable.Lookup(1231831178));
                this.m_GeoRegions.Add(177, StringTable.Lookup(1231831288));
                this.m_GeoRegions.Add(191, StringTable.Lookup(1231831277));
                this.m_GeoRegions.Add(193, StringTable.Lookup(1231831262));
                this.m_GeoRegions.Add(203, StringTable.Lookup(1231831233));
                this.m_GeoRegions.Add(215, StringTable.Lookup(1231831346));
                this.m_GeoRegions.Add(209, StringTable.Lookup(1231831330));
                this.m_GeoRegions.Add(217, StringTable.Lookup(1231831313));
                this.m_GeoRegions.Add(221, StringTable.Lookup(1231831301));
                this.m_GeoRegions.Add(223, StringTable.Lookup(1231831414));
                this.m_GeoRegions.Add(237, StringTable.Lookup(1231831396));
                this.m_GeoRegions.Add(241, StringTable.Lookup(1231831401));
                this.m_GeoRegions.Add(242, StringTable.Lookup(1231831387));
                this.m_GeoRegions.Add(244, StringTable.Lookup(1231831476));

                // A GeoId not in the table leaves no selection, and Load then picks index 0.
                if (this.m_GeoRegions.ContainsKey(_GeoId))
                {
                    this.m_CountryComboBox.SelectedItem = this.m_GeoRegions[_GeoId].ToString();
                    this.m_Log = this.m_Log + StringTable.Lookup(1231831447) + this.m_CountryComboBox.SelectedItem.ToString() + StringTable.Lookup(1231825145) + _GeoId.ToString() + Environment.NewLine;
                }
            }
        }
        catch (Exception exception)
        {
            // Any failure, whether from RegionInfo or the table, is appended without a trailing
            // newline, and the selection is left as it was.
            this.m_Log += exception.ToString();
        }
    }

    /// <summary>
    /// Clear the serial placeholder
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void SerialTextBox_Enter(object sender, EventArgs e)
    {
        // Each Enter handler passes the same key that the constructor used as that field's
        // placeholder, so editing a placeholder means changing all three places.
        this.ResetTextBox(sender, StringTable.Lookup(1231833134));
    }

    /// <summary>
    /// Clear the first name placeholder
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void FirstNameTextBox_Enter(object sender, EventArgs e)
    {
        this.ResetTextBox(sender, StringTable.Lookup(1231832581));
    }

    /// <summary>
    /// Clear the last name placeholder
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void LastNameTextBox_Enter(object sender, EventArgs e)
    {
        this.ResetTextBox(sender, StringTable.Lookup(1231832690));
    }

    /// <summary>
    /// Clear the country placeholder
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void CountryTextBox_Enter(object sender, EventArgs e)
    {
        this.ResetTextBox(sender, StringTable.Lookup(1231829462));
    }

    /// <summary>
    /// Clear the version placeholder
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void VersionTextBox_Enter(object sender, EventArgs e)
    {
        this.ResetTextBox(sender, StringTable.Lookup(1231832757));
    }

    /// <summary>
    /// Clear the edition placeholder
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void EditionTextBox_Enter(object sender, EventArgs e)
    {
        this.ResetTextBox(sender, StringTable.Lookup(1231832739));
    }

    /// <summary>
    /// Clear the region placeholder
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void RegionTextBox_Enter(object sender, EventArgs e)
    {
        this.ResetTextBox(sender, StringTable.Lookup(1231832723));
    }

    /// <summary>
    /// Clear the company placeholder
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void CompanyTextBox_Enter(object sender, EventArgs e)
    {
        this.ResetTextBox(sender, StringTable.Lookup(1231832830));
    }

    /// <summary>
    /// Clear the country combobox text
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void CountryComboBox_Enter(object sender, EventArgs e)
    {
        // The test is on the selected index, not the text: with a real country chosen, focusing
        // the box runs the clear, and at index 0 nothing changes.
        if (this.m_CountryComboBox.SelectedIndex != 0)
        {
            // User wants to overwrite the previous value
            ((ComboBox)sender).Text = string.Empty;
            ((ComboBox)sender).ForeColor = this.ForeColor;
        }
    }

    /// <summary>
    /// Open the help form
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void HelpButton_Click(object sender, EventArgs e)
    {
        try
        {
            // Button states are refreshed before help opens, and any exception from either call
            // shows the message below.
            this.UpdateControls();
            AppUtils.ShowHelp(this);
        }
        catch
        {
            _ = AppUtils.ShowMessage(
                    Localizer.Translate(StringTable.Lookup(1231833321)),
                    this,
                    AppUtils.MessageKind.Information,
                    StringTable.Lookup(1231833290) + Localizer.Translate(StringTable.Lookup(1231833401)),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.None,
                    false,
                    MessageBoxDefaultButton.Button2);
        }
    }

    /// <summary>
    /// Confirm the serial and close the dialog
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void OkButton_Click(object sender, EventArgs e)
    {
        // An unconfirmed serial leaves the form open; a confirmed one closes it with the
        // DialogResult set by StoreRegistration.
        if (this.ConfirmSerial())
        {
            this.Close();
        }
    }

    /// <summary>
    /// Cancel the registration and close the dialog
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void CancelButton_Click(object sender, EventArgs e)
    {
        // The result is set before Close so the caller reads Cancel. SetSuspended(true) is called
        // on every cancel.
        this.DialogResult = DialogResult.Cancel;
        RegistrationManager.SetSuspended(true);
        this.Close();
    }

    /// <summary>
    /// Update the controls when the country changes
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void CountryComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Index 0 disables OK, so every change of country recomputes the buttons.
        this.UpdateControls();
    }

    /// <summary>
    /// Show the licence and allow accepting it
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void LicenseButton_Click(object sender, EventArgs e)
    {
        try
        {
            // The flag is set before the license is shown, so the accept box becomes enabled even
            // when ShowLicense throws into the catch.
            this.m_LicenseRead = true;

            this.UpdateControls();

            AppUtils.ShowLicense(this);
        }
        catch
        {
            _ = AppUtils.ShowMessage(
                    Localizer.Translate(StringTable.Lookup(1231833206)),
                    this,
                    AppUtils.MessageKind.Information,
                    StringTable.Lookup(1231833290) + Localizer.Translate(StringTable.Lookup(1231831663)),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.None,
                    false,
                    MessageBoxDefaultButton.Button2);
        }
    }

    /// <summary>
    /// Update the controls when the serial changes
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void SerialTextBox_TextChanged(object sender, EventArgs e)
    {
        // Each keystroke re-runs KeyValidator through UpdateControls.
        this.UpdateControls();
    }

    /// <summary>
    /// Update the controls when the licence is accepted or declined
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void AcceptCheckBox_CheckedChanged(object sender, EventArgs e)
    {
        // Ticking or unticking the accept box is one of the four OK conditions.
        this.UpdateControls();
    }

    /// <summary>
    /// Change the interface language
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void LanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // An index of -1 means no language is selected, so there is nothing to apply.
        if (this.m_LanguageComboBox.SelectedIndex < 0)
        {
            return;
        }

        // Set language
        Localizer.SetLanguage((Localizer.Language)this.m_LanguageComboBox.SelectedIndex);
        // Re-localizes every control so the new language appears at once.
        Localizer.LocalizeForm(this);

        this.m_Log = this.m_Log + StringTable.Lookup(1231831633) + Localizer.GetLanguage().ToString() + Environment.NewLine;

        // Change flag image
        switch (Localizer.GetLanguage())
        {
            // Picks the flag image for the chosen language. ENGLISH and any value not listed share
            // the default icon.
            case Localizer.Language.SPANISH:
                this.m_FlagPictureBox.Image = StringResources.LocalizedIcon03().ToBitmap();
                break;
            case Localizer.Language.GERMAN:
                this.m_FlagPictureBox.Image = StringResources.LocalizedIcon02().ToBitmap();
                break;
            case Localizer.Language.FRENCH:
                this.m_FlagPictureBox.Image = StringResources.LocalizedIcon01().ToBitmap();
                break;
            case Localizer.Language.ENGLISH:
            default:
                this.m_FlagPictureBox.Image = StringResources.LocalizedIcon04().ToBitmap();
                break;
        }

        // New texts may change the auto-sized check box height, so the buttons are restacked.
        this.ResizeDialog();
    }

    /// <summary>
    /// Simulate a dropdown click on the picturebox click
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void FlagPictureBox_Click(object sender, EventArgs e)
    {
        // Clicking the flag opens the language list, giving the flag the same role as the combo
        // box arrow.
        this.m_LanguageComboBox.DroppedDown = true;
    }

    /// <summary>
    /// Reset the textbox
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="value">Placeholder value of the textbox</param>
    private void ResetTextBox(object sender, string value)
    {
        // Only the exact placeholder is cleared, so text the user typed survives refocusing. The
        // colour changes from the designer's blue to the form colour. The sender must be a
        // TextBox.
        if (((TextBox)sender).Text == value)
        {
            // User wants to overwrite the previous value
            ((TextBox)sender).Text = string.Empty;
            ((TextBox)sender).ForeColor = this.ForeColor;
        }
    }

    /// <summary>
    /// Event when the send button is clicked
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event arguments</param>
    private void SendButton_Click(object sender, EventArgs e)
    {
        try
        {
            // A declined prompt logs the refusal and returns with the form still open. The second
            // button is the default.
            if (!AppUtils.ShowMessage(
                        Localizer.Translate(StringTable.Lookup(1231833568)),
                        this,
                        AppUtils.MessageKind.Information,
                        Localizer.Translate(StringTable.Lookup(1231833427)),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.None,
                        false,
                        MessageBoxDefaultButton.Button2))
            {
                this.m_Log = this.m_Log + StringTable.Lookup(1231831526) + Environment.NewLine;
                return;
            }

            // Uses the same confirmation as OK, and only after it succeeds is reporting enabled on
            // the manager.
            if (this.ConfirmSerial())
            {
                this.m_RegistrationManager.SetReportEnabled(true);

                var _Exported = false;
                // The export result decides the final DialogResult, which overrides the one
                // StoreRegistration set.
                if (this.m_RegistrationManager.ExportRegistration(string.Empty, out _Exported))
                {
                    this.m_Log = this.m_Log + StringTable.Lookup(1231831491) + Environment.NewLine;
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    this.m_Log = this.m_Log + StringTable.Lookup(1231831584) + Environment.NewLine;
                    this.DialogResult = DialogResult.Cancel;
                }

                // Closes after either export outcome.
                this.Close();
            }
            else
            {
                // An unconfirmed serial only logs, and the form stays open.
                this.m_Log = this.m_Log + StringTable.Lookup(1231831565) + Environment.NewLine;
            }
        }
        catch (Exception exception)
        {
            // Logs the full exception text and sets Cancel, which ends the modal dialog.
            this.m_Log = this.m_Log + exception.ToString() + Environment.NewLine;
            this.DialogResult = DialogResult.Cancel;
        }
    }

    /// <summary>
    /// Create the controls of the dialog
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        var resources = new ComponentResourceManager(typeof(RegistrationForm));
        this.m_OkButton = new Button();
        this.m_CancelButton = new Button();
        this.m_SerialTextBox = new TextBox();
        this.m_AcceptCheckBox = new CheckBox();
        this.m_SerialLabel = new Label();
        this.m_NameLabel = new Label();
        this.m_FirstNameTextBox = new TextBox();
        this.m_LastNameTextBox = new TextBox();
        this.m_VersionTextBox = new TextBox();
        this.m_EditionTextBox = new TextBox();
        this.m_CountryTextBox = new TextBox();
        this.m_RegionTextBox = new TextBox();
        this.m_CountryComboBox = new ComboBox();
        this.m_LicenseButton = new Button();
        this.m_LicenseLabel = new Label();
        this.m_CompanyTextBox = new TextBox();
        this.m_HelpButton = new Button();
        this.m_ToolTip = new ToolTip(this.components);
        this.m_SendButton = new Button();
        this.m_FlagPictureBox = new PictureBox();
        this.m_LanguageComboBox = new ComboBox();
        this.m_LanguageLabel = new Label();
        ((ISupportInitialize)this.m_FlagPictureBox).BeginInit();
        this.SuspendLayout();
        //
        // m_OkButton
        //
        this.m_OkButton.Location = new Point(41, 341);
        this.m_OkButton.Name = StringTable.Lookup(1231831735);
        this.m_OkButton.Size = new Size(108, 32);
        this.m_OkButton.TabIndex = 11;
        this.m_OkButton.Tag = StringTable.Lookup(1231831725);
        this.m_OkButton.Text = StringTable.Lookup(1231831706);
        this.m_ToolTip.SetToolTip(this.m_OkButton, StringTable.Lookup(1231831797));
        this.m_OkButton.UseVisualStyleBackColor = true;
        this.m_OkButton.Click += new EventHandler(this.OkButton_Click);
        //
        // m_CancelButton
        //
        this.m_CancelButton.DialogResult = DialogResult.Cancel;
        this.m_CancelButton.Location = new Point(157, 376);
        this.m_CancelButton.Name = StringTable.Lookup(1231834058);
        this.m_CancelButton.Size = new Size(107, 32);
        this.m_CancelButton.TabIndex = 12;
        this.m_CancelButton.Tag = StringTable.Lookup(1231832120);
        this.m_CancelButton.Text = StringTable.Lookup(1231831756);
        this.m_ToolTip.SetToolTip(this.m_CancelButton, StringTable.Lookup(1231831870));
        this.m_CancelButton.UseVisualStyleBackColor = true;
        this.m_CancelButton.Click += new EventHandler(this.CancelButton_Click);
        //
        // m_SerialTextBox
        //
        this.m_SerialTextBox.ForeColor = Color.Blue;
        this.m_SerialTextBox.Location = new Point(41, 30);
        this.m_SerialTextBox.Name = StringTable.Lookup(1231833736);
        this.m_SerialTextBox.Size = new Size(224, 20);
        this.m_SerialTextBox.TabIndex = 1;
        this.m_SerialTextBox.TextAlign = HorizontalAlignment.Center;
        this.m_ToolTip.SetToolTip(this.m_SerialTextBox, StringTable.Lookup(1231831825));
        this.m_SerialTextBox.TextChanged += new EventHandler(this.SerialTextBox_TextChanged);
        this.m_SerialTextBox.Enter += new EventHandler(this.SerialTextBox_Enter);
        //
        // m_AcceptCheckBox
        //
        this.m_AcceptCheckBox.AutoSize = true;
        this.m_AcceptCheckBox.Enabled = false;
        this.m_AcceptCheckBox.Location = new Point(41, 304);
        this.m_AcceptCheckBox.Name = StringTable.Lookup(1231831932);
        this.m_AcceptCheckBox.Size = new Size(227, 17);
        this.m_AcceptCheckBox.TabIndex = 10;
        this.m_AcceptCheckBox.Tag = StringTable.Lookup(1231831895);
        this.m_AcceptCheckBox.Text = StringTable.Lookup(1231831874);
        this.m_ToolTip.SetToolTip(this.m_AcceptCheckBox, StringTable.Lookup(1231831953));
        this.m_AcceptCheckBox.UseVisualStyleBackColor = true;
        this.m_AcceptCheckBox.CheckedChanged += new EventHandler(this.AcceptCheckBox_CheckedChanged);
        //
        // m_SerialLabel
        //
        this.m_SerialLabel.AutoSize = true;
        this.m_SerialLabel.Location = new Point(12, 9);
        this.m_SerialLabel.Name = StringTable.Lookup(1231832022);
        this.m_SerialLabel.Size = new Size(50, 13);
        this.m_SerialLabel.TabIndex = 3;
        this.m_SerialLabel.Tag = StringTable.Lookup(1231832002);
        this.m_SerialLabel.Text = StringTable.Lookup(1231862837);
        //
        // m_NameLabel
        //
        this.m_NameLabel.AutoSize = true;
        this.m_NameLabel.Location = new Point(12, 115);
        this.m_NameLabel.Name = StringTable.Lookup(1231862820);
        this.m_NameLabel.Size = new Size(46, 13);
        this.m_NameLabel.TabIndex = 4;
        this.m_NameLabel.Tag = StringTable.Lookup(1231862800);
        this.m_NameLabel.Text = StringTable.Lookup(1231862787);
        //
        // m_FirstNameTextBox
        //
        this.m_FirstNameTextBox.ForeColor = Color.Blue;
        this.m_FirstNameTextBox.Location = new Point(41, 131);
        this.m_FirstNameTextBox.Name = StringTable.Lookup(1231862898);
        this.m_FirstNameTextBox.Size = new Size(108, 20);
        this.m_FirstNameTextBox.TabIndex = 3;
        this.m_FirstNameTextBox.Tag = StringTable.Lookup(1231862894);
        this.m_FirstNameTextBox.TextAlign = HorizontalAlignment.Center;
        this.m_ToolTip.SetToolTip(this.m_FirstNameTextBox, StringTable.Lookup(1231862879));
        this.m_FirstNameTextBox.Enter += new EventHandler(this.FirstNameTextBox_Enter);
        //
        // m_LastNameTextBox
        //
        this.m_LastNameTextBox.ForeColor = Color.Blue;
        this.m_LastNameTextBox.Location = new Point(157, 131);
        this.m_LastNameTextBox.Name = StringTable.Lookup(1231862973);
        this.m_LastNameTextBox.Size = new Size(108, 20);
        this.m_LastNameTextBox.TabIndex = 4;
        this.m_LastNameTextBox.Tag = StringTable.Lookup(1231862952);
        this.m_LastNameTextBox.TextAlign = HorizontalAlignment.Center;
        this.m_ToolTip.SetToolTip(this.m_LastNameTextBox, StringTable.Lookup(1231862936));
        this.m_LastNameTextBox.Enter += new EventHandler(this.LastNameTextBox_Enter);
        //
        // m_VersionTextBox
        //
        this.m_VersionTextBox.ForeColor = Color.Blue;
        this.m_VersionTextBox.Location = new Point(41, 206);
        this.m_VersionTextBox.Name = StringTable.Lookup(1231863033);
        this.m_VersionTextBox.Size = new Size(108, 20);
        this.m_VersionTextBox.TabIndex = 7;
        this.m_VersionTextBox.Tag = StringTable.Lookup(1231863016);
        this.m_VersionTextBox.TextAlign = HorizontalAlignment.Center;
        this.m_ToolTip.SetToolTip(this.m_VersionTextBox, StringTable.Lookup(1231863007));
        this.m_VersionTextBox.Enter += new EventHandler(this.VersionTextBox_Enter);
        //
        // m_EditionTextBox
        //
        this.m_EditionTextBox.ForeColor = Color.Blue;
        this.m_EditionTextBox.Location = new Point(157, 206);
        this.m_EditionTextBox.Name = StringTable.Lookup(1231863088);
        this.m_EditionTextBox.Size = new Size(108, 20);
        this.m_EditionTextBox.TabIndex = 8;
        this.m_EditionTextBox.Tag = StringTable.Lookup(1231863077);
        this.m_EditionTextBox.TextAlign = HorizontalAlignment.Center;
        this.m_ToolTip.SetToolTip(this.m_EditionTextBox, StringTable.Lookup(1231863061));
        this.m_EditionTextBox.Enter += new EventHandler(this.EditionTextBox_Enter);
        //
        // m_CountryTextBox
        //
        this.m_CountryTextBox.ForeColor = Color.Blue;
        this.m_CountryTextBox.Location = new Point(41, 181);
        this.m_CountryTextBox.Name = StringTable.Lookup(1231863155);
        this.m_CountryTextBox.Size = new Size(224, 20);
        this.m_CountryTextBox.TabIndex = 6;
        this.m_CountryTextBox.Tag = StringTable.Lookup(1231863137);
        this.m_CountryTextBox.TextAlign = HorizontalAlignment.Center;
        this.m_ToolTip.SetToolTip(this.m_CountryTextBox, StringTable.Lookup(1231863123));
        this.m_CountryTextBox.Enter += new EventHandler(this.CountryTextBox_Enter);
        //
        // m_RegionTextBox
        //
        this.m_RegionTextBox.ForeColor = Color.Blue;
        this.m_RegionTextBox.Location = new Point(41, 231);
        this.m_RegionTextBox.Name = StringTable.Lookup(1231863219);
        this.m_RegionTextBox.Size = new Size(224, 20);
        this.m_RegionTextBox.TabIndex = 9;
        this.m_RegionTextBox.Tag = StringTable.Lookup(1231863203);
        this.m_RegionTextBox.TextAlign = HorizontalAlignment.Center;
        this.m_ToolTip.SetToolTip(this.m_RegionTextBox, StringTable.Lookup(1231863191));
        this.m_RegionTextBox.Enter += new EventHandler(this.RegionTextBox_Enter);
        //
        // m_CountryComboBox
        //
        this.m_CountryComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.m_CountryComboBox.ForeColor = Color.Blue;
        this.m_CountryComboBox.FormattingEnabled = true;
        this.m_CountryComboBox.Items.AddRange(Array.ConvertAll(CountryKeys, key => (object)StringTable.Lookup(key)));
        this.m_CountryComboBox.Location = new Point(41, 57);
        this.m_CountryComboBox.Name = StringTable.Lookup(1231860603);
        this.m_CountryComboBox.Size = new Size(224, 21);
        this.m_CountryComboBox.TabIndex = 2;
        this.m_ToolTip.SetToolTip(this.m_CountryComboBox, StringTable.Lookup(1231860567));
        this.m_CountryComboBox.SelectedIndexChanged += new EventHandler(this.CountryComboBox_SelectedIndexChanged);
        this.m_CountryComboBox.Enter += new EventHandler(this.CountryComboBox_Enter);
        //
        // m_LicenseButton
        //
        this.m_LicenseButton.Location = new Point(41, 275);
        this.m_LicenseButton.Name = StringTable.Lookup(1231832095);
        this.m_LicenseButton.Size = new Size(224, 23);
        this.m_LicenseButton.TabIndex = 0;
        this.m_LicenseButton.Tag = StringTable.Lookup(1231832180);
        this.m_LicenseButton.Text = StringTable.Lookup(1231832163);
        this.m_ToolTip.SetToolTip(this.m_LicenseButton, StringTable.Lookup(1231860663));
        this.m_LicenseButton.UseVisualStyleBackColor = true;
        this.m_LicenseButton.Click += new EventHandler(this.LicenseButton_Click);
        //
        // m_LicenseLabel
        //
        this.m_LicenseLabel.AutoSize = true;
        this.m_LicenseLabel.Location = new Point(12, 259);
        this.m_LicenseLabel.Name = StringTable.Lookup(1231860613);
        this.m_LicenseLabel.Size = new Size(42, 13);
        this.m_LicenseLabel.TabIndex = 4;
        this.m_LicenseLabel.Tag = StringTable.Lookup(1231831663);
        this.m_LicenseLabel.Text = StringTable.Lookup(1231860720);
        //
        // m_CompanyTextBox
        //
        this.m_CompanyTextBox.ForeColor = Color.Blue;
        this.m_CompanyTextBox.Location = new Point(41, 156);
        this.m_CompanyTextBox.Name = StringTable.Lookup(1231860706);
        this.m_CompanyTextBox.Size = new Size(224, 20);
        this.m_CompanyTextBox.TabIndex = 5;
        this.m_CompanyTextBox.Tag = StringTable.Lookup(1231860688);
        this.m_CompanyTextBox.TextAlign = HorizontalAlignment.Center;
        this.m_ToolTip.SetToolTip(this.m_CompanyTextBox, StringTable.Lookup(1231860674));
        this.m_CompanyTextBox.Enter += new EventHandler(this.CompanyTextBox_Enter);
        //
        // m_HelpButton
        //
        this.m_HelpButton.Location = new Point(41, 376);
        this.m_HelpButton.Name = StringTable.Lookup(1231836154);
        this.m_HelpButton.Size = new Size(108, 32);
        this.m_HelpButton.TabIndex = 13;
        this.m_HelpButton.Tag = StringTable.Lookup(1231832419);
        this.m_HelpButton.Text = StringTable.Lookup(1231832406);
        this.m_ToolTip.SetToolTip(this.m_HelpButton, StringTable.Lookup(1231858735));
        this.m_HelpButton.UseVisualStyleBackColor = true;
        this.m_HelpButton.Click += new EventHandler(this.HelpButton_Click);
        //
        // m_ToolTip
        //
        this.m_ToolTip.AutomaticDelay = 200;
        this.m_ToolTip.AutoPopDelay = 6000;
        this.m_ToolTip.InitialDelay = 200;
        this.m_ToolTip.ReshowDelay = 40;
        this.m_ToolTip.ToolTipTitle = StringTable.Lookup(1231858713);
        //
        // m_SendButton
        //
        this.m_SendButton.Location = new Point(157, 341);
        this.m_SendButton.Name = StringTable.Lookup(1231858808);
        this.m_SendButton.Size = new Size(107, 32);
        this.m_SendButton.TabIndex = 11;
        this.m_SendButton.Tag = StringTable.Lookup(1231858783);
        this.m_SendButton.Text = StringTable.Lookup(1231858765);
        this.m_ToolTip.SetToolTip(this.m_SendButton, StringTable.Lookup(1231858853));
        this.m_SendButton.UseVisualStyleBackColor = true;
        this.m_SendButton.Click += new EventHandler(this.SendButton_Click);
        //
        // m_FlagPictureBox
        //
        this.m_FlagPictureBox.Location = new Point(243, 86);
        this.m_FlagPictureBox.Name = StringTable.Lookup(1231859068);
        this.m_FlagPictureBox.Size = new Size(21, 21);
        this.m_FlagPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
        this.m_FlagPictureBox.TabIndex = 14;
        this.m_FlagPictureBox.TabStop = false;
        this.m_FlagPictureBox.Click += new EventHandler(this.FlagPictureBox_Click);
        //
        // m_LanguageComboBox
        //
        this.m_LanguageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.m_LanguageComboBox.ForeColor = Color.Blue;
        this.m_LanguageComboBox.FormattingEnabled = true;
        this.m_LanguageComboBox.Items.AddRange(new object[]
        {
            StringTable.Lookup(1231859028),
            StringTable.Lookup(1231859014),
            StringTable.Lookup(1231859016),
            StringTable.Lookup(1231859133)
        });
        this.m_LanguageComboBox.Location = new Point(150, 86);
        this.m_LanguageComboBox.MaxDropDownItems = 4;
        this.m_LanguageComboBox.MaxLength = 7;
        this.m_LanguageComboBox.Name = StringTable.Lookup(1231859118);
        this.m_LanguageComboBox.Size = new Size(82, 21);
        this.m_LanguageComboBox.TabIndex = 15;
        this.m_LanguageComboBox.SelectedIndexChanged += new EventHandler(this.LanguageComboBox_SelectedIndexChanged);
        //
        // m_LanguageLabel
        //
        this.m_LanguageLabel.AutoSize = true;
        this.m_LanguageLabel.Location = new Point(41, 89);
        this.m_LanguageLabel.Name = StringTable.Lookup(1231859097);
        this.m_LanguageLabel.Size = new Size(58, 13);
        this.m_LanguageLabel.TabIndex = 16;
        this.m_LanguageLabel.Tag = StringTable.Lookup(1231859189);
        this.m_LanguageLabel.Text = StringTable.Lookup(1231859172);
        //
        // RegistrationForm
        //
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(306, 448);
        this.ControlBox = false;
        this.Controls.Add(this.m_LanguageLabel);
        this.Controls.Add(this.m_LanguageComboBox);
        this.Controls.Add(this.m_FlagPictureBox);
        this.Controls.Add(this.m_HelpButton);
        this.Controls.Add(this.m_CountryComboBox);
        this.Controls.Add(this.m_LicenseLabel);
        this.Controls.Add(this.m_NameLabel);
        this.Controls.Add(this.m_SerialLabel);
        this.Controls.Add(this.m_AcceptCheckBox);
        this.Controls.Add(this.m_EditionTextBox);
        this.Controls.Add(this.m_LastNameTextBox);
        this.Controls.Add(this.m_VersionTextBox);
        this.Controls.Add(this.m_FirstNameTextBox);
        this.Controls.Add(this.m_RegionTextBox);
        this.Controls.Add(this.m_CompanyTextBox);
        this.Controls.Add(this.m_CountryTextBox);
        this.Controls.Add(this.m_SerialTextBox);
        this.Controls.Add(this.m_CancelButton);
        this.Controls.Add(this.m_LicenseButton);
        this.Controls.Add(this.m_SendButton);
        this.Controls.Add(this.m_OkButton);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Icon = (Icon)resources.GetObject(StringTable.Lookup(1231834211));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.Lookup(1231859156);
        this.StartPosition = FormStartPosition.CenterParent;
        this.Tag = StringTable.Lookup(1231859138);
        this.Text = StringTable.Lookup(1231859259);
        this.m_ToolTip.SetToolTip(this, StringTable.Lookup(1231859207));
        this.Load += new EventHandler(this.RegistrationForm_Load);
        ((ISupportInitialize)this.m_FlagPictureBox).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion //Methods
}
