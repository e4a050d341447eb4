/*
 * Runs a connection test on a background thread when this wizard page becomes active, and shows
 * its progress on the page. OnSetActive resets the controls and builds a ConnectionTestSuite from
 * the configured URL and credentials. It passes the suite two callbacks, UpdateStatus and
 * TestingComplete, and stores the new thread on the wizard form through ConnectionTestThread.
 * TestingComplete either moves the wizard forward or reveals a support link, whose click handler
 * sends the last error text in a mail request.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

namespace ElbeVel.ConfigurationWizard
{
	public class cwConnectionTestPage : ElbeVel.ConfigurationWizard.cwBasePage
	{
	    private System.Windows.Forms.LinkLabel lnkLblErrorEmail;
		private System.Windows.Forms.ProgressBar pbConnectionTest;
		private System.Windows.Forms.TextBox txtProblem;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label lblErrorEmail;
		private string sError = "";
		private ConnectionTestSuite connectionTestSuite;
		private System.ComponentModel.IContainer components = null;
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
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lnkLblErrorEmail = new System.Windows.Forms.LinkLabel();
			this.pbConnectionTest = new System.Windows.Forms.ProgressBar();
			this.txtProblem = new System.Windows.Forms.TextBox();
			this.lblStatus = new System.Windows.Forms.Label();
			this.lblErrorEmail = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// TitleLabel
			// 
			this.titleLabel.Text = "GarbeBex Connection Test";
			// 
			// SubtitleLabel
			// 
			this.subtitleLabel.Text = "Testing your connection to GarbeBex...";
			// 
			// lnkLblErrorEmail
			// 
			this.lnkLblErrorEmail.AutoSize = true;
			this.lnkLblErrorEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lnkLblErrorEmail.Location = new System.Drawing.Point(98, 288);
			this.lnkLblErrorEmail.Name = "lnkLblErrorEmail";
			this.lnkLblErrorEmail.Size = new System.Drawing.Size(129, 13);
			this.lnkLblErrorEmail.TabIndex = 0;
			this.lnkLblErrorEmail.TabStop = true;
			this.lnkLblErrorEmail.Text = "beta@vendor.example";
			this.lnkLblErrorEmail.Visible = false;
			this.lnkLblErrorEmail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// pbConnectionTest
			// 
			this.pbConnectionTest.Location = new System.Drawing.Point(12, 66);
			this.pbConnectionTest.Maximum = 5;
			this.pbConnectionTest.Name = "pbConnectionTest";
			this.pbConnectionTest.Size = new System.Drawing.Size(469, 15);
			this.pbConnectionTest.TabIndex = 9;
			// 
			// txtProblem
			// 
			this.txtProblem.Location = new System.Drawing.Point(12, 87);
			this.txtProblem.Multiline = true;
			this.txtProblem.Name = "txtProblem";
			this.txtProblem.ReadOnly = true;
			this.txtProblem.Size = new System.Drawing.Size(469, 195);
			this.txtProblem.TabIndex = 8;
			// 
			// lblStatus
			// 
			this.lblStatus.AutoSize = true;
			this.lblStatus.Location = new System.Drawing.Point(9, 49);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(46, 13);
			this.lblStatus.TabIndex = 7;
			this.lblStatus.Text = "Status...";
			// 
			// lblErrorEmail
			// 
			this.lblErrorEmail.AutoSize = true;
			this.lblErrorEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblErrorEmail.Location = new System.Drawing.Point(9, 288);
			this.lblErrorEmail.Name = "lblErrorEmail";
			this.lblErrorEmail.Size = new System.Drawing.Size(96, 13);
			this.lblErrorEmail.TabIndex = 10;
			this.lblErrorEmail.Text = "Please contact ";
			this.lblErrorEmail.Visible = false;
			// 
			// cwConnectionTestPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.lnkLblErrorEmail);
			this.Controls.Add(this.pbConnectionTest);
			this.Controls.Add(this.txtProblem);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.lblErrorEmail);
			this.Name = "cwConnectionTestPage";
			this.Controls.SetChildIndex(this.lblErrorEmail, 0);
			this.Controls.SetChildIndex(this.lblStatus, 0);
			this.Controls.SetChildIndex(this.txtProblem, 0);
			this.Controls.SetChildIndex(this.pbConnectionTest, 0);
			this.Controls.SetChildIndex(this.lnkLblErrorEmail, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public cwConnectionTestPage()
		{
			InitializeComponent();
		}

		#region Properties
		/// <summary>
		/// Reads and writes the thread field on the wizard form, so Wizard must be a
		/// ConfigurationWizardForm or the cast throws.
		/// </summary>
		private Thread ConnectionTestThread
		{
			get
			{
				return ((ConfigurationWizardForm) Wizard).connectionTestThread;
			}
			set
			{
				((ConfigurationWizardForm) Wizard).connectionTestThread = value;
			}
		}
		#endregion

		#region Wizard Events
		protected internal override bool OnSetActive()
		{
			if (!base.OnSetActive())
				return false;

			lblErrorEmail.Visible = false;
			lnkLblErrorEmail.Visible = false;
			Cursor.Current = Cursors.WaitCursor;
			// All buttons stay off while the test is being set up; Cancel is shown, disabled, only
			// after the thread has started.
			Wizard.SetWizardButtons(WizardBase.WizardButton.None);
			pbConnectionTest.Value = 0;
			txtProblem.Text = "";

			// prepare the connection testing
			connectionTestSuite = new ConnectionTestSuite(this,
				new UpdateConnectionTestResultsDelegate(UpdateStatus),
				new ConnectionTestingCompleteDelegate(TestingComplete),
				Config.BaseServicesUrl, Config.UserName,Config.Password,
				Config.DefaultDomain, Config.UseDefaultCredentials);

			// Case-insensitive match on the installation type picks which test run the thread
			// executes; any other value runs RunTests.
			if (Config.InstallationType.ToLower().Equals("nges"))
			{
				ConnectionTestThread = new Thread(new ThreadStart(connectionTestSuite.RunNGESTests));
			}
			else
			{
				ConnectionTestThread = new Thread(new ThreadStart(connectionTestSuite.RunTests));
			}
			ConnectionTestThread.Name = "WelcomeWizard.TestConnection";

			// The bar's Maximum is 5, so this first step and each "Attempting" message move it
			// toward full.
			pbConnectionTest.Increment(1);
			ConnectionTestThread.Start();
			Wizard.SetWizardButtons(WizardBase.WizardButton.DisabledCancel);

			// if its NGES then change the error email to the enterprise support address
			if(Config.InstallationType.ToUpper().Equals("NGES"))
			{
				lnkLblErrorEmail.Text = "enterprisesupport@vendor.example";
			}


			return true;
		}
		#endregion

		#region Protected Methods
		void UpdateStatus(string status)
		{
			// Messages are sorted by their text: an exact "Success" with CRLF is ignored, any
			// containing "Attempting" counts as a progress step, and anything else replaces the
			// shown error, so only the latest error is kept.
			if (status.Equals("Success\r\n"))
			{
				// success is not an error
			}
			else if (status.Contains("Attempting"))
			{
				lblStatus.Text = status;
				pbConnectionTest.Increment(1);
			}
			else
			{
				sError = status.Trim();
				txtProblem.Text = status.Trim();
			}
		}
		void TestingComplete(bool success)
		{
			Cursor.Current = Cursors.Default;
			if (success)
			{
				lblStatus.Text = "Success";
				this.Update();
				pbConnectionTest.Increment(1);
				// On success the page moves on by itself, as if Next had been clicked.
				Wizard.OnClickNext(this, null);
			}
			else
			{
				lblErrorEmail.Visible = true;
				lnkLblErrorEmail.Visible = true;
				// On failure the bar is filled and only Back is offered, so the user must return
				// and change the settings.
				pbConnectionTest.Value = pbConnectionTest.Maximum;
				Wizard.SetWizardButtons(WizardBase.WizardButton.Back);
			}
			pbConnectionTest.Increment(1);
		}
		#endregion

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Text.StringBuilder errorEmail;

			if (Config.InstallationType.ToUpper().Equals("NGES"))
			{
				errorEmail = new System.Text.StringBuilder("mailto:enterprisesupport@vendor.example");
			}
			else
			{
					errorEmail = new System.Text.StringBuilder("mailto:beta@vendor.example");
			}
			
			// EscapeDataString keeps spaces, line breaks and '&' in the subject and the error text
			// from breaking the mailto query.
			errorEmail.Append("?subject=" + Uri.EscapeDataString("NG Desktop Support Request - Connection Failure"));
			errorEmail.Append("&body=" + Uri.EscapeDataString(txtProblem.Text));
			
			System.Diagnostics.Process.Start("iexplore.exe", errorEmail.ToString());
		}

	}
}
