/*
 * Error form whose constructor fills the title and text from an exception and whose three buttons
 * close it with Retry, Abort or Cancel for the caller to act on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeVel
{
	/// <summary>
	/// Shows the pending service error. Retry means "Configure..." (MainForm opens the Options on
	/// the General tab), Abort means "Submit Support Request", Cancel ignores the error.
	/// </summary>
	public class WebServiceErrorDialog : Form
	{
		private Label lblTitle;
		private TextBox txtError;
		private Button btnConfigure;
		private Button btnSupport;
		private Button btnIgnore;

		public WebServiceErrorDialog(Exception ex)
		{
			InitializeComponent();
			// A null exception leaves the default title and an empty text box.
			if (ex is NGConnectionException)
			{
				lblTitle.Text = ((NGConnectionException)ex).ShortMessage;
				txtError.Text = ((NGConnectionException)ex).FriendlyMessage;
			}
			else if (ex != null)
			{
				txtError.Text = ex.Message;
			}
		}

		private void InitializeComponent()
		{
			this.lblTitle = new Label();
			this.txtError = new TextBox();
			this.btnConfigure = new Button();
			this.btnSupport = new Button();
			this.btnIgnore = new Button();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new Font(this.Font, FontStyle.Bold);
			this.lblTitle.Location = new Point(12, 9);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new Size(376, 20);
			this.lblTitle.Text = "GarbeBex Desktop could not reach the GarbeBex service";
			// 
			// txtError
			// 
			this.txtError.Location = new Point(12, 32);
			this.txtError.Multiline = true;
			this.txtError.Name = "txtError";
			this.txtError.ReadOnly = true;
			this.txtError.ScrollBars = ScrollBars.Vertical;
			this.txtError.Size = new Size(376, 90);
			this.txtError.TabStop = false;
			// 
			// btnConfigure
			// 
			this.btnConfigure.DialogResult = DialogResult.Retry;
			this.btnConfigure.Location = new Point(12, 132);
			this.btnConfigure.Name = "btnConfigure";
			this.btnConfigure.Size = new Size(100, 23);
			this.btnConfigure.TabIndex = 0;
			this.btnConfigure.Text = "Configure...";
			// 
			// btnSupport
			// 
			this.btnSupport.DialogResult = DialogResult.Abort;
			this.btnSupport.Location = new Point(118, 132);
			this.btnSupport.Name = "btnSupport";
			this.btnSupport.Size = new Size(164, 23);
			this.btnSupport.TabIndex = 1;
			this.btnSupport.Text = "Submit Support Request...";
			// 
			// btnIgnore
			// 
			this.btnIgnore.DialogResult = DialogResult.Cancel;
			this.btnIgnore.Location = new Point(288, 132);
			this.btnIgnore.Name = "btnIgnore";
			this.btnIgnore.Size = new Size(100, 23);
			this.btnIgnore.TabIndex = 2;
			this.btnIgnore.Text = "Ignore";
			// 
			// WebServiceErrorDialog
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnIgnore;
			this.ClientSize = new Size(400, 166);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.txtError);
			this.Controls.Add(this.btnConfigure);
			this.Controls.Add(this.btnSupport);
			this.Controls.Add(this.btnIgnore);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WebServiceErrorDialog";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "GarbeBex Desktop Error";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
