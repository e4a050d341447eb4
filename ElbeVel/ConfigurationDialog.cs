/*
 * The constructor stores the owner, both managers and both settings objects. LoadSettings copies
 * the settings into the controls, and UpdateControls keeps dependent controls enabled to match.
 * Tab buttons either open helper dialogs (proxy, feed manager) or close this dialog at once with a
 * flag set. OK copies the controls back, records features turned on or off, then pushes proxy,
 * credential, debug-log and shortcut changes to the running program. Every close, however it
 * happens, is reported to the owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeVel.ConfigurationWizard;
using ElbeVel.Framework;
using ElbeVel.TrayAlert;
using GarbeBex.Data;

namespace ElbeVel
{
	/// <summary>
	/// The Options dialog, with a General, a Windows Sync and a Notifier tab. It edits the
	/// Configuration and AlertsConfig it is given in place, on OK only; MainForm saves them.
	/// Either may be null: without a Configuration the General and Windows Sync tabs are off,
	/// without an AlertsConfig (notifier off) the notifier's options are.
	/// Results, as MainForm.ShowConfigurationDialog reads them:
	/// OK, ConfigWizardFlag NOTIFIER_CONFIG: the notifier was turned on;
	/// OK, DisableFeatureFlag NOTIFIER_CONFIG: the notifier was turned off;
	/// Retry, ConfigWizardFlag WRPS_CONFIG: run the Windows sync wizard;
	/// Abort, DisableFeatureFlag WRPS_CONFIG: turn Windows sync off;
	/// Retry, Reset: erase settings and stores and run the full wizard.
	/// What MainForm does not apply after OK is applied here: proxy, startup shortcut, debug
	/// logging and a changed password. The sync interval is saved; MainForm's sync timer, which
	/// nothing outside MainForm can reach, takes it at the next start.
	/// </summary>
	public class ConfigurationDialog : Form
	{
		/// <summary>
		/// The constructor casts focusTab straight to SelectedIndex, so these values must follow
		/// the order in which the pages are added to tabControl.
		/// </summary>
		public enum CONFIGURATION_TABS
		{
			General = 0,
			WindowsSync = 1,
			Notifier = 2
		}

		private MainForm owner;
		/// <summary>
		/// Either manager may be null; a changed password's credentials go only to those that
		/// exist.
		/// </summary>
		private GarbeBex.SyncManager.SyncManager notifierSyncManager;
		private GarbeBex.SyncManager.NGFeedManager ngFeedManager;
		private Configuration config;
		private AlertsConfig alertConfig;
		/// <summary>
		/// Zero until a button or OK sets it; the owner reads it after the dialog closes.
		/// </summary>
		private int configWizardFlag = 0;
		private int disableFeatureFlag = 0;
		private bool reset = false;
		/// <summary>
		/// Set only when the proxy dialog closed with OK. Its values reach config and the global
		/// proxy only when this dialog's OK runs, so Cancel drops them.
		/// </summary>
		private ProxyConfiguration proxyDlg = null;

		private TabControl tabControl;
		private TabPage tpGeneral;
		private TabPage tpWindowsSync;
		private TabPage tpNotifier;
		private Button btnOk;
		private Button btnCancel;
		// General
		private Label lblAccount;
		private Label lblPassword;
		private TextBox txtPassword;
		private CheckBox chkAutoStart;
		private Label lblStartDelay;
		private NumericUpDown numStartDelay;
		private CheckBox chkCheckForUpdates;
		private CheckBox chkCheckForBetas;
		private CheckBox chkDebugMode;
		private Button btnProxy;
		private Button btnReset;
		// Windows Sync
		private Label lblWindowsSync;
		private Button btnWindowsSync;
		private Label lblSyncInterval;
		private NumericUpDown numSyncInterval;
		private Label lblMinutes;
		private CheckBox chkSkipMSDownloads;
		// Notifier
		private CheckBox chkEnableNotifier;
		private Label lblNotifierInfo;
		private GroupBox gbNotifier;
		private RadioButton rbFade;
		private RadioButton rbPopup;
		private RadioButton rbNoNotify;
		private Label lblShowFor;
		private NumericUpDown numShowAlertFor;
		private RadioButton rbShowUnread;
		private RadioButton rbShowNew;
		private RadioButton rbFullPost;
		private RadioButton rbSummary;
		private RadioButton rbTitles;
		private Label lblAlertCheck;
		private NumericUpDown numAlertCheck;
		private Label lblLocation;
		private TextBox txtLocation;
		private Button btnManageFeeds;

		public ConfigurationDialog(MainForm owner, GarbeBex.SyncManager.SyncManager notifierSyncManager, GarbeBex.SyncManager.NGFeedManager ngFeedManager, CONFIGURATION_TABS focusTab, Configuration config, AlertsConfig alertConfig)
		{
			InitializeComponent();
			this.owner = owner;
			this.notifierSyncManager = notifierSyncManager;
			this.ngFeedManager = ngFeedManager;
			this.config = config;
			this.alertConfig = alertConfig;
			// Runs after the fields are set because it reads config, alertConfig and owner.
			LoadSettings();
			tabControl.SelectedIndex = (int)focusTab;
		}

		/// <summary>NOTIFIER_CONFIG when the notifier was turned on, WRPS_CONFIG for the Windows sync wizard.</summary>
		public int ConfigWizardFlag
		{
			get { return configWizardFlag; }
		}

		/// <summary>NOTIFIER_CONFIG when the notifier was turned off, WRPS_CONFIG when Windows sync was.</summary>
		public int DisableFeatureFlag
		{
			get { return disableFeatureFlag; }
		}

		public bool Reset
		{
			get { return reset; }
		}

		private void LoadSettings()
		{
			if (config != null)
			{
				// With Windows credentials there is no password to edit. The disabled box also
				// tells btnOk_Click never to treat its text as a change.
				if (config.UseDefaultCredentials)
				{
					lblAccount.Text = "Account: your Windows login";
					txtPassword.Enabled = false;
				}
				else
				{
					lblAccount.Text = "Account: " + config.UserName;
					txtPassword.Text = config.Password;
				}
				chkAutoStart.Checked = config.autoStart;
				numStartDelay.Value = Clamp(numStartDelay, config.startDelay);
				chkCheckForUpdates.Checked = config.checkForUpdates;
				chkCheckForBetas.Checked = config.checkForBetas;
				chkDebugMode.Checked = config.debugMode;

				if (config.enableWindowsSync)
				{
					lblWindowsSync.Text = "GarbeBex Desktop keeps the Windows RSS Platform's feed list in sync with your GarbeBex subscriptions.";
					btnWindowsSync.Text = "Turn Off";
				}
				else
				{
					// Without the platform the Set Up button is disabled, so btnWindowsSync_Click
					// can only set sync up where it can run.
					lblWindowsSync.Text = owner.WindowsRSSPlatformInstalled ?
						"Windows synchronization is off. Set it up to keep the Windows RSS Platform's feed list in sync with your GarbeBex subscriptions." :
						"Windows synchronization needs the Windows RSS Platform (Internet Explorer 7 or later), which is not installed.";
					btnWindowsSync.Text = "Set Up...";
					btnWindowsSync.Enabled = owner.WindowsRSSPlatformInstalled;
				}
				numSyncInterval.Value = Clamp(numSyncInterval, config.syncInterval);
				chkSkipMSDownloads.Checked = config.skipMSDownloads;
				// The interval and skip option apply only while sync is on; btnOk_Click likewise
				// saves them only then.
				numSyncInterval.Enabled = config.enableWindowsSync;
				chkSkipMSDownloads.Enabled = config.enableWindowsSync;
			}
			else
			{
				// Without a Configuration only the Notifier tab stays usable, which also keeps the
				// proxy, reset and sync buttons unreachable.
				tpGeneral.Enabled = false;
				tpWindowsSync.Enabled = false;
			}

			// The notifier counts as on only when an AlertsConfig exists and, if there is a
			// Configuration, its enableTrayReader is set. btnOk_Click repeats this test to spot a
			// change.
			chkEnableNotifier.Checked = alertConfig != null && (config == null || config.enableTrayReader);
			if (alertConfig != null)
			{
				rbFade.Checked = alertConfig.NotifyShow == NotifyShowType.FADE;
				rbPopup.Checked = alertConfig.NotifyShow == NotifyShowType.POPUP;
				rbNoNotify.Checked = alertConfig.NotifyShow == NotifyShowType.NONE;
				// AlertShowInterval is held in milliseconds and shown in seconds: 5000 shows as 5.
				// The integer division drops any remainder, and the result is clamped into 1–60.
				numShowAlertFor.Value = Clamp(numShowAlertFor, alertConfig.AlertShowInterval / 1000);
				rbShowUnread.Checked = alertConfig.PostShow == PostShowType.SHOW_ALL_UNREAD;
				rbShowNew.Checked = alertConfig.PostShow == PostShowType.SHOW_ONLY_NEW;
				rbFullPost.Checked = alertConfig.DisplayOption == DisplayType.FULL;
				rbSummary.Checked = alertConfig.DisplayOption == DisplayType.SUMMARY;
				rbTitles.Checked = alertConfig.DisplayOption == DisplayType.HEADLINE;
				// AlertInterval is in milliseconds and shown in whole minutes: 300000 / 60000 = 5,
				// then clamped into 1 to the box's default maximum of 100.
				numAlertCheck.Value = Clamp(numAlertCheck, alertConfig.AlertInterval / (60 * 1000));
				txtLocation.Text = alertConfig.LocationName;
			}
			// Called once here so enabled states match the loaded values; later the check boxes'
			// CheckedChanged events call it.
			UpdateControls(null, EventArgs.Empty);
		}

		/// <summary>
		/// Setting NumericUpDown.Value outside Minimum..Maximum throws, so stored values are forced
		/// into range. For example, a start delay of 90 shows as 60 and a negative one as 0.
		/// </summary>
		private static decimal Clamp(NumericUpDown num, int value)
		{
			return Math.Max(num.Minimum, Math.Min(num.Maximum, value));
		}

		private void UpdateControls(object sender, EventArgs e)
		{
			numStartDelay.Enabled = chkAutoStart.Checked;
			chkCheckForBetas.Enabled = chkCheckForUpdates.Checked;
			// The options belong to a running notifier; one turned on here starts with its defaults.
			gbNotifier.Enabled = chkEnableNotifier.Checked && alertConfig != null;
			btnManageFeeds.Enabled = gbNotifier.Enabled && notifierSyncManager != null;
			// The hint shows only while the notifier is being turned on without existing options.
			lblNotifierInfo.Visible = chkEnableNotifier.Checked && alertConfig == null;
		}

		/// <summary>Asks a yes/no question before a step that cannot be taken back.</summary>
		protected virtual DialogResult AskUser(string question)
		{
			// Shown modally over this dialog; both callers go ahead only on Yes.
			return MessageBox.Show(this, question, "GarbeBex Desktop", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
		}

		private void btnProxy_Click(object sender, EventArgs e)
		{
			ProxyConfiguration dlg = new ProxyConfiguration(config);
			// A proxy dialog closed any other way is discarded, leaving any earlier accepted one
			// in proxyDlg.
			if (dlg.ShowDialog(this) == DialogResult.OK)
				proxyDlg = dlg;
		}

		private void btnReset_Click(object sender, EventArgs e)
		{
			if (AskUser("Reset erases all GarbeBex Desktop settings and synchronization data and runs the setup wizard again.\r\n\r\nDo you want to reset GarbeBex Desktop?") == DialogResult.Yes)
			{
				// Setting DialogResult closes the modal dialog with Retry at once, without
				// btnOk_Click, so no other edits on the form reach config.
				reset = true;
				this.DialogResult = DialogResult.Retry;
			}
		}

		private void btnWindowsSync_Click(object sender, EventArgs e)
		{
			// Turning sync off asks first and closes with Abort. Setting it up closes with Retry
			// at once. In both cases no other edits are saved.
			if (config.enableWindowsSync)
			{
				if (AskUser("GarbeBex Desktop will stop synchronizing the Windows RSS Platform with your GarbeBex subscriptions.\r\n\r\nDo you want to turn Windows synchronization off?") == DialogResult.Yes)
				{
					disableFeatureFlag = ConfigurationWizardForm.WRPS_CONFIG;
					this.DialogResult = DialogResult.Abort;
				}
			}
			else
			{
				configWizardFlag = ConfigurationWizardForm.WRPS_CONFIG;
				this.DialogResult = DialogResult.Retry;
			}
		}

		private void btnManageFeeds_Click(object sender, EventArgs e)
		{
			// The feed manager is given alertConfig, and the location box is refreshed from it
			// afterwards. With no Configuration, the installation type passed is NGOS.
			FeedManager dlg = new FeedManager(notifierSyncManager, alertConfig, config != null ? config.InstallationType : "NGOS");
			dlg.ShowDialog(this);
			txtLocation.Text = alertConfig.LocationName;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// These are worked out while values are copied; their side effects run only after
			// DialogResult is set.
			bool passwordChanged = false;
			bool autoStartChanged = false;
			bool debugChanged = false;
			if (config != null)
			{
				// Skipping Windows' own downloads is confirmed first, as in the set-up wizard.
				if (chkSkipMSDownloads.Checked && !config.skipMSDownloads && config.showSkipMSDownloadWarning)
				{
					// Shown only when the box is newly ticked and the warning is not hidden. The
					// do-not-show choice is stored whatever the answer.
					SkipMSDLWarningMessageDialog msgBox = new SkipMSDLWarningMessageDialog();
					DialogResult result = msgBox.ShowDialog(this);
					config.showSkipMSDownloadWarning = !msgBox.DoNotShowMessageAgain;
					msgBox.Dispose();
					// Any answer but Yes unticks the box and returns before DialogResult is set,
					// so the dialog stays open and nothing else has been copied yet.
					if (result != DialogResult.Yes)
					{
						chkSkipMSDownloads.Checked = false;
						return;
					}
				}

				// A disabled box (Windows credentials) never counts as a change, whatever its
				// text.
				passwordChanged = txtPassword.Enabled && txtPassword.Text != config.Password;
				if (passwordChanged)
					config.Password = txtPassword.Text;
				autoStartChanged = config.autoStart != chkAutoStart.Checked;
				config.autoStart = chkAutoStart.Checked;
				// Saved even while auto-start is off and the delay box is disabled.
				config.startDelay = (int)numStartDelay.Value;
				config.checkForUpdates = chkCheckForUpdates.Checked;
				config.checkForBetas = chkCheckForBetas.Checked;
				debugChanged = config.debugMode != chkDebugMode.Checked;
				config.debugMode = chkDebugMode.Checked;
				if (proxyDlg != null)
				{
					config.proxySetting = proxyDlg.ProxySetting;
					config.proxyServer = proxyDlg.ProxyServer;
					config.proxyPort = proxyDlg.ProxyPort;
					config.proxyCreds = proxyDlg.ProxyCreds;
					config.proxyUsername = proxyDlg.ProxyUserName;
					config.ProxyPassword = proxyDlg.ProxyPassword;
				}

				// With sync off, the interval and skip option stay as stored.
				if (config.enableWindowsSync)
				{
					config.syncInterval = (int)numSyncInterval.Value;
					config.skipMSDownloads = chkSkipMSDownloads.Checked;
				}
			}

			bool notifierWasOn = alertConfig != null && (config == null || config.enableTrayReader);
			// Only a change of state sets a flag; leaving a running notifier on sets nothing. With
			// no Configuration, the flag alone records the change.
			if (chkEnableNotifier.Checked && !notifierWasOn)
			{
				if (config != null)
					config.enableTrayReader = true;
				configWizardFlag = ConfigurationWizardForm.NOTIFIER_CONFIG;
			}
			else if (!chkEnableNotifier.Checked && notifierWasOn)
			{
				if (config != null)
					config.enableTrayReader = false;
				disableFeatureFlag = ConfigurationWizardForm.NOTIFIER_CONFIG;
			}
			// Options are written only when an AlertsConfig exists and the box stays ticked. A
			// newly enabled notifier without one is left to the owner through the flag.
			if (alertConfig != null && chkEnableNotifier.Checked)
			{
				// If no radio button in a group is checked, the last branch wins, giving FADE and
				// FULL.
				if (rbPopup.Checked)
					alertConfig.NotifyShow = NotifyShowType.POPUP;
				else if (rbNoNotify.Checked)
					alertConfig.NotifyShow = NotifyShowType.NONE;
				else
					alertConfig.NotifyShow = NotifyShowType.FADE;
				// Seconds back to milliseconds: 5 gives 5000.
				alertConfig.AlertShowInterval = (int)numShowAlertFor.Value * 1000;
				alertConfig.PostShow = rbShowNew.Checked ? PostShowType.SHOW_ONLY_NEW : PostShowType.SHOW_ALL_UNREAD;
				if (rbSummary.Checked)
					alertConfig.DisplayOption = DisplayType.SUMMARY;
				else if (rbTitles.Checked)
					alertConfig.DisplayOption = DisplayType.HEADLINE;
				else
					alertConfig.DisplayOption = DisplayType.FULL;
				// Minutes back to milliseconds: 5 gives 300000.
				alertConfig.AlertInterval = (int)numAlertCheck.Value * 60 * 1000;
			}
			// Set before the side effects, so the dialog closes with OK once this handler returns,
			// even if one of them shows a warning.
			this.DialogResult = DialogResult.OK;

			// proxyDlg can only be set when config exists, since the proxy button sits on the
			// General tab that is disabled without one.
			if (proxyDlg != null)
				ProxyUtil.SetGlobalProxy(config.proxySetting, config.proxyServer, config.proxyPort, config.proxyCreds, config.proxyUsername, config.ProxyPassword);
			if (passwordChanged)
			{
				// Each manager that exists gets the new credentials so its later requests use the
				// changed password.
				if (owner.WindowsSyncManager != null)
					owner.WindowsSyncManager.Credentials = config.Credentials;
				if (ngFeedManager != null)
					ngFeedManager.Credentials = config.Credentials;
				if (notifierSyncManager != null)
					notifierSyncManager.Credentials = config.Credentials;
			}
			if (debugChanged)
				owner.ToggleDebugLogging();
			if (autoStartChanged)
			{
				// A failed shortcut change only warns; config.autoStart keeps the new value and
				// the dialog still closes with OK.
				try
				{
					owner.SetStartupShortcut(config.autoStart);
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, "The startup shortcut could not be changed.\r\n" + ex.Message, "GarbeBex Desktop", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// Runs on every close (OK, Cancel, Retry or Abort) after the base class raises
			// FormClosed.
			owner.ConfigurationClosing();
		}

		private void InitializeComponent()
		{
			this.tabControl = new TabControl();
			this.tpGeneral = new TabPage();
			this.tpWindowsSync = new TabPage();
			this.tpNotifier = new TabPage();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.lblAccount = new Label();
			this.lblPassword = new Label();
			this.txtPassword = new TextBox();
			this.chkAutoStart = new CheckBox();
			this.lblStartDelay = new Label();
			this.numStartDelay = new NumericUpDown();
			this.chkCheckForUpdates = new CheckBox();
			this.chkCheckForBetas = new CheckBox();
			this.chkDebugMode = new CheckBox();
			this.btnProxy = new Button();
			this.btnReset = new Button();
			this.lblWindowsSync = new Label();
			this.btnWindowsSync = new Button();
			this.lblSyncInterval = new Label();
			this.numSyncInterval = new NumericUpDown();
			this.lblMinutes = new Label();
			this.chkSkipMSDownloads = new CheckBox();
			this.chkEnableNotifier = new CheckBox();
			this.lblNotifierInfo = new Label();
			this.gbNotifier = new GroupBox();
			this.rbFade = new RadioButton();
			this.rbPopup = new RadioButton();
			this.rbNoNotify = new RadioButton();
			this.lblShowFor = new Label();
			this.numShowAlertFor = new NumericUpDown();
			this.rbShowUnread = new RadioButton();
			this.rbShowNew = new RadioButton();
			this.rbFullPost = new RadioButton();
			this.rbSummary = new RadioButton();
			this.rbTitles = new RadioButton();
			this.lblAlertCheck = new Label();
			this.numAlertCheck = new NumericUpDown();
			this.lblLocation = new Label();
			this.txtLocation = new TextBox();
			this.btnManageFeeds = new Button();
			Panel pnlShow = new Panel();
			Panel pnlPosts = new Panel();
			Panel pnlDisplay = new Panel();
			((System.ComponentModel.ISupportInitialize)(this.numStartDelay)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numSyncInterval)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numShowAlertFor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numAlertCheck)).BeginInit();
			this.tabControl.SuspendLayout();
			this.gbNotifier.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.AddRange(new Control[] { this.tpGeneral, this.tpWindowsSync, this.tpNotifier });
			this.tabControl.Location = new Point(8, 8);
			this.tabControl.Name = "tabControl";
			this.tabControl.Size = new Size(424, 330);
			this.tabControl.TabIndex = 0;
			// 
			// tpGeneral
			// 
			this.tpGeneral.Controls.AddRange(new Control[] { this.lblAccount, this.lblPassword, this.txtPassword, this.chkAutoStart, this.lblStartDelay, this.numStartDelay, this.chkCheckForUpdates, this.chkCheckForBetas, this.chkDebugMode, this.btnProxy, this.btnReset });
			this.tpGeneral.Name = "tpGeneral";
			this.tpGeneral.Text = "General";
			this.lblAccount.Location = new Point(12, 14);
			this.lblAccount.Name = "lblAccount";
			this.lblAccount.Size = new Size(390, 18);
			this.lblPassword.Location = new Point(12, 41);
			this.lblPassword.Size = new Size(70, 18);
			this.lblPassword.Text = "Password:";
			this.txtPassword.Location = new Point(88, 38);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new Size(180, 20);
			this.txtPassword.TabIndex = 0;
			this.chkAutoStart.Location = new Point(12, 74);
			this.chkAutoStart.Name = "chkAutoStart";
			this.chkAutoStart.Size = new Size(390, 20);
			this.chkAutoStart.TabIndex = 1;
			this.chkAutoStart.Text = "Start GarbeBex Desktop when I log on";
			this.chkAutoStart.CheckedChanged += new EventHandler(this.UpdateControls);
			this.lblStartDelay.Location = new Point(30, 99);
			this.lblStartDelay.Size = new Size(210, 18);
			this.lblStartDelay.Text = "Wait before connecting (minutes):";
			this.numStartDelay.Location = new Point(246, 96);
			this.numStartDelay.Maximum = new decimal(60);
			this.numStartDelay.Name = "numStartDelay";
			this.numStartDelay.Size = new Size(50, 20);
			this.numStartDelay.TabIndex = 2;
			this.chkCheckForUpdates.Location = new Point(12, 130);
			this.chkCheckForUpdates.Name = "chkCheckForUpdates";
			this.chkCheckForUpdates.Size = new Size(390, 20);
			this.chkCheckForUpdates.TabIndex = 3;
			this.chkCheckForUpdates.Text = "Check for new versions automatically";
			this.chkCheckForUpdates.CheckedChanged += new EventHandler(this.UpdateControls);
			this.chkCheckForBetas.Location = new Point(30, 152);
			this.chkCheckForBetas.Name = "chkCheckForBetas";
			this.chkCheckForBetas.Size = new Size(372, 20);
			this.chkCheckForBetas.TabIndex = 4;
			this.chkCheckForBetas.Text = "Include beta versions";
			this.chkDebugMode.Location = new Point(12, 184);
			this.chkDebugMode.Name = "chkDebugMode";
			this.chkDebugMode.Size = new Size(390, 20);
			this.chkDebugMode.TabIndex = 5;
			this.chkDebugMode.Text = "Write a detailed (debug) log";
			this.btnProxy.Location = new Point(12, 222);
			this.btnProxy.Name = "btnProxy";
			this.btnProxy.Size = new Size(120, 23);
			this.btnProxy.TabIndex = 6;
			this.btnProxy.Text = "Proxy Settings...";
			this.btnProxy.Click += new EventHandler(this.btnProxy_Click);
			this.btnReset.Location = new Point(12, 262);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new Size(120, 23);
			this.btnReset.TabIndex = 7;
			this.btnReset.Text = "Reset...";
			this.btnReset.Click += new EventHandler(this.btnReset_Click);
			// 
			// tpWindowsSync
			// 
			this.tpWindowsSync.Controls.AddRange(new Control[] { this.lblWindowsSync, this.btnWindowsSync, this.lblSyncInterval, this.numSyncInterval, this.lblMinutes, this.chkSkipMSDownloads });
			this.tpWindowsSync.Name = "tpWindowsSync";
			this.tpWindowsSync.Text = "Windows Sync";
			this.lblWindowsSync.Location = new Point(12, 14);
			this.lblWindowsSync.Name = "lblWindowsSync";
			this.lblWindowsSync.Size = new Size(390, 44);
			this.btnWindowsSync.Location = new Point(12, 62);
			this.btnWindowsSync.Name = "btnWindowsSync";
			this.btnWindowsSync.Size = new Size(100, 23);
			this.btnWindowsSync.TabIndex = 0;
			this.btnWindowsSync.Click += new EventHandler(this.btnWindowsSync_Click);
			this.lblSyncInterval.Location = new Point(12, 105);
			this.lblSyncInterval.Size = new Size(120, 18);
			this.lblSyncInterval.Text = "Synchronize every";
			this.numSyncInterval.Location = new Point(136, 102);
			this.numSyncInterval.Maximum = new decimal(500);
			this.numSyncInterval.Minimum = new decimal(5);
			this.numSyncInterval.Name = "numSyncInterval";
			this.numSyncInterval.Size = new Size(55, 20);
			this.numSyncInterval.TabIndex = 1;
			this.numSyncInterval.Value = new decimal(60);
			this.lblMinutes.Location = new Point(196, 105);
			this.lblMinutes.Size = new Size(60, 18);
			this.lblMinutes.Text = "minutes";
			this.chkSkipMSDownloads.Location = new Point(12, 134);
			this.chkSkipMSDownloads.Name = "chkSkipMSDownloads";
			this.chkSkipMSDownloads.Size = new Size(390, 20);
			this.chkSkipMSDownloads.TabIndex = 2;
			this.chkSkipMSDownloads.Text = "Do not ask Windows to download feeds during synchronization";
			// 
			// tpNotifier
			// 
			this.tpNotifier.Controls.AddRange(new Control[] { this.chkEnableNotifier, this.lblNotifierInfo, this.gbNotifier });
			this.tpNotifier.Name = "tpNotifier";
			this.tpNotifier.Text = "Notifier";
			this.chkEnableNotifier.Location = new Point(12, 10);
			this.chkEnableNotifier.Name = "chkEnableNotifier";
			this.chkEnableNotifier.Size = new Size(390, 20);
			this.chkEnableNotifier.TabIndex = 0;
			this.chkEnableNotifier.Text = "Notify me of new items with the GarbeBex Desktop Notifier";
			this.chkEnableNotifier.CheckedChanged += new EventHandler(this.UpdateControls);
			this.lblNotifierInfo.Location = new Point(30, 32);
			this.lblNotifierInfo.Name = "lblNotifierInfo";
			this.lblNotifierInfo.Size = new Size(372, 18);
			this.lblNotifierInfo.Text = "The notifier starts with its default options; change them here afterwards.";
			// 
			// gbNotifier
			// 
			this.gbNotifier.Controls.AddRange(new Control[] { pnlShow, this.lblShowFor, this.numShowAlertFor, pnlPosts, pnlDisplay, this.lblAlertCheck, this.numAlertCheck, this.lblLocation, this.txtLocation, this.btnManageFeeds });
			this.gbNotifier.Location = new Point(12, 52);
			this.gbNotifier.Name = "gbNotifier";
			this.gbNotifier.Size = new Size(394, 244);
			this.gbNotifier.TabIndex = 1;
			this.gbNotifier.TabStop = false;
			this.gbNotifier.Text = "Notifier Options";
			pnlShow.Controls.AddRange(new Control[] { this.rbFade, this.rbPopup, this.rbNoNotify });
			pnlShow.Location = new Point(8, 16);
			pnlShow.Size = new Size(380, 42);
			this.rbFade.Location = new Point(0, 0);
			this.rbFade.Name = "rbFade";
			this.rbFade.Size = new Size(180, 20);
			this.rbFade.Text = "Fade-in Notifications";
			this.rbPopup.Location = new Point(190, 0);
			this.rbPopup.Name = "rbPopup";
			this.rbPopup.Size = new Size(180, 20);
			this.rbPopup.Text = "Pop-up Notifications";
			this.rbNoNotify.Location = new Point(0, 20);
			this.rbNoNotify.Name = "rbNoNotify";
			this.rbNoNotify.Size = new Size(380, 20);
			this.rbNoNotify.Text = "No Notifications (just change icon when new items are available)";
			this.lblShowFor.Location = new Point(8, 66);
			this.lblShowFor.Size = new Size(190, 18);
			this.lblShowFor.Text = "Display notification for (seconds):";
			this.numShowAlertFor.Location = new Point(204, 63);
			this.numShowAlertFor.Maximum = new decimal(60);
			this.numShowAlertFor.Minimum = new decimal(1);
			this.numShowAlertFor.Name = "numShowAlertFor";
			this.numShowAlertFor.Size = new Size(50, 20);
			this.numShowAlertFor.Value = new decimal(5);
			pnlPosts.Controls.AddRange(new Control[] { this.rbShowUnread, this.rbShowNew });
			pnlPosts.Location = new Point(8, 90);
			pnlPosts.Size = new Size(380, 22);
			this.rbShowUnread.Location = new Point(0, 0);
			this.rbShowUnread.Name = "rbShowUnread";
			this.rbShowUnread.Size = new Size(180, 20);
			this.rbShowUnread.Text = "Show All Unread Items";
			this.rbShowNew.Location = new Point(190, 0);
			this.rbShowNew.Name = "rbShowNew";
			this.rbShowNew.Size = new Size(180, 20);
			this.rbShowNew.Text = "Only Show New Items";
			pnlDisplay.Controls.AddRange(new Control[] { this.rbFullPost, this.rbSummary, this.rbTitles });
			pnlDisplay.Location = new Point(8, 116);
			pnlDisplay.Size = new Size(380, 22);
			this.rbFullPost.Location = new Point(0, 0);
			this.rbFullPost.Name = "rbFullPost";
			this.rbFullPost.Size = new Size(120, 20);
			this.rbFullPost.Text = "Show Full Post";
			this.rbSummary.Location = new Point(125, 0);
			this.rbSummary.Name = "rbSummary";
			this.rbSummary.Size = new Size(130, 20);
			this.rbSummary.Text = "Show Post Summary";
			this.rbTitles.Location = new Point(260, 0);
			this.rbTitles.Name = "rbTitles";
			this.rbTitles.Size = new Size(115, 20);
			this.rbTitles.Text = "Show Post Title";
			this.lblAlertCheck.Location = new Point(8, 149);
			this.lblAlertCheck.Size = new Size(190, 18);
			this.lblAlertCheck.Text = "Check for items every (minutes):";
			this.numAlertCheck.Location = new Point(204, 146);
			this.numAlertCheck.Minimum = new decimal(1);
			this.numAlertCheck.Name = "numAlertCheck";
			this.numAlertCheck.Size = new Size(50, 20);
			this.numAlertCheck.Value = new decimal(5);
			this.lblLocation.Location = new Point(8, 182);
			this.lblLocation.Size = new Size(60, 18);
			this.lblLocation.Text = "Location:";
			this.txtLocation.Location = new Point(70, 179);
			this.txtLocation.Name = "txtLocation";
			this.txtLocation.ReadOnly = true;
			this.txtLocation.Size = new Size(200, 20);
			this.btnManageFeeds.Location = new Point(276, 177);
			this.btnManageFeeds.Name = "btnManageFeeds";
			this.btnManageFeeds.Size = new Size(110, 23);
			this.btnManageFeeds.Text = "Manage Feeds...";
			this.btnManageFeeds.Click += new EventHandler(this.btnManageFeeds_Click);
			// 
			// btnOk, btnCancel
			// 
			this.btnOk.Location = new Point(276, 346);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(75, 23);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(357, 346);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// ConfigurationDialog
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(440, 378);
			this.Controls.AddRange(new Control[] { this.tabControl, this.btnOk, this.btnCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigurationDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Options";
			((System.ComponentModel.ISupportInitialize)(this.numStartDelay)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numSyncInterval)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numShowAlertFor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numAlertCheck)).EndInit();
			this.gbNotifier.ResumeLayout(false);
			this.gbNotifier.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
