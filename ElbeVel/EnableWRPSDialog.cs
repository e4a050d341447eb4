/*
 * Modal Yes/No prompt whose answer comes from the buttons' DialogResult values, with Enter meaning
 * Yes and Escape meaning No; the caller reads DoNotShowMessageAgain after it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeVel
{
	/// <summary>
	/// Asked at start when the Windows RSS Platform has newly appeared: Yes runs the Windows sync
	/// set-up, No keeps it off. DoNotShowMessageAgain is saved whichever button is pressed.
	/// </summary>
	public class EnableWRPSDialog : Form
	{
		private Label lblMessage;
		private CheckBox chkDoNotShow;
		private Button btnYes;
		private Button btnNo;

		public EnableWRPSDialog()
		{
			InitializeComponent();
		}

		public bool DoNotShowMessageAgain
		{
			get { return chkDoNotShow.Checked; }
		}

		private void InitializeComponent()
		{
			this.lblMessage = new Label();
			this.chkDoNotShow = new CheckBox();
			this.btnYes = new Button();
			this.btnNo = new Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new Point(12, 9);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new Size(336, 84);
			this.lblMessage.Text = "The Windows RSS Platform is now installed on this computer. GarbeBex Desktop can keep its feed list in sync with your GarbeBex subscriptions.\r\n\r\nWould you like to set up Windows synchronization now?";
			// 
			// chkDoNotShow
			// 
			this.chkDoNotShow.Location = new Point(12, 98);
			this.chkDoNotShow.Name = "chkDoNotShow";
			this.chkDoNotShow.Size = new Size(200, 20);
			this.chkDoNotShow.TabIndex = 2;
			this.chkDoNotShow.Text = "Do not show this message again";
			// 
			// btnYes
			// 
			this.btnYes.DialogResult = DialogResult.Yes;
			this.btnYes.Location = new Point(192, 126);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new Size(75, 23);
			this.btnYes.TabIndex = 0;
			this.btnYes.Text = "Yes";
			// 
			// btnNo
			// 
			this.btnNo.DialogResult = DialogResult.No;
			this.btnNo.Location = new Point(273, 126);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new Size(75, 23);
			this.btnNo.TabIndex = 1;
			this.btnNo.Text = "No";
			// 
			// EnableWRPSDialog
			// 
			this.AcceptButton = this.btnYes;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnNo;
			this.ClientSize = new Size(360, 160);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.chkDoNotShow);
			this.Controls.Add(this.btnYes);
			this.Controls.Add(this.btnNo);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EnableWRPSDialog";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "GarbeBex Desktop";
			this.ResumeLayout(false);
		}
	}
}
