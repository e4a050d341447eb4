using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ElbeVel
{
	/// <summary>
	/// The "Event Viewer" window: a read-only list of the user-friendly events MainForm logs, each
	/// line already time-stamped. A user's close only hides it, so the menu can show it again; the
	/// program's teardown sets AllowClose first to really close it.
	/// </summary>
	public class EventViewerDialog : Form
	{
		private TextBox txtEvents;
		private Button btnClose;
		private StringBuilder events = new StringBuilder();
		private bool allowClose = false;

		public EventViewerDialog()
		{
			InitializeComponent();
		}

		public bool AllowClose
		{
			set { allowClose = value; }
		}

		/// <summary>Every logged line, each after a line break, as appended to the support mail.</summary>
		public string CurrentEvents
		{
			get { return events.ToString(); }
		}

		/// <summary>Called on the UI thread with a time-stamped line.</summary>
		public void LogEvent(string line)
		{
			events.Append("\r\n").Append(line);
			txtEvents.AppendText((txtEvents.TextLength > 0 ? "\r\n" : "") + line);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (!allowClose && e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				this.Hide();
			}
			base.OnFormClosing(e);
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void InitializeComponent()
		{
			this.txtEvents = new TextBox();
			this.btnClose = new Button();
			this.SuspendLayout();
			// 
			// txtEvents
			// 
			this.txtEvents.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.txtEvents.BackColor = SystemColors.Window;
			this.txtEvents.Location = new Point(8, 8);
			this.txtEvents.Multiline = true;
			this.txtEvents.Name = "txtEvents";
			this.txtEvents.ReadOnly = true;
			this.txtEvents.ScrollBars = ScrollBars.Both;
			this.txtEvents.Size = new Size(476, 300);
			this.txtEvents.TabIndex = 0;
			this.txtEvents.WordWrap = false;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnClose.Location = new Point(409, 316);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(75, 23);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new EventHandler(this.btnClose_Click);
			// 
			// EventViewerDialog
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new Size(492, 347);
			this.Controls.Add(this.txtEvents);
			this.Controls.Add(this.btnClose);
			this.MinimumSize = new Size(300, 200);
			this.Name = "EventViewerDialog";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Event Viewer";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
