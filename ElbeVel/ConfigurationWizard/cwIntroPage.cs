/*
 * Loads the two feature flags from Config into check boxes. On Next it writes them back and has
 * ConfigurationWizardForm add or remove the matching pages, so the rest of the page sequence
 * follows these choices.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElbeVel.ConfigurationWizard
{
	/// <summary>
	/// First page of the full wizard: a welcome and the choice of features. Windows RSS Platform
	/// sync can be chosen only when the platform is available; the choices add or remove the
	/// pages that belong to them.
	/// </summary>
	public class cwIntroPage : ElbeVel.ConfigurationWizard.cwBasePage
	{
		private System.Windows.Forms.Label lblWelcome;
		private System.Windows.Forms.Label lblFeatures;
		private System.Windows.Forms.CheckBox chkWindowsSync;
		private System.Windows.Forms.Label lblNoWindowsRss;
		private System.Windows.Forms.CheckBox chkNotifier;
		private System.ComponentModel.IContainer components = null;

		public cwIntroPage()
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
			this.lblWelcome = new System.Windows.Forms.Label();
			this.lblFeatures = new System.Windows.Forms.Label();
			this.chkWindowsSync = new System.Windows.Forms.CheckBox();
			this.lblNoWindowsRss = new System.Windows.Forms.Label();
			this.chkNotifier = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Text = "Welcome to GarbeBex Desktop";
			// 
			// subtitleLabel
			// 
			this.subtitleLabel.Text = "This wizard sets up GarbeBex Desktop with your GarbeBex account.";
			// 
			// lblWelcome
			// 
			this.lblWelcome.Location = new System.Drawing.Point(9, 55);
			this.lblWelcome.Name = "lblWelcome";
			this.lblWelcome.Size = new System.Drawing.Size(472, 45);
			this.lblWelcome.TabIndex = 3;
			this.lblWelcome.Text = "GarbeBex Desktop keeps your GarbeBex subscriptions at hand on this computer. " +
				"The next pages ask for your GarbeBex login and test the connection to GarbeBex.";
			// 
			// lblFeatures
			// 
			this.lblFeatures.Location = new System.Drawing.Point(9, 105);
			this.lblFeatures.Name = "lblFeatures";
			this.lblFeatures.Size = new System.Drawing.Size(472, 18);
			this.lblFeatures.TabIndex = 4;
			this.lblFeatures.Text = "Which features of GarbeBex Desktop would you like to use?";
			// 
			// chkWindowsSync
			// 
			this.chkWindowsSync.Location = new System.Drawing.Point(12, 128);
			this.chkWindowsSync.Name = "chkWindowsSync";
			this.chkWindowsSync.Size = new System.Drawing.Size(469, 20);
			this.chkWindowsSync.TabIndex = 0;
			this.chkWindowsSync.Text = "Synchronize my GarbeBex subscriptions with the Windows RSS Platform";
			this.chkWindowsSync.UseVisualStyleBackColor = true;
			// 
			// lblNoWindowsRss
			// 
			this.lblNoWindowsRss.Location = new System.Drawing.Point(28, 150);
			this.lblNoWindowsRss.Name = "lblNoWindowsRss";
			this.lblNoWindowsRss.Size = new System.Drawing.Size(453, 18);
			this.lblNoWindowsRss.TabIndex = 5;
			this.lblNoWindowsRss.Text = "The Windows RSS Platform is not installed on this computer.";
			this.lblNoWindowsRss.Visible = false;
			// 
			// chkNotifier
			// 
			this.chkNotifier.Location = new System.Drawing.Point(12, 175);
			this.chkNotifier.Name = "chkNotifier";
			this.chkNotifier.Size = new System.Drawing.Size(469, 20);
			this.chkNotifier.TabIndex = 1;
			this.chkNotifier.Text = "Enable the GarbeBex Desktop Notifier (shows new items from GarbeBex)";
			this.chkNotifier.UseVisualStyleBackColor = true;
			// 
			// cwIntroPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.lblWelcome);
			this.Controls.Add(this.lblFeatures);
			this.Controls.Add(this.chkWindowsSync);
			this.Controls.Add(this.lblNoWindowsRss);
			this.Controls.Add(this.chkNotifier);
			this.Name = "cwIntroPage";
			this.Controls.SetChildIndex(this.chkNotifier, 0);
			this.Controls.SetChildIndex(this.lblNoWindowsRss, 0);
			this.Controls.SetChildIndex(this.chkWindowsSync, 0);
			this.Controls.SetChildIndex(this.lblFeatures, 0);
			this.Controls.SetChildIndex(this.lblWelcome, 0);
			this.ResumeLayout(false);
		}
		#endregion

		#region cwBasePage Members

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			// Wizard must be a ConfigurationWizardForm here, or the cast throws.
			bool wrpAvailable = ((ConfigurationWizardForm) Wizard).WindowsRssPlatformAvailable;

			chkWindowsSync.Enabled = wrpAvailable;
			// A saved enableWindowsSync of true shows unchecked when the platform is missing, and
			// the next Next then writes false back to Config.
			chkWindowsSync.Checked = wrpAvailable && Config.enableWindowsSync;
			lblNoWindowsRss.Visible = !wrpAvailable;
			chkNotifier.Checked = Config.enableTrayReader;

			// Only Next, since there is no earlier page to go Back to.
			Wizard.SetWizardButtons(WizardBase.WizardButton.Next);

			return true;
		}

		protected internal override string OnWizardNext()
		{
			ConfigurationWizardForm wizard = (ConfigurationWizardForm) Wizard;

			Config.enableWindowsSync = chkWindowsSync.Checked;
			// Pages are added or removed on every Next, so going Back and changing a choice
			// updates the page list.
			if (chkWindowsSync.Checked)
				wizard.AddWPSyncPages();
			else
				wizard.RemoveWPSyncPages();

			Config.enableTrayReader = chkNotifier.Checked;
			if (chkNotifier.Checked)
				wizard.AddNotifierPages();
			else
				wizard.RemoveNotifierPages();

			return "";
		}
		#endregion
	}
}
