/*
 * Shows a read-only summary of the choices held in Config and enables Finish. The text is rebuilt
 * on every activation, so changes made after going Back appear, and OnWizardBack changes the
 * previous page in only one case.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElbeVel.ConfigurationWizard
{
	/// <summary>
	/// Last page in every mode: sums up the choices; Finish closes the wizard with OK.
	/// </summary>
	public class cwFinishPage : ElbeVel.ConfigurationWizard.cwBasePage
	{
		private System.Windows.Forms.Label lblSummary;
		private System.Windows.Forms.Label lblClickFinish;
		private System.ComponentModel.IContainer components = null;

		public cwFinishPage()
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
			this.lblSummary = new System.Windows.Forms.Label();
			this.lblClickFinish = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Text = "GarbeBex Desktop Configuration Complete";
			// 
			// subtitleLabel
			// 
			this.subtitleLabel.Text = "GarbeBex Desktop is ready to start.";
			// 
			// lblSummary
			// 
			this.lblSummary.Location = new System.Drawing.Point(9, 55);
			this.lblSummary.Name = "lblSummary";
			this.lblSummary.Size = new System.Drawing.Size(472, 150);
			this.lblSummary.TabIndex = 0;
			// 
			// lblClickFinish
			// 
			this.lblClickFinish.Location = new System.Drawing.Point(9, 215);
			this.lblClickFinish.Name = "lblClickFinish";
			this.lblClickFinish.Size = new System.Drawing.Size(472, 30);
			this.lblClickFinish.TabIndex = 1;
			this.lblClickFinish.Text = "Click Finish to save these settings, or Back to change them.";
			// 
			// cwFinishPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.lblSummary);
			this.Controls.Add(this.lblClickFinish);
			this.Name = "cwFinishPage";
			this.Controls.SetChildIndex(this.lblClickFinish, 0);
			this.Controls.SetChildIndex(this.lblSummary, 0);
			this.ResumeLayout(false);
		}
		#endregion

		#region cwBasePage Members

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			// Starts with a heading and a blank line; each setting below adds one line ending in
			// \r\n, which the Label shows as a line break.
			System.Text.StringBuilder summary = new System.Text.StringBuilder("Your settings:\r\n\r\n");
			// Equality, not a bit test: the login line appears only when ConfigFlags equals
			// FULL_CONFIG exactly, so flags with further bits set skip it.
			if (ConfigFlags == ConfigurationWizardForm.FULL_CONFIG)
			{
				if (Config.UseDefaultCredentials)
					summary.Append("GarbeBex login: your Windows login\r\n");
				else
					summary.Append("GarbeBex login: " + Config.UserName + "\r\n");
			}
			if (Config.enableWindowsSync)
			{
				summary.Append("Windows RSS Platform synchronization: on\r\n");
				// Any InitialSubscriptionSource value other than WebFeeds or GarbeBex is reported
				// as a merge.
				switch (Config.subscriptionChoice)
				{
					case GarbeBex.Data.Configuration.InitialSubscriptionSource.WebFeeds :
						summary.Append("First synchronization: replace the GarbeBex subscriptions with the Windows feeds\r\n");
						break;
					case GarbeBex.Data.Configuration.InitialSubscriptionSource.GarbeBex :
						summary.Append("First synchronization: replace the Windows feeds with the GarbeBex subscriptions\r\n");
						break;
					default :
						summary.Append("First synchronization: merge the GarbeBex subscriptions and the Windows feeds\r\n");
						break;
				}
			}
			else
			{
				summary.Append("Windows RSS Platform synchronization: off\r\n");
			}
			summary.Append("GarbeBex Desktop Notifier: " + (Config.enableTrayReader ? "on" : "off") + "\r\n");
			lblSummary.Text = summary.ToString();

			Wizard.SetWizardButtons(WizardBase.WizardButton.Back | WizardBase.WizardButton.Finish);

			return true;
		}

		/// <summary>
		/// In the full wizard without Windows sync the page before this one is the connection
		/// test, which moves on by itself, so Back goes to the login page.
		/// </summary>
		protected internal override string OnWizardBack()
		{
			if (ConfigFlags == ConfigurationWizardForm.FULL_CONFIG && !Config.enableWindowsSync)
				return "cwCredentialsPage";

			// In every other case, including any ConfigFlags other than FULL_CONFIG, an empty
			// string keeps the wizard's normal previous page.
			return "";
		}
		#endregion
	}
}
