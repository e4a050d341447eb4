/*
 * Collects the GarbeBex login into the shared Config object. OnSetActive copies Config into the
 * controls each time the page is shown, and OnWizardNext copies the controls back before checking
 * Config.IsComplete. The check box handler decides which text boxes can be edited, and OnSetActive
 * calls it directly so the enabled state matches the loaded value.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElbeVel.ConfigurationWizard
{
	/// <summary>
	/// Asks for the GarbeBex login the connection test uses: user name, password, domain (only
	/// editable when Config.AllowDomainEdit) or the Windows login credentials. Next stays on the
	/// page while Config.IsComplete is false.
	/// </summary>
	public class cwCredentialsPage : ElbeVel.ConfigurationWizard.cwBasePage
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblDomain;
		private System.Windows.Forms.TextBox txtDomain;
		private System.Windows.Forms.CheckBox chkDefaultCredentials;
		private System.Windows.Forms.Label lblError;
		private System.ComponentModel.IContainer components = null;

		public cwCredentialsPage()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.lblInfo = new System.Windows.Forms.Label();
			this.lblUserName = new System.Windows.Forms.Label();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblDomain = new System.Windows.Forms.Label();
			this.txtDomain = new System.Windows.Forms.TextBox();
			this.chkDefaultCredentials = new System.Windows.Forms.CheckBox();
			this.lblError = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Text = "GarbeBex Login";
			// 
			// subtitleLabel
			// 
			this.subtitleLabel.Text = "Enter the login of your GarbeBex account.";
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(9, 55);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(472, 30);
			this.lblInfo.TabIndex = 10;
			this.lblInfo.Text = "GarbeBex Desktop uses this login to read and update your GarbeBex subscriptions.";
			// 
			// lblUserName
			// 
			this.lblUserName.Location = new System.Drawing.Point(9, 94);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(85, 18);
			this.lblUserName.TabIndex = 11;
			this.lblUserName.Text = "User name:";
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(100, 91);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(250, 20);
			this.txtUserName.TabIndex = 0;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(9, 120);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(85, 18);
			this.lblPassword.TabIndex = 12;
			this.lblPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(100, 117);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(250, 20);
			this.txtPassword.TabIndex = 1;
			// 
			// lblDomain
			// 
			this.lblDomain.Location = new System.Drawing.Point(9, 146);
			this.lblDomain.Name = "lblDomain";
			this.lblDomain.Size = new System.Drawing.Size(85, 18);
			this.lblDomain.TabIndex = 13;
			this.lblDomain.Text = "Domain:";
			// 
			// txtDomain
			// 
			this.txtDomain.Location = new System.Drawing.Point(100, 143);
			this.txtDomain.Name = "txtDomain";
			this.txtDomain.Size = new System.Drawing.Size(250, 20);
			this.txtDomain.TabIndex = 2;
			// 
			// chkDefaultCredentials
			// 
			this.chkDefaultCredentials.Location = new System.Drawing.Point(12, 175);
			this.chkDefaultCredentials.Name = "chkDefaultCredentials";
			this.chkDefaultCredentials.Size = new System.Drawing.Size(469, 20);
			this.chkDefaultCredentials.TabIndex = 3;
			this.chkDefaultCredentials.Text = "Use my Windows login instead";
			this.chkDefaultCredentials.UseVisualStyleBackColor = true;
			this.chkDefaultCredentials.CheckedChanged += new System.EventHandler(this.chkDefaultCredentials_CheckedChanged);
			// 
			// lblError
			// 
			this.lblError.ForeColor = System.Drawing.Color.Red;
			this.lblError.Location = new System.Drawing.Point(9, 205);
			this.lblError.Name = "lblError";
			this.lblError.Size = new System.Drawing.Size(472, 18);
			this.lblError.TabIndex = 14;
			this.lblError.Text = "Please enter your GarbeBex user name.";
			this.lblError.Visible = false;
			// 
			// cwCredentialsPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.lblUserName);
			this.Controls.Add(this.txtUserName);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.lblDomain);
			this.Controls.Add(this.txtDomain);
			this.Controls.Add(this.chkDefaultCredentials);
			this.Controls.Add(this.lblError);
			this.Name = "cwCredentialsPage";
			this.Controls.SetChildIndex(this.lblError, 0);
			this.Controls.SetChildIndex(this.chkDefaultCredentials, 0);
			this.Controls.SetChildIndex(this.txtDomain, 0);
			this.Controls.SetChildIndex(this.lblDomain, 0);
			this.Controls.SetChildIndex(this.txtPassword, 0);
			this.Controls.SetChildIndex(this.lblPassword, 0);
			this.Controls.SetChildIndex(this.txtUserName, 0);
			this.Controls.SetChildIndex(this.lblUserName, 0);
			this.Controls.SetChildIndex(this.lblInfo, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region cwBasePage Members

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			txtUserName.Text = Config.UserName;
			txtPassword.Text = Config.Password;
			txtDomain.Text = Config.DefaultDomain;
			chkDefaultCredentials.Checked = Config.UseDefaultCredentials;
			// Setting Checked to the value it already has raises no CheckedChanged, so the handler
			// is called here to refresh which boxes are enabled; it ignores its arguments, so null
			// is fine.
			chkDefaultCredentials_CheckedChanged(null, null);
			lblError.Visible = false;

			Wizard.SetWizardButtons(WizardBase.WizardButton.Back | WizardBase.WizardButton.Next);

			return true;
		}

		protected internal override string OnWizardNext()
		{
			Config.UseDefaultCredentials = chkDefaultCredentials.Checked;
			// Values are stored before the completeness check, so Config keeps them even when the
			// page stays; the user name is trimmed ("  ann " -> "ann") while the password is kept
			// exactly as typed.
			Config.UserName = txtUserName.Text.Trim();
			Config.Password = txtPassword.Text;
			if (Config.AllowDomainEdit)
				Config.DefaultDomain = txtDomain.Text.Trim();

			// Without a user name (and without the Windows login) there is nothing to test.
			if (!Config.IsComplete)
			{
				lblError.Visible = true;
				txtUserName.Focus();
				// Null keeps the wizard on this page with the error showing; the empty string
				// below lets it move on to its next page.
				return null;
			}

			lblError.Visible = false;
			return "";
		}
		#endregion

		private void chkDefaultCredentials_CheckedChanged(object sender, EventArgs e)
		{
			bool ownLogin = !chkDefaultCredentials.Checked;

			txtUserName.Enabled = ownLogin;
			txtPassword.Enabled = ownLogin;
			// Example: box unchecked and AllowDomainEdit false leaves user name and password
			// editable but the domain disabled.
			txtDomain.Enabled = ownLogin && Config.AllowDomainEdit;
		}
	}
}
