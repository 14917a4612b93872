/*
 * Fixed dialog with no control box that shows a message in a label and an OK button accepted by
 * Enter. SetMessage replaces the label text, and SetButtonState shows and enables, or hides and
 * disables, the button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class ReportForm : Form
{
    private IContainer components;
    private Button okButton;
    internal Label MessageLabel;

    public ReportForm()
    {
        InitializeComponent();
    }

    public void SetMessage(string message)
    {
        MessageLabel.Text = message;
    }

    public void SetButtonState(bool state)
    {
        okButton.Visible = state;
        okButton.Enabled = state;
    }

    private void ReportForm_Load(object sender, EventArgs e)
    {
        Localizer.LocalizeForm(this);
        // Right-aligns the button with the label, 20 pixels below it: a label ending at x 300, y
        // 50 with a 75-wide button puts it at (225, 70).
        okButton.Location = new Point(MessageLabel.Right - okButton.Width, MessageLabel.Bottom + 20);
        // Leaves a 10-pixel margin right of the label and 20 below the button.
        ClientSize = new Size(MessageLabel.Right + 10, okButton.Bottom + 20);
    }

    private void ReportForm_Shown(object sender, EventArgs e)
    {
        WindowState = FormWindowState.Normal;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportForm));
        this.okButton = new Button();
        this.MessageLabel = new Label();
        this.SuspendLayout();
        // 
        // okButton
        // 
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Location = new Point(417, 212);
        this.okButton.Name = StringTable.Lookup(1231832461);
        this.okButton.Size = new Size(75, 37);
        this.okButton.TabIndex = 0;
        this.okButton.Tag = StringTable.Lookup(1231832575);
        this.okButton.Text = StringTable.Lookup(1231832558);
        this.okButton.UseVisualStyleBackColor = true;
        // 
        // MessageLabel
        // 
        this.MessageLabel.AutoSize = true;
        this.MessageLabel.Location = new Point(12, 21);
        this.MessageLabel.Name = StringTable.Lookup(1231832542);
        this.MessageLabel.Size = new Size(24, 13);
        this.MessageLabel.TabIndex = 1;
        this.MessageLabel.Text = StringTable.Lookup(1231823418);
        this.MessageLabel.UseMnemonic = false;
        // 
        // ReportForm
        // 
        this.AcceptButton = this.okButton;
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(504, 261);
        this.ControlBox = false;
        this.Controls.Add(this.MessageLabel);
        this.Controls.Add(this.okButton);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Icon = (Icon)resources.GetObject(StringTable.Lookup(1231834211));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.Lookup(1231832526);
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = StringTable.Lookup(1231832526);
        this.Load += new EventHandler(this.ReportForm_Load);
        this.Shown += new EventHandler(this.ReportForm_Shown);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
