/*
 * Multiline message form closed by OK or Cancel through their DialogResult values; it has no
 * AcceptButton, so Enter adds a line to the message instead of closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeVel
{
	/// <summary>
	/// Asks for the text of a support request. On OK MainForm mails Message together with the
	/// event log and the program's log and settings files.
	/// </summary>
	public class SupportRequestDialog : Form
	{
		private Label lblInfo;
		private TextBox txtMessage;
		private Button btnOk;
		private Button btnCancel;

		public SupportRequestDialog()
		{
			InitializeComponent();
		}

		public string Message
		{
			get { return txtMessage.Text; }
		}

		private void InitializeComponent()
		{
			this.lblInfo = new Label();
			this.txtMessage = new TextBox();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new Point(12, 9);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new Size(376, 44);
			this.lblInfo.Text = "Please describe the problem. Your message opens in your e-mail program together with the event log and the program's log and settings files.";
			// 
			// txtMessage
			// 
			this.txtMessage.AcceptsReturn = true;
			this.txtMessage.Location = new Point(12, 56);
			this.txtMessage.Multiline = true;
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.ScrollBars = ScrollBars.Vertical;
			this.txtMessage.Size = new Size(376, 150);
			this.txtMessage.TabIndex = 0;
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = DialogResult.OK;
			this.btnOk.Location = new Point(232, 214);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(75, 23);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(313, 214);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// SupportRequestDialog
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(400, 246);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.txtMessage);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SupportRequestDialog";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Submit Support Request";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
