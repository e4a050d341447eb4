using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarbeBex.SyncManager;
using GarbeBex.SyncManager.ClientProductInfoServices;

namespace ElbeVel
{
	/// <summary>
	/// Offers a newer version. The service's CheckForUpdates reply is "" when there is none, else
	/// lines joined by "\r\n": the new version ("major.minor.build.revision"), its download URL, then
	/// release notes.
	/// The automatic check (MainForm's update timer) builds it from a reply and shows it only when
	/// DoShowDialog, that is, unless the version is on the ignore list; the user can add it there.
	/// The manual check (Help menu) asks the service itself through the Windows sync manager's
	/// CheckForUpdatesAsync, whose completion MainForm skips once for that reason, and also says
	/// when there is nothing new or the check failed.
	/// </summary>
	public class CheckForUpdatesDlg : Form
	{
		private Label lblTitle;
		private Label lblVersion;
		private TextBox txtNotes;
		private CheckBox chkIgnore;
		private Button btnDownload;
		private Button btnClose;

		private SyncManager syncManager = null;
		private bool manualCheck = false;
		private string productName;
		private string versionString;
		private string includeBetas;
		private string newVersion = "";
		private string downloadUrl = "";
		private bool doShowDialog = false;

		/// <summary>The manual check: asks the service when the dialog loads.</summary>
		public CheckForUpdatesDlg(SyncManager syncManager, bool manualCheck, string productName, string versionString, string includeBetas)
		{
			InitializeComponent();
			this.syncManager = syncManager;
			this.manualCheck = manualCheck;
			this.productName = productName;
			this.versionString = versionString;
			this.includeBetas = includeBetas;
			this.doShowDialog = true;
			chkIgnore.Visible = false;
			btnDownload.Visible = false;
			lblTitle.Text = "Checking for updates...";
		}

		/// <summary>The automatic check: shows the service's reply unless its version is ignored.</summary>
		public CheckForUpdatesDlg(string result, ArrayList ignoreUpdateVersions)
		{
			InitializeComponent();
			ShowResult(result);
			doShowDialog = newVersion.Length > 0 && !ignoreUpdateVersions.Contains(newVersion);
		}

		public bool DoShowDialog
		{
			get { return doShowDialog; }
		}

		public bool AddToIgnoreList
		{
			get { return chkIgnore.Checked; }
		}

		public string NewVersion
		{
			get { return newVersion; }
		}

		private void ShowResult(string result)
		{
			// The reply's line breaks arrive as "\n" alone (XML normalizes "\r\n").
			string[] lines = result.Replace("\r\n", "\n").Split('\n');
			newVersion = lines[0].Trim();
			downloadUrl = lines.Length > 1 ? lines[1].Trim() : "";
			txtNotes.Text = lines.Length > 2 ? string.Join("\r\n", lines, 2, lines.Length - 2) : "";
			if (newVersion.Length > 0)
			{
				lblTitle.Text = "A new version of GarbeBex Desktop is available.";
				lblVersion.Text = "Version " + newVersion;
				btnDownload.Visible = downloadUrl.Length > 0;
			}
			else
			{
				lblTitle.Text = "You have the latest version of GarbeBex Desktop.";
				lblVersion.Text = "Version " + versionString;
				chkIgnore.Visible = false;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (syncManager != null)
			{
				syncManager.OnCheckForUpdatesComplete += new CheckForUpdatesCompleteEvent(syncManager_OnCheckForUpdatesComplete);
				syncManager.OnWebServiceCallFailed += new WebServiceCallFailedEvent(syncManager_OnWebServiceCallFailed);
				try
				{
					syncManager.CheckForUpdatesAsync(productName, versionString, includeBetas);
				}
				catch (Exception ex)
				{
					ShowError(ex.Message);
				}
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (syncManager != null)
			{
				syncManager.OnCheckForUpdatesComplete -= new CheckForUpdatesCompleteEvent(syncManager_OnCheckForUpdatesComplete);
				syncManager.OnWebServiceCallFailed -= new WebServiceCallFailedEvent(syncManager_OnWebServiceCallFailed);
			}
			base.OnFormClosed(e);
		}

		private void syncManager_OnCheckForUpdatesComplete(object sender, CheckForUpdatesCompletedEventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new CheckForUpdatesCompleteEvent(syncManager_OnCheckForUpdatesComplete), new object[] { sender, e });
				return;
			}
			ShowResult(e.Result);
			if (newVersion.Length == 0 && !manualCheck)
				this.Close();
		}

		private void syncManager_OnWebServiceCallFailed(object sender, AsyncCompletedEventArgs e)
		{
			if (!"CheckForUpdatesCompleted".Equals(sender))
				return;
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new WebServiceCallFailedEvent(syncManager_OnWebServiceCallFailed), new object[] { sender, e });
				return;
			}
			ShowError(e.Error != null ? e.Error.Message : "");
		}

		private void ShowError(string message)
		{
			lblTitle.Text = "GarbeBex Desktop could not check for updates.";
			txtNotes.Text = message;
		}

		private void btnDownload_Click(object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start("iexplore.exe", downloadUrl);
			this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.lblTitle = new Label();
			this.lblVersion = new Label();
			this.txtNotes = new TextBox();
			this.chkIgnore = new CheckBox();
			this.btnDownload = new Button();
			this.btnClose = new Button();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new Font(this.Font, FontStyle.Bold);
			this.lblTitle.Location = new Point(12, 9);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new Size(336, 20);
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new Point(12, 32);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new Size(336, 18);
			// 
			// txtNotes
			// 
			this.txtNotes.Location = new Point(12, 54);
			this.txtNotes.Multiline = true;
			this.txtNotes.Name = "txtNotes";
			this.txtNotes.ReadOnly = true;
			this.txtNotes.ScrollBars = ScrollBars.Vertical;
			this.txtNotes.Size = new Size(336, 80);
			this.txtNotes.TabStop = false;
			// 
			// chkIgnore
			// 
			this.chkIgnore.Location = new Point(12, 140);
			this.chkIgnore.Name = "chkIgnore";
			this.chkIgnore.Size = new Size(336, 20);
			this.chkIgnore.TabIndex = 2;
			this.chkIgnore.Text = "Do not remind me about this version again";
			// 
			// btnDownload
			// 
			this.btnDownload.Location = new Point(192, 168);
			this.btnDownload.Name = "btnDownload";
			this.btnDownload.Size = new Size(75, 23);
			this.btnDownload.TabIndex = 0;
			this.btnDownload.Text = "Download";
			this.btnDownload.Click += new EventHandler(this.btnDownload_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = DialogResult.Cancel;
			this.btnClose.Location = new Point(273, 168);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(75, 23);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			// 
			// CheckForUpdatesDlg
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new Size(360, 202);
			this.Controls.AddRange(new Control[] { this.lblTitle, this.lblVersion, this.txtNotes, this.chkIgnore, this.btnDownload, this.btnClose });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CheckForUpdatesDlg";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Check for Updates";
			this.ResumeLayout(false);
		}
	}
}
