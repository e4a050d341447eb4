using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElbeVel.ConfigurationWizard
{
	/// <summary>
	/// Introduces Windows RSS Platform sync and asks how the first sync treats the two lists:
	/// merge them (Merge), replace the GarbeBex subscriptions with the Windows feeds (WebFeeds),
	/// or replace the Windows feeds with the GarbeBex subscriptions (GarbeBex). The choice goes
	/// to Config.subscriptionChoice. In the full wizard Back skips the connection test page.
	/// </summary>
	public class cwWPSyncIntroIntialSyncPage : ElbeVel.ConfigurationWizard.cwBasePage
	{
		private System.Windows.Forms.Label lblIntro;
		private System.Windows.Forms.Label lblChoose;
		private System.Windows.Forms.RadioButton rbMerge;
		private System.Windows.Forms.RadioButton rbReplaceGarbeBex;
		private System.Windows.Forms.RadioButton rbReplaceWindows;
		private System.ComponentModel.IContainer components = null;

		public cwWPSyncIntroIntialSyncPage()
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
			this.lblIntro = new System.Windows.Forms.Label();
			this.lblChoose = new System.Windows.Forms.Label();
			this.rbMerge = new System.Windows.Forms.RadioButton();
			this.rbReplaceGarbeBex = new System.Windows.Forms.RadioButton();
			this.rbReplaceWindows = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Text = "GarbeBex / Windows RSS Platform Synchronization";
			// 
			// subtitleLabel
			// 
			this.subtitleLabel.Text = "How should the first synchronization start?";
			// 
			// lblIntro
			// 
			this.lblIntro.Location = new System.Drawing.Point(9, 55);
			this.lblIntro.Name = "lblIntro";
			this.lblIntro.Size = new System.Drawing.Size(472, 45);
			this.lblIntro.TabIndex = 10;
			this.lblIntro.Text = "GarbeBex Desktop keeps the feeds of the Windows RSS Platform, which Internet Explorer " +
				"and other programs share, in step with your GarbeBex subscriptions: folders, feeds and read items.";
			// 
			// lblChoose
			// 
			this.lblChoose.Location = new System.Drawing.Point(9, 105);
			this.lblChoose.Name = "lblChoose";
			this.lblChoose.Size = new System.Drawing.Size(472, 18);
			this.lblChoose.TabIndex = 11;
			this.lblChoose.Text = "What should the first synchronization do with the feeds already on each side?";
			// 
			// rbMerge
			// 
			this.rbMerge.Checked = true;
			this.rbMerge.Location = new System.Drawing.Point(12, 128);
			this.rbMerge.Name = "rbMerge";
			this.rbMerge.Size = new System.Drawing.Size(469, 20);
			this.rbMerge.TabIndex = 0;
			this.rbMerge.TabStop = true;
			this.rbMerge.Text = "Merge my GarbeBex subscriptions and my Windows feeds";
			this.rbMerge.UseVisualStyleBackColor = true;
			// 
			// rbReplaceGarbeBex
			// 
			this.rbReplaceGarbeBex.Location = new System.Drawing.Point(12, 153);
			this.rbReplaceGarbeBex.Name = "rbReplaceGarbeBex";
			this.rbReplaceGarbeBex.Size = new System.Drawing.Size(469, 20);
			this.rbReplaceGarbeBex.TabIndex = 1;
			this.rbReplaceGarbeBex.Text = "Replace my GarbeBex subscriptions with my Windows feeds";
			this.rbReplaceGarbeBex.UseVisualStyleBackColor = true;
			// 
			// rbReplaceWindows
			// 
			this.rbReplaceWindows.Location = new System.Drawing.Point(12, 178);
			this.rbReplaceWindows.Name = "rbReplaceWindows";
			this.rbReplaceWindows.Size = new System.Drawing.Size(469, 20);
			this.rbReplaceWindows.TabIndex = 2;
			this.rbReplaceWindows.Text = "Replace my Windows feeds with my GarbeBex subscriptions";
			this.rbReplaceWindows.UseVisualStyleBackColor = true;
			// 
			// cwWPSyncIntroIntialSyncPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.lblIntro);
			this.Controls.Add(this.lblChoose);
			this.Controls.Add(this.rbMerge);
			this.Controls.Add(this.rbReplaceGarbeBex);
			this.Controls.Add(this.rbReplaceWindows);
			this.Name = "cwWPSyncIntroIntialSyncPage";
			this.Controls.SetChildIndex(this.rbReplaceWindows, 0);
			this.Controls.SetChildIndex(this.rbReplaceGarbeBex, 0);
			this.Controls.SetChildIndex(this.rbMerge, 0);
			this.Controls.SetChildIndex(this.lblChoose, 0);
			this.Controls.SetChildIndex(this.lblIntro, 0);
			this.ResumeLayout(false);
		}
		#endregion

		#region cwBasePage Members

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			rbMerge.Checked = Config.subscriptionChoice == GarbeBex.Data.Configuration.InitialSubscriptionSource.Merge;
			rbReplaceGarbeBex.Checked = Config.subscriptionChoice == GarbeBex.Data.Configuration.InitialSubscriptionSource.WebFeeds;
			rbReplaceWindows.Checked = Config.subscriptionChoice == GarbeBex.Data.Configuration.InitialSubscriptionSource.GarbeBex;

			// In the full wizard the login pages come before this one; on its own (WRPS) it is
			// the first page.
			if (ConfigFlags == ConfigurationWizardForm.FULL_CONFIG)
				Wizard.SetWizardButtons(WizardBase.WizardButton.Back | WizardBase.WizardButton.Next);
			else
				Wizard.SetWizardButtons(WizardBase.WizardButton.Next);

			return true;
		}

		protected internal override string OnWizardNext()
		{
			if (rbReplaceGarbeBex.Checked)
				Config.subscriptionChoice = GarbeBex.Data.Configuration.InitialSubscriptionSource.WebFeeds;
			else if (rbReplaceWindows.Checked)
				Config.subscriptionChoice = GarbeBex.Data.Configuration.InitialSubscriptionSource.GarbeBex;
			else
				Config.subscriptionChoice = GarbeBex.Data.Configuration.InitialSubscriptionSource.Merge;

			return "";
		}

		/// <summary>
		/// Back goes to the login page: the connection test page in between runs its test again
		/// and moves on by itself.
		/// </summary>
		protected internal override string OnWizardBack()
		{
			return "cwCredentialsPage";
		}
		#endregion
	}
}
