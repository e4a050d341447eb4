/*
 * Modal warning form that closes with DialogResult.Yes or DialogResult.No from its buttons, with
 * Enter choosing Yes and Escape choosing No. cwWPSyncIntervalPage shows it with ShowDialog, reads
 * DoNotShowMessageAgain, then disposes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElbeVel.Framework
{
	/// <summary>
	/// Asks whether Windows should really not be asked to download the feeds during
	/// synchronization. Yes or No closes it; DoNotShowMessageAgain tells whether the user
	/// wants no more of this warning.
	/// </summary>
	public class SkipMSDLWarningMessageDialog : Form
	{
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.CheckBox chkDoNotShow;
		private System.Windows.Forms.Button btnYes;
		private System.Windows.Forms.Button btnNo;
		private System.ComponentModel.IContainer components = null;

		public SkipMSDLWarningMessageDialog()
		{
			InitializeComponent();
		}

		public bool DoNotShowMessageAgain
		{
			get
			{
				// Reads the checkbox at call time, so it reflects the state the dialog was closed
				// with.
				return chkDoNotShow.Checked;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.chkDoNotShow = new System.Windows.Forms.CheckBox();
			this.btnYes = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(12, 12);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(376, 70);
			this.lblMessage.TabIndex = 3;
			this.lblMessage.Text = "If Windows is not asked to download your feeds during synchronization, the Windows " +
				"RSS Platform shows new items only after it updates the feeds on its own schedule.\r\n\r\n" +
				"Do you want to skip these downloads?";
			// 
			// chkDoNotShow
			// 
			this.chkDoNotShow.Location = new System.Drawing.Point(15, 88);
			this.chkDoNotShow.Name = "chkDoNotShow";
			this.chkDoNotShow.Size = new System.Drawing.Size(373, 20);
			this.chkDoNotShow.TabIndex = 2;
			this.chkDoNotShow.Text = "Do not show this message again";
			this.chkDoNotShow.UseVisualStyleBackColor = true;
			// 
			// btnYes
			// 
			this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnYes.Location = new System.Drawing.Point(232, 117);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(75, 23);
			this.btnYes.TabIndex = 0;
			this.btnYes.Text = "&Yes";
			// 
			// btnNo
			// 
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnNo.Location = new System.Drawing.Point(313, 117);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(75, 23);
			this.btnNo.TabIndex = 1;
			this.btnNo.Text = "&No";
			// 
			// SkipMSDLWarningMessageDialog
			// 
			this.AcceptButton = this.btnYes;
			this.CancelButton = this.btnNo;
			this.ClientSize = new System.Drawing.Size(400, 152);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.chkDoNotShow);
			this.Controls.Add(this.btnYes);
			this.Controls.Add(this.btnNo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SkipMSDLWarningMessageDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Skip Windows Downloads";
			this.ResumeLayout(false);
		}
	}
}
