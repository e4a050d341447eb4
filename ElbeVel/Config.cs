/*
 * Edits a private copy of the Configuration it is given. The setter copies the value and fills the
 * controls. OK's click handler writes the password, interval and start-up choice back into that
 * copy, which the getter returns. The setter must run before OK is clicked, because the handler
 * writes to the copy.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeVel
{
	/// <summary>
	/// A settings form shown by MainForm.DisplayConfigurationForm, which nothing calls (settings
	/// are edited in the Options dialog, ConfigurationDialog). It edits a copy of Configuration:
	/// OK hands the copy back, Retry asks for the set-up wizard.
	/// </summary>
	public class Config : Form
	{
		private GarbeBex.Data.Configuration configuration;
		private Label lblUser;
		private TextBox txtPassword;
		private Label lblInterval;
		private NumericUpDown numInterval;
		private CheckBox chkAutoStart;
		private Button btnWizard;
		private Button btnOk;
		private Button btnCancel;

		public Config()
		{
			InitializeComponent();
		}

		public GarbeBex.Data.Configuration Configuration
		{
			get { return configuration; }
			set
			{
				configuration = new GarbeBex.Data.Configuration(value);
				lblUser.Text = "Password for " + configuration.UserName + ":";
				txtPassword.Text = configuration.Password;
				// Setting Value outside Minimum..Maximum throws, so the stored interval is forced
				// into the box's 5–500 range first: 2 shows as 5 and 900 as 500.
				numInterval.Value = Math.Max(numInterval.Minimum, Math.Min(numInterval.Maximum, configuration.syncInterval));
				chkAutoStart.Checked = configuration.autoStart;
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			configuration.Password = txtPassword.Text;
			configuration.syncInterval = (int)numInterval.Value;
			configuration.autoStart = chkAutoStart.Checked;
		}

		private void InitializeComponent()
		{
			this.lblUser = new Label();
			this.txtPassword = new TextBox();
			this.lblInterval = new Label();
			this.numInterval = new NumericUpDown();
			this.chkAutoStart = new CheckBox();
			this.btnWizard = new Button();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			((System.ComponentModel.ISupportInitialize)(this.numInterval)).BeginInit();
			this.SuspendLayout();
			this.lblUser.Location = new Point(12, 15);
			this.lblUser.Size = new Size(150, 18);
			this.txtPassword.Location = new Point(168, 12);
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new Size(140, 20);
			this.txtPassword.TabIndex = 0;
			this.lblInterval.Location = new Point(12, 43);
			this.lblInterval.Size = new Size(150, 18);
			this.lblInterval.Text = "Synchronize every (minutes):";
			this.numInterval.Location = new Point(168, 40);
			this.numInterval.Maximum = new decimal(500);
			this.numInterval.Minimum = new decimal(5);
			this.numInterval.Size = new Size(60, 20);
			this.numInterval.TabIndex = 1;
			this.numInterval.Value = new decimal(60);
			this.chkAutoStart.Location = new Point(12, 68);
			this.chkAutoStart.Size = new Size(296, 20);
			this.chkAutoStart.TabIndex = 2;
			this.chkAutoStart.Text = "Start GarbeBex Desktop when Windows starts";
			this.btnWizard.DialogResult = DialogResult.Retry;
			this.btnWizard.Location = new Point(12, 100);
			this.btnWizard.Size = new Size(90, 23);
			this.btnWizard.TabIndex = 5;
			this.btnWizard.Text = "Wizard...";
			this.btnOk.DialogResult = DialogResult.OK;
			this.btnOk.Location = new Point(152, 100);
			this.btnOk.Size = new Size(75, 23);
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(233, 100);
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(320, 134);
			this.Controls.AddRange(new Control[] { this.lblUser, this.txtPassword, this.lblInterval, this.numInterval, this.chkAutoStart, this.btnWizard, this.btnOk, this.btnCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Config";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Configuration";
			((System.ComponentModel.ISupportInitialize)(this.numInterval)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
