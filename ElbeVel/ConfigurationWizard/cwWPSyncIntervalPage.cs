/*
 * Wizard page that shows Config.syncInterval and Config.skipMSDownloads when it becomes active and
 * writes them back when Next is pressed. OnSetActive copies both values from Config into the
 * spinner and the checkbox and offers Back and Next. OnWizardNext may first show
 * SkipMSDLWarningMessageDialog, which can also update Config.showSkipMSDownloadWarning, and then
 * saves both controls. Config is the only state the two methods share, so edits made on the page
 * reach it only through OnWizardNext.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using GarbeBex.Data;
using GarbeBex.SyncManager;
using GarbeBex.WebFeedAPI;
using ElbeVel;
using ElbeVel.Framework;

namespace ElbeVel.ConfigurationWizard
{
	/// <summary>
	/// Page that edits Config.syncInterval, in minutes from 5 to 500, and Config.skipMSDownloads.
	/// </summary>
	public class cwWPSyncIntervalPage : ElbeVel.ConfigurationWizard.cwBasePage
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown numInterval;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox chkSkipMSDownload;

		public cwWPSyncIntervalPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region cwBasePage Members

		protected internal override bool OnSetActive()
		{
			// When the base page refuses activation, the controls are left as they were and Config
			// is not read.
			if (!base.OnSetActive()) return false;

			// The stored interval must lie within 5 to 500, or setting Value throws.
			this.numInterval.Value = Config.syncInterval;
			this.chkSkipMSDownload.Checked = Config.skipMSDownloads;
			Wizard.SetWizardButtons(WizardBase.WizardButton.Back | WizardBase.WizardButton.Next);

			return true;
		}

		protected internal override string OnWizardNext()
		{
			// The warning appears only when skipping is chosen and the warning has not been
			// suppressed.
			if ( chkSkipMSDownload.Checked && Config.showSkipMSDownloadWarning)
			{
				SkipMSDLWarningMessageDialog msgBox = new SkipMSDLWarningMessageDialog();
				DialogResult result = msgBox.ShowDialog();
				// The don't-show-again choice is saved whichever button closes the dialog.
				Config.showSkipMSDownloadWarning = !msgBox.DoNotShowMessageAgain;
				// DoNotShowMessageAgain is read on the line above, before the dialog is disposed
				// here.
				msgBox.Dispose();

				// Any answer but Yes returns null before either setting is written, so nothing on
				// this page is saved.
				if (result != DialogResult.Yes)
					return null;

			}

			// The spinner has no decimal places, so a value such as 60 prints as "60" and parses
			// back to the int 60.
			Config.syncInterval = int.Parse(this.numInterval.Value.ToString());
			Config.skipMSDownloads = chkSkipMSDownload.Checked;

			// The empty string is returned only on the path that has written both settings.
			return "";
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.numInterval = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.chkSkipMSDownload = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.numInterval)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Text = "GarbeBex / Windows RSS Platform Synchronization Interval";
			// 
			// subtitleLabel
			// 
			this.subtitleLabel.Text = "How often should GarbeBex synchronize with the Windows RSS Platform?";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(9, 55);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(463, 34);
			this.label1.TabIndex = 1;
			this.label1.Text = "Periodically, GarbeBex Desktop needs to download information from your GarbeBex" +
				" account in order to keep the Windows RSS Platform synchronized.";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(108, 123);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(55, 18);
			this.label4.TabIndex = 9;
			this.label4.Text = "minutes";
			// 
			// numInterval
			// 
			this.numInterval.Location = new System.Drawing.Point(50, 121);
			this.numInterval.Maximum = new System.Decimal(new int[] {
																		500,
																		0,
																		0,
																		0});
			this.numInterval.Minimum = new System.Decimal(new int[] {
																		5,
																		0,
																		0,
																		0});
			this.numInterval.Name = "numInterval";
			this.numInterval.Size = new System.Drawing.Size(52, 20);
			this.numInterval.TabIndex = 0;
			this.numInterval.Value = new System.Decimal(new int[] {
																	  60,
																	  0,
																	  0,
																	  0});
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(9, 123);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(39, 18);
			this.label3.TabIndex = 7;
			this.label3.Text = "Every";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(9, 99);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(355, 18);
			this.label2.TabIndex = 6;
			this.label2.Text = "How often would you like to synchronize your GarbeBex Account?";
			// 
			// chkSkipMSDownload
			// 
			this.chkSkipMSDownload.AutoSize = true;
			this.chkSkipMSDownload.Location = new System.Drawing.Point(12, 147);
			this.chkSkipMSDownload.Name = "chkSkipMSDownload";
			this.chkSkipMSDownload.Size = new System.Drawing.Size(323, 17);
			this.chkSkipMSDownload.TabIndex = 1;
			this.chkSkipMSDownload.Text = "Do not ask Windows to download feeds during synchronization";
			this.chkSkipMSDownload.UseVisualStyleBackColor = true;
			// 
			// cwWPSyncIntervalPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.chkSkipMSDownload);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.numInterval);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "cwWPSyncIntervalPage";
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.numInterval, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.chkSkipMSDownload, 0);
			((System.ComponentModel.ISupportInitialize)(this.numInterval)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
