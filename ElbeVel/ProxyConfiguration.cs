/*
 * Proxy settings form that copies a Configuration into its radio buttons and text boxes, keeps
 * inputs enabled only for the choices that use them, and checks the entries when OK is pressed.
 * The caller shows it modally and reads the six properties back; the form never writes to the
 * Configuration.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GarbeBex.Data;

namespace ElbeVel
{
	/// <summary>
	/// Proxy settings: the system (IE) proxy, no proxy, or a given server and port with no login,
	/// the Windows login or a given user name and password. It starts from the Configuration it is
	/// given; the caller reads the properties after OK and applies them.
	/// </summary>
	public class ProxyConfiguration : Form
	{
		private RadioButton rbIEProxy;
		private RadioButton rbNoProxy;
		private RadioButton rbSpecificProxy;
		private Label lblServer;
		private TextBox txtServer;
		private Label lblPort;
		private TextBox txtPort;
		private GroupBox gbCredentials;
		private RadioButton rbNoCreds;
		private RadioButton rbDefaultCreds;
		private RadioButton rbSpecificCreds;
		private Label lblUserName;
		private TextBox txtUserName;
		private Label lblPassword;
		private TextBox txtPassword;
		private Button btnOk;
		private Button btnCancel;

		public ProxyConfiguration(Configuration config)
		{
			InitializeComponent();
			// A setting that matches none of the three leaves every proxy radio unchecked, and
			// ProxySetting then reports UseIEProxy.
			rbIEProxy.Checked = config.proxySetting == Configuration.ProxySetting.UseIEProxy;
			rbNoProxy.Checked = config.proxySetting == Configuration.ProxySetting.NoProxy;
			rbSpecificProxy.Checked = config.proxySetting == Configuration.ProxySetting.SpecificProxy;
			txtServer.Text = config.proxyServer;
			txtPort.Text = config.proxyPort;
			rbNoCreds.Checked = config.proxyCreds == Configuration.ProxyCredentials.NoCredentials;
			rbDefaultCreds.Checked = config.proxyCreds == Configuration.ProxyCredentials.DefaultCredentials;
			rbSpecificCreds.Checked = config.proxyCreds == Configuration.ProxyCredentials.SpecificCredentials;
			txtUserName.Text = config.proxyUsername;
			txtPassword.Text = config.ProxyPassword;
			// CheckedChanged fires only when a radio actually changes, so this direct call makes
			// the enabled state match even when no radio changed.
			UpdateControls(null, EventArgs.Empty);
		}

		public Configuration.ProxySetting ProxySetting
		{
			get
			{
				if (rbSpecificProxy.Checked)
					return Configuration.ProxySetting.SpecificProxy;
				if (rbNoProxy.Checked)
					return Configuration.ProxySetting.NoProxy;
				return Configuration.ProxySetting.UseIEProxy;
			}
		}

		public string ProxyServer
		{
			get { return txtServer.Text.Trim(); }
		}

		public string ProxyPort
		{
			get { return txtPort.Text.Trim(); }
		}

		public Configuration.ProxyCredentials ProxyCreds
		{
			get
			{
				if (rbSpecificCreds.Checked)
					return Configuration.ProxyCredentials.SpecificCredentials;
				if (rbDefaultCreds.Checked)
					return Configuration.ProxyCredentials.DefaultCredentials;
				return Configuration.ProxyCredentials.NoCredentials;
			}
		}

		public string ProxyUserName
		{
			// Unlike server and port, user name and password are returned untrimmed.
			get { return txtUserName.Text; }
		}

		public string ProxyPassword
		{
			get { return txtPassword.Text; }
		}

		private void UpdateControls(object sender, EventArgs e)
		{
			bool server = rbSpecificProxy.Checked;
			txtServer.Enabled = server;
			txtPort.Enabled = server;
			gbCredentials.Enabled = server;
			// User name and password need both a given proxy and given credentials; with any other
			// proxy choice the whole login group is disabled, though ProxyCreds still reports the
			// radio inside it.
			txtUserName.Enabled = server && rbSpecificCreds.Checked;
			txtPassword.Enabled = server && rbSpecificCreds.Checked;
		}

		/// <summary>A given proxy needs a server and a numeric port.</summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			int port;
			// Only a given proxy is checked: the trimmed server must not be empty and the trimmed
			// port must parse, so " 8080 " passes while "80a" or a blank port shows the warning.
			if (rbSpecificProxy.Checked && (ProxyServer.Length == 0 || !int.TryParse(ProxyPort, out port)))
			{
				MessageBox.Show(this, "Please enter the proxy server and a numeric port.", "Proxy Configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// btnOk has no DialogResult of its own, so returning here keeps the form open.
				return;
			}
			this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.rbIEProxy = new RadioButton();
			this.rbNoProxy = new RadioButton();
			this.rbSpecificProxy = new RadioButton();
			this.lblServer = new Label();
			this.txtServer = new TextBox();
			this.lblPort = new Label();
			this.txtPort = new TextBox();
			this.gbCredentials = new GroupBox();
			this.rbNoCreds = new RadioButton();
			this.rbDefaultCreds = new RadioButton();
			this.rbSpecificCreds = new RadioButton();
			this.lblUserName = new Label();
			this.txtUserName = new TextBox();
			this.lblPassword = new Label();
			this.txtPassword = new TextBox();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.gbCredentials.SuspendLayout();
			this.SuspendLayout();
			// 
			// proxy choice
			// 
			this.rbIEProxy.Location = new Point(12, 10);
			this.rbIEProxy.Name = "rbIEProxy";
			this.rbIEProxy.Size = new Size(300, 20);
			this.rbIEProxy.TabIndex = 0;
			this.rbIEProxy.Text = "Use the system (Internet Explorer) proxy settings";
			this.rbIEProxy.CheckedChanged += new EventHandler(this.UpdateControls);
			this.rbNoProxy.Location = new Point(12, 32);
			this.rbNoProxy.Name = "rbNoProxy";
			this.rbNoProxy.Size = new Size(300, 20);
			this.rbNoProxy.TabIndex = 1;
			this.rbNoProxy.Text = "Connect directly (no proxy)";
			this.rbNoProxy.CheckedChanged += new EventHandler(this.UpdateControls);
			this.rbSpecificProxy.Location = new Point(12, 54);
			this.rbSpecificProxy.Name = "rbSpecificProxy";
			this.rbSpecificProxy.Size = new Size(300, 20);
			this.rbSpecificProxy.TabIndex = 2;
			this.rbSpecificProxy.Text = "Use this proxy server:";
			this.rbSpecificProxy.CheckedChanged += new EventHandler(this.UpdateControls);
			this.lblServer.Location = new Point(30, 81);
			this.lblServer.Size = new Size(50, 18);
			this.lblServer.Text = "Server:";
			this.txtServer.Location = new Point(82, 78);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new Size(150, 20);
			this.txtServer.TabIndex = 3;
			this.lblPort.Location = new Point(240, 81);
			this.lblPort.Size = new Size(32, 18);
			this.lblPort.Text = "Port:";
			this.txtPort.Location = new Point(274, 78);
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new Size(50, 20);
			this.txtPort.TabIndex = 4;
			// 
			// gbCredentials
			// 
			this.gbCredentials.Controls.AddRange(new Control[] { this.rbNoCreds, this.rbDefaultCreds, this.rbSpecificCreds, this.lblUserName, this.txtUserName, this.lblPassword, this.txtPassword });
			this.gbCredentials.Location = new Point(30, 106);
			this.gbCredentials.Name = "gbCredentials";
			this.gbCredentials.Size = new Size(294, 140);
			this.gbCredentials.TabIndex = 5;
			this.gbCredentials.TabStop = false;
			this.gbCredentials.Text = "Proxy login";
			this.rbNoCreds.Location = new Point(10, 18);
			this.rbNoCreds.Name = "rbNoCreds";
			this.rbNoCreds.Size = new Size(270, 20);
			this.rbNoCreds.TabIndex = 0;
			this.rbNoCreds.Text = "No login";
			this.rbNoCreds.CheckedChanged += new EventHandler(this.UpdateControls);
			this.rbDefaultCreds.Location = new Point(10, 38);
			this.rbDefaultCreds.Name = "rbDefaultCreds";
			this.rbDefaultCreds.Size = new Size(270, 20);
			this.rbDefaultCreds.TabIndex = 1;
			this.rbDefaultCreds.Text = "Use my Windows login";
			this.rbDefaultCreds.CheckedChanged += new EventHandler(this.UpdateControls);
			this.rbSpecificCreds.Location = new Point(10, 58);
			this.rbSpecificCreds.Name = "rbSpecificCreds";
			this.rbSpecificCreds.Size = new Size(270, 20);
			this.rbSpecificCreds.TabIndex = 2;
			this.rbSpecificCreds.Text = "Use this user name and password:";
			this.rbSpecificCreds.CheckedChanged += new EventHandler(this.UpdateControls);
			this.lblUserName.Location = new Point(26, 85);
			this.lblUserName.Size = new Size(70, 18);
			this.lblUserName.Text = "User name:";
			this.txtUserName.Location = new Point(100, 82);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new Size(180, 20);
			this.txtUserName.TabIndex = 3;
			this.lblPassword.Location = new Point(26, 111);
			this.lblPassword.Size = new Size(70, 18);
			this.lblPassword.Text = "Password:";
			this.txtPassword.Location = new Point(100, 108);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new Size(180, 20);
			this.txtPassword.TabIndex = 4;
			// 
			// buttons
			// 
			this.btnOk.Location = new Point(168, 256);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(75, 23);
			this.btnOk.TabIndex = 6;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(249, 256);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			// 
			// ProxyConfiguration
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(336, 290);
			this.Controls.AddRange(new Control[] { this.rbIEProxy, this.rbNoProxy, this.rbSpecificProxy, this.lblServer, this.txtServer, this.lblPort, this.txtPort, this.gbCredentials, this.btnOk, this.btnCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProxyConfiguration";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Proxy Configuration";
			this.gbCredentials.ResumeLayout(false);
			this.gbCredentials.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
