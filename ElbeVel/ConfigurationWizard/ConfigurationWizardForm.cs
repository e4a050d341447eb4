/*
 * Runs a setup wizard whose pages depend on a mode value, working on configuration and alert
 * objects built from the ones passed in; callers read them back through Config and AlertConfig.
 * The constructor adds the pages as child controls and always adds the finish page last. The
 * Windows sync pages can be removed or re-added later. Closing is refused while
 * connectionTestThread runs, and on load a worker thread marshals an Activate call back to the UI
 * thread.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using ElbeVel.WizardBase;
using GarbeBex.Data;
using ElbeVel.TrayAlert;
using System.Threading;

namespace ElbeVel.ConfigurationWizard
{
	public class ConfigurationWizardForm : WizardForm
    {
        private delegate void BringToFrontDelegate();

		private System.ComponentModel.IContainer components;
		public GarbeBex.Data.Configuration config;
		public AlertsConfig alertConfig;
		
		public bool WindowsRssPlatformAvailable;

		public System.Threading.Thread connectionTestThread = null;

		/// <summary>
		/// These mode values are compared with == in the constructor, not tested as bits. So
		/// FULL_CONFIG (3) does not include the notifier page, even though 3 equals 1|2.
		/// </summary>
		public static readonly int NOTIFIER_CONFIG = 1;
		public static readonly int WRPS_CONFIG = 2;
		public static readonly int FULL_CONFIG = 3;
		public int configFlags;

		private cwAutoStartPage pgAutoStart;
		private cwConnectionTestPage pgConnectionTest;
		private cwCredentialsPage pgCredentials;
		private cwFinishPage pgFinish;
		private cwIntroPage pgIntro;
		private cwNotifierOptionsPage pgNotifierOptions;
		private cwWPSyncIntervalPage pgWPSyncInterval;
		private cwWPSyncIntroIntialSyncPage pgWPSyncIntroInitialSync;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// standard dispose routine
			if(disposing && components != null)
				components.Dispose();
			
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // ConfigurationWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(498, 354);
            this.Name = "ConfigurationWizardForm";
            this.Text = "GarbeBex Desktop Configuration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConfigurationWizardForm_FormClosing);
            this.Load += new System.EventHandler(this.ConfigurationWizardForm_Load);
            this.ResumeLayout(false);

		}

		public GarbeBex.Data.Configuration Config
		{
			get
			{
				return config;
			}
		}

		public AlertsConfig AlertConfig
		{
			get
			{
				return alertConfig;
			}
		}

		public ConfigurationWizardForm(GarbeBex.Data.Configuration eConfig, AlertsConfig eAlertConfig, bool wrpAvailable, int configFlags)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			config = new GarbeBex.Data.Configuration(eConfig);
			alertConfig = new AlertsConfig(eAlertConfig);
			this.WindowsRssPlatformAvailable = wrpAvailable;

			pgAutoStart = new cwAutoStartPage();
			pgConnectionTest = new cwConnectionTestPage();
			pgCredentials = new cwCredentialsPage();
			pgFinish = new cwFinishPage();
			pgIntro = new cwIntroPage();
			pgNotifierOptions = new cwNotifierOptionsPage();
			pgWPSyncInterval = new cwWPSyncIntervalPage();
			pgWPSyncIntroInitialSync = new cwWPSyncIntroIntialSyncPage();

			if(configFlags == FULL_CONFIG)
			{
				this.Controls.Add(this.pgIntro);
				this.Controls.Add(this.pgCredentials);
				this.Controls.Add(this.pgConnectionTest);
			}
			
			// Both FULL_CONFIG and WRPS_CONFIG add the sync intro page and set enableWindowsSync
			// on the copied configuration, not on eConfig.
			if(configFlags == FULL_CONFIG || configFlags == WRPS_CONFIG)
			{
				this.Controls.Add(this.pgWPSyncIntroInitialSync);
                this.Config.enableWindowsSync = true;
			}

			if(configFlags == NOTIFIER_CONFIG)
			{
				this.Controls.Add(this.pgNotifierOptions);
				this.Config.enableTrayReader = true;
			}

			// Any configFlags value other than 1, 2 or 3 leaves the finish page as the only page.
			this.Controls.Add(this.pgFinish);
			
			this.configFlags = configFlags;
		}


		/// <summary>
		/// pgWPSyncInterval is never added by the constructor, so the Contains checks keep removal
		/// harmless when a page is absent.
		/// </summary>
		public void RemoveWPSyncPages()
		{
			if(this.Controls.Contains(this.pgWPSyncIntroInitialSync))
			{
				this.Controls.Remove(this.pgWPSyncIntroInitialSync);
			}
			if(this.Controls.Contains(this.pgWPSyncInterval))
			{
				this.Controls.Remove(this.pgWPSyncInterval);
			}
		}

		public void RemoveNotifierPages()
		{
			if(this.Controls.Contains(this.pgNotifierOptions))
			{
				this.Controls.Remove(this.pgNotifierOptions);
			}
		}

		public void AddWPSyncPages()
		{
			if(!this.Controls.Contains(this.pgWPSyncIntroInitialSync))
			{
				this.Controls.Add(this.pgWPSyncIntroInitialSync);
				// Index 3 follows intro, credentials and connection test in full mode, and both
				// the control order and the wizard page index are set to it.
				this.Controls.SetChildIndex(this.pgWPSyncIntroInitialSync, 3);
				SetPageIndex(this.pgWPSyncIntroInitialSync, 3);
			}
		}

		public void AddNotifierPages()
		{

		}

        private void ConfigurationWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // e.Cancel blocks every close, user-initiated or not, until the test thread ends.
            if (this.connectionTestThread != null && this.connectionTestThread.IsAlive)
                e.Cancel = true;
        }

        private void ConfigurationWizardForm_Load(object sender, EventArgs e)
        {
            Thread t = new Thread(new ThreadStart(DoBringToFront));
            t.Start();
        }

        private void DoBringToFront()
        {
          // Activate must run on the UI thread, so the worker uses Invoke and blocks until it
          // finishes.
          this.Invoke(new BringToFrontDelegate(this.Activate));
        }
	}
}
