/*
 * Runs a tray application that keeps the Windows RSS Platform's feed list in step with a remote
 * subscription service, and can also run a notifier that pops up new posts. Load reads app.config
 * and subs.opml or runs a setup wizard; StartConfiguration then builds the sync objects and either
 * starts at once or waits on a one-shot delay timer. A Windows sync is a chain of events: the sync
 * manager delivers a subscription list, DoSyncMerge merges it on a worker thread, download threads
 * fetch every feed from the service, and then batches of platform downloads run under a watchdog
 * that gives up on stalled feeds. Worker threads update the controls through Invoke, and flags
 * such as windowsSyncActive, gslCalled and setSyncToken, together with the two download queues and
 * the feedDownloading table, carry state between the threads. A real close saves the configuration
 * and kills the process, while a user close only hides the window.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Feeds.Interop;
using GarbeBex.SyncManager;
using GarbeBex.SyncManager.ClientProductInfoServices;
using GarbeBex.SyncManager.SubscriptionService;
using GarbeBex.Data;
using GarbeBex.Util;
using GarbeBex.WebFeedAPI;

using System.Collections.Generic;
using ElbeVel.TrayAlert;
using ElbeVel.ConfigurationWizard;
using GarbeBex;
using Win32Mapi;

namespace ElbeVel
{
	/// <summary>
	/// The fields below fall into three groups: the designer controls, the Windows-sync objects
	/// (sm, syncm, ngFeedManager, mswfm, subDownloadMonitor), and the notifier objects
	/// (sysTrayAlerter, trayReader). Objects in the last two groups may be null, depending on which
	/// features the configuration enables.
	/// </summary>
	public class MainForm : Form
	{
		//NG API Token
		public const string APITOKEN = "YOUR_API_TOKEN";

		//Namespaces
		public static readonly string NG_OPML_NS = "http://garbebex.com/schema/opml";
		
		private System.ComponentModel.IContainer components;
		private System.Diagnostics.TraceListener logListener;
		private MenuStrip menuStrip1;
		/// <summary>
		/// Null unless Windows sync is enabled and its construction in CreateWRPSObjects succeeded.
		/// DisableWindowsRSSPlatformSync disposes it and sets it back to null.
		/// </summary>
		private MSWebFeedsEventManager mswfm;
		/// <summary>
		/// Local copy of the subscription list. LoadConfiguration reads it from subs.opml and
		/// SaveConfiguration writes it back. The merge and replace handlers reload it from the
		/// service's results.
		/// </summary>
		private GarbeBex.SyncManager.SubscriptionManager sm;
		/// <summary>
		/// The interval is config.syncInterval minutes converted to milliseconds. DoSyncMerge turns
		/// the timer off at the start of a merge and SetStatusSyncComplete turns it back on, so it
		/// stays off while the merge runs.
		/// </summary>
		private System.Windows.Forms.Timer syncTimer;
		private NotifyIcon niNgIcon;
		private ContextMenuStrip cmTrayMenu;
		private ToolStripMenuItem cmiSync;
		private ToolStripMenuItem cmiExit;
		private ToolStripMenuItem cmiVisitGarbebex;
		private ToolStripMenuItem fileToolStripMenuItem;
		private ToolStripMenuItem closeToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem exitToolStripMenuItem2;
		private ToolStripMenuItem actionsToolStripMenuItem;
		private ToolStripMenuItem miSync;
		private ToolStripMenuItem visitNGOnlineToolStripMenuItem;
		private ToolStripMenuItem helpToolStripMenuItem;
		private ToolStripMenuItem aboutToolStripMenuItem;
		private ToolStripSeparator cmiNotifierSyncBreak;
		private ToolStripMenuItem cmiEventViewer;
		private ToolStripMenuItem optionsToolStripMenuItem;
		private ToolStripMenuItem miHideOnMinimize;
		private EventViewerDialog eventViewerDlg;
		private SubscriptionDownloadStatusMonitor subDownloadMonitor;
		private ToolStripMenuItem subscriptionStatusToolStripMenuItem;
		private ToolStripMenuItem miConfigure;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem cmiConfigure;
		private ToolStripMenuItem submitSupportRequestToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem3;
		/// <summary>
		/// One-shot timer: tmrDelayStart_Tick disables it after its first tick. Its interval is
		/// config.startDelay minutes; for example, 5 minutes gives 5 * 60 * 1000 = 300000 ms.
		/// </summary>
		private System.Windows.Forms.Timer tmrDelayStart;
		/// <summary>
		/// The constructor sets it to 86400000 ms, that is 24 * 60 * 60 * 1000, so the automatic
		/// update check repeats once a day while config.checkForUpdates is on.
		/// </summary>
		private System.Windows.Forms.Timer tmrCheckForUpdates;
		private ImageList ilMain;


		/// <summary>
		/// Handed to syncm, ngFeedManager and the alerter. The wizard and the reset path replace
		/// this object with a new one, and the code then hands the new object over again (see
		/// ShowConfigurationDialog and DisplayConfigurationForm).
		/// </summary>
		private GarbeBex.Data.Configuration config;
		private ToolStripMenuItem cmiHide;
		private ToolStripMenuItem cmiShow;
		private ToolStripMenuItem miCancelSyn;
		private ToolStripMenuItem cmiCancelSync;
		private Panel panel2;
		private Button btnCancelSync;
		private Panel panel1;
		private ListView lvSubStatus;
		private ColumnHeader colStatus;
		private ColumnHeader colFeedTitle;
		private Panel pnlSync;
		private ProgressBar pbSync;
		private StatusStrip statusStrip;
		private ToolStripStatusLabel statusLabel;
		private ToolTip ttCancelSync;
		private ToolStripMenuItem proxyConfigurationToolStripMenuItem;

		/// <summary>
		/// Per-user data folder: the application-data folder plus a fixed subfolder and the entry
		/// assembly's name. It holds app.config, subs.opml, app.log and the store files that are
		/// attached to support mail.
		/// </summary>
		string AppDataDir;
		/// <summary>
		/// SaveConfiguration writes nothing while this is false. It becomes true only after a
		/// configuration with a user name was loaded, a wizard run finished with OK, or a silent
		/// install supplied the settings.
		/// </summary>
		bool saveConfig;
		bool delayStart;
		/// <summary>
		/// The manual version check clears this flag so that the next OnCheckForUpdatesComplete
		/// skips its own dialog for that result. The handler then sets it back to true for the
		/// daily checks.
		/// </summary>
		bool processCheckUpdateEvent = true;
		/// <summary>
		/// Feeds to fetch from the service. Each DoSyncMerge rebuilds it from
		/// ngFeedManager.ProcessSubscriptions, and the download threads take items from it while
		/// holding its SyncRoot.
		/// </summary>
		Queue qFeedsToDownload;
		/// <summary>
		/// Copy of the service queue used for the Windows-side downloads. It is empty when
		/// skipMSDownloads is set, and before the first merge.
		/// </summary>
		Queue qMSFeedsToDownload = new Queue();
		/// <summary>
		/// Runs DoSyncMerge. syncm_OnSubscriptionsChanged starts it; cancel, Ctrl+Shift+K,
		/// ExceptionCausedProcessStop and DisableWindowsRSSPlatformSync abort it.
		/// </summary>
		Thread syncThread;
		/// <summary>
		/// Runs TrayAnimationThread while a merge is under way. SetStatusSyncComplete aborts it,
		/// and the abort lands in the thread's catch, which restores the static icon.
		/// </summary>
		Thread iconAnimationThread;
		/// <summary>
		/// Set once the window really closes. Download threads stop taking new feeds from the queue
		/// when they see it.
		/// </summary>
		bool formClosing;
		bool synchronizing;
		/// <summary>
		/// Set by the manual sync command. When the delay timer fires after that, it skips its own
		/// location setup because a sync has already been started.
		/// </summary>
		bool firstSyncCalled;
		/// <summary>
		/// Set by the paths of StartConfiguration that hide the window. MainForm_Load then
		/// schedules DoHide for the first idle.
		/// </summary>
		bool hideAppOnStartup;
		/// <summary>
		/// The last window state that was not Minimized. MainForm_SizeChanged keeps it and
		/// miShow_Click restores it; its default is Normal.
		/// </summary>
		FormWindowState lastShownState;
		
		private Config cfg;
		/// <summary>
		/// The frame the tray animation showed last. TrayAnimationThread advances it one step per
		/// frame, and the default branch of its switch brings it back to Regular.
		/// </summary>
		private IconAnimationImage currentTrayIconImage;
		private System.Windows.Forms.Timer tmrResetWorkingSize;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem statusViewOptionsToolStripMenuItem;
		private ToolStripMenuItem showErrorsOnlyToolStripMenuItem;
		private ToolStripMenuItem showAllItemsToolStripMenuItem;
		private ColumnHeader colError;
		private ColumnHeader colXmlUrl;
		private ContextMenuStrip cmFeedsMenu;
		private ToolStripMenuItem openFeedURLToolStripMenuItem;
		private ToolStripMenuItem validateFeedUsingFeedValidatororgToolStripMenuItem;
		private ToolStripMenuItem openFeedLinkInIEToolStripMenuItem;


		


		private ToolStripMenuItem deleteFeedToolStripMenuItem;
		private ToolStripSeparator cmiNotifierSupportBreak;
		private ToolStripMenuItem cmiCheckForNotifications;
		private ToolStripMenuItem cmiNotifierOptions;
		private ToolStripSeparator toolStripMenuItem4;
		private ToolStripMenuItem checkForNewVersionToolStripMenuItem;
		
		/// <summary>
		/// Downloads feeds from the service and keeps the local store.
		/// DisableWindowsRSSPlatformSync disposes it and sets it to null.
		/// </summary>
		private GarbeBex.SyncManager.NGFeedManager ngFeedManager;

		private ToolStripMenuItem deleteFromGarbeBexAndTheCommonFeedStoreToolStripMenuItem;
		private ToolStripMenuItem deleteFromToolStripMenuItem;
		/// <summary>
		/// Sync manager for the Windows side. It configures the location, requests the subscription
		/// list and raises the events that lead to FinalizeConfiguration and DoSyncMerge.
		/// </summary>
		private GarbeBex.SyncManager.SyncManager syncm;
		/// <summary>
		/// Watchdog that runs CheckMSDownloadStatus while platform downloads are pending.
		/// SetStatusSyncComplete aborts it.
		/// </summary>
		private Thread threadCheckStatus;

		/// <summary>
		/// Resource names of the animation frames. TrayAnimationThread cycles through the seven
		/// direction frames and REGULAR_ICON, showing one frame every 75 ms.
		/// </summary>
		private  readonly string RIGHT_TOP_ICON = "ElbeVel.icon.ngicon_rt.ico";
		private  readonly string RIGHT_ICON = "ElbeVel.icon.ngicon_r.ico";
		private  readonly string RIGHT_BOTTOM_ICON = "ElbeVel.icon.ngicon_rb.ico";
		private  readonly string UPSIDEDOWN_ICON = "ElbeVel.icon.ngicon_u.ico";
		private  readonly string LEFT_BOTTOM_ICON = "ElbeVel.icon.ngicon_lb.ico";
		private  readonly string LEFT_ICON = "ElbeVel.icon.ngicon_l.ico";
		private  readonly string LEFT_TOP_ICON = "ElbeVel.icon.ngicon_lt.ico";
		private  readonly string REGULAR_ICON = "ElbeVel.icon.ngicon_16.ico";
		/// <summary>
		/// notifyIcon1_MouseDoubleClick compares currentIconPath with this name to tell when the
		/// tray is showing an error.
		/// </summary>
		private  readonly string ERROR_ICON = "ElbeVel.icon.ngicon_error.ico";
		private  readonly string BUSY_ICON = "ElbeVel.icon.ngicon_busy.ico";
		private  readonly string NEW_POSTS_ICON = "ElbeVel.icon.ngicon_newposts_16.ico";
		/// <summary>
		/// Prefix of the tray tooltip; SetTrayIconToolTip appends status text or counts to it.
		/// </summary>
		private  readonly string BASE_TOOLTIP_TEXT = "GarbeBex Desktop";
		private  readonly string BASE_CONNECTION_ERROR_MSG = "Cannot connect to GarbeBex";

		/// <summary>
		/// While true, a close by the user only hides the window. The Exit commands clear it first
		/// so that the close goes through.
		/// </summary>
		private bool minimizeToTray = true;
		/// <summary>
		/// Controls whether LogEvent and LogException write to the trace log. StartConfiguration
		/// and ToggleDebugLogging copy it from config.debugMode.
		/// </summary>
		private bool debugLoggingEnabled = true;
		/// <summary>
		/// Whether the token from the current merge may be stored. A failed service download, an
		/// abort, an error or a cancel clears it, and SetStatusSyncComplete copies newSyncToken
		/// into config only while it is still true. A failed sync therefore leaves the old token in
		/// place for the next run.
		/// </summary>
		private bool setSyncToken = true;
		
		/// <summary>
		/// The symbol icon that represents the app 
		/// </summary>
		private string currentIconPath = "";

		private string sleepIcon = "ElbeVel.icon.ngicon_16.ico";

		//used to lock object during synchronization
		private static object syncLock = new object();

		//used to store current downloading feed information
		private Hashtable feedDownloading = new Hashtable();
		/// <summary>
		/// URLs the watchdog gave up on. A late completion for one of these URLs removes its entry
		/// and is otherwise ignored.
		/// </summary>
		private Hashtable timeoutFeeds = new Hashtable();

		//time of the last completed Windows RSS Platform download
		private System.DateTime lastFeedDownloadComplete;

		/// <summary>
		/// Comparer installed in MainForm_Load; lvSubStatus_ColumnClick changes its column and its
		/// direction.
		/// </summary>
		private ListViewColumnSorter lvColumnSorter;

		//member variables used to perform animation and progress bar manipulation
		private ArrayList alWaitingForFeed = new ArrayList();
		/// <summary>
		/// True until setup finishes, and the manual sync command is ignored while it is set.
		/// FinalizeConfiguration, the delayed-start branch of StartConfiguration and
		/// ExceptionCausedProcessStop clear it, each together with the error handler's copy of the
		/// flag.
		/// </summary>
		private bool initilizing = true;
		/// <summary>
		/// Token returned by MergeManager.DoMerge. It is stored in config.syncToken only when the
		/// sync ends with setSyncToken still true.
		/// </summary>
		private string newSyncToken = "";
		/// <summary>
		/// Guards the subscription-list request. The timer and the manual command set it before
		/// requesting, and it is cleared when the list arrives in syncm_OnSubscriptionsChanged or
		/// when the call fails, so those two paths do not stack requests.
		/// </summary>
		private bool gslCalled = false;
		/// <summary>
		/// The notifier; null while the notifier is disabled.
		/// </summary>
		private ElbeVel.TrayAlert.SystemTrayAlerter sysTrayAlerter;
		/// <summary>
		/// Created on first use by ShowTrayReader and kept afterwards. Closing the reader hides it
		/// rather than disposing it.
		/// </summary>
		private GarbeBex.TrayReader trayReader = null;
		/// <summary>
		/// Non-null only while ShowConfigurationDialog has its dialog open. A second call during
		/// that time only brings the open dialog to the front.
		/// </summary>
		private ConfigurationDialog dlgConfiguration = null;
		/// <summary>
		/// The constructor clears it when the platform files are missing or too old, and
		/// CreateWRPSObjects clears it when the platform's feed manager cannot be built.
		/// </summary>
		private bool windowsRSSPlatformInstalled = true;
		/// <summary>
		/// True while platform downloads started by DoSyncMerge are outstanding. The completion
		/// handler acts only while both this flag and windowsSyncActive are set.
		/// </summary>
		private bool waitingForMs = false;
		/// <summary>
		/// Collects web-service errors and successes for both features. Its HasError flag drives
		/// the error icon, the status bar text and the visibility of the cancel button.
		/// </summary>
		private WebServiceExceptionHandler wsExHndlr; 

		/// <summary>
		/// Cleared only when a wizard run with closeOnCancel is cancelled, so the exit that follows
		/// skips the confirmation.
		/// </summary>
		private bool closeWarning = true;

		/// <summary>
		/// True from the start of a subscription-list request or merge until SetStatusSyncComplete.
		/// It selects the tray icon, the row text in the status list, and whether the tray menu
		/// offers Sync or Cancel.
		/// </summary>
		private bool windowsSyncActive = false;
		private bool notifierSyncActive = false;
		private bool notifierNewPosts = false;
		private ToolStripMenuItem cmiShowTrayReader;
		private ToolStripMenuItem cmiAbout;
		private ToolStripMenuItem cmiSubmitSupportRequest;
		private ToolStripSeparator cmiSupportExitBreak;
		/// <summary>
		/// Set when the earlier installation's folder exists at startup; MainForm_Load then offers
		/// the notifier wizard.
		/// </summary>
		private bool runNotifierWizard = false;

		
		/// <summary>
		/// Prepares the data folder and detects the platform, but starts no sync; MainForm_Load
		/// does the rest. delayStart asks StartConfiguration to wait config.startDelay minutes
		/// before the first sync.
		/// </summary>
		public MainForm(string title, bool delayStart)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//set cancel sync button tooltip
			ttCancelSync.SetToolTip(btnCancelSync, "Cancel Synchronization");

			// For example, %APPDATA%\GarbeBex\<entry assembly name>.
			AppDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarbeBex\\" + Assembly.GetEntryAssembly().GetName().Name);

			//look for a previous config to decide if we need an updated notifier
			string oldPath = AppDataDir.Replace("ElbeVel", "ElbeVelSync");
			// oldPath is AppDataDir with every "ElbeVel" replaced by "ElbeVelSync". If that folder
			// exists, this is an upgrade from the earlier installation.
			runNotifierWizard = Directory.Exists(oldPath);
			DirectoryInfo di;
			// A missing data folder is filled by moving the earlier folder into place, which keeps
			// its files. An empty folder is created only when neither folder exists.
			if(!Directory.Exists(AppDataDir))
			{
				if(Directory.Exists(oldPath))
				{
					di = new DirectoryInfo(oldPath);
					di.MoveTo(AppDataDir);
				}
				else
				{
					Directory.CreateDirectory(AppDataDir);
				}
			}

			//initilizations for the notifier update
			if(runNotifierWizard)
			{
				// After the move above the old folder is gone, so this delete runs only when both
				// folders existed, and the earlier data is then discarded.
				if(Directory.Exists(oldPath))
					Directory.Delete(oldPath, true);

				//force re sync
				if(config != null)
					config.syncToken = "";
				if(ngFeedManager != null)
					ngFeedManager.ClearNGStore();

				//clean up the startup item
				string targetDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);
				// The earlier startup shortcut is deleted and replaced by the current one, so the
				// program still starts with Windows after the upgrade.
				string oldShortcut = targetDir + "\\GarbeBex Desktop Sync.lnk";
				if(File.Exists(oldShortcut))
				{
					File.Delete(oldShortcut);
					SetStartupShortcut(true);
				}
				
			}

			this.Text = title;
			niNgIcon.Text = title;
			this.delayStart = delayStart;

			tmrCheckForUpdates.Interval = 86400000;
			tmrCheckForUpdates.Enabled = true;

			//check if we are on the correct OS or IE7 is installed
			string feedsDllPath = Environment.SystemDirectory + "\\msfeeds.dll";
			string feedsSyncExePath = Environment.SystemDirectory + "\\msfeedssync.exe";

			// The platform counts as absent if either system file is missing or the DLL's build
			// number is below 5730. Because || short-circuits, the version is read only when both
			// files exist.
			if(!File.Exists(feedsDllPath) || !File.Exists(feedsSyncExePath) || FileVersionInfo.GetVersionInfo(feedsDllPath).FileBuildPart < 5730)
			{
				this.windowsRSSPlatformInstalled = false;
			}

			this.wsExHndlr = new WebServiceExceptionHandler(this);
		}

		/// <summary>
		/// Builds the Windows-sync objects and subscribes this form to their events;
		/// StartConfiguration calls it only when Windows sync is enabled. config must already be
		/// loaded, because the token reset and the option copies below dereference it.
		/// </summary>
		public void CreateWRPSObjects()
		{
			//create the subscription syncManager
			if(this.sm == null)
				sm = new GarbeBex.SyncManager.SubscriptionManager();
			
			// An sm loaded from subs.opml is kept. A fresh status monitor, feed manager, event
			// viewer and sync manager are created on every call.
			subDownloadMonitor = new SubscriptionDownloadStatusMonitor(AppDataDir);

			//create a NG feed syncManager
			ngFeedManager = new GarbeBex.SyncManager.NGFeedManager(AppDataDir, this);

			//create event viewer
			eventViewerDlg = new EventViewerDialog();
			eventViewerDlg.Hide();

			alWaitingForFeed = new ArrayList();

			syncm = new GarbeBex.SyncManager.SyncManager(this);

			// The monitor may raise these events from worker threads. FeedStatusUpdateThreaded and
			// FeedDeleted marshal to the UI thread with Invoke before they touch the list.
			subDownloadMonitor.OnFeedStatusUpdated += new SubscriptionDownloadStatusMonitor.FeedStatusUpdatedDelegate(FeedStatusUpdateThreaded);
			subDownloadMonitor.OnFeedDeleted += new SubscriptionDownloadStatusMonitor.FeedDeletedDelegate(FeedDeleted);
			

			//force a full sync
			config.syncToken = "";

			//check if windows sync is enabled to create the feed manager
			if (config != null && config.enableWindowsSync)
			{
				// If the platform's feed manager cannot be built, Windows sync is marked
				// unavailable and mswfm stays null.
				try
				{
					//create the feed manager
					mswfm = new MSWebFeedsEventManager(sm, syncm, ngFeedManager, subDownloadMonitor);
					mswfm.OnEventLogged += new GarbeBex.Data.LogEvent(LogMessage);
					mswfm.OnLogException += new GarbeBex.Data.LogException(LogExceptionMessage);
					mswfm.OnMSWebFeedDownloadComplete += new MSWebFeedsEventManager.MSWebFeedDownloadComplete(mswfm_OnMSWebFeedDownloadComplete);
					mswfm.OnWebServiceCallFailed += new GarbeBex.SyncManager.WebServiceCallFailedEvent(this.OnWebServiceCallFailed);
					mswfm.OnWebServiceCallSuccess += new GarbeBex.SyncManager.WebServiceCallSuccessEvent(this.OnWebServiceCallSuccess);
				}
				catch (Exception e)
				{
					this.LogException("MSWebFeedsEventManager failed to load: " + e.Message + "\r\n" + e.StackTrace + "\r\nSetting ie7Installed to false");
					this.windowsRSSPlatformInstalled = false;
				}
			}

			// All three managers report web-service failures and successes to the same form
			// handlers, which forward them to wsExHndlr as Windows-sync events.
			ngFeedManager.OnAddSubscriptionComplete += new GarbeBex.SyncManager.NGFeedManager.AddSubscriptionCompleteEvent(ngFeedManager_OnAddSubscriptionComplete);
			ngFeedManager.OnGarbeBexFeedDownloadComplete += new GarbeBex.SyncManager.NGFeedManager.GarbeBexFeedDownloadCompleteDelegate(ngFeedManager_OnGarbeBexFeedDownloadComplete);
			ngFeedManager.OnEventLogged += new GarbeBex.Data.LogEvent(ngFeedManager_OnEventLogged);
			ngFeedManager.OnExceptionLogged += new GarbeBex.Data.LogException(ngFeedManager_OnExceptionLogged);
			ngFeedManager.OnWebServiceCallFailedNonAsync += new WebServiceCallFailedNonAsyncEvent(this.OnWebServiceCallFailedNonAsync);
			ngFeedManager.OnWebServiceCallFailed += new GarbeBex.SyncManager.WebServiceCallFailedEvent(this.OnWebServiceCallFailed);
			ngFeedManager.OnWebServiceCallSuccess += new GarbeBex.SyncManager.WebServiceCallSuccessEvent(this.OnWebServiceCallSuccess);

			syncm.OnSubscriptionsChanged += new GarbeBex.SyncManager.SubscriptionsChangedEvent(syncm_OnSubscriptionsChanged);
			syncm.OnConfigurationComplete += new EventHandler(FinalizeConfiguration);
			syncm.OnMergeSubscriptionsComplete += new MergeSubscriptionsCompleteEvent(syncm_OnMergeSubscriptionsComplete);
			syncm.OnReplaceSubscriptionsComplete += new ReplaceSubscriptionsCompleteEvent(syncm_OnReplaceSubscriptionsComplete);
			syncm.OnEventLogged += new GarbeBex.Data.LogEvent(LogMessage);
			syncm.OnCheckForUpdatesComplete += new GarbeBex.SyncManager.CheckForUpdatesCompleteEvent(syncm_OnCheckForUpdatesComplete);
			syncm.OnWebServiceCallFailed += new GarbeBex.SyncManager.WebServiceCallFailedEvent(this.OnWebServiceCallFailed);
			syncm.OnWebServiceCallSuccess += new GarbeBex.SyncManager.WebServiceCallSuccessEvent(this.OnWebServiceCallSuccess);
			
			//set config options for feedsyncManager
			syncm.Credentials = config.Credentials;
			syncm.LocationName = config.LocationName;
			syncm.SyncToken = config.syncToken;

			//set config options for NGFeedManager
			ngFeedManager.Credentials = config.Credentials;
			ngFeedManager.LocationName = config.LocationName;
			ngFeedManager.SyncToken = config.syncToken;

			// Both managers now hold the same credentials, location, token and configuration.
			// DisplayConfigurationForm repeats these assignments after the user edits the
			// configuration.
			syncm.Config = config;
			ngFeedManager.Config = config;
		}

		// PUBLIC Properties
		public Hashtable PostItems
		{
			get
			{
				// The notifier properties pass through to sysTrayAlerter, so they can be read only
				// while the notifier exists; when it is null, each getter throws
				// NullReferenceException.
				return sysTrayAlerter.PostItems;
			}
		}

		public ArrayList ReaderPostItems
		{
			get
			{
				return sysTrayAlerter.ReaderPosts;
			}
		}

		public GarbeBex.SyncManager.SyncManager NotifierSyncManager
		{
			get{return sysTrayAlerter.NGSyncManager;}
		}

		public GarbeBex.SyncManager.SyncManager WindowsSyncManager
		{
			get{return syncm;}
		}

		public System.Xml.XmlElement FoldersOpml
		{
			get{return sysTrayAlerter.FoldersOpml;}
			set{sysTrayAlerter.FoldersOpml = value;}
		}


		public bool NotifierNewItems
		{
			get{return	sysTrayAlerter.NewPosts;}
			set
			{
				sysTrayAlerter.NewPosts = value;
			}
		}

		public string InstallType
		{
			get{return this.config.InstallationType;}
		}

		public GarbeBex.Data.Configuration Configuration
		{
			get{return this.config;}
		}

		public bool WindowsRSSPlatformInstalled
		{
			get{return windowsRSSPlatformInstalled;}
		}

		/// <summary>
		/// Intercepts window messages sent to us.
		/// Message 1024 signals that the tray reader was closed.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// The try covers both branches, so an exception from TrayReaderClosed or from default
			// message processing is shown in a message box instead of leaving the message loop.
			try
			{
				if(m.Msg == 1024)
				{
					this.TrayReaderClosed();
				}
				else
				{		
					base.WndProc(ref m);
				}
			}
			catch(Exception e)
			{
				MessageBox.Show("Exception in PostingStatus.WndProc - " + e.Message + "\r\n" + e.StackTrace);
			}
		}

		#region Win32 Functions

		/// <summary>
		/// tmrResetWorkingSize_Tick passes -1 for both sizes, which asks Windows to trim as much of
		/// the process's working set as it can.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError=true)] 
		private static extern int SetProcessWorkingSetSize( IntPtr hProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize );
		[System.Runtime.InteropServices.DllImport("user32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		internal static extern bool DestroyWindow(IntPtr hwnd);
		
		#endregion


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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miConfigure = new System.Windows.Forms.ToolStripMenuItem();
			this.proxyConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.statusViewOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showErrorsOnlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showAllItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.miHideOnMinimize = new System.Windows.Forms.ToolStripMenuItem();
			this.actionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miSync = new System.Windows.Forms.ToolStripMenuItem();
			this.miCancelSyn = new System.Windows.Forms.ToolStripMenuItem();
			this.subscriptionStatusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.visitNGOnlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.submitSupportRequestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.checkForNewVersionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.syncTimer = new System.Windows.Forms.Timer(this.components);
			this.niNgIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.cmTrayMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmiShow = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiHide = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiCancelSync = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiSync = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiEventViewer = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiConfigure = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiVisitGarbebex = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiNotifierSyncBreak = new System.Windows.Forms.ToolStripSeparator();
			this.cmiShowTrayReader = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiCheckForNotifications = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiNotifierOptions = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiNotifierSupportBreak = new System.Windows.Forms.ToolStripSeparator();
			this.cmiSubmitSupportRequest = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiSupportExitBreak = new System.Windows.Forms.ToolStripSeparator();
			this.cmiExit = new System.Windows.Forms.ToolStripMenuItem();
			this.tmrDelayStart = new System.Windows.Forms.Timer(this.components);
			this.tmrCheckForUpdates = new System.Windows.Forms.Timer(this.components);
			this.ilMain = new System.Windows.Forms.ImageList(this.components);
			this.panel2 = new System.Windows.Forms.Panel();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.btnCancelSync = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lvSubStatus = new System.Windows.Forms.ListView();
			this.colStatus = new System.Windows.Forms.ColumnHeader();
			this.colFeedTitle = new System.Windows.Forms.ColumnHeader();
			this.colError = new System.Windows.Forms.ColumnHeader();
			this.colXmlUrl = new System.Windows.Forms.ColumnHeader();
			this.cmFeedsMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.openFeedURLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openFeedLinkInIEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.validateFeedUsingFeedValidatororgToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteFeedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteFromGarbeBexAndTheCommonFeedStoreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteFromToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pnlSync = new System.Windows.Forms.Panel();
			this.pbSync = new System.Windows.Forms.ProgressBar();
			this.ttCancelSync = new System.Windows.Forms.ToolTip(this.components);
			this.tmrResetWorkingSize = new System.Windows.Forms.Timer(this.components);
			this.menuStrip1.SuspendLayout();
			this.cmTrayMenu.SuspendLayout();
			this.panel2.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.panel1.SuspendLayout();
			this.cmFeedsMenu.SuspendLayout();
			this.pnlSync.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.fileToolStripMenuItem,
				this.optionsToolStripMenuItem,
				this.actionsToolStripMenuItem,
				this.helpToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(557, 24);
			this.menuStrip1.TabIndex = 2;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.closeToolStripMenuItem,
				this.toolStripSeparator1,
				this.exitToolStripMenuItem2});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// closeToolStripMenuItem
			// 
			this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
			this.closeToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H)));
			this.closeToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
			this.closeToolStripMenuItem.Text = "&Hide";
			this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(142, 6);
			// 
			// exitToolStripMenuItem2
			// 
			this.exitToolStripMenuItem2.Name = "exitToolStripMenuItem2";
			this.exitToolStripMenuItem2.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
			this.exitToolStripMenuItem2.Size = new System.Drawing.Size(145, 22);
			this.exitToolStripMenuItem2.Text = "E&xit";
			this.exitToolStripMenuItem2.Click += new System.EventHandler(this.exitToolStripMenuItem1_Click);
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.miConfigure,
				this.proxyConfigurationToolStripMenuItem,
				this.toolStripMenuItem2,
				this.statusViewOptionsToolStripMenuItem,
				this.toolStripMenuItem1,
				this.miHideOnMinimize});
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.Size = new System.Drawing.Size(56, 20);
			this.optionsToolStripMenuItem.Text = "&Options";
			// 
			// miConfigure
			// 
			this.miConfigure.Image = global::ElbeVel.Properties.Resources.EditInformationHS;
			this.miConfigure.ImageTransparentColor = System.Drawing.Color.Black;
			this.miConfigure.Name = "miConfigure";
			this.miConfigure.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.C)));
			this.miConfigure.Size = new System.Drawing.Size(215, 22);
			this.miConfigure.Text = "&Configure";
			this.miConfigure.Click += new System.EventHandler(this.configurationToolStripMenuItem1_Click);
			// 
			// proxyConfigurationToolStripMenuItem
			// 
			this.proxyConfigurationToolStripMenuItem.Image = global::ElbeVel.Properties.Resources.p3oEnetres;
			this.proxyConfigurationToolStripMenuItem.Name = "proxyConfigurationToolStripMenuItem";
			this.proxyConfigurationToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.P)));
			this.proxyConfigurationToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
			this.proxyConfigurationToolStripMenuItem.Text = "&Proxy Configuration";
			this.proxyConfigurationToolStripMenuItem.Click += new System.EventHandler(this.proxyConfigurationToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(212, 6);
			// 
			// statusViewOptionsToolStripMenuItem
			// 
			this.statusViewOptionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.showErrorsOnlyToolStripMenuItem,
				this.showAllItemsToolStripMenuItem});
			this.statusViewOptionsToolStripMenuItem.Name = "statusViewOptionsToolStripMenuItem";
			this.statusViewOptionsToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
			this.statusViewOptionsToolStripMenuItem.Text = "&Status View Options";
			// 
			// showErrorsOnlyToolStripMenuItem
			// 
			this.showErrorsOnlyToolStripMenuItem.Name = "showErrorsOnlyToolStripMenuItem";
			this.showErrorsOnlyToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
			this.showErrorsOnlyToolStripMenuItem.Text = "Show Errors Only";
			this.showErrorsOnlyToolStripMenuItem.Click += new System.EventHandler(this.showErrorsOnlyToolStripMenuItem_Click);
			// 
			// showAllItemsToolStripMenuItem
			// 
			this.showAllItemsToolStripMenuItem.Checked = true;
			this.showAllItemsToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.showAllItemsToolStripMenuItem.Name = "showAllItemsToolStripMenuItem";
			this.showAllItemsToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
			this.showAllItemsToolStripMenuItem.Text = "Show All Feeds";
			this.showAllItemsToolStripMenuItem.Click += new System.EventHandler(this.showAllItemsToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(212, 6);
			// 
			// miHideOnMinimize
			// 
			this.miHideOnMinimize.Name = "miHideOnMinimize";
			this.miHideOnMinimize.Size = new System.Drawing.Size(215, 22);
			this.miHideOnMinimize.Text = "&Hide when Minimized";
			this.miHideOnMinimize.Click += new System.EventHandler(this.miHideOnMinimize_Click);
			// 
			// actionsToolStripMenuItem
			// 
			this.actionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.miSync,
				this.miCancelSyn,
				this.subscriptionStatusToolStripMenuItem,
				this.visitNGOnlineToolStripMenuItem});
			this.actionsToolStripMenuItem.Name = "actionsToolStripMenuItem";
			this.actionsToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
			this.actionsToolStripMenuItem.Text = "&Actions";
			// 
			// miSync
			// 
			this.miSync.Image = global::ElbeVel.Properties.Resources.PublishToWebHS;
			this.miSync.ImageTransparentColor = System.Drawing.Color.Black;
			this.miSync.Name = "miSync";
			this.miSync.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.miSync.Size = new System.Drawing.Size(264, 22);
			this.miSync.Text = "&Synchronize";
			this.miSync.Click += new System.EventHandler(this.synchronizeToolStripMenuItem_Click);
			// 
			// miCancelSyn
			// 
			this.miCancelSyn.Image = global::ElbeVel.Properties.Resources.disconnect2;
			this.miCancelSyn.Name = "miCancelSyn";
			this.miCancelSyn.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) | System.Windows.Forms.Keys.K)));
			this.miCancelSyn.Size = new System.Drawing.Size(264, 22);
			this.miCancelSyn.Text = "Cancel Synchronization";
			this.miCancelSyn.Click += new System.EventHandler(this.cmiCancelSync_Click);
			// 
			// subscriptionStatusToolStripMenuItem
			// 
			this.subscriptionStatusToolStripMenuItem.Image = global::ElbeVel.Properties.Resources.FullScreen;
			this.subscriptionStatusToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Black;
			this.subscriptionStatusToolStripMenuItem.Name = "subscriptionStatusToolStripMenuItem";
			this.subscriptionStatusToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
			this.subscriptionStatusToolStripMenuItem.Size = new System.Drawing.Size(264, 22);
			this.subscriptionStatusToolStripMenuItem.Text = "&Event Viewer";
			this.subscriptionStatusToolStripMenuItem.Click += new System.EventHandler(this.subscriptionStatusToolStripMenuItem_Click);
			// 
			// visitNGOnlineToolStripMenuItem
			// 
			this.visitNGOnlineToolStripMenuItem.Image = global::ElbeVel.Properties.Resources.garbebex;
			this.visitNGOnlineToolStripMenuItem.Name = "visitNGOnlineToolStripMenuItem";
			this.visitNGOnlineToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
			this.visitNGOnlineToolStripMenuItem.Size = new System.Drawing.Size(264, 22);
			this.visitNGOnlineToolStripMenuItem.Text = "Visit &GarbeBex Online";
			this.visitNGOnlineToolStripMenuItem.Click += new System.EventHandler(this.garbeBexOnlineToolStripMenuItem1_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.submitSupportRequestToolStripMenuItem,
				this.toolStripMenuItem3,
				this.checkForNewVersionToolStripMenuItem,
				this.toolStripMenuItem4,
				this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
			this.helpToolStripMenuItem.Text = "&Help";
			// 
			// submitSupportRequestToolStripMenuItem
			// 
			this.submitSupportRequestToolStripMenuItem.Image = global::ElbeVel.Properties.Resources.EnvelopeHS;
			this.submitSupportRequestToolStripMenuItem.Name = "submitSupportRequestToolStripMenuItem";
			this.submitSupportRequestToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
			this.submitSupportRequestToolStripMenuItem.Text = "&Submit Support Request";
			this.submitSupportRequestToolStripMenuItem.Click += new System.EventHandler(this.submitSupportRequestToolStripMenuItem_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(198, 6);
			// 
			// checkForNewVersionToolStripMenuItem
			// 
			this.checkForNewVersionToolStripMenuItem.Name = "checkForNewVersionToolStripMenuItem";
			this.checkForNewVersionToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
			this.checkForNewVersionToolStripMenuItem.Text = "&Check for New Version";
			this.checkForNewVersionToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(198, 6);
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
			this.aboutToolStripMenuItem.Text = "&About";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// syncTimer
			// 
			this.syncTimer.Interval = 60000;
			this.syncTimer.Tick += new System.EventHandler(this.OnSyncTimerTick);
			// 
			// niNgIcon
			// 
			this.niNgIcon.ContextMenuStrip = this.cmTrayMenu;
			this.niNgIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("niNgIcon.Icon")));
			this.niNgIcon.Text = "GarbeBex Web Feeds";
			this.niNgIcon.Visible = true;
			this.niNgIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
			// 
			// cmTrayMenu
			// 
			this.cmTrayMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.cmiShow,
				this.cmiHide,
				this.cmiCancelSync,
				this.cmiSync,
				this.cmiEventViewer,
				this.cmiConfigure,
				this.cmiVisitGarbebex,
				this.cmiNotifierSyncBreak,
				this.cmiShowTrayReader,
				this.cmiCheckForNotifications,
				this.cmiNotifierOptions,
				this.cmiNotifierSupportBreak,
				this.cmiSubmitSupportRequest,
				this.cmiAbout,
				this.cmiSupportExitBreak,
				this.cmiExit});
			this.cmTrayMenu.Name = "contextMenuStrip1";
			this.cmTrayMenu.Size = new System.Drawing.Size(218, 330);
			this.cmTrayMenu.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.cmTrayMenu_Closed);
			this.cmTrayMenu.Opening += new System.ComponentModel.CancelEventHandler(this.cmTrayMenu_Opening);
			// 
			// cmiShow
			// 
			this.cmiShow.Image = global::ElbeVel.Properties.Resources.FillUpHS;
			this.cmiShow.Name = "cmiShow";
			this.cmiShow.Size = new System.Drawing.Size(217, 22);
			this.cmiShow.Text = "Show Status";
			this.cmiShow.Click += new System.EventHandler(this.miShow_Click);
			// 
			// cmiHide
			// 
			this.cmiHide.Image = global::ElbeVel.Properties.Resources.FillDownHS;
			this.cmiHide.Name = "cmiHide";
			this.cmiHide.Size = new System.Drawing.Size(217, 22);
			this.cmiHide.Text = "Hide Status";
			this.cmiHide.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
			// 
			// cmiCancelSync
			// 
			this.cmiCancelSync.Image = global::ElbeVel.Properties.Resources.disconnect2;
			this.cmiCancelSync.Name = "cmiCancelSync";
			this.cmiCancelSync.Size = new System.Drawing.Size(217, 22);
			this.cmiCancelSync.Text = "Cancel Synchronization";
			this.cmiCancelSync.Click += new System.EventHandler(this.cmiCancelSync_Click);
			// 
			// cmiSync
			// 
			this.cmiSync.Image = global::ElbeVel.Properties.Resources.PublishToWebHS;
			this.cmiSync.ImageTransparentColor = System.Drawing.Color.Black;
			this.cmiSync.Name = "cmiSync";
			this.cmiSync.Size = new System.Drawing.Size(217, 22);
			this.cmiSync.Text = "Synchronize";
			this.cmiSync.Click += new System.EventHandler(this.synchronizeToolStripMenuItem_Click);
			// 
			// cmiEventViewer
			// 
			this.cmiEventViewer.Image = global::ElbeVel.Properties.Resources.FullScreen;
			this.cmiEventViewer.ImageTransparentColor = System.Drawing.Color.Black;
			this.cmiEventViewer.Name = "cmiEventViewer";
			this.cmiEventViewer.Size = new System.Drawing.Size(217, 22);
			this.cmiEventViewer.Text = "Event Viewer";
			this.cmiEventViewer.Click += new System.EventHandler(this.subscriptionStatusToolStripMenuItem_Click);
			// 
			// cmiConfigure
			// 
			this.cmiConfigure.Image = global::ElbeVel.Properties.Resources.EditInformationHS;
			this.cmiConfigure.Name = "cmiConfigure";
			this.cmiConfigure.Size = new System.Drawing.Size(217, 22);
			this.cmiConfigure.Text = "Configure";
			this.cmiConfigure.Click += new System.EventHandler(this.configurationToolStripMenuItem1_Click);
			// 
			// cmiVisitGarbebex
			// 
			this.cmiVisitGarbebex.Image = global::ElbeVel.Properties.Resources.ngicon_16;
			this.cmiVisitGarbebex.Name = "cmiVisitGarbebex";
			this.cmiVisitGarbebex.Size = new System.Drawing.Size(217, 22);
			this.cmiVisitGarbebex.Text = "Visit GarbeBex Online";
			this.cmiVisitGarbebex.Click += new System.EventHandler(this.garbeBexOnlineToolStripMenuItem1_Click);
			// 
			// cmiNotifierSyncBreak
			// 
			this.cmiNotifierSyncBreak.Name = "cmiNotifierSyncBreak";
			this.cmiNotifierSyncBreak.Size = new System.Drawing.Size(214, 6);
			// 
			// cmiShowTrayReader
			// 
			this.cmiShowTrayReader.Image = ((System.Drawing.Image)(resources.GetObject("cmiShowTrayReader.Image")));
			this.cmiShowTrayReader.ImageTransparentColor = System.Drawing.Color.Black;
			this.cmiShowTrayReader.Name = "cmiShowTrayReader";
			this.cmiShowTrayReader.Size = new System.Drawing.Size(217, 22);
			this.cmiShowTrayReader.Text = "Show Notifications";
			this.cmiShowTrayReader.Click += new System.EventHandler(this.showNotificationsToolStripMenuItem_Click);
			// 
			// cmiCheckForNotifications
			// 
			this.cmiCheckForNotifications.Image = ((System.Drawing.Image)(resources.GetObject("cmiCheckForNotifications.Image")));
			this.cmiCheckForNotifications.Name = "cmiCheckForNotifications";
			this.cmiCheckForNotifications.Size = new System.Drawing.Size(217, 22);
			this.cmiCheckForNotifications.Text = "Check for New Notifications";
			this.cmiCheckForNotifications.Click += new System.EventHandler(this.checkForNewNotificationsToolStripMenuItem_Click);
			// 
			// cmiNotifierOptions
			// 
			this.cmiNotifierOptions.Image = ((System.Drawing.Image)(resources.GetObject("cmiNotifierOptions.Image")));
			this.cmiNotifierOptions.Name = "cmiNotifierOptions";
			this.cmiNotifierOptions.Size = new System.Drawing.Size(217, 22);
			this.cmiNotifierOptions.Text = "Notifier Options";
			this.cmiNotifierOptions.Click += new System.EventHandler(this.miNotifierOptions_Click);
			// 
			// cmiNotifierSupportBreak
			// 
			this.cmiNotifierSupportBreak.Name = "cmiNotifierSupportBreak";
			this.cmiNotifierSupportBreak.Size = new System.Drawing.Size(214, 6);
			// 
			// cmiSubmitSupportRequest
			// 
			this.cmiSubmitSupportRequest.Image = global::ElbeVel.Properties.Resources.EnvelopeHS;
			this.cmiSubmitSupportRequest.Name = "cmiSubmitSupportRequest";
			this.cmiSubmitSupportRequest.Size = new System.Drawing.Size(217, 22);
			this.cmiSubmitSupportRequest.Text = "Submit Support Request";
			this.cmiSubmitSupportRequest.Click += new System.EventHandler(this.submitSupportRequestToolStripMenuItem_Click);
			// 
			// cmiAbout
			// 
			this.cmiAbout.Name = "cmiAbout";
			this.cmiAbout.Size = new System.Drawing.Size(217, 22);
			this.cmiAbout.Text = "About";
			this.cmiAbout.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// cmiSupportExitBreak
			// 
			this.cmiSupportExitBreak.Name = "cmiSupportExitBreak";
			this.cmiSupportExitBreak.Size = new System.Drawing.Size(214, 6);
			// 
			// cmiExit
			// 
			this.cmiExit.Name = "cmiExit";
			this.cmiExit.Size = new System.Drawing.Size(217, 22);
			this.cmiExit.Text = "Exit";
			this.cmiExit.Click += new System.EventHandler(this.exitToolStripMenuItem1_Click);
			// 
			// tmrDelayStart
			// 
			this.tmrDelayStart.Tick += new System.EventHandler(this.tmrDelayStart_Tick);
			// 
			// tmrCheckForUpdates
			// 
			this.tmrCheckForUpdates.Tick += new System.EventHandler(this.tmrCheckForUpdates_Tick);
			// 
			// ilMain
			// 
			this.ilMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilMain.ImageStream")));
			this.ilMain.TransparentColor = System.Drawing.Color.Transparent;
			this.ilMain.Images.SetKeyName(0, "error.png");
			this.ilMain.Images.SetKeyName(1, "question.png");
			this.ilMain.Images.SetKeyName(2, "OK.png");
			this.ilMain.Images.SetKeyName(3, "services.png");
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.statusStrip);
			this.panel2.Controls.Add(this.btnCancelSync);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 322);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(557, 22);
			this.panel2.TabIndex = 7;
			// 
			// statusStrip
			// 
			this.statusStrip.Dock = System.Windows.Forms.DockStyle.Fill;
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.statusLabel});
			this.statusStrip.Location = new System.Drawing.Point(22, 0);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(535, 22);
			this.statusStrip.TabIndex = 4;
			// 
			// statusLabel
			// 
			this.statusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this.statusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Adjust;
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(4, 17);
			this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnCancelSync
			// 
			this.btnCancelSync.Dock = System.Windows.Forms.DockStyle.Left;
			this.btnCancelSync.FlatAppearance.BorderSize = 0;
			this.btnCancelSync.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(64, 64, 64);
			this.btnCancelSync.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancelSync.Image = global::ElbeVel.Properties.Resources.disconnect2;
			this.btnCancelSync.Location = new System.Drawing.Point(0, 0);
			this.btnCancelSync.Name = "btnCancelSync";
			this.btnCancelSync.Size = new System.Drawing.Size(22, 22);
			this.btnCancelSync.TabIndex = 3;
			this.btnCancelSync.UseVisualStyleBackColor = true;
			this.btnCancelSync.Click += new System.EventHandler(this.cmiCancelSync_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.lvSubStatus);
			this.panel1.Controls.Add(this.pnlSync);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 24);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(557, 298);
			this.panel1.TabIndex = 8;
			// 
			// lvSubStatus
			// 
			this.lvSubStatus.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.colStatus,
				this.colFeedTitle,
				this.colError,
				this.colXmlUrl});
			this.lvSubStatus.ContextMenuStrip = this.cmFeedsMenu;
			this.lvSubStatus.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvSubStatus.FullRowSelect = true;
			this.lvSubStatus.LargeImageList = this.ilMain;
			this.lvSubStatus.Location = new System.Drawing.Point(0, 0);
			this.lvSubStatus.Name = "lvSubStatus";
			this.lvSubStatus.Size = new System.Drawing.Size(557, 288);
			this.lvSubStatus.SmallImageList = this.ilMain;
			this.lvSubStatus.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvSubStatus.TabIndex = 9;
			this.lvSubStatus.UseCompatibleStateImageBehavior = false;
			this.lvSubStatus.View = System.Windows.Forms.View.Details;
			this.lvSubStatus.DoubleClick += new System.EventHandler(this.lvSubStatus_DoubleClick);
			this.lvSubStatus.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvSubStatus_ColumnClick);
			// 
			// colStatus
			// 
			this.colStatus.Text = "Status";
			this.colStatus.Width = 100;
			// 
			// colFeedTitle
			// 
			this.colFeedTitle.Text = "Feed";
			this.colFeedTitle.Width = 215;
			// 
			// colError
			// 
			this.colError.Text = "Error Message";
			this.colError.Width = 188;
			// 
			// colXmlUrl
			// 
			this.colXmlUrl.Text = "URL";
			// 
			// cmFeedsMenu
			// 
			this.cmFeedsMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.openFeedURLToolStripMenuItem,
				this.openFeedLinkInIEToolStripMenuItem,
				this.validateFeedUsingFeedValidatororgToolStripMenuItem,
				this.deleteFeedToolStripMenuItem});
			this.cmFeedsMenu.Name = "cmFeedsMenu";
			this.cmFeedsMenu.Size = new System.Drawing.Size(178, 92);
			this.cmFeedsMenu.Opening += new System.ComponentModel.CancelEventHandler(this.cmFeedsMenu_Opening);
			// 
			// openFeedURLToolStripMenuItem
			// 
			this.openFeedURLToolStripMenuItem.Name = "openFeedURLToolStripMenuItem";
			this.openFeedURLToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
			this.openFeedURLToolStripMenuItem.Text = "Open Feed in IE";
			this.openFeedURLToolStripMenuItem.Click += new System.EventHandler(this.openFeedURLToolStripMenuItem_Click);
			// 
			// openFeedLinkInIEToolStripMenuItem
			// 
			this.openFeedLinkInIEToolStripMenuItem.Name = "openFeedLinkInIEToolStripMenuItem";
			this.openFeedLinkInIEToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
			this.openFeedLinkInIEToolStripMenuItem.Text = "Open Website in IE";
			this.openFeedLinkInIEToolStripMenuItem.Click += new System.EventHandler(this.openFeedLinkInIEToolStripMenuItem_Click);
			// 
			// validateFeedUsingFeedValidatororgToolStripMenuItem
			// 
			this.validateFeedUsingFeedValidatororgToolStripMenuItem.Name = "validateFeedUsingFeedValidatororgToolStripMenuItem";
			this.validateFeedUsingFeedValidatororgToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
			this.validateFeedUsingFeedValidatororgToolStripMenuItem.Text = "Validate Feed";
			this.validateFeedUsingFeedValidatororgToolStripMenuItem.Click += new System.EventHandler(this.validateFeedUsingFeedValidatororgToolStripMenuItem_Click);
			// 
			// deleteFeedToolStripMenuItem
			// 
			this.deleteFeedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.deleteFromGarbeBexAndTheCommonFeedStoreToolStripMenuItem,
				this.deleteFromToolStripMenuItem});
			this.deleteFeedToolStripMenuItem.Name = "deleteFeedToolStripMenuItem";
			this.deleteFeedToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
			this.deleteFeedToolStripMenuItem.Text = "Delete Feed";
			// 
			// deleteFromGarbeBexAndTheCommonFeedStoreToolStripMenuItem
			// 
			this.deleteFromGarbeBexAndTheCommonFeedStoreToolStripMenuItem.Name = "deleteFromGarbeBexAndTheCommonFeedStoreToolStripMenuItem";
			this.deleteFromGarbeBexAndTheCommonFeedStoreToolStripMenuItem.Size = new System.Drawing.Size(264, 22);
			this.deleteFromGarbeBexAndTheCommonFeedStoreToolStripMenuItem.Text = "Delete from GarbeBex and Windows";
			this.deleteFromGarbeBexAndTheCommonFeedStoreToolStripMenuItem.Click += new System.EventHandler(this.deleteFeedToolStripMenuItem_Click);
			// 
			// deleteFromToolStripMenuItem
			// 
			this.deleteFromToolStripMenuItem.Name = "deleteFromToolStripMenuItem";
			this.deleteFromToolStripMenuItem.Size = new System.Drawing.Size(264, 22);
			this.deleteFromToolStripMenuItem.Text = "Delete from Windows Only";
			this.deleteFromToolStripMenuItem.Click += new System.EventHandler(this.deleteFromToolStripMenuItem_Click);
			// 
			// pnlSync
			// 
			this.pnlSync.Controls.Add(this.pbSync);
			this.pnlSync.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlSync.Location = new System.Drawing.Point(0, 288);
			this.pnlSync.Name = "pnlSync";
			this.pnlSync.Size = new System.Drawing.Size(557, 10);
			this.pnlSync.TabIndex = 8;
			this.pnlSync.Visible = false;
			// 
			// pbSync
			// 
			this.pbSync.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbSync.Location = new System.Drawing.Point(0, 0);
			this.pbSync.Name = "pbSync";
			this.pbSync.Size = new System.Drawing.Size(557, 10);
			this.pbSync.TabIndex = 0;
			// 
			// ttCancelSync
			// 
			this.ttCancelSync.AutoPopDelay = 5000;
			this.ttCancelSync.InitialDelay = 500;
			this.ttCancelSync.ReshowDelay = 100;
			this.ttCancelSync.ShowAlways = true;
			// 
			// tmrResetWorkingSize
			// 
			this.tmrResetWorkingSize.Enabled = true;
			this.tmrResetWorkingSize.Interval = 30000;
			this.tmrResetWorkingSize.Tick += new System.EventHandler(this.tmrResetWorkingSize_Tick);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(557, 344);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Location = new System.Drawing.Point(450, 200);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainForm";
			this.ShowInTaskbar = false;
			this.Text = "GarbeBex Sink";
			this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_Closing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.cmTrayMenu.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.cmFeedsMenu.ResumeLayout(false);
			this.pnlSync.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion


		#region Configuration

		/// <summary>
		/// Opens the configuration dialog modally and acts on how it closed. OK saves and applies
		/// the settings and starts or stops the notifier; other results run the Windows-sync
		/// wizard, turn Windows sync off, or reset everything and rerun the full wizard. The
		/// reader's mouse watcher is suspended first and resumed through ConfigurationClosing. Only
		/// one such dialog exists at a time.
		/// </summary>
		public void ShowConfigurationDialog(ConfigurationDialog.CONFIGURATION_TABS focusTab)
		{
			if(trayReader != null)
			{
				trayReader.SuspendMouseWatcherThread();
			}

			if(this.dlgConfiguration == null)
			{
				// The notifier's sync manager and alert options go to the dialog only when the
				// notifier exists; otherwise the dialog receives nulls.
				GarbeBex.SyncManager.SyncManager NGSyncManger = null;
				ElbeVel.TrayAlert.AlertsConfig AlertConfig = null;
				if(this.sysTrayAlerter != null)
				{
					NGSyncManger = sysTrayAlerter.NGSyncManager;
					AlertConfig = sysTrayAlerter.AlertConfigOptions;
				}

				this.dlgConfiguration = new ConfigurationDialog(this, NGSyncManger, ngFeedManager, focusTab, this.config, AlertConfig);
				if(dlgConfiguration.ShowDialog(this) == DialogResult.OK)
				{
					// The notifier's own settings are saved separately from app.config.
					SaveConfiguration();
					if(sysTrayAlerter != null)
						sysTrayAlerter.SaveConfiguration();

					if(ngFeedManager != null)
						ngFeedManager.Config = config;
					// syncInterval is in minutes: 15 becomes 15 * 60 * 1000 = 900000 ms.
					syncTimer.Interval = config.syncInterval * 60 * 1000;

					//check if the notifier was enabled
					if(dlgConfiguration.ConfigWizardFlag == ConfigurationWizardForm.NOTIFIER_CONFIG)
					{
						// Enabling the notifier builds a new alerter from the current config and
						// starts it at once, without the startup delay.
						this.sysTrayAlerter = new SystemTrayAlerter(this.AppDataDir, this.config, this, this.config.InstallationType, ngFeedManager, mswfm, wsExHndlr);
						sysTrayAlerter.Start();
					}
						//check if the notifier was disabled
					else if(dlgConfiguration.DisableFeatureFlag == ConfigurationWizardForm.NOTIFIER_CONFIG && this.sysTrayAlerter != null)
					{
						// Disabling closes the reader first, then stops and drops the alerter,
						// turns the option off and redraws the icon for the state without a
						// notifier.
						if(trayReader != null)
						{
							this.trayReader.Close();
						}
						this.sysTrayAlerter.Stop();
						this.sysTrayAlerter = null;
						this.config.enableTrayReader = false;
						UpdateTrayIcon();
					}
				}
				else
				{
					// assume if ShowDialog doesn't return OK then we hit the show wizard button
					if(dlgConfiguration.ConfigWizardFlag == ConfigurationWizardForm.WRPS_CONFIG)
					{
						// A non-OK result with the Windows-sync wizard flag reruns the wizard for
						// that part only, with closeOnCancel false so that cancelling it does not
						// exit.
						RunConfigWizard(false, dlgConfiguration.ConfigWizardFlag);
					}
						//if plat form not installed dialog
					else if(dlgConfiguration.DisableFeatureFlag == ConfigurationWizardForm.WRPS_CONFIG)
					{
						// Turning Windows sync off hides the window, disposes the Windows-side
						// objects and rebuilds the tray menu; then the option is cleared in config
						// and the icon is updated.
						this.Visible = false;
						HideApp();
						DisableWindowsRSSPlatformSync();
						cmTrayMenu_Opening(null, null);
						this.config.enableWindowsSync = false;
						this.UpdateTrayIcon();
					}
						//if reset, reload the wizard
					else if(dlgConfiguration.Reset)
					{
						// Reset: with Windows sync on, the configuration is replaced by defaults,
						// and the local store, status monitor, subscriptions and list are emptied
						// before the Windows objects are disposed. The notifier's options are
						// reset and the notifier is stopped. The full wizard then runs with
						// closeOnCancel true, so cancelling it exits.
						HideApp();
						if(this.config.enableWindowsSync)
						{
							this.config = new GarbeBex.Data.Configuration();
							this.ngFeedManager.ClearNGStore();
							this.subDownloadMonitor.Clear();
							this.sm.ClearSubscriptions();
							this.lvSubStatus.Items.Clear();


							DisableWindowsRSSPlatformSync();
						}
						if(this.sysTrayAlerter != null)
						{
							this.sysTrayAlerter.AlertConfigOptions = new AlertsConfig();

							if(this.trayReader != null)
							{
								trayReader.Close();
							}

							this.sysTrayAlerter.Stop();
							this.sysTrayAlerter = null;
						}

						this.UpdateTrayIcon();
						RunConfigWizard(true, ElbeVel.ConfigurationWizard.ConfigurationWizardForm.FULL_CONFIG);
						
					}


				}
				// Cleared whatever the result, so the next call opens a new dialog.
				dlgConfiguration = null;
			}
			else
			{
				dlgConfiguration.BringToFront();
			}

		}

		/// <summary>
		/// Resumes the reader's mouse watcher that ShowConfigurationDialog suspended.
		/// </summary>
		public void ConfigurationClosing()
		{
			if(trayReader != null)
			{
				trayReader.ResumeMouseWatcherThread();
			}
		}

		/// <summary>
		/// Starts the features that a complete configuration enables; an incomplete one is only
		/// logged. The proxy is set globally first, so every later web request uses it. For Windows
		/// sync it builds the objects, restores the list view settings, and either starts the
		/// location setup now or hides the window and arms the delay timer. The notifier is built
		/// afterwards and is started now or by the same timer.
		/// </summary>
		private void StartConfiguration()
		{
			if(config != null && config.IsComplete)
			{
				ProxyUtil.SetGlobalProxy(config.proxySetting, config.proxyServer, config.proxyPort, config.proxyCreds, config.proxyUsername, config.ProxyPassword);

				// The offer is made when the platform is now found although the configuration
				// recorded it as absent, Windows sync is off, and the user has not turned the
				// message off.
				if(windowsRSSPlatformInstalled && 
					!config.windowsRssPlatformInstalled &&
					!config.enableWindowsSync &&
					config.showNewIE7Message)
				{
					EnableWRPSDialog enableWrpsDlg = new EnableWRPSDialog();
					if(enableWrpsDlg.ShowDialog() == DialogResult.Yes)
					{
						config.showNewIE7Message = !enableWrpsDlg.DoNotShowMessageAgain;
						config.windowsRssPlatformInstalled = this.windowsRSSPlatformInstalled;
						
						//redirect to wrps tab
						RunConfigWizard(false, ConfigurationWizardForm.WRPS_CONFIG);
						// The wizard run ends by calling StartConfiguration again with the new
						// configuration, so this run stops here.
						return;
					}
					else
					{
						config.showNewIE7Message = !enableWrpsDlg.DoNotShowMessageAgain;
					}
				}				

				// Records the detection result, so the offer above is made only after the
				// platform's state changes.
				config.windowsRssPlatformInstalled = windowsRSSPlatformInstalled;

				debugLoggingEnabled = config.debugMode;

				if(config.enableWindowsSync)
				{
					this.CreateWRPSObjects();
					UpdateAllStatus();

					//update status menu
					if(config.showErrorStatusOnly)
					{
						this.showErrorsOnlyToolStripMenuItem.Checked = true;
						this.showAllItemsToolStripMenuItem.Checked = false;
					}
					else
					{
						this.showErrorsOnlyToolStripMenuItem.Checked = false;
						this.showAllItemsToolStripMenuItem.Checked = true;
					}

					//update hide on minimize option
					miHideOnMinimize.Checked = (this.config.HideOnMinimize);

					//set columns widths to config defaults (which is 0 at first version)
					this.colStatus.Width = config.statusColWidth;
					this.colFeedTitle.Width = config.titleColWidth;
					this.colXmlUrl.Width = config.urlColWidth;
					this.colError.Width = config.errorColWidth;
					
					//sync now if there is no delay
					if(!delayStart || config.startDelay == 0)
					{
						// Without the delay flag, or with a delay of 0 minutes, the location is
						// configured on a separate thread. FinalizeConfiguration is wired to
						// syncm.OnConfigurationComplete and continues from there.
						this.ShowInTaskbar = true;
						Console.WriteLine("Calling ConfigureLocationAsync");
						Thread configThread = new Thread(new ThreadStart(CallGetLocationAsync));
						configThread.Start();
						Console.WriteLine("ConfigureLocationAsync Called");
						// Update paints the form before miShow_Click shows and activates it.
						this.Update();
						miShow_Click(null, null);
					}
						//Delay start if the flag is found and config is ok
					else
					{
						// Delayed start: the window is hidden, the sync controls are off, and the
						// timer fires after startDelay minutes; for example, 3 minutes becomes
						// 180000 ms. initilizing is cleared here because FinalizeConfiguration,
						// which clears it otherwise, runs only after the timer has fired.
						ShowInTaskbar = false;
						HideApp();
						hideAppOnStartup = true;

						SetSyncControls(false);
						LogMessage("Delaying start of synchronization for " + config.startDelay.ToString() + " minutes", true);
						SetStatus("");
						tmrDelayStart.Interval = (config.startDelay * 60 * 1000);//milliseconds
						tmrDelayStart.Enabled = true;
						this.initilizing = false;
						wsExHndlr.Initilizing = false;
					}
				}
				else
				{
					// Notifier only: the status window is not shown.
					HideApp();
					hideAppOnStartup = true;

				}
				// Called with a null sender, Opening rebuilds the menu without suspending the
				// reader's watcher, and Closed then resumes the reader if one exists.
				cmTrayMenu_Opening(null, null);
				cmTrayMenu_Closed(null, null);

				if(config.enableTrayReader)
				{
					// The alerter receives ngFeedManager and mswfm as they are at this point; both
					// are null when Windows sync is off.
					this.sysTrayAlerter = new SystemTrayAlerter(this.AppDataDir, this.config, this, this.config.InstallationType, ngFeedManager, mswfm, wsExHndlr);

					if(!delayStart || config.startDelay == 0)
					{
						sysTrayAlerter.Start();
					}
					else if(delayStart && !tmrDelayStart.Enabled)
					{
						// With a delay, the timer is armed here only if the Windows branch has not
						// armed it already, so one tick starts both features.
						tmrDelayStart.Interval = (config.startDelay * 60 * 1000);//milliseconds
						tmrDelayStart.Enabled = true;
					}
				}

			}
			else
			{
				LogExceptionMessage("Configuration incomplete, can't start");
			}
			Console.WriteLine("Start Configuration Complete");
		}

		/// <summary>
		/// Thread entry for the location setup started by StartConfiguration.
		/// </summary>
		public void CallGetLocationAsync()
		{
			syncm.ConfigureLocationAsync();
		}

		/// <summary>
		/// Runs when syncm reports that the location is configured. It starts a version check if
		/// that is enabled, and sets the sync interval while keeping the timer off;
		/// SetStatusSyncComplete enables the timer after the first sync. With a local subscription
		/// list it requests the changes since config.syncToken; on a first run, the choice made in
		/// the wizard decides where the subscriptions come from.
		/// </summary>
		private void FinalizeConfiguration(object sender, EventArgs e)
		{
			
			if (config.checkForUpdates)
			{
				CheckForUpdates();
			}
			//initilized the timer here so syncloop doesn't happen until we have gos
			this.syncTimer.Interval = config.syncInterval * 60 * 1000;
			this.syncTimer.Enabled = false;
			if(sm.HasSubscriptions)
			{
				this.windowsSyncActive = true;
				syncm.GetSubscriptionListAsync(config.LocationName, config.syncToken);
			}
			else
			{
				XmlDocument dummy = new XmlDocument();
				subDownloadMonitor.Clear();

				// First sync: GarbeBex empties the Windows store and then fetches the service's
				// list, on a thread of its own. WebFeeds sends the Windows store's OPML to replace
				// the service's list. Merge fetches the full list so that both sides are combined.
				switch (config.subscriptionChoice)
				{
					case Configuration.InitialSubscriptionSource.GarbeBex :
					{
						//delete all feeds on a new thread
						Thread t = new Thread(new ThreadStart(ClearMSFeedStore));
						t.Start();
						break;
					}
					case Configuration.InitialSubscriptionSource.WebFeeds :
					{
						this.syncm.ReplaceSubscriptionsAsync(this.mswfm.GetOPML(dummy));
						break;
					}
					case Configuration.InitialSubscriptionSource.Merge :
					{
						syncm.GetSubscriptionListAsync();
						break;
					}
				}
			}

			// From here on the manual sync command is accepted.
			this.initilizing = false;
			this.wsExHndlr.Initilizing = false;

		}



		/// <summary>
		/// Older settings path that uses the Config dialog. OK copies the edited configuration in,
		/// updates the startup shortcut, saves, and pushes credentials, location, token and
		/// interval to both managers. Retry runs the full wizard without exiting on cancel.
		/// </summary>
		private void DisplayConfigurationForm()
		{
			cfg = new Config();
			cfg.Configuration = this.config;
			DialogResult dr = cfg.ShowDialog(this);
			switch (dr)
			{
				case DialogResult.OK:
				{
					config = cfg.Configuration;
					SetStartupShortcut(config.autoStart);
					SaveConfiguration();
					syncm.Config = config;

					//set config options for feedsyncManager
					syncm.Credentials = config.Credentials;
					syncm.LocationName = config.LocationName;
					syncm.SyncToken = config.syncToken;

					//set config options for NGFeedManager
					ngFeedManager.Credentials = config.Credentials;
					ngFeedManager.LocationName = config.LocationName;
					ngFeedManager.SyncToken = config.syncToken;

					syncm.Config = config;

					syncTimer.Interval = config.syncInterval * 60 * 1000;
					LogMessage("Configuration saved", true);
				}
					break;
				case DialogResult.Retry:
				{
					RunConfigWizard(false);
				}
					break;
			}
			cfg.Close();
		}

		/// <summary>
		/// Called after config.debugMode changes. The trace line is written before the flag is
		/// copied, so it reaches the log only if logging was already on.
		/// </summary>
		public void ToggleDebugLogging()
		{
			Trace.WriteLine("DEBUG LOGGING ENABLED: " + config.debugMode);
			debugLoggingEnabled = config.debugMode;
		}


		/// <summary>
		/// Loads app.config and subs.opml from AppDataDir, then lets ClientConfigReader overlay a
		/// newer client configuration file. Returns false when app.config is missing or when any
		/// step throws. subs.opml is optional; when it is present, sm is replaced by a freshly
		/// loaded list.
		/// </summary>
		private bool LoadConfiguration()
		{
			bool ret = true;
			XmlSerializer serializer = new XmlSerializer(typeof (GarbeBex.Data.Configuration));
			try
			{
				string fileName = Path.Combine(AppDataDir, "app.config");

				if(File.Exists(fileName))
				{
					using(Stream s = File.Open(Path.Combine(AppDataDir, "app.config"), FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						config = (GarbeBex.Data.Configuration)serializer.Deserialize(s);
						s.Close();
					}
				}
				else
				{
					ret = false;
				}
				string subFile = Path.Combine(AppDataDir, "subs.opml");
				if(File.Exists(subFile))
				{
					this.sm = new GarbeBex.SyncManager.SubscriptionManager();
					using(Stream s = File.Open(subFile, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						sm.Load(s);
						s.Close();
					}
				}

				//load config file if it's newer
				if(ClientConfigReader.ConfigIsNewer(config))
				{
					ClientConfigReader.ReadConfigFile(config);
				}
			}
			catch (Exception)
			{
				ret = false;
			}
			return ret;
		}

		/// <summary>
		/// Writes app.config and, when sm exists, subs.opml; FileMode.Create truncates each file
		/// first. Nothing is written until saveConfig is true. Failures are shown in a message box
		/// rather than thrown, so callers such as MainForm_Closing carry on.
		/// </summary>
		private void SaveConfiguration()
		{
			XmlSerializer serializer = new XmlSerializer(typeof (GarbeBex.Data.Configuration));
			try
			{
				if (saveConfig)
				{
					using (Stream s = File.Open(Path.Combine(AppDataDir, "app.config"), FileMode.Create, FileAccess.Write, FileShare.Read))
					{
						serializer.Serialize(s, config);
						s.Close();
					}

					if(sm != null)
					{
						string subFile = Path.Combine(AppDataDir, "subs.opml");
						using (Stream s = File.Open(subFile, FileMode.Create, FileAccess.Write, FileShare.Read))
						{
							sm.Save(s);
							s.Close();
						}
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		#endregion
		#region Menu Items

		private void configurationToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			ShowConfigurationDialog(ConfigurationDialog.CONFIGURATION_TABS.WindowsSync);
		}

		#endregion

		/// <summary>
		/// Ignored during setup. Clearing the errors and re-arming the balloon lets a new failure
		/// be reported again. Synchronize runs on its own thread because it configures the location
		/// synchronously.
		/// </summary>
		private void synchronizeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if(!initilizing)
			{
				wsExHndlr.ForceClearErrors();
				wsExHndlr.ShowErrorBalloon = true;

				firstSyncCalled = true;
			
				ResetProgressBar();
				SetSyncControls(true);
				SetStatus("Synchronizing...");
				Thread t = new Thread(new ThreadStart(Synchronize));
				t.Start();
			}
		}

		/// <summary>
		/// Clearing minimizeToTray sends the close past the hide-only branch of MainForm_Closing.
		/// </summary>
		private void exitToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			minimizeToTray = false;
			Close();
		}

		private void closeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Hide();
		}

		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			About aboutDlg = new About(config);
			aboutDlg.ShowDialog();
			aboutDlg.Activate();
		}

		/// <summary>
		/// The viewer is created hidden in CreateWRPSObjects and reused; this restores it from
		/// minimized and brings it to the front.
		/// </summary>
		private void subscriptionStatusToolStripMenuItem_Click(object sender, EventArgs e)
		{
			eventViewerDlg.WindowState = FormWindowState.Normal;
			eventViewerDlg.Show();
			eventViewerDlg.BringToFront();
		}

		private void syncToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Synchronize();
		}

		/// <summary>
		/// Installations of type "NGES" open their configured base services address in the browser;
		/// all others open a fixed site.
		/// </summary>
		private void garbeBexOnlineToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			if(config.InstallationType.ToUpper().Equals("NGES"))
				System.Diagnostics.Process.Start("iexplore.exe", config.BaseServicesUrl);
			else
				System.Diagnostics.Process.Start("iexplore.exe", "http://www.feedreader.example");
		}

		/// <summary>
		/// Toggles the option; MainForm_SizeChanged reads config.HideOnMinimize on the next
		/// minimize.
		/// </summary>
		private void miHideOnMinimize_Click(object sender, EventArgs e)
		{
			miHideOnMinimize.Checked = !miHideOnMinimize.Checked;
			config.HideOnMinimize = miHideOnMinimize.Checked;
		}

		/// <summary>
		/// The reader's watcher is paused while the dialog is modal, and the reader is hidden
		/// before the mail opens. Any exception, including one raised while building the mail, ends
		/// in the fallback message.
		/// </summary>
		private void submitSupportRequestToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				if(trayReader != null)
				{
					trayReader.SuspendMouseWatcherThread();
				}
				SupportRequestDialog supportRequestDlg = new SupportRequestDialog();
				if(supportRequestDlg.ShowDialog() == DialogResult.OK)
				{
					if(trayReader != null)
					{
						trayReader.Visible = false;
					}

					SendSupportEmail(supportRequestDlg.Message);
				}
				if(trayReader != null)
				{
					trayReader.ResumeMouseWatcherThread();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("GarbeBex Desktop could not open your default email program" + "\r\n\r\n" +
					"Please send your support request to beta@feedreader.example" + "\r\n\r\n" + 
					ex.Message, "Could Not Open Email", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// The dialog runs its own check. processCheckUpdateEvent stops the automatic handler from
		/// showing a second dialog for the same result.
		/// </summary>
		private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			processCheckUpdateEvent = false;
			CheckForUpdatesDlg dlg = new CheckForUpdatesDlg(syncm, true, this.Text, GetVersionString(), config.checkForBetas.ToString());
			dlg.ShowDialog();
		}

		/// <summary>
		/// A double-click on the tray icon picks one action, in priority order: the error dialog
		/// when a web-service error is pending; otherwise activate an open configuration dialog,
		/// open notifier options when the tray shows the error icon, show the reader, show the
		/// status window when Windows sync runs without a pending delay, or show a balloon naming
		/// the configured delay.
		/// </summary>
		private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			//if there's an error, allow the user to config, submit support or ignore
			if(wsExHndlr.HasError)
			{
				// Retry means configure and Abort means send a support request; any other result
				// does nothing.
				WebServiceErrorDialog dlg = new WebServiceErrorDialog(wsExHndlr.CurrentException);
				DialogResult result = dlg.ShowDialog(this);
				
				//if they choose to configure, show the config
				if(result == DialogResult.Retry)
				{
					this.ShowConfigurationDialog(ConfigurationDialog.CONFIGURATION_TABS.General);
				}
					//if they choose support request, fire off a thread to do it
					//(this allows mail client to come to the front)
				else if(result == DialogResult.Abort)
				{
					Thread t = new Thread(new ThreadStart(DoSubmitSupportRequest));
					t.Start();
				}
			}
			//if we're not having an error, use the MDA as it was intended
			else
			{
				if(dlgConfiguration != null)
				{
					dlgConfiguration.Activate();
				}
				else if(config.enableTrayReader && this.currentIconPath.Equals(ERROR_ICON) && sysTrayAlerter != null)
				{
					this.miNotifierOptions_Click(null, null);
				}
				else if(config.enableTrayReader && sysTrayAlerter != null)
				{
					ShowTrayReader(false);
				}

				else if(config.enableWindowsSync && !this.tmrDelayStart.Enabled)
				{
					this.miShow_Click(null, null);
				}
				else if(this.tmrDelayStart.Enabled)
				{
					this.niNgIcon.ShowBalloonTip(5000, "GarbeBex Notifier", "Startup delayed for " + config.startDelay + " minutes", ToolTipIcon.Info);
				}
			}
		}

		/// <summary>
		/// Entry point of the thread started from the error dialog. It Invokes SendSupportEmail on
		/// the UI thread with an empty message.
		/// </summary>
		void DoSubmitSupportRequest()
		{
			SubmitSupportRequestDelegate ssrd = new SubmitSupportRequestDelegate(this.SendSupportEmail);
			this.Invoke(ssrd, new object[]{""});
		}

		/// <summary>
		/// Rebuilds the tray menu from the enabled features every time it opens. A null sender
		/// marks a call from code, which skips suspending the reader's watcher. Any exception, for
		/// example while config is still null, is logged and leaves the menu partly built.
		/// </summary>
		private void cmTrayMenu_Opening(System.Object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				if(this.trayReader != null && sender != null)
				{
					this.trayReader.SuspendMouseWatcherThread();
				}
				cmTrayMenu.Items.Clear();

				//Context Menu Options for GarbeBex Desktop
				if(this.config.enableWindowsSync)
				{
					// Show or Hide depends on whether the window is visible, and Sync or Cancel
					// depends on windowsSyncActive, so only the item that applies appears.
					if(!this.Visible)
						cmTrayMenu.Items.Add(cmiShow);
					else 
						cmTrayMenu.Items.Add(cmiHide);

					//add cancel sync option when syncing
					if(windowsSyncActive)
					{
						cmTrayMenu.Items.Add(cmiCancelSync);
					}
					else
					{
						cmTrayMenu.Items.Add(cmiSync);
					}
					cmTrayMenu.Items.Add(cmiEventViewer);
					cmTrayMenu.Items.Add(cmiConfigure);
				}
				// For "NGES" installations the item is renamed; no other code changes this text.
				if(config.InstallationType.ToUpper().Equals("NGES"))
					cmiVisitGarbebex.Text = "Go to GarbeBex Enterprise Web Reader";
				
				cmTrayMenu.Items.Add(cmiVisitGarbebex);

				//Context Menu Options for GarbeBex Notifier
				if(config.enableTrayReader)
				{
					cmTrayMenu.Items.Add(cmiNotifierSyncBreak);
					cmTrayMenu.Items.Add(this.cmiShowTrayReader);
					cmTrayMenu.Items.Add(this.cmiCheckForNotifications);
					cmTrayMenu.Items.Add(this.cmiNotifierOptions);
					cmTrayMenu.Items.Add(this.cmiNotifierSupportBreak);
				}

				//Items for all GarbeBex applications
				cmTrayMenu.Items.Add(cmiSubmitSupportRequest);
				cmTrayMenu.Items.Add(cmiAbout);
				cmTrayMenu.Items.Add(cmiSupportExitBreak);
				cmTrayMenu.Items.Add(cmiExit);
			}
			catch(Exception ex) 
			{
				LogException(ex.Message);
			}
		}

		private void cmTrayMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			if(trayReader != null)
			{
				Console.WriteLine("cmTrayMenu_Closed - CALLING RESUME");
				trayReader.ResumeMouseWatcherThread();
			}
		}



		/// <summary>
		/// Restores the last state that was not minimized, so a window hidden while maximized comes
		/// back maximized.
		/// </summary>
		private void miShow_Click(object sender, EventArgs e)
		{
			this.Show();

			this.ShowInTaskbar = true;

			this.WindowState = this.lastShownState;
			// Under Mono, a list changed while the window was hidden shows its rows over its column
			// headers until it is laid out again.
			this.lvSubStatus.BeginUpdate();
			this.lvSubStatus.EndUpdate();
			this.Activate();
		}

		/// <summary>
		/// Cancels a Windows sync. The merge thread is aborted and the platform queue and in-flight
		/// table are emptied, so pending completions find nothing to step. setSyncToken is cleared
		/// so the token from the cancelled merge is not stored. The status monitor is reset and the
		/// list is redrawn.
		/// </summary>
		private void cmiCancelSync_Click(object sender, EventArgs e)
		{
			LogMessage("ABORTING SYNC THREAD", false);
			// While the first subscription list is still being asked for, no merge thread exists yet.
			if(syncThread != null)
				syncThread.Abort();
			this.windowsSyncActive = false;
			this.setSyncToken = false;
			
			//lock MS Feed Queue
			lock(qMSFeedsToDownload)
			{
				qMSFeedsToDownload.Clear();
			}
			lock(feedDownloading)
			{
				feedDownloading.Clear();
			}

			this.SetStatus("Ready");
			this.SetStatusSyncComplete();

			if(subDownloadMonitor != null)
			{
				subDownloadMonitor.ResetStatus();
				this.UpdateAllStatus();
			}
		}

		/// <summary>
		/// The proxy takes effect at once through ProxyUtil; the values reach app.config the next
		/// time the configuration is saved.
		/// </summary>
		private void proxyConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ProxyConfiguration proxyDlg = new ProxyConfiguration(config);
			DialogResult dr = proxyDlg.ShowDialog();
			if (dr == DialogResult.OK)
			{
				config.proxySetting= proxyDlg.ProxySetting;
				config.proxyServer = proxyDlg.ProxyServer;
				config.proxyPort = proxyDlg.ProxyPort;
				config.proxyCreds = proxyDlg.ProxyCreds;
				config.proxyUsername = proxyDlg.ProxyUserName;
				config.ProxyPassword = proxyDlg.ProxyPassword;
				ProxyUtil.SetGlobalProxy(config.proxySetting, config.proxyServer, config.proxyPort, config.proxyCreds, config.proxyUsername, config.ProxyPassword);
			}
		}

		/// <summary>
		/// The list is emptied and rebuilt so the filter also applies to rows already shown.
		/// BeginUpdate holds repainting until the EndUpdate in finally.
		/// </summary>
		private void showErrorsOnlyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if(!showErrorsOnlyToolStripMenuItem.Checked)
			{
				showErrorsOnlyToolStripMenuItem.Checked = true;
				this.showAllItemsToolStripMenuItem.Checked = false;
				
				config.showErrorStatusOnly = true;

				lvSubStatus.BeginUpdate();
				try
				{
					this.lvSubStatus.Items.Clear();
					this.UpdateAllStatus();
				}
				finally
				{
					this.lvSubStatus.EndUpdate();
				}
			}
		}

		/// <summary>
		/// The same rebuild as the errors-only option, with the filter turned off.
		/// </summary>
		private void showAllItemsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if(!showAllItemsToolStripMenuItem.Checked)
			{
				showAllItemsToolStripMenuItem.Checked = true;
				showErrorsOnlyToolStripMenuItem.Checked = false;

				config.showErrorStatusOnly = false;

				lvSubStatus.BeginUpdate();
				try
				{
					this.lvSubStatus.Items.Clear();

					this.UpdateAllStatus();
				}
				finally
				{
					this.lvSubStatus.EndUpdate();
				}
			}
		}



		/// <summary>
		/// cmFeedsMenu_Opening cancels the menu when nothing is selected, so a selected row exists
		/// here. Its Tag holds the status object that was set when the row was added.
		/// </summary>
		private void openFeedURLToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListViewItem lvi = lvSubStatus.SelectedItems[0];
			SubscriptionDownloadStatus sds = (SubscriptionDownloadStatus)lvi.Tag;

			System.Diagnostics.Process.Start("iexplore.exe", sds.XmlUrl);
		}

		private void cmFeedsMenu_Opening(object sender, CancelEventArgs e)
		{
			//If there are no items selected don't show the options
			if(lvSubStatus.SelectedItems.Count == 0)
			{
				e.Cancel = true;
			}
		}



		/// <summary>
		/// The feed address is URL-encoded because it travels as the url query parameter of the
		/// public feed validator.
		/// </summary>
		private void validateFeedUsingFeedValidatororgToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListViewItem lvi = lvSubStatus.SelectedItems[0];
			SubscriptionDownloadStatus sds = (SubscriptionDownloadStatus)lvi.Tag;

			System.Diagnostics.Process.Start("iexplore.exe", "http://validator.w3.org/feed/check.cgi?url=" + HttpUtility.UrlEncode(sds.XmlUrl) );
		}

		private void openFeedLinkInIEToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListViewItem lvi = lvSubStatus.SelectedItems[0];
			SubscriptionDownloadStatus sds = (SubscriptionDownloadStatus)lvi.Tag;

			System.Diagnostics.Process.Start("iexplore.exe", sds.HtmlUrl);
		}

		/// <summary>
		/// Asks for confirmation, then removes the feed from both sides. A feed found in the
		/// Windows store is deleted there. Otherwise the status row is dropped (when the row has a
		/// URL) and a delete event for the subscription id is queued on mswfm directly.
		/// </summary>
		private void deleteFeedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			
			//make sure we're sure of what we're doing (not easy to undo)
			ListViewItem lvi = lvSubStatus.SelectedItems[0];
			SubscriptionDownloadStatus sds = (SubscriptionDownloadStatus)lvi.Tag;

			if(MessageBox.Show("This will delete the feed from both Windows and GarbeBex." +
				"\r\nAre you sure you want to delete this feed?", "Delete \"" + sds.Title + "\"?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				//get feed from ms store
				//check if null
				GarbeBex.WebFeedAPI.Feed f = mswfm.GetFeedByUrl(sds.XmlUrl);
				if(f != null)
				{
					f.Delete();
				}
				else
				{
					//remove the feed from status
					if(sds.XmlUrl.Length > 0) 
						subDownloadMonitor.DeleteSubscription(sds.XmlUrl);

					MSWebFeedsFeedDeleteEvent fde = new MSWebFeedsFeedDeleteEvent(mswfm, "", sm , syncm, subDownloadMonitor);
					fde.SubscriptionID = sm.GetFeedId(sds.XmlUrl);
					mswfm.QueueMSWebFeedEvent(fde);
				}

			}
			
		}

		/// <summary>
		/// Works like the delete above, except that the feed id is first added to mswfm's list of
		/// ids to leave out of the location on the next merge. An id below 0, for a URL that sm
		/// does not know, is not added. The queued event here carries the same id.
		/// </summary>
		private void deleteFromToolStripMenuItem_Click(object sender, EventArgs e)
		{
			//make sure we're sure of what we're doing (not easy to undo)
			ListViewItem lvi = lvSubStatus.SelectedItems[0];
			SubscriptionDownloadStatus sds = (SubscriptionDownloadStatus)lvi.Tag;

			if(MessageBox.Show("This will delete the feed from Windows but not from GarbeBex." +
				"\r\n\r\nThe feed will continue to be available through GarbeBex" +
				"\r\nbut will no longer be synchronized with the Windows RSS Platform." +
				"\r\n\r\nAre you sure you want to delete this feed?"
				, "Delete \"" + sds.Title + "\"?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				//add feedid to the list of subscriptions to remove from the next merge call to NG
				int fid = sm.GetFeedId(sds.XmlUrl);
				if(fid >= 0)	mswfm.AddFeedIdToRemoveFromLocationList(fid);

				//get feed from ms store
				//check if null
				GarbeBex.WebFeedAPI.Feed f = mswfm.GetFeedByUrl(sds.XmlUrl);
				if(f != null)
				{
					f.Delete();
				}
				else
				{
					//remove the feed from status
					if(sds.XmlUrl.Length > 0) 
						subDownloadMonitor.DeleteSubscription(sds.XmlUrl);

					MSWebFeedsFeedDeleteEvent fde = new MSWebFeedsFeedDeleteEvent(mswfm, "", sm , syncm, subDownloadMonitor);
					fde.SubscriptionID = fid;
					mswfm.QueueMSWebFeedEvent(fde);
				}
			}
		}

		/// <summary>
		/// Sets up logging and the list sorter, then loads the configuration. A loaded
		/// configuration with a user name starts directly, after offering the notifier wizard on an
		/// upgrade. Otherwise a silent-install file may supply the configuration, or the full
		/// wizard runs and exits the program if cancelled.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Places the form 100 pixels from the right edge of the primary screen, centred
			// vertically. On a 1920 x 1080 screen with a 573 x 383 window, x = 1920 - 573 - 100 =
			// 1247 and y = 540 - 191 = 349.
			this.Location = new Point(Screen.PrimaryScreen.Bounds.Width - this.Width - 100, Screen.PrimaryScreen.Bounds.Height / 2 - this.Height / 2);

			// Keeps one previous log: the last run's app.log overwrites app.log.previous before a
			// new app.log is opened.
			if (File.Exists(Path.Combine(AppDataDir, "app.log")))
			{
				File.Copy(Path.Combine(AppDataDir, "app.log"), Path.Combine(AppDataDir, "app.log.previous"), true);
				File.Delete(Path.Combine(AppDataDir, "app.log"));
			}
			logListener = new TextWriterTraceListener(Path.Combine(AppDataDir, "app.log"));
			Trace.Listeners.Add(logListener);
			Trace.AutoFlush = true;
			
			LogMessage("Initializing", true);
			SetStatus("Initializing...");
			
			SetSyncControls(false);
			
			lvColumnSorter = new ListViewColumnSorter();
			this.lvSubStatus.ListViewItemSorter = lvColumnSorter;
			
			if (LoadConfiguration() && (config.UserName.Length > 0))
			{
				saveConfig = true;
				Configuration loadedConfig = config;

				//start the wizard if installing over a .Net notifier
				if(runNotifierWizard)
				{
					config.syncToken = "";
					// Upgrade path: the token is cleared to force a full sync, and the user may
					// start the notifier wizard. Declining turns the notifier off.
					DialogResult result = MessageBox.Show("Would you like to configure the GarbeBex Desktop Notifier?", "GarbeBex Desktop", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if(result == DialogResult.Yes)
					{
						RunConfigWizard(false, ElbeVel.ConfigurationWizard.ConfigurationWizardForm.NOTIFIER_CONFIG);
					}
					else
					{
						config.enableTrayReader = false;
					}					
				}

				// A finished wizard replaces config and has started it already (RunConfigWizard ends in StartConfiguration).
				if(config == loadedConfig)
					StartConfiguration();

			}
			else
			{
				// check for silent install
				Configuration newConfig = new Configuration();
				// Silent install: a newer client configuration file may fill in the defaults.
				// Without silentInstall the full wizard runs and exits the program if cancelled.
				if(ClientConfigReader.ConfigIsNewer(newConfig))
				{
					ClientConfigReader.ReadConfigFile(newConfig);
				}

				if(!newConfig.silentInstall)
				{
					RunConfigWizard(true);
				}
				else
				{
					this.config = newConfig;

					// Maps the silent-install initial sync type onto the wizard's choices: MERGE
					// to Merge, REPLACE_NG to WebFeeds, REPLACE_MS to GarbeBex. Any other value
					// leaves the default choice.
					switch(config.initialSyncType.ToUpper())
					{
						case "MERGE" :
						{
							config.subscriptionChoice = Configuration.InitialSubscriptionSource.Merge;
							break;
						}
						case "REPLACE_NG" :
						{
							config.subscriptionChoice = Configuration.InitialSubscriptionSource.WebFeeds;
							break;
						}
						case "REPLACE_MS" :
						{
							config.subscriptionChoice = Configuration.InitialSubscriptionSource.GarbeBex;
							break;
						}
					}
					SetStartupShortcut(config.autoStart);
					config.currentConfiguredVersion = Application.ProductVersion;
					StartConfiguration();

					this.saveConfig = true;
				}
			}

			// Stamps the running version into the configuration; it reaches app.config with the
			// next save.
			if(!Application.ProductVersion.Equals(config.currentConfiguredVersion))
			{
				config.currentConfiguredVersion = Application.ProductVersion;
			}

			// The hide waits for the first idle after Load: by then the form is shown, so the hide
			// takes effect.
			if(hideAppOnStartup)
			{
				//Give the winform time to show, otherwise it will not hide
				Application.Idle += new EventHandler(DoHide);
			}

		}

		/// <summary>
		/// Unsubscribes itself first, so the hide runs on the first idle only.
		/// </summary>
		public void DoHide(object sender, EventArgs e)
		{
			Application.Idle -= new EventHandler(DoHide);
			HideApp();
		}

		// Under Mono, setting ShowInTaskbar re-creates the window, and the re-created window is left blank,
		// fails to paint or loses its list's column headers. Once created, the window keeps the value it was
		// created with: true, which SizeChanged sets while the form is built and the code sets whenever the
		// window is shown; a hidden window has no taskbar button either way.
		private new bool ShowInTaskbar
		{
			get { return base.ShowInTaskbar; }
			set
			{
				if(!this.IsHandleCreated)
					base.ShowInTaskbar = value;
			}
		}
		
		#region Config Wizard

		/// <summary>
		/// Shortcut that runs the full wizard.
		/// </summary>
		public void RunConfigWizard(bool closeOnCancel)
		{
			this.RunConfigWizard(closeOnCancel, ConfigurationWizardForm.FULL_CONFIG);
		}

		/// <summary>
		/// Runs the wizard on a copy of the configuration, with any newer client configuration file
		/// applied, so cancelling leaves config untouched. When closeOnCancel is set, cancel exits
		/// without confirmation. OK replaces and saves config, builds the notifier with the
		/// wizard's alert options when it is enabled, updates the startup shortcut and calls
		/// StartConfiguration.
		/// </summary>
		public void RunConfigWizard(bool closeOnCancel, int ConfigFlags)
		{
			Configuration tmpConfig;
			if(config != null)
			{
				tmpConfig = new Configuration(config);
			}
			else
			{
				tmpConfig = new Configuration();
			}
			
			if(ClientConfigReader.ConfigIsNewer(tmpConfig))
			{
				ClientConfigReader.ReadConfigFile(tmpConfig);
			}


			ElbeVel.TrayAlert.AlertsConfig alertConfig = new ElbeVel.TrayAlert.AlertsConfig();
			
			// When a notifier is running, its existing alert options are edited; otherwise the
			// wizard starts from defaults.
			if(sysTrayAlerter != null)
				alertConfig = sysTrayAlerter.AlertConfigOptions;
			
			//create config 
			ConfigurationWizardForm cfgWizard = new ConfigurationWizardForm(
				tmpConfig,
				alertConfig,
				windowsRSSPlatformInstalled, 
				ConfigFlags); 
						
			DialogResult dResult = cfgWizard.ShowDialog();
			
			if(dResult != DialogResult.OK)
			{
				if(closeOnCancel)
				{
					closeWarning = false;
					this.exitToolStripMenuItem1_Click(null, null);
				}
				return;
			}

			config = new Configuration(cfgWizard.config);
			saveConfig = true;
			this.SaveConfiguration();

			if(config.enableTrayReader)
			{
				this.sysTrayAlerter = new SystemTrayAlerter(this.AppDataDir, this.config, this, this.config.InstallationType, ngFeedManager, mswfm, wsExHndlr);
				this.sysTrayAlerter.AlertConfigOptions = new AlertsConfig(cfgWizard.alertConfig);
				this.sysTrayAlerter.SaveConfiguration();
			}

			SetStartupShortcut(config.autoStart);
			StartConfiguration();
		}


		#endregion

		/// <summary>
		/// ShowInTaskbar only takes effect before the window handle exists (see the property
		/// above). Minimizing before hiding leaves lastShownState unchanged, since SizeChanged
		/// records only non-minimized states.
		/// </summary>
		private void HideApp()
		{
			ShowInTaskbar  = false;
			WindowState = FormWindowState.Minimized;
			this.Hide();
		}

		


		/// <summary>
		/// A user close only hides the window while minimizeToTray is set. Otherwise, after a
		/// confirmation that is asked only for user closes, it stops Windows sync, closes the log,
		/// stops the notifier, removes the tray icon, saves the column widths and the
		/// configuration, and kills the process, which also ends any worker threads still running.
		/// </summary>
		private void MainForm_Closing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			//intercept with dialog to confirm exit
			if(minimizeToTray && e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				this.Hide();
			}
			else
			{
				
				if(closeWarning && e.CloseReason == CloseReason.UserClosing)
				{
					if(MessageBox.Show("Are you sure you want to exit GarbeBex Desktop?", "GarbeBex Desktop", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
					{
						e.Cancel = true;
						return;
					}
				}
				
				formClosing = true;			
				DisableWindowsRSSPlatformSync();

				if(logListener != null)
				{
					logListener.Close();
					logListener.Dispose();
				}

				//shut down tray stuff
				if(this.sysTrayAlerter != null)
					this.sysTrayAlerter.Stop();
				// Hidden here because the Kill below ends the process without the form's normal
				// disposal.
				this.niNgIcon.Visible = false;


				if(config != null)
				{
					//update the column widths
					this.config.statusColWidth = this.colStatus.Width;
					this.config.titleColWidth = this.colFeedTitle.Width;
					this.config.urlColWidth = this.colXmlUrl.Width;
					this.config.errorColWidth = this.colError.Width;

					SaveConfiguration();
				}

				Process currentprocess = Process.GetCurrentProcess();
				currentprocess.Kill();
			}
		}

		/// <summary>
		/// Records the last non-minimized state. On minimize it hides the window when
		/// HideOnMinimize is on; otherwise it sets ShowInTaskbar true, which only takes effect
		/// before the handle exists.
		/// </summary>
		private void MainForm_SizeChanged(object sender, System.EventArgs e)
		{
			if(this.WindowState != FormWindowState.Minimized)
			{
				this.lastShownState = this.WindowState; 
			}

			if(this.WindowState == FormWindowState.Minimized && config != null && config.HideOnMinimize)
				this.Hide();
			else
				this.ShowInTaskbar = true;
		}

		/// <summary>
		/// KeyPreview is on, so these shortcuts reach the form from any control. Ctrl+Alt+C clears
		/// the token, the local store, the status monitor and the list after confirmation.
		/// Ctrl+Shift+K aborts a running merge thread. Ctrl+Shift+D asks the feed manager to dump
		/// its store.
		/// </summary>
		private void MainForm_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.Control && e.Alt && e.KeyCode == Keys.C)
			{
				if(MessageBox.Show("Are you sure you want to clear all you current synchronization information?", 
					"Clear Data?",System.Windows.Forms.MessageBoxButtons.OKCancel, 
					System.Windows.Forms.MessageBoxIcon.Warning) == DialogResult.OK)
				{
					this.config.syncToken = "";
					this.ngFeedManager.ClearNGStore();
					this.subDownloadMonitor.Clear();
					this.lvSubStatus.Items.Clear();
				}
			}
			else if(e.Control && e.Shift && e.KeyCode == Keys.K)
			{
				if(syncThread != null)
				{
					if(syncThread.IsAlive)
					{
						LogMessage("ABORTING SYNC THREAD", false);
						syncThread.Abort();
						this.SetStatus("Ready");
					}
				}
			}
			else if(e.Control && e.Shift && e.KeyCode == Keys.D)
			{
				this.ngFeedManager.DumpStore();
			}
		}

		#region Threaded Methods

		/// <summary>
		/// Body of a Windows sync, run on syncThread with the service's OPML. Under the static
		/// syncLock, so that merges never overlap, it starts the tray animation, disables the
		/// platform's background sync and the sync timer, and merges the service, Windows and local
		/// OPML. It then turns the merged list into the service download queue, copies it as the
		/// platform queue, runs config.threadCount download threads and waits for them. The finally
		/// block decides how the sync ends, even after an exception.
		/// </summary>
		private void DoSyncMerge(object opmlObject)
		{
			lock(syncLock)
			{
				int threadCount = config.threadCount;
				Thread[] threads = new Thread[threadCount];
				FeedsManagerClass ifm = new FeedsManagerClass();
				
				try
				{
					//create the tray icon animation thread
					iconAnimationThread = new Thread (new ThreadStart(TrayAnimationThread));
					iconAnimationThread.Name = "TrayAnimationThread";
					iconAnimationThread.Start();

					// Reset for this run; a download failure, an abort or an error clears it
					// again.
					setSyncToken = true;

					DateTime sdt = DateTime.Now;

					this.Invoke(new SetTrayIconToolTipDelegate(this.SetTrayIconToolTip), new string[]{"Synchronizing..."});
					this.Invoke(new ResetProgressBarDelegate(this.ResetProgressBar), null);
					this.Invoke(new SetStatusDelegate(this.SetStatus), new string[]{"Synchronizing..."});
					this.Invoke(new SetSyncControlsDelegate(this.SetSyncControls), new object[]{true});
					
					//cancel all background syncs
					LogMessage("~~~~~~~~~~~~~ START SYNC ~~~~~~~~~~~", false);
					ifm.BackgroundSync(FEEDS_BACKGROUNDSYNC_ACTION.FBSA_DISABLE);
					this.Invoke(new EnableTimer(this.DoEnableTimer), new object[]{false});
					// opmlObject is the XmlElement that syncm_OnSubscriptionsChanged passed
					// through ParameterizedThreadStart.
					XmlElement NGOpmlElement = (XmlElement)(opmlObject);
					XmlDocument ms = new XmlDocument();
					XmlElement MSOpmlElement = mswfm.GetOPML(ms);
					XmlElement LocalOpmlElement = sm.GetOPML();

					MergeManager mm = new MergeManager(this.ngFeedManager, this.mswfm, sm, this.syncm, NGOpmlElement, MSOpmlElement, LocalOpmlElement, this.subDownloadMonitor, this.config);
					mm.OnEventLogged += new GarbeBex.Data.LogEvent(LogMessage);
					mm.OnLogException += new GarbeBex.Data.LogException(LogExceptionMessage);
					
					// The token returned by the merge is kept aside; only SetStatusSyncComplete
					// commits it.
					newSyncToken = mm.DoMerge();
						
					qFeedsToDownload = this.ngFeedManager.ProcessSubscriptions(sm.GetOPML());
					
					//build the MS feed queue
					if(this.config.skipMSDownloads)
					{
						this.qMSFeedsToDownload = new Queue();
					}
					else
						this.qMSFeedsToDownload = new Queue(qFeedsToDownload);
					
					// Every queued feed is first marked with an unknown status. ToArray takes a
					// snapshot, and the download threads start only after this loop.
					object[] feeds = qFeedsToDownload.ToArray();
					foreach(object o in feeds)
					{
						FeedDownloadInfo fdi = (FeedDownloadInfo)o;
						subDownloadMonitor.UpdateStatus(fdi.Title, fdi.XmlUrl, "", false);
					}

					//if we actually have gos to download
					if(qFeedsToDownload.Count > 0)
					{
						// The bar counts service and platform downloads together: 10 feeds with
						// platform downloads on give a maximum of 20, one step per download. With
						// no feeds the maximum is 1 and the bar is stepped once, so it shows 100%.
						this.Invoke(new SetProgressBarCountDelegate(this.SetProgressBarCount), new object[]{qFeedsToDownload.Count + this.qMSFeedsToDownload.Count});
					}
						//else fire the complete state
					else
					{
						this.Invoke(new SetProgressBarCountDelegate(this.SetProgressBarCount), new object[]{1});
						this.Invoke(new StepProgressBarDelegate(this.StepProgressBar), null);
					}

					//start the download threads
					for(int i = 0; i < threadCount; i++)
					{
						// Threads are named NGDST0, NGDST1 and so on; the name appears in their
						// log lines.
						threads[i] = new Thread(new ThreadStart(this.FeedDownloadThread));
						threads[i].Name = "NGDST" + i.ToString();
						threads[i].Start();
					}

					//wait for all threads to finish
					for(int i = 0; i < threadCount; i++)
					{
						// Join blocks this thread, so the platform downloads in finally start only
						// after every service download has ended.
						threads[i].Join();
					}

					DateTime edt = DateTime.Now;
					TimeSpan ts = (edt - sdt);
					LogMessage("~~~~~~~~~~~~~ " + ts.TotalSeconds + "~~~~~~~~~~~", false);
					// lastSync is set only when every thread was joined without an exception.
					config.lastSync = DateTime.Now;
				}
				catch (System.Threading.ThreadAbortException)
				{
					// An abort, from cancel or shutdown, also aborts the download threads that are
					// still running; the token is not stored.
					this.setSyncToken = false;
					LogMessage("SYNCHRONIZATION ABORTED", true);
					for(int j = 0; j < threadCount; j++)
					{
						if(threads[j] != null)
						{
							if(threads[j].IsAlive)
							{
								threads[j].Abort();
							}
						}
					}
				}
				catch (Exception e)
				{
					// Any other error clears the token flag and is reported to wsExHndlr as a
					// Windows-sync error.
					this.setSyncToken = false;
					LogException("ERROR DoSyncMerge: " + e.Message);
					wsExHndlr.ReportException(WebServiceExceptionSource.WINDOWS_SYNC, e);
				}
					//this is used to make sure the synchronized loop isn't stuck when we throw an exception
				finally
				{
					try
					{
						// With platform downloads queued, the first batch starts on its own thread
						// and the watchdog starts counting from now; otherwise the sync ends here.
						if(qMSFeedsToDownload.Count > 0)
						{
							waitingForMs = true;
							Thread s = new Thread(new ThreadStart(this.DownloadFromMS));
							s.Start();

							//watch for downloads that never complete
							lastFeedDownloadComplete = DateTime.Now;
							threadCheckStatus = new Thread(new ThreadStart(this.CheckMSDownloadStatus));
							threadCheckStatus.Name = "CheckMSDownloadStatusThread";
							threadCheckStatus.Start();
						}
						else
						{
							this.SetStatusSyncComplete();
						}

						//re-enable background syncs
						ifm.BackgroundSync(FEEDS_BACKGROUNDSYNC_ACTION.FBSA_ENABLE);
					}
					catch
					{

					}
				}
			}
		}
		
		/// <summary>
		/// Watchdog for platform downloads. Every 10 seconds it checks how long ago the last
		/// completion was; at 120 seconds or more, every feed still in flight is moved to
		/// timeoutFeeds and stepped, the in-flight table is emptied, and a completion with a null
		/// URL is sent through the UI thread. That call either completes the sync or starts the
		/// next batch and resets the clock. The loop ends only when SetStatusSyncComplete aborts
		/// the thread.
		/// </summary>
		private void CheckMSDownloadStatus()
		{
			while(true)
			{
				System.DateTime dt = DateTime.Now;
				System.TimeSpan ts = dt-lastFeedDownloadComplete;
				if(ts.TotalSeconds >= 120)
				{
					//timed out, so the remaining feeds are abandoned
					LogEvent("TIMEOUT WAITING FOR MS FEEDS", false);
					
					// Each abandoned URL is recorded in timeoutFeeds and stepped once here. When
					// its completion arrives late, mswfm_OnMSWebFeedDownloadComplete drops it
					// instead of stepping the bar a second time.
					// A copy of the keys: completions remove entries on other threads meanwhile.
					foreach(string url in new ArrayList(Hashtable.Synchronized(feedDownloading).Keys))
					{
						Hashtable.Synchronized(timeoutFeeds)[url] = Hashtable.Synchronized(feedDownloading)[url];
						this.Invoke(new StepProgressBarDelegate(StepProgressBar), null);
					}

					Hashtable.Synchronized(feedDownloading).Clear();
					FakeMSDownloadCompleteDelegate d = new FakeMSDownloadCompleteDelegate(mswfm_OnMSWebFeedDownloadComplete);
					this.Invoke(d, new object[]{null});
				}
				Thread.Sleep(10000);
			}
		}

		/// <summary>
		/// Manual sync, run on a worker thread. When no list request is outstanding, it marks the
		/// sync active, configures the location synchronously and requests the list for the stored
		/// token; syncm_OnSubscriptionsChanged continues from there. On failure both flags are
		/// reset so the next attempt can proceed.
		/// </summary>
		private void Synchronize()
		{
			try
			{
				if (!gslCalled)
				{
					gslCalled = true;
					this.windowsSyncActive = true;

					LogMessage("Synchronizing manually with GarbeBex", true);
					syncm.ConfigureLocation();

					syncm.GetSubscriptionListAsync(config.LocationName, config.syncToken);
				}
			}
			catch(Exception e)
			{
				this.windowsSyncActive = false;
				this.gslCalled = false;
				wsExHndlr.ReportException(WebServiceExceptionSource.WINDOWS_SYNC, e);
			}
		}

		/// <summary>
		/// Body of each service download thread. It takes feeds one at a time from the shared queue
		/// under its SyncRoot, downloads each through ngFeedManager and steps the progress bar once
		/// per feed. A failed download clears setSyncToken. The loop ends when the queue is empty
		/// or the form is closing; an exception ends only this thread, after it is reported.
		/// </summary>
		private void FeedDownloadThread()
		{
			FeedDownloadInfo fdi = null;

			try
			{
				// The lock statement covers the if below, so the count check and the Dequeue
				// happen as one step and two threads cannot both take the last item.
				lock(qFeedsToDownload.SyncRoot)
				if(Queue.Synchronized(qFeedsToDownload).Count > 0)
				{
					//update the status
					fdi = (FeedDownloadInfo)Queue.Synchronized(qFeedsToDownload).Dequeue();
				}
				while(fdi != null)
				{
					//Update the status of the thread to downloading
		
						LogMessage("+ " + Thread.CurrentThread.Name + " downloading " + fdi.Title, false);
						bool result = ngFeedManager.DownloadGarbeBexFeed(fdi.FeedId, fdi.XmlUrl, fdi.Title, config.LocationName, config.syncToken, false);
						if(!result)setSyncToken = false;

						//if download gos are disabled
						if(config.skipMSDownloads)
						{
							// With platform downloads skipped, mswfm's completion handler is
							// called directly with FDE_NONE for the feed if it is found in the
							// store.
							GarbeBex.WebFeedAPI.Feed feedObj = mswfm.GetFeedByUrl(fdi.XmlUrl);
							if(feedObj != null)
							{
								mswfm.fm_OnFeedDownloadCompleted(feedObj.path, FEEDS_DOWNLOAD_ERROR.FDE_NONE);
							}
						}

						
						this.Invoke(new StepProgressBarDelegate(this.StepProgressBar), null);


					lock(qFeedsToDownload.SyncRoot)
					if(Queue.Synchronized(qFeedsToDownload).Count > 0 && !this.formClosing)
						{
							//update the status
							fdi = (FeedDownloadInfo)Queue.Synchronized(qFeedsToDownload).Dequeue();
						}
						else
						{
							fdi = null;
						}

					
				}
			}
			catch(Exception te)
			{
				wsExHndlr.ReportException(WebServiceExceptionSource.WINDOWS_SYNC, te);
				this.LogMessage("ERROR - " + Thread.CurrentThread.Name + " FeedDownloadThread: " + te.Message, false);
			}
		}

		
		/// <summary>
		/// Show the GarbeBex Desktop icon animation to the system tray.
		/// This is to show that a synchornization is currently in progess.
		/// </summary>
		private void TrayAnimationThread()
		{
			try
			{
				// With animation off, the icon is set once through UpdateTrayIcon, which shows the
				// busy icon while a sync is active.
				if(!this.config.showIconAnimation)
				{
					this.Invoke(new UpdateTrayIconDelegate(this.UpdateTrayIcon), null);
				}
				else
				{
					string nextIcon="ElbeVel.icon.ngicon.ico";
					// Cycles Regular, RightTop, Right, RightBottom, UpSideDown, LeftBottom, Left,
					// LeftTop and back, one frame every 75 ms, so a full turn takes 8 * 75 = 600
					// ms. The loop ends only through an abort.
					while(true)
					{
						
						//rotate currentIconPath to next
						switch(currentTrayIconImage)
						{
							case IconAnimationImage.Regular : 
							{
								nextIcon = RIGHT_TOP_ICON;
								currentTrayIconImage = IconAnimationImage.RightTop;
								break;
							}
							case IconAnimationImage.RightTop : 
							{
								nextIcon = RIGHT_ICON;
								currentTrayIconImage = IconAnimationImage.Right;
								break;
							}
							case IconAnimationImage.Right :
							{
								nextIcon = RIGHT_BOTTOM_ICON;
								currentTrayIconImage = IconAnimationImage.RightBottom;
								break;
							}
							case IconAnimationImage.RightBottom :
							{
								nextIcon = UPSIDEDOWN_ICON;
								currentTrayIconImage = IconAnimationImage.UpSideDown;
								break;
							}
							case IconAnimationImage.UpSideDown :
							{
								nextIcon = LEFT_BOTTOM_ICON;
								currentTrayIconImage = IconAnimationImage.LeftBottom;
								break;
							}
							case IconAnimationImage.LeftBottom : 
							{
								nextIcon = LEFT_ICON;
								currentTrayIconImage = IconAnimationImage.Left;
								break;
							}
							case IconAnimationImage.Left : 
							{
								nextIcon = LEFT_TOP_ICON;
								currentTrayIconImage = IconAnimationImage.LeftTop;
								break;
							}
							default : 
							{
								currentTrayIconImage = IconAnimationImage.Regular;
								nextIcon = REGULAR_ICON;
								break;
							}
						}
						this.Invoke(new SetTrayIconDelegate(SetTrayIcon), new object[]{nextIcon});
						System.Threading.Thread.Sleep(75);
					}
				}
			}
			catch(Exception)
			{
				// An abort lands here and restores the icon that matches the current state.
				try
				{
					//on thread abort set back to regular tray icon
					this.Invoke(new UpdateTrayIconDelegate(this.UpdateTrayIcon), null);
				}
				catch
				{}
			}
		}
		
		/// <summary>
		/// Stops Windows sync entirely: it aborts the merge and animation threads, then disposes
		/// and nulls mswfm, the event viewer, ngFeedManager and subDownloadMonitor. Code that
		/// reaches those fields afterwards has to cope with null. It is also the first step of a
		/// real close.
		/// </summary>
		private void DisableWindowsRSSPlatformSync()
		{
			this.windowsSyncActive = false;

			if(syncThread != null && syncThread.IsAlive)
			{
				this.syncThread.Abort();
				this.syncThread = null;
			}
			if(iconAnimationThread != null && iconAnimationThread.IsAlive)
			{
				this.iconAnimationThread.Abort();
				this.iconAnimationThread = null;
				UpdateTrayIcon();
			}
			
			if(this.mswfm != null)
			{
				this.mswfm.EventLog -= new GarbeBex.Data.LogEvent(this.feedMgr_EventLog);
				
				this.mswfm.Dispose();
				this.mswfm = null;
			}
			if(this.eventViewerDlg != null)
			{
				this.eventViewerDlg.AllowClose = true;
				this.eventViewerDlg.Close();
				this.eventViewerDlg = null;
			}
			if(this.ngFeedManager != null)
			{
				this.ngFeedManager.Dispose();
				this.ngFeedManager = null;
			}
			if(this.subDownloadMonitor != null)
			{
				this.subDownloadMonitor.Dispose();
				this.subDownloadMonitor = null;
			}

			if(this.qMSFeedsToDownload != null)
			{
				this.qMSFeedsToDownload.Clear();
			}
		}

		/// <summary>
		/// Runs for each finished platform download, and with a null URL when the watchdog gives
		/// up. When nothing remains queued or in flight, the sync completes; when the batch is done
		/// but feeds remain, the next batch starts. For example, threadCount 3 and 7 queued feeds
		/// run as batches of 3, 3 and 1.
		/// </summary>
		private void mswfm_OnMSWebFeedDownloadComplete(string xmlUrl)
		{
			if(xmlUrl != null)
			{
				if(Hashtable.Synchronized(timeoutFeeds)[xmlUrl] != null)
				{
					Hashtable.Synchronized(timeoutFeeds).Remove(xmlUrl);
					return;
				}
			}

			// Completions that arrive after a cancel, or outside a sync, are ignored because
			// windowsSyncActive or waitingForMs is then false.
			if(windowsSyncActive && waitingForMs)
			{
				lastFeedDownloadComplete = DateTime.Now;
				
				if(xmlUrl != null)
				{
					GarbeBex.WebFeedAPI.Feed tempFeed = (GarbeBex.WebFeedAPI.Feed)Hashtable.Synchronized(feedDownloading)[xmlUrl];

					//ensure queue exists
					if(tempFeed != null) 
					{
						// Only a URL found in the in-flight table steps the bar, so a completion
						// for an unknown feed does not push the count past its maximum.
						tempFeed.Dispose();
						this.Invoke(new StepProgressBarDelegate(StepProgressBar), null);
						tempFeed = null;
					}
					
					Hashtable.Synchronized(feedDownloading).Remove(xmlUrl);				
				}

				if(Queue.Synchronized(qMSFeedsToDownload).Count == 0 && Hashtable.Synchronized(feedDownloading).Count == 0)
				{
					SetStatusSyncComplete();
				}
				else if(Hashtable.Synchronized(feedDownloading).Count == 0)
				{
					Thread s = new Thread(new ThreadStart(this.DownloadFromMS));
					s.Start();
				}
			}
		}

		/// <summary>
		/// Starts one batch of platform downloads. After a 500 ms pause, it takes feeds from the
		/// queue until config.threadCount downloads are running or the queue is empty. A feed
		/// missing from the Windows store is stepped at once and does not count toward the batch.
		/// Each started feed is entered in feedDownloading before its async download begins, so its
		/// completion can find it.
		/// </summary>
		private void DownloadFromMS()
		{
			Console.WriteLine("Wait sleep");
			Thread.Sleep(500);
			Console.WriteLine("Start new downloads");
			int thCount = 0;
			while(Queue.Synchronized(qMSFeedsToDownload).Count > 0 && thCount < this.config.threadCount)
			{
				FeedDownloadInfo fdi = (FeedDownloadInfo)Queue.Synchronized(qMSFeedsToDownload).Dequeue();
				
				//only download feed if it's valid
				GarbeBex.WebFeedAPI.Feed tmpMS = mswfm.GetFeedByUrl(fdi.XmlUrl);
				if(tmpMS != null)
				{			
					
					Hashtable.Synchronized(feedDownloading)[fdi.XmlUrl] = tmpMS;
					LogEvent("~~~~~~~~~~ Starting download - " + tmpMS.name + " | " + tmpMS.url, false);
					tmpMS.AsyncDownload();
					thCount ++;
				}
				else
				{
					this.Invoke(new StepProgressBarDelegate(this.StepProgressBar), null);
				}
			}
		}

		/// <summary>
		/// Ends a Windows sync, from either the merge thread or the UI thread. It clears the active
		/// flags, aborts the animation (whose catch restores the icon) and the watchdog, and
		/// refreshes the status list when the watchdog was running. It then hides the sync
		/// controls, re-enables the sync timer, stores the new token only if setSyncToken is still
		/// true, and updates the tray icon.
		/// </summary>
		private void SetStatusSyncComplete()
		{
			ngFeedManager.LastSyncComplete = true;

			this.windowsSyncActive = false;
			waitingForMs = false;
			//move back to last frame of animation
			if(iconAnimationThread != null && iconAnimationThread.IsAlive)
				this.iconAnimationThread.Abort();
			if(threadCheckStatus != null && threadCheckStatus.IsAlive)
			{
				this.threadCheckStatus.Abort();
				this.threadCheckStatus = null;

				this.Invoke(new UpdateAllStatusDelegate(this.UpdateAllStatus));
			}

			this.Invoke(new SetSyncControlsDelegate(this.SetSyncControls), new object[]{false});
			this.Invoke(new SetStatusDelegate(this.SetStatus), new string[]{"Ready"});
			this.Invoke(new SetTrayIconToolTipDelegate(this.SetTrayIconToolTip), new string[]{""});

			this.Invoke(new EnableTimer(this.DoEnableTimer), new object[]{true});

			if(setSyncToken)
				config.syncToken = newSyncToken;

			this.Invoke(new UpdateTrayIconDelegate(this.UpdateTrayIcon), null);
		}
		#endregion

		#region TIMER METHODS
		/// <summary>
		/// Timer sync: the same guard as the manual command, but it requests the list with no
		/// arguments. A failure is wrapped in a cancelled AsyncCompletedEventArgs, so the handler
		/// receives the same shape as an async failure.
		/// </summary>
		private void OnSyncTimerTick(object sender, System.EventArgs e)
		{
			try
			{
				if (!gslCalled)
				{
					this.windowsSyncActive = true;
					gslCalled = true;
					LogMessage("OnSyncTimerTick", false);
					syncm.ConfigureLocation();
					syncm.GetSubscriptionListAsync();				
				}

			}
			catch(Exception ex)
			{
				this.windowsSyncActive = false;
				this.gslCalled = false;
				AsyncCompletedEventArgs ev = new AsyncCompletedEventArgs(ex, true, null);

				wsExHndlr.ReportException(WebServiceExceptionSource.WINDOWS_SYNC, "OnSyncTimerTick", ev);
			}
				

		}

		/// <summary>
		/// Fires once after the startup delay. It starts Windows sync unless a manual sync already
		/// did, starts the notifier if it is enabled, and disables itself.
		/// </summary>
		private void tmrDelayStart_Tick(object sender, EventArgs e)
		{
			if(config.enableWindowsSync && !firstSyncCalled)
			{
				syncm.ConfigureLocationAsync();
			}
			if(config.enableTrayReader)
			{
				sysTrayAlerter.Start();
			}
			tmrDelayStart.Enabled = false;
		}

		private void tmrCheckForUpdates_Tick(object sender, EventArgs e)
		{
			if(config.checkForUpdates)
			{
				CheckForUpdates();
			}
		}

		#endregion

		#region Gui Manipulations
		
		/// <summary>
		/// Builds the tray tooltip. An empty extraInfo gives the base text plus the unread count in
		/// notifier mode, or plus the last sync time in Windows mode. NotifyIcon rejects text of 64
		/// characters or more, so longer text is cut to 58 characters plus "...": 70 characters
		/// become 61.
		/// </summary>
		private void SetTrayIconToolTip(string extraInfo)
		{
			try
			{
				if(extraInfo == null || extraInfo.Length == 0)
				{
					niNgIcon.Text = BASE_TOOLTIP_TEXT;

					//Notifier Mode
					if(config.enableTrayReader && sysTrayAlerter != null && sysTrayAlerter.PostItems != null)
						niNgIcon.Text = niNgIcon.Text + " - " + sysTrayAlerter.PostItems.Count + " unread items";

					//Windows mode
					else if(config.enableWindowsSync)
						niNgIcon.Text += "\r\nLast Sync: " + TrayReader.GetDateTimeString(config.lastSync);
				}
				else
					niNgIcon.Text = (BASE_TOOLTIP_TEXT + "\r\n" + extraInfo).Trim();
				
				if(niNgIcon.Text.Length >= 64)
					niNgIcon.Text = niNgIcon.Text.Substring(0, 58) + "...";
				

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		
		/// <summary>
		/// Shows the progress panel and the cancel items during a sync, and the Sync item
		/// otherwise. The cancel button stays hidden while an error is displayed, because the
		/// status bar then holds the error.
		/// </summary>
		private void SetSyncControls(bool show)
		{
			if(show)
			{
				this.pnlSync.Visible = true;
				miSync.Visible = false;
				miCancelSyn.Visible = true;
				this.btnCancelSync.Visible = true && !wsExHndlr.HasError;
			}
				
			else
			{
				this.pnlSync.Visible = false;
				miSync.Visible = true;
				miCancelSyn.Visible = false;
				this.btnCancelSync.Visible = false;
			}
		}

		private void ResetProgressBar()
		{
			this.pbSync.Value = 0;
		}

		private void SetProgressBarCount(int count)
		{
			SetTrayIconToolTip("Synchronizing (0%)");
			this.pbSync.Maximum = count;
		}

		/// <summary>
		/// The percentage uses integer division: Value 3 of Maximum 20 gives 300 / 20 = 15.
		/// </summary>
		private void StepProgressBar()
		{
			this.pbSync.Increment(1);
			int percent = this.pbSync.Value * 100 / this.pbSync.Maximum;
			string s = "Synchronizing (" + percent.ToString() + "%)";
			SetTrayIconToolTip(s);
			SetStatus(s + "...");
		}

		/// <summary>
		/// While an error is shown the call is ignored, so the error text stays until the handler
		/// clears it. "Ready" is replaced by the last sync time and also refreshes the tray icon.
		/// </summary>
		private void SetStatus(string status)
		{
			if(!wsExHndlr.HasError)
			{
				statusLabel.Text = status;
				statusLabel.Image = null;
				lvSubStatus.BackColor = SystemColors.Window;			

				statusLabel.Font = new Font(statusLabel.Font.Name, statusLabel.Font.Size, FontStyle.Regular);

				if(status.Equals("Ready"))
				{
					statusLabel.Text = "Last synchronized: " + TrayReader.GetDateTimeString(config.lastSync);
					UpdateTrayIcon();
				}
			}
		}

		/// <summary>
		/// Shows an error in the tray tooltip, in the status bar, through the list background, and
		/// once as a balloon. ShowErrorBalloon is cleared after one balloon and set again only by
		/// the manual sync and notification commands. It also hides the sync controls and resets
		/// the feed statuses in the list.
		/// </summary>
		private void SetErrorStatus(string errorMessage, string shortMessage)
		{
			string caption = "GarbeBex Desktop Error";
			//error balloon displayed - status tray icon changed and warning displayed

		
			SetTrayIconToolTip("Error: " + shortMessage);

			this.btnCancelSync.Visible = false;
			statusLabel.Image = Properties.Resources.error;
			statusLabel.Text = errorMessage;

			statusLabel.Font = new Font(statusLabel.Font.Name, statusLabel.Font.Size, FontStyle.Bold);

			if(wsExHndlr.ShowErrorBalloon)
			{
				wsExHndlr.ShowErrorBalloon = false;
				this.niNgIcon.ShowBalloonTip(5000, caption, errorMessage, ToolTipIcon.Error);
			}
			lvSubStatus.BackColor = SystemColors.Control;

			UpdateTrayIcon();
			
			//hide cancel sync button
			//show start sync button
			//hide progress bar
			SetSyncControls(false);

			//grayout feeds in status panel
			if(subDownloadMonitor != null)
			{
				this.subDownloadMonitor.ResetStatus();
				UpdateAllStatus();
			}

			this.Update();
		}

		private Icon GetIcon(string resourceName)
		{
			Assembly currentAssembly = Assembly.GetExecutingAssembly();
			using(Stream resourceStream = currentAssembly.GetManifestResourceStream(resourceName))
			{
				return new Icon(resourceStream);
			}
		}
		/// <summary>
		/// Set the system tray icon by name.  This will also update the current icon path variable
		/// </summary>
		/// <param name="iconName">Fully qualified resource name of the icon to select</param>
		private void SetTrayIcon(string iconName)
		{
			this.currentIconPath = iconName;
			Icon oldIcon = this.niNgIcon.Icon;
			this.niNgIcon.Icon = GetIcon(iconName);
			// The replaced icon is disposed to release its handle; this runs on every animation
			// frame, once every 75 ms.
			if(oldIcon != null)
				oldIcon.Dispose();
		}

		/// <summary>
		/// Decides which icon to display in the system tray based upon current application state
		/// </summary>
		public void UpdateTrayIcon()
		{
			// Priority: during a Windows sync, the busy icon when animation is off and the running
			// animation otherwise; then an error, a notifier check in progress, new posts, and
			// finally the regular icon.
			if(this.windowsSyncActive && !this.config.showIconAnimation)
			{
				this.SetTrayIcon(BUSY_ICON);
				this.SetTrayIconToolTip("");
			}
			else if(this.windowsSyncActive)
			{
				//Do nothing
			}
			//grey out notifier
			else if(wsExHndlr.HasError)
			{
				SetTrayIcon(ERROR_ICON);
				wsExHndlr.ErrorStatusVisible = true;
			}
			else if(sysTrayAlerter != null && sysTrayAlerter.SyncActive)
			{
				SetTrayIcon(BUSY_ICON);
				this.SetTrayIconToolTip("");
			}
			else if(sysTrayAlerter != null && sysTrayAlerter.NewPosts)
			{
				SetTrayIcon(NEW_POSTS_ICON);
				this.SetTrayIconToolTip("");
			}
			else
			{
				SetTrayIcon(REGULAR_ICON);
				this.SetTrayIconToolTip("");
			}
		}

		#endregion 

		#region Miscellaneous Methods

		private void DoEnableTimer(bool enabled)
		{
			LogEvent("Setting sync timer enabled: " + enabled.ToString(), false);
			this.syncTimer.Enabled = enabled;
		}

		/// <summary>
		/// Thread body for the GarbeBex start choice: it empties the Windows store, then requests
		/// the full subscription list.
		/// </summary>
		private void ClearMSFeedStore()
		{
			mswfm.ClearSubscriptions();
			syncm.GetSubscriptionListAsync();
		}

		/// <summary>
		/// Creates the startup shortcut through the Windows Script Host only when it is missing,
		/// and deletes it when create is false. The shortcut starts the executable with -d.
		/// </summary>
		public void SetStartupShortcut(bool create)
		{
			string targetDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);

			string fileName = targetDir + "\\GarbeBex Desktop" + ".lnk";
			if (create && !File.Exists(fileName))
			{
				IWshRuntimeLibrary.WshShellClass shell = new IWshRuntimeLibrary.WshShellClass();
				IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(fileName);
				shortcut.TargetPath = Application.ExecutablePath;
				shortcut.Description = "Start GarbeBex Desktop";
				shortcut.IconLocation = Application.ExecutablePath;
				shortcut.Arguments = "-d";
				shortcut.Save();
			}
			else if (!create && File.Exists(fileName))
			{
				File.Delete(fileName);
			}
		}

		/// <summary>
		/// Four-part assembly version, such as 2.1.0.345.
		/// </summary>
		private string GetVersionString()
		{
			Version asmv = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			return asmv.Major + "." + asmv.Minor + "." + asmv.Build + "." + asmv.Revision;
		}

		/// <summary>
		/// Uses the Windows-sync manager's async check when it exists; with Windows sync off, it
		/// uses the notifier's manager instead. Errors are only logged.
		/// </summary>
		private void CheckForUpdates()
		{
			try
			{
				if(this.syncm != null)
				{
					this.syncm.CheckForUpdatesAsync(this.Text, GetVersionString(), config.checkForBetas.ToString());
				}
				else if(sysTrayAlerter != null && sysTrayAlerter.NGSyncManager != null)
				{
					sysTrayAlerter.NGSyncManager.CheckForUpdates(this.Text, GetVersionString(), config.checkForBetas.ToString());
				}
			}
			catch(Exception e)
			{
				LogException(e.Message + "\r\n" + e.StackTrace);
			}
		}

		/// <summary>
		/// Deletes start-menu entries of the earlier notifier. IndexOf &gt; 0 matches the name
		/// anywhere after the start of the full path, and a full path never has the name at index
		/// 0.
		/// </summary>
		private void UpdateStartMenu()
		{
			try
			{
				string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.StartMenu) + "\\Programs\\GarbeBex";

				if(Directory.Exists(path))
				{
					string[] files = Directory.GetFiles(path);
					foreach(string s in files)
					{
						if(s.IndexOf("GarbeBex Notifier") > 0)
						{
							FileInfo fi = new FileInfo(s);
							fi.Delete();
						}
					}

				}
			}
			catch(Exception e)
			{
				GarbeBex.Util.Logger.Error("UpdateStartMenu: ", e.Message);
			}
		}

		#endregion


		#region Event Handlers (NGSyncManager, FeedManager)
		/// <summary>
		/// After a merge call, the result is applied to the Windows store and reloaded into sm; an
		/// error is only logged.
		/// </summary>
		public void syncm_OnMergeSubscriptionsComplete(object sender, MergeSubscriptionsCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				LogExceptionMessage("Merge failed: {0}", e.Error.Message);
			}
			else
			{
				this.mswfm.MergeSubscriptions(e.Result);
				sm.Load(e.Result);
				LogMessage("Ready", true);
			}
		}

		/// <summary>
		/// The replacement OPML comes back as UserState, an XmlDocument whose root element reloads
		/// sm.
		/// </summary>
		public void syncm_OnReplaceSubscriptionsComplete(object sender, AsyncCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				LogExceptionMessage("Merge failed: {0}", e.Error.Message);
			}
			else
			{
				if(e.UserState != null)
				{
					try
					{
						sm.Load(((XmlDocument)e.UserState).DocumentElement);
					}
					catch(Exception ex)
					{
						LogExceptionMessage(ex.ToString());
					}
				}
				LogMessage("Ready", true);
			}
		}

		/// <summary>
		/// Runs when syncm delivers the subscription list. gslCalled is cleared first, so new
		/// requests are possible again. A list starts DoSyncMerge on syncThread with
		/// windowsSyncActive set; a null list is only logged.
		/// </summary>
		private void syncm_OnSubscriptionsChanged(System.Xml.XmlElement xmlElement)
		{
			gslCalled = false;

			if (xmlElement != null)
			{
				LogMessage("Synchronizing with Microsoft Windows RSS Platform", true);

				try
				{
					windowsSyncActive = true;
					this.syncThread = new Thread(new ParameterizedThreadStart(this.DoSyncMerge));
					syncThread.Start(xmlElement);
				}
				catch(Exception ex)
				{
					LogExceptionMessage(ex.ToString());
				}
			}
			else
			{
				LogExceptionMessage("Error synchronizing with GarbeBex");
			}
		}

		/// <summary>
		/// For automatic checks, a non-empty result shows the update dialog when the dialog decides
		/// it should be shown, and adds the offered version to the ignore list when the user asks.
		/// A result triggered by the manual menu skips all this once.
		/// </summary>
		private void syncm_OnCheckForUpdatesComplete(object sender, CheckForUpdatesCompletedEventArgs e)
		{
			if (processCheckUpdateEvent)
			{
				if(e.Error != null)
				{
					LogException("CheckForUpdates error: " + e.Error.Message);
				}

				else if(e.Result.Length > 0)
				{
					CheckForUpdatesDlg cfud = new CheckForUpdatesDlg(e.Result, this.config.ignoreUpdateVersions);
					if(cfud.DoShowDialog)
					{
						cfud.ShowDialog();
						if(cfud != null && cfud.AddToIgnoreList && !this.config.ignoreUpdateVersions.Contains(cfud.NewVersion))
						{
							this.config.ignoreUpdateVersions.Add(cfud.NewVersion);
						}
					}
				}
			}

			//check for updates automatically only if this event is not a result of clicking update
			processCheckUpdateEvent = true;
		}

		/// <summary>
		/// statusKnown selects the overload; with false, the monitor is called without it.
		/// </summary>
		private void ngFeedManager_OnAddSubscriptionComplete(string title, string xmlUrl, string htmlUrl, bool statusKnown)
		{
			LogMessage("Subscription added: " + title, false);
			if(statusKnown) 
				subDownloadMonitor.UpdateStatus(title, xmlUrl, htmlUrl, statusKnown);
			else
				subDownloadMonitor.UpdateStatus(title, xmlUrl, htmlUrl);
		}


		//download is done from Newsgtator, begin download from MS
		private void ngFeedManager_OnGarbeBexFeedDownloadComplete()
		{
			LogMessage("Done downloading from GarbeBex - start MSAsyncAll", false);
			mswfm.DownloadAllAsync();
		}

		private void feedMgr_EventLog(string message, bool userFriendly)
		{
			LogMessage(message, userFriendly);
		}

		private void fm_ExceptionLog(string message)
		{
			LogExceptionMessage(message);
		}

		private void ngFeedManager_OnEventLogged(string message, bool userFriendly)
		{
			LogMessage(message, userFriendly);
		}

		private void ngFeedManager_OnExceptionLogged(string message)
		{
			LogExceptionMessage(message);
		}

		#endregion

		#region Event Logging
		private delegate void LogEventDelegate(string msg, bool userFriendly);
		private delegate void LogExceptionDelegate(string msg);

		/// <summary>
		/// Marshals onto the UI thread with Invoke. Any exception, such as Invoke failing because
		/// the handle does not exist yet or is already gone, is swallowed, so logging never throws
		/// to its caller.
		/// </summary>
		private void LogMessage(string msg, bool userFriendly)
		{
			try
			{
				this.Invoke(new LogEventDelegate(this.LogEvent), new object [] {msg, userFriendly});
			}
			catch {}
		}

		private void LogMessage(string fmt, bool userFriendly, params object[] args)
		{
			LogMessage(string.Format(fmt, args), userFriendly);
		}

		private void LogExceptionMessage(string msg)
		{
			try
			{
				this.Invoke(new LogExceptionDelegate(this.LogException), new object [] { msg });
			}
			catch {}
		}

		private void LogExceptionMessage(string fmt, params object[] args)
		{
			LogExceptionMessage(string.Format(fmt, args));
		}

		/// <summary>
		/// Prefixes the date and time, writes to the trace log when debug logging is on, and writes
		/// to the event viewer when userFriendly is set.
		/// </summary>
		private void LogEvent(string msg, bool userFriendly)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(msg);
			sb.Insert(0, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " - ");
			if (debugLoggingEnabled)
			{
				System.Diagnostics.Trace.WriteLine(sb.ToString());
			}
			if (userFriendly)
			{
				this.eventViewerDlg.LogEvent(sb.ToString());
			}
		}

		private void LogException(string msg)
		{
			if (debugLoggingEnabled)
			{
				Trace.WriteLine(msg);
			}
		}

		#endregion

		#region Status Window Events

		private delegate void DeleteItemDelegate(string xmlUrl);

		/// <summary>
		/// Monitor callback that may run on any thread; the removal itself runs on the UI thread.
		/// </summary>
		private void FeedDeleted(string xmlUrl)
		{
			DeleteItemDelegate did = new DeleteItemDelegate(this.DoFeedDeleted);
			this.Invoke(did, new object[]{xmlUrl});
		}

		/// <summary>
		/// RemoveByKey finds the row because FeedStatusUpdate names every row by its feed URL.
		/// </summary>
		private void DoFeedDeleted(string xmlUrl)
		{
			this.lvSubStatus.Items.RemoveByKey(xmlUrl);
		}

		public delegate void SubscriptionStatusUpdateDelegate(SubscriptionDownloadStatus sds);

		private void FeedStatusUpdateThreaded(SubscriptionDownloadStatus sds)
		{
			SubscriptionStatusUpdateDelegate ssu = new SubscriptionStatusUpdateDelegate(this.FeedStatusUpdate);
			this.Invoke(ssu, new object[]{sds});
		}

		/// <summary>
		/// Adds, updates or removes the row for one feed. With errors-only on, a feed with no
		/// download error and no other error is skipped: an existing row is removed and no new row
		/// is made. Otherwise the row found by URL is updated, or a new one is built. Tag is set
		/// only on a new row, so a row keeps the status object it was created with.
		/// </summary>
		private void FeedStatusUpdate(SubscriptionDownloadStatus sds)
		{
			//update the status here
			bool skipItem = false;
			if(config.showErrorStatusOnly && 
				sds.DownloadStatus == FEEDS_DOWNLOAD_ERROR.FDE_NONE && 
				sds.OtherErrors == FEED_STATUS_ERROR.FEED_NONE)
			{
				skipItem = true;
			}

			ListViewItem lvItem = null;
			bool addItem = false;

			int index = lvSubStatus.Items.IndexOfKey(sds.XmlUrl);
			//If we don't find the item, add it as a new item
			if(index > -1 && !skipItem)
			{
				lvItem = lvSubStatus.Items[index];
			}
			//remove a listed item that is now filtered out
			else if(index > -1 && skipItem != false)
			{
				lvSubStatus.Items.RemoveAt(index);
				return;
			}
			else
			{
				if(skipItem)
				{
					return;
				}

				lvItem = new ListViewItem();
				addItem = true;
			}
			
			//Update statuses
			SetItemProperties(lvItem, sds);
			// A new item has one subitem, its own text, so the three columns are added; an
			// existing row's columns are overwritten.
			if(lvItem.SubItems.Count == 1)
			{
				lvItem.SubItems.Add(sds.Title);
				lvItem.SubItems.Add(this.GetErrorReason(sds.DownloadStatus, sds.OtherErrors));
				lvItem.SubItems.Add(sds.XmlUrl);
			}
			else
			{
				lvItem.SubItems[1].Text = sds.Title;
				lvItem.SubItems[2].Text = this.GetErrorReason(sds.DownloadStatus, sds.OtherErrors);
				lvItem.SubItems[3].Text = sds.XmlUrl;
			}

			//set the item name as the url, this will allow us to look it up later
			lvItem.Name = sds.XmlUrl;

			if(addItem)
			{
				lvItem.Tag = sds;
				lvSubStatus.Items.Add(lvItem);
			}

			this.Update();

		}

		/// <summary>
		/// Image indexes follow the image list keys: 0 error, 1 question, 2 OK, 3 services. An
		/// error wins over a known status, and an unknown status shows as synchronizing only while
		/// a Windows sync runs.
		/// </summary>
		private void SetItemProperties(ListViewItem lvItem, SubscriptionDownloadStatus sds)
		{
			if(sds.DownloadError || sds.OtherErrors != FEED_STATUS_ERROR.FEED_NONE)
			{
				lvItem.ImageIndex = 0;
				lvItem.Text = "Error";
			}
			else if(sds.StatusKnown)
			{
				lvItem.ImageIndex = 2;
				lvItem.Text = "OK";
			}
			else if(windowsSyncActive)
			{
				lvItem.ImageIndex = 3;
				lvItem.Text = "Synchronizing...";
			}
				//default to an unknown state
			else
			{
				lvItem.ImageIndex = 1;
				lvItem.Text = "Unknown";
			}
		}


		/// <summary>
		/// Explains the status of the row under the double click in a message box; no dialog
		/// appears when the row has no status object.
		/// </summary>
		private void lvSubStatus_DoubleClick(object sender, System.EventArgs e)
		{
			MessageBoxIcon mbi = MessageBoxIcon.None;
			string message = "";
			SubscriptionDownloadStatus sds = (SubscriptionDownloadStatus) (lvSubStatus.SelectedItems[0].Tag);
			if (sds != null)
			{
				if (sds.StatusKnown)
				{
					if (sds.DownloadStatus != Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_NONE)
					{
						mbi = MessageBoxIcon.Error;
						message = "This feed cannot be downloaded by the Microsoft RSS Platform" +
							"\r\nso it cannot be synchronized with GarbeBex Online." + 
							"\r\n\r\nReason: " + GetErrorReason(sds.DownloadStatus, sds.OtherErrors);
							message += "\r\n\r\n** This feed may show unread items in GarbeBex Online!";

					}
					else if (!sds.DownloadError && sds.OtherErrors == FEED_STATUS_ERROR.FEED_CREATE_FAILED)
					{
						mbi = MessageBoxIcon.Error;
						message = "This feed could not be created in the Microsoft RSS Platform" +
							"\r\nso it cannot be synchronized with GarbeBex Online.";
							message += "\r\n\r\n** This feed may show unread items in GarbeBex Online!";
					}
					else
					{
						message = "This feed has been synchronized successfully with GarbeBex Online.";
					}
				}
				else
				{
					mbi = MessageBoxIcon.Question;
					message = "The synchronization status of this feed with GarbeBex Online is unknown at this time.";
				}
				MessageBox.Show(message, "Subscription Status", MessageBoxButtons.OK, mbi);
			}

		}

		/// <summary>
		/// Download errors take precedence over other errors. Codes without a text, and the absence
		/// of any error, give an empty string.
		/// </summary>
		private string GetErrorReason(FEEDS_DOWNLOAD_ERROR fde, FEED_STATUS_ERROR fse)
		{
			//check download known eror list
			if(fde != FEEDS_DOWNLOAD_ERROR.FDE_NONE)
			{
				switch(fde)
				{
					case FEEDS_DOWNLOAD_ERROR.FDE_CANCELED : 
					{
						return "The download was canceled.";
					}
					case FEEDS_DOWNLOAD_ERROR.FDE_DOWNLOAD_BLOCKED :
					{
						return "The download was blocked.";
					}
					case FEEDS_DOWNLOAD_ERROR.FDE_DOWNLOAD_FAILED :
					{
						return "The download failed.";
					}
					case FEEDS_DOWNLOAD_ERROR.FDE_DOWNLOAD_SIZE_LIMIT_EXCEEDED :
					{
						return "The size limit for this feed has been exceeded.";
					}
					case FEEDS_DOWNLOAD_ERROR.FDE_INVALID_FEED_FORMAT :
					{
						return "The feed has an invalid or unsupported format.";
					}
					case FEEDS_DOWNLOAD_ERROR.FDE_NORMALIZATION_FAILED :
					{
						return "The feed is not valid.";
					}
					case FEEDS_DOWNLOAD_ERROR.FDE_NOT_EXIST :
					{
						return "The feed's url does not exist.";
					}
					case FEEDS_DOWNLOAD_ERROR.FDE_PERSISTENCE_FAILED : 
					{
						return "The feed could or it's enclosures could not be saved.";
					}
					case FEEDS_DOWNLOAD_ERROR.FDE_UNSUPPORTED_AUTH :
					{
						return "This feed requires authentication, which is not supported.";
					}
					case FEEDS_DOWNLOAD_ERROR.FDE_UNSUPPORTED_DTD :
					{
						return "The feed contains Document Type Definition references, which are not supported.";
					}
					case FEEDS_DOWNLOAD_ERROR.FDE_UNSUPPORTED_MSXML :
					{
						return "The version of MSXML on this computer is not valid.  Please update your MSXML version.";
					}
					default : 
					{
						return "";
					}
				}
			}	
			//otherwise check the feed status
			if(fse != FEED_STATUS_ERROR.FEED_NONE)
			{
				switch (fse)
				{
					case FEED_STATUS_ERROR.FEED_CREATE_FAILED :
					{
						return "The Microsoft RSS Platform could not create the feed.";
					}
					default : 
					{
						return "";
					}	
				}
			}
			return "";
			
		}

		/// <summary>
		/// Clicking the column that is already sorted flips the direction; clicking another column
		/// makes it the sort column in ascending order.
		/// </summary>
		private void lvSubStatus_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			try
			{
				// Determine if clicked column is already the column that is being sorted.
				if ( e.Column == lvColumnSorter.SortColumn )
				{
					// Reverse the current sort direction for this column.
					if (lvColumnSorter.Order == SortOrder.Ascending)
					{
						lvColumnSorter.Order = SortOrder.Descending;
					}
					else
					{
						lvColumnSorter.Order = SortOrder.Ascending;
					}
				}
				else
				{
					// Set the column number that is to be sorted; default to ascending.
					lvColumnSorter.SortColumn = e.Column;
					lvColumnSorter.Order = SortOrder.Ascending;
				}
			
				// Perform the sort with these new sort options.
				this.lvSubStatus.Sort();
			}
			catch(Exception ex)
			{
				MessageBox.Show("Exception - " + ex.Message + "\r\n" + ex.StackTrace);
			}
		}

		/// <summary>
		/// Passes every monitored feed through FeedStatusUpdate; an error on one feed is logged and
		/// the rest continue. It has to run on the UI thread, and the callers on worker threads
		/// reach it through Invoke.
		/// </summary>
		private void UpdateAllStatus()
		{
			foreach(SubscriptionDownloadStatus sds in subDownloadMonitor.SubscriptionDownloadMonitors.Values)
			{
				try
				{
					FeedStatusUpdate(sds);
				}
				catch(Exception ex)
				{
					LogException("UpdateAllStatus - " + ex.Message);
				}
			}
		}

		#endregion

		#region WebServiceExceptionHandlers
		
		public delegate void OnWebServiceCallFailedDelegate(object sender, AsyncCompletedEventArgs e);

		/// <summary>
		/// Web-service failure from any manager. When a list request was outstanding, the sync
		/// controls are hidden and the guard is cleared so the next request can run; the failure
		/// then goes to wsExHndlr.
		/// </summary>
		public void OnWebServiceCallFailed(object sender, AsyncCompletedEventArgs e)
		{
			if (gslCalled)
			{
				SetSyncControlsDelegate del = new SetSyncControlsDelegate(SetSyncControls);
				this.Invoke(del, new object[] { false });
				gslCalled = false;
			}
			this.wsExHndlr.ReportException(WebServiceExceptionSource.WINDOWS_SYNC, (string)sender, e);
		}

		public void OnWebServiceCallFailedNonAsync(object sender, Exception ex)
		{
			this.wsExHndlr.ReportException(WebServiceExceptionSource.WINDOWS_SYNC, ex);
		}

		public void OnWebServiceCallSuccess()
		{
			this.wsExHndlr.ReportSuccess(WebServiceExceptionSource.WINDOWS_SYNC);
		}

		/// <summary>
		/// Stops all work after a fatal web-service error. It aborts the merge and animation
		/// threads, empties the platform queue and the in-flight table, ends the Windows sync,
		/// cancels notifier processing and shows the error. LastSyncComplete is then set back to
		/// false, undoing the true that SetStatusSyncComplete set.
		/// </summary>
		public void ExceptionCausedProcessStop(Exception ex)
		{
			this.initilizing = false;
			this.wsExHndlr.Initilizing = false;

			//kill threads and queues in windows
			if(config.enableWindowsSync)
			{
				try
				{
					if(syncThread != null)
						if(syncThread.IsAlive)
							syncThread.Abort();
					if(iconAnimationThread != null)
						if(iconAnimationThread.IsAlive)
							iconAnimationThread.Abort();

					lock(qMSFeedsToDownload)
					{
						qMSFeedsToDownload.Clear();
					}
					lock(feedDownloading)
					{
						feedDownloading.Clear();
					}

					this.windowsSyncActive = false;
					this.SetStatusSyncComplete();
					this.ngFeedManager.LastSyncComplete = false;
				}
				catch(Exception e)
				{
					GarbeBex.Util.Logger.Error("ExceptionCausedProcessStop: ", e);
				}
			}

			//kill threads and queues in notifier
			if(config.enableTrayReader)
			{
				try
				{
					if(sysTrayAlerter != null)
					{
						sysTrayAlerter.CancelCurrentProcessing();
					}
					sysTrayAlerter.SyncActive = false;
				}
				catch(Exception e)
				{
					GarbeBex.Util.Logger.Error("ExceptionCausedProcessStop: ", e);
				}
			}

			//show error balloon
			if(ex is NGConnectionException)
			{
				// An NGConnectionException supplies its own friendly and short texts; other
				// exceptions use their message and the fixed short text.
				this.Invoke(new SetStatusErrorDelegate(this.SetErrorStatus), new string[] {((NGConnectionException)ex).FriendlyMessage, ((NGConnectionException)ex).ShortMessage });
			}
			else
			{
				this.Invoke(new SetStatusErrorDelegate(this.SetErrorStatus), new string[] {ex.Message, this.BASE_CONNECTION_ERROR_MSG});
			}
		}

		public delegate void SetStatusErrorDelegate(string errorMsg, string shortMsg);

		/// <summary>
		/// Passing "Ready" updates the status bar, which SetStatus does only once the handler no
		/// longer reports an error.
		/// </summary>
		public void ClearErrorStatus()
		{
			this.Invoke(new SetStatusDelegate(this.SetStatus), new string[]{"Ready"});
		}

		#endregion


		#region Notifier Stuff
		public void ShowTrayReader()
		{
			ShowTrayReader(true);
		}
		/// <summary>
		/// Shows the notifier reader, building it on first use; showFade is true on the automatic
		/// path and false for a user request. With posts pending, no update running and the reader
		/// hidden, the reader is shown: always for a user request, and for an automatic call only
		/// when notifications are enabled. Otherwise a user request gets a balloon saying there is
		/// nothing new or that a check is running, an update in progress gets its own balloon, and
		/// an automatic call makes the hidden reader visible.
		/// </summary>
		public void ShowTrayReader(bool showFade)
		{
			if(this.trayReader == null)
			{
				trayReader = new TrayReader(this, sysTrayAlerter.AlertConfigOptions, showFade, sysTrayAlerter.LoadPostID, this.config.InstallationType);
			}


			//If no items are pending and were not visible, open reader
			if(this.PostItems.Count > 0 && !sysTrayAlerter.UpdatingState && !trayReader.Visible)
			{
				//Only show fade in if there are posts and the setting is to fade on just new posts
				if(sysTrayAlerter.AlertConfigOptions.NotifyShow != TrayAlert.NotifyShowType.NONE && showFade == true || !showFade)
				{
					sysTrayAlerter.UpdateAllFeedInfoNotUpdated();
					trayReader.ShowNoFocus(showFade);
				}
				return;
			}

				//else if showfade is flase, user specfically request the agregator so lets tell them there is nothing 
				// update for a timeout
			else
			{
				//differnt messages for if we're syncing
				if(!showFade && !sysTrayAlerter.SyncActive)
					this.niNgIcon.ShowBalloonTip(5000, "GarbeBex Desktop", "No new items to display", ToolTipIcon.Info);
				else if(!showFade && sysTrayAlerter.SyncActive)
					this.niNgIcon.ShowBalloonTip(5000, "GarbeBex Desktop", "Checking for new items...", ToolTipIcon.Info);
				else if(sysTrayAlerter.UpdatingState)
					this.niNgIcon.ShowBalloonTip(5000, "GarbeBex Desktop", "Updating GarbeBex, please wait...", ToolTipIcon.Info);

				else if(!this.trayReader.Visible)
				{
					this.trayReader.Visible = true;
					this.trayReader.ActivateReader();
				}
			}
		}

		/// <summary>
		/// Runs on window message 1024 from the reader. It stores which posts were clipped,
		/// unclipped and interacted with, plus the last post id, before hiding the reader.
		/// </summary>
		public void TrayReaderClosed()
		{
			this.sysTrayAlerter.SetPostStates(trayReader.ClippedPosts, trayReader.UnClippedPosts, trayReader.Interacted, trayReader.LastPostID);
			trayReader.Visible = false;
		}
		
		private void txNotifierReset_Click(object sender, System.EventArgs e)
		{
			if(MessageBox.Show("Are you sure you want to reset the GarbeBex Notifier?", "Reset GarbeBex Notifier?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
			{
				this.sysTrayAlerter.AlertConfigOptions.SyncToken = "";
			}
		}

		/// <summary>
		/// Clears any error and re-arms the balloon, then stops and restarts the alerter.
		/// </summary>
		private void checkForNewNotificationsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if(this.sysTrayAlerter != null)
			{
				this.wsExHndlr.ForceClearErrors();
				this.wsExHndlr.ShowErrorBalloon = true;

				this.sysTrayAlerter.Stop();
				this.sysTrayAlerter.Start();
			}
		}

		private void miNotifierOptions_Click(object sender, System.EventArgs e)
		{
			ShowConfigurationDialog(ConfigurationDialog.CONFIGURATION_TABS.Notifier);
		}

		private void showNotificationsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.ShowTrayReader(false);
		}

		public delegate void StartCheckForNotificationsDelegate();
		/// <summary>
		/// Called at the start of a notifier check to refresh the icon and disable the menu item;
		/// EndCheckForNotifications undoes both.
		/// </summary>
		public void StartCheckForNotifications()
		{
			this.UpdateTrayIcon();
			cmiCheckForNotifications.Enabled = false;
		}

		public delegate void EndCheckForNotificationsDelegate(bool hasError);
		public void EndCheckForNotifications(bool hasError)
		{
			this.UpdateTrayIcon();
			cmiCheckForNotifications.Enabled = true;
		}

		public delegate void UpdateTrayReaderDelegate();
		/// <summary>
		/// A visible reader reloads on its own thread through Invoke; a hidden one only has
		/// LoadPostID set to "-1".
		/// </summary>
		public void UpdateTrayReader()
		{
			if(this.trayReader != null && this.trayReader.Visible)
			{
				trayReader.Invoke(new TrayReader.UpdateReaderDelegate(this.trayReader.UpdateReader), null);
			}
			else if(this.trayReader != null)
			{
				this.trayReader.LoadPostID = "-1";
			}
		}

		#endregion

		/// <summary>
		/// Trims the process's working set every 30 seconds, the 30000 ms interval set by the
		/// designer.
		/// </summary>
		private void tmrResetWorkingSize_Tick(object sender, System.EventArgs e)
		{
			Process currentprocess = Process.GetCurrentProcess();
			SetProcessWorkingSetSize(currentprocess.Handle, -1, -1);
		}

		/// <summary>
		/// Composes a support mail through Simple MAPI and attaches whichever diagnostic files
		/// exist. Subjects longer than 50 characters are cut: a 60-character message gives its
		/// first 47 characters plus "...", 50 in all. The body adds the version, the current
		/// web-service exception and the event log. The log is sent as a copy because the trace
		/// listener still has app.log open. A send failure is reported only when ErrorCode is above
		/// 1.
		/// </summary>
		public void SendSupportEmail(string msg)
		{
			SimpleMapi supportEmail = new SimpleMapi();
			
			//set recipient
			if(config.InstallationType.ToUpper().Equals("NGES"))
				supportEmail.AddRecipient("enterprisesupport@feedreader.example", null, SimpleMapi.RECIPIENT_TYPE.TO);
			else
				supportEmail.AddRecipient("beta@feedreader.example", null, SimpleMapi.RECIPIENT_TYPE.TO);

			//set subject of email
			supportEmail.Subject = "GarbeBex Desktop Support Request: ";
			if(msg.Length > 50)
				supportEmail.Subject += msg.Substring(0,47) + "...";
			else
				supportEmail.Subject += msg;

			//append support message
			supportEmail.MessageBody = msg;

			//set message body
			supportEmail.MessageBody += "\r\n\r\n" + "-----Original Message-----";
			supportEmail.MessageBody += "\r\n" + "====================================" + "\r\n";
			supportEmail.MessageBody += "Version: " + GetVersionString() + "\r\n\r\n";

			//add current exception
			if(wsExHndlr.CurrentException != null)
			{
				supportEmail.MessageBody += "Current Exception:\r\n";
				if(wsExHndlr.CurrentException is NGConnectionException)
				{
					supportEmail.MessageBody += ((NGConnectionException)wsExHndlr.CurrentException).FriendlyMessage + "\r\n";
					// For an NGConnectionException, the stack trace comes from its inner
					// exception.
					supportEmail.MessageBody += ((NGConnectionException)wsExHndlr.CurrentException).InnerException.StackTrace + "\r\n\r\n";
				}
				else
				{
					supportEmail.MessageBody += wsExHndlr.CurrentException.Message + "\r\n";
					supportEmail.MessageBody += wsExHndlr.CurrentException.StackTrace + "\r\n\r\n";
				}
			}

			//add current event log
			if(eventViewerDlg != null)
			{
				supportEmail.MessageBody += "Current Event Log:";
				supportEmail.MessageBody += this.eventViewerDlg.CurrentEvents;
			}

			//attach log file and config file
			if(File.Exists(AppDataDir + "\\app.config"))
				supportEmail.AttachFile(AppDataDir + "\\app.config");

			if(File.Exists(AppDataDir + "\\app.log"))
			{
				File.Copy(AppDataDir + "\\app.log", AppDataDir + "\\app.log.copy", true);
				supportEmail.AttachFile(AppDataDir + "\\app.log.copy");
			}

			if(File.Exists(AppDataDir + "\\notifer.log"))
				supportEmail.AttachFile(AppDataDir + "\\notifer.log");

			if(File.Exists(AppDataDir + "\\trayAlert.config"))
				supportEmail.AttachFile(AppDataDir + "\\trayAlert.config");

			if(File.Exists(AppDataDir + "\\NgFeedStatus.ng"))
				supportEmail.AttachFile(AppDataDir + "\\NgFeedStatus.ng");

			if(File.Exists(AppDataDir + "\\NgFeedStore.ng"))
					supportEmail.AttachFile(AppDataDir + "\\NgFeedStore.ng");


			if(File.Exists(AppDataDir + "\\subs.opml"))
				supportEmail.AttachFile(AppDataDir + "\\subs.opml");

			if(File.Exists(AppDataDir + "\\notifer.log.bak"))
				supportEmail.AttachFile(AppDataDir + "\\notifer.log.bak");
			if(File.Exists(AppDataDir + "\\app.log.previous"))
				supportEmail.AttachFile(AppDataDir + "\\app.log.previous");

			if(!supportEmail.SendEmail())
			{
				if(supportEmail.ErrorCode > 1)
				{
					MessageBox.Show("Email creation failed." + 
						"\r\nPlease contact support@feedreader.example" +
						"\r\n(MAPI Error " + supportEmail.ErrorCode + ")", "GarbeBex Desktop", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		#region Delegates

		public delegate void CloseFeedStatusWindow();
		public delegate void ConfigurationClosingDelegate();
		/// <summary>
		/// Delegates passed to Invoke to run these methods on the UI thread.
		/// </summary>
		private delegate void EnableTimer(bool enabled);
		public delegate void FakeMSDownloadCompleteDelegate(string xmlUrl);
		public delegate void HideFormDelegate();
		public delegate void ResetProgressBarDelegate();
		public delegate void RunConfigurationWizardDelegate(bool closeOnCancel, int ConfigFlags);
		public delegate void SetProgressBarCountDelegate(int count);
		public delegate void SetStatusDelegate(string status);
		public delegate void SetStatusSyncCompleteDelegate();
		public delegate void SetSyncControlsDelegate(bool show);
		public delegate void SetTrayIconDelegate(string iconName);
		public delegate void SetTrayIconToolTipDelegate(string extraInfo);
		public delegate void ShowConfigurationDialogDelegate(ConfigurationDialog.CONFIGURATION_TABS focusTab);
		public delegate void StepProgressBarDelegate();
		public delegate void SubmitSupportRequestDelegate(string msg);
		public delegate void UpdateAllStatusDelegate();
		public delegate void UpdateTrayIconDelegate();

		/// <summary>
		/// The numeric values play no part in the animation; the switch in TrayAnimationThread sets
		/// the order of frames.
		/// </summary>
		private enum IconAnimationImage
		{
			Regular = 0,
			Left = 1,
			LeftTop = 2,
			LeftBottom = 3,
			UpSideDown = 4,
			Right = 5,
			RightTop = 6,
			RightBottom = 7
		}

		#endregion
	}


}
