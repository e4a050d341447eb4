using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeVel.TrayAlert
{
	public delegate void CloseStatusDialogDelegate();

	/// <summary>
	/// Modal "please wait" box shown while a worker thread talks to the service. Its ShowDialog
	/// blocks the caller until the worker calls CloseStatusDialog through Invoke. The callers create
	/// this box before they start the worker and show it after, so the handle is made in the
	/// constructor (Invoke works at once) and a close that comes before the box is shown is kept
	/// for OnShown. It closes through DialogResult: under Mono, Close is ignored while another
	/// modal form (the caller) is still the active one, as it is just after the box is shown.
	/// </summary>
	public class StatusDialog : Form
	{
		private Label lblStatus;
		private ProgressBar pbWorking;
		private bool closeRequested = false;

		public StatusDialog()
		{
			InitializeComponent();
			IntPtr handle = this.Handle;
		}

		public string StatusTitle
		{
			set { this.Text = value; }
		}

		public string StatusMsg
		{
			set { lblStatus.Text = value; }
		}

		public void CloseStatusDialog()
		{
			closeRequested = true;
			if (this.Visible)
				this.DialogResult = DialogResult.Cancel;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (closeRequested)
				this.DialogResult = DialogResult.Cancel;
		}

		private void InitializeComponent()
		{
			this.lblStatus = new Label();
			this.pbWorking = new ProgressBar();
			this.SuspendLayout();
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new Point(12, 12);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new Size(260, 20);
			this.lblStatus.TabIndex = 0;
			// 
			// pbWorking
			// 
			this.pbWorking.Location = new Point(12, 38);
			this.pbWorking.MarqueeAnimationSpeed = 50;
			this.pbWorking.Name = "pbWorking";
			this.pbWorking.Size = new Size(260, 16);
			this.pbWorking.Style = ProgressBarStyle.Marquee;
			this.pbWorking.TabIndex = 1;
			// 
			// StatusDialog
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(284, 66);
			this.ControlBox = false;
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.pbWorking);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StatusDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
