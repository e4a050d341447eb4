/*
 * Maps AlertConfig's three enum settings onto three groups of radio buttons and its two intervals
 * onto number boxes. The radio buttons in each group box exclude each other, so one choice per
 * group is read back. The designer's default checks are overwritten whenever the page is shown.
 * Which buttons are enabled depends on ConfigFlags, and Back leads to the sync interval page or
 * the login page according to Config.enableWindowsSync.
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
	/// Wizard page that loads the tray alert settings from AlertConfig when shown and writes them
	/// back on Next. The controls show seconds and minutes, while AlertConfig stores milliseconds.
	/// </summary>
	public class cwNotifierOptionsPage : ElbeVel.ConfigurationWizard.cwBasePage
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Three group boxes: groupBox1 holds the alert style and both number boxes, groupBox4 the
		/// post detail, and groupBox2 which items to show.
		/// </summary>
		private void InitializeComponent()
		{
			this.label11 = new System.Windows.Forms.Label();
			this.numAlertCheck = new System.Windows.Forms.NumericUpDown();
			this.label12 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.rbShowNew = new System.Windows.Forms.RadioButton();
			this.rbShowUnread = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbNoNotifiy = new System.Windows.Forms.RadioButton();
			this.label9 = new System.Windows.Forms.Label();
			this.numShowAlertFor = new System.Windows.Forms.NumericUpDown();
			this.label10 = new System.Windows.Forms.Label();
			this.rbPopup = new System.Windows.Forms.RadioButton();
			this.rbFade = new System.Windows.Forms.RadioButton();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.rbTitles = new System.Windows.Forms.RadioButton();
			this.rbSummary = new System.Windows.Forms.RadioButton();
			this.rbFullPost = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.numAlertCheck)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numShowAlertFor)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Text = "GarbeBex Desktop Notifier Configuration";
			// 
			// subtitleLabel
			// 
			this.subtitleLabel.Text = "GarbeBex Desktop Notification Configuration Options";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(171, 145);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(50, 13);
			this.label11.TabIndex = 2;
			this.label11.Text = "Minute(s)";
			// 
			// numAlertCheck
			// 
			this.numAlertCheck.Location = new System.Drawing.Point(123, 143);
			this.numAlertCheck.Minimum = new System.Decimal(new int[] {
																		  1,
																		  0,
																		  0,
																		  0});
			this.numAlertCheck.Name = "numAlertCheck";
			this.numAlertCheck.Size = new System.Drawing.Size(42, 20);
			this.numAlertCheck.TabIndex = 4;
			this.numAlertCheck.Value = new System.Decimal(new int[] {
																		1,
																		0,
																		0,
																		0});
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(9, 145);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(109, 13);
			this.label12.TabIndex = 0;
			this.label12.Text = "Check for items every";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.rbShowNew);
			this.groupBox2.Controls.Add(this.rbShowUnread);
			this.groupBox2.Location = new System.Drawing.Point(251, 154);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(231, 65);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Item Options";
			// 
			// rbShowNew
			// 
			this.rbShowNew.AutoSize = true;
			this.rbShowNew.Location = new System.Drawing.Point(6, 39);
			this.rbShowNew.Name = "rbShowNew";
			this.rbShowNew.Size = new System.Drawing.Size(129, 17);
			this.rbShowNew.TabIndex = 3;
			this.rbShowNew.TabStop = true;
			this.rbShowNew.Text = "Only Show New Items";
			this.rbShowNew.UseVisualStyleBackColor = true;
			// 
			// rbShowUnread
			// 
			this.rbShowUnread.AutoSize = true;
			this.rbShowUnread.Checked = true;
			this.rbShowUnread.Location = new System.Drawing.Point(6, 19);
			this.rbShowUnread.Name = "rbShowUnread";
			this.rbShowUnread.Size = new System.Drawing.Size(132, 17);
			this.rbShowUnread.TabIndex = 2;
			this.rbShowUnread.TabStop = true;
			this.rbShowUnread.Text = "Show All Unread Items";
			this.rbShowUnread.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Controls.Add(this.rbNoNotifiy);
			this.groupBox1.Controls.Add(this.numAlertCheck);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.label12);
			this.groupBox1.Controls.Add(this.numShowAlertFor);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.rbPopup);
			this.groupBox1.Controls.Add(this.rbFade);
			this.groupBox1.Location = new System.Drawing.Point(12, 48);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(228, 171);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Notifier Options";
			// 
			// rbNoNotifiy
			// 
			this.rbNoNotifiy.Location = new System.Drawing.Point(6, 65);
			this.rbNoNotifiy.Name = "rbNoNotifiy";
			this.rbNoNotifiy.Size = new System.Drawing.Size(216, 30);
			this.rbNoNotifiy.TabIndex = 2;
			this.rbNoNotifiy.Text = "No Notifications (just change icon when new items are available)";
			this.rbNoNotifiy.UseVisualStyleBackColor = true;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(167, 111);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(55, 13);
			this.label9.TabIndex = 4;
			this.label9.Text = "Second(s)";
			// 
			// numShowAlertFor
			// 
			this.numShowAlertFor.Location = new System.Drawing.Point(123, 109);
			this.numShowAlertFor.Maximum = new System.Decimal(new int[] {
																			60,
																			0,
																			0,
																			0});
			this.numShowAlertFor.Minimum = new System.Decimal(new int[] {
																			1,
																			0,
																			0,
																			0});
			this.numShowAlertFor.Name = "numShowAlertFor";
			this.numShowAlertFor.Size = new System.Drawing.Size(41, 20);
			this.numShowAlertFor.TabIndex = 3;
			this.numShowAlertFor.Value = new System.Decimal(new int[] {
																		  1,
																		  0,
																		  0,
																		  0});
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(9, 111);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(112, 13);
			this.label10.TabIndex = 2;
			this.label10.Text = "Display Notification for";
			// 
			// rbPopup
			// 
			this.rbPopup.Location = new System.Drawing.Point(6, 39);
			this.rbPopup.Name = "rbPopup";
			this.rbPopup.Size = new System.Drawing.Size(120, 30);
			this.rbPopup.TabIndex = 1;
			this.rbPopup.Text = "Pop-up Notifications";
			this.rbPopup.UseVisualStyleBackColor = true;
			// 
			// rbFade
			// 
			this.rbFade.Checked = true;
			this.rbFade.Location = new System.Drawing.Point(6, 15);
			this.rbFade.Name = "rbFade";
			this.rbFade.Size = new System.Drawing.Size(121, 30);
			this.rbFade.TabIndex = 0;
			this.rbFade.TabStop = true;
			this.rbFade.Text = "Fade-in Notifications";
			this.rbFade.UseVisualStyleBackColor = true;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.rbTitles);
			this.groupBox4.Controls.Add(this.rbSummary);
			this.groupBox4.Controls.Add(this.rbFullPost);
			this.groupBox4.Location = new System.Drawing.Point(251, 48);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(231, 95);
			this.groupBox4.TabIndex = 1;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Display Options";
			// 
			// rbTitles
			// 
			this.rbTitles.Location = new System.Drawing.Point(6, 65);
			this.rbTitles.Name = "rbTitles";
			this.rbTitles.Size = new System.Drawing.Size(216, 17);
			this.rbTitles.TabIndex = 2;
			this.rbTitles.Text = "Show Post Title";
			this.rbTitles.UseVisualStyleBackColor = true;
			// 
			// rbSummary
			// 
			this.rbSummary.Location = new System.Drawing.Point(6, 43);
			this.rbSummary.Name = "rbSummary";
			this.rbSummary.Size = new System.Drawing.Size(150, 17);
			this.rbSummary.TabIndex = 1;
			this.rbSummary.Text = "Show Post Summary";
			this.rbSummary.UseVisualStyleBackColor = true;
			// 
			// rbFullPost
			// 
			this.rbFullPost.Checked = true;
			this.rbFullPost.Location = new System.Drawing.Point(6, 21);
			this.rbFullPost.Name = "rbFullPost";
			this.rbFullPost.Size = new System.Drawing.Size(121, 17);
			this.rbFullPost.TabIndex = 0;
			this.rbFullPost.TabStop = true;
			this.rbFullPost.Text = "Show Full Post";
			this.rbFullPost.UseVisualStyleBackColor = true;
			// 
			// cwNotifierOptionsPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "cwNotifierOptionsPage";
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.groupBox2, 0);
			this.Controls.SetChildIndex(this.groupBox4, 0);
			((System.ComponentModel.ISupportInitialize)(this.numAlertCheck)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numShowAlertFor)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);
		}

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

		private System.Windows.Forms.Label label11;
		/// <summary>
		/// Check interval in whole minutes, at least 1; AlertConfig.AlertInterval holds it in
		/// milliseconds.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numAlertCheck;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton rbShowNew;
		private System.Windows.Forms.RadioButton rbShowUnread;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rbNoNotifiy;
		private System.Windows.Forms.Label label9;
		/// <summary>
		/// Display time in whole seconds, 1 to 60; AlertConfig.AlertShowInterval holds it in
		/// milliseconds.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numShowAlertFor;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.RadioButton rbPopup;
		private System.Windows.Forms.RadioButton rbFade;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.RadioButton rbTitles;
		private System.Windows.Forms.RadioButton rbSummary;
		private System.Windows.Forms.RadioButton rbFullPost;

		public cwNotifierOptionsPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region cwBasePage Members

		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive()) return false;

			this.rbFade.Checked = AlertConfig.NotifyShow == TrayAlert.NotifyShowType.FADE;
			this.rbNoNotifiy.Checked = AlertConfig.NotifyShow == TrayAlert.NotifyShowType.NONE;
			// If NotifyShow matches none of the three values, all three buttons end up unchecked.
			this.rbPopup.Checked = AlertConfig.NotifyShow == TrayAlert.NotifyShowType.POPUP;

			// AlertShowInterval is in milliseconds, so integer division gives whole seconds, e.g.
			// 5000 -> 5. The result must lie in 1 to 60, or setting Value throws.
			this.numShowAlertFor.Value = AlertConfig.AlertShowInterval/1000;

			this.rbShowNew.Checked = AlertConfig.PostShow == TrayAlert.PostShowType.SHOW_ONLY_NEW;
			this.rbShowUnread.Checked = AlertConfig.PostShow == TrayAlert.PostShowType.SHOW_ALL_UNREAD;

			this.rbFullPost.Checked = AlertConfig.DisplayOption == TrayAlert.DisplayType.FULL;
			this.rbSummary.Checked = AlertConfig.DisplayOption == TrayAlert.DisplayType.SUMMARY;
			this.rbTitles.Checked = AlertConfig.DisplayOption == TrayAlert.DisplayType.HEADLINE;

			// AlertInterval is in milliseconds, e.g. 300000 -> 5 minutes. No Maximum is set, so
			// the control allows only 1 to 100, and a value outside that throws.
			this.numAlertCheck.Value = AlertConfig.AlertInterval/(60 * 1000);

			
			// Back is enabled only when either of the two lowest bits of ConfigFlags is set.
			if ((this.ConfigFlags & ConfigurationWizardForm.FULL_CONFIG) > 0)
			{
				Wizard.SetWizardButtons(WizardBase.WizardButton.Back | WizardBase.WizardButton.Next);
			}
			else
			{
				Wizard.SetWizardButtons(WizardBase.WizardButton.Next);
			}
			
			return true;
		}

		protected internal override string OnWizardNext()
		{
			// If no button in this group is checked, NotifyShow keeps its earlier value; the same
			// holds for PostShow below.
			if (this.rbFade.Checked)
			{
				AlertConfig.NotifyShow = TrayAlert.NotifyShowType.FADE;
			}
			else if (this.rbNoNotifiy.Checked) 
			{
				AlertConfig.NotifyShow = TrayAlert.NotifyShowType.NONE;	
			}
			else if (this.rbPopup.Checked) 
			{
				AlertConfig.NotifyShow = TrayAlert.NotifyShowType.POPUP;	
			}

			// Seconds back to milliseconds, e.g. 5 -> 5000.
			AlertConfig.AlertShowInterval = (int.Parse(this.numShowAlertFor.Value.ToString()) * 1000);
			
			if (this.rbShowNew.Checked)
			{
				AlertConfig.PostShow = TrayAlert.PostShowType.SHOW_ONLY_NEW;
			}
			else if (this.rbShowUnread.Checked) 
			{
				AlertConfig.PostShow = TrayAlert.PostShowType.SHOW_ALL_UNREAD;	
			}

			// Unlike the other two groups, DisplayOption always gets a value: anything but Full or
			// Summary becomes HEADLINE.
			if (this.rbFullPost.Checked)
			{
				AlertConfig.DisplayOption = TrayAlert.DisplayType.FULL;
			}
			else if (this.rbSummary.Checked) 
			{
				AlertConfig.DisplayOption = TrayAlert.DisplayType.SUMMARY;	
			}
			else
			{
				AlertConfig.DisplayOption = TrayAlert.DisplayType.HEADLINE;	
			}

			// Minutes back to milliseconds, e.g. 5 -> 300000; the control's upper limit of 100
			// gives 6000000, well within int.
			AlertConfig.AlertInterval = (int.Parse(this.numAlertCheck.Value.ToString()) * (60 * 1000));

			return "";
		}

		/// <summary>
		/// Returns the name of the previous page. The sync interval page is used only when Windows
		/// sync is enabled.
		/// </summary>
		protected internal override string OnWizardBack()
		{
			// The returned strings are page names for the wizard to go to; with sync off, Back
			// goes straight to the login page, as cwFinishPage also does.
			if (Config.enableWindowsSync)
			{
				return "cwWPSyncIntervalPage";
			}
			else
			{
				return "cwCredentialsPage";
			}
		}
		#endregion
	}
}
