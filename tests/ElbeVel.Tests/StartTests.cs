using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using GarbeBex.Data;
using GarbeBex.SyncManager.GarbeBexWebServices;
using Microsoft.Feeds.Interop;
using Xunit;

namespace ElbeVel.Tests
{
	/// <summary>
	/// Issue 9: ElbeVel started as Program.Main starts it, with its data folder (ApplicationData, i.e.
	/// XDG_CONFIG_HOME under Mono, + "GarbeBex\<entry assembly>") in a temporary directory.
	/// </summary>
	public class StartTests : IDisposable
	{
		private const int Timeout = 120000;
		// The name holds "ElbeVel": MainForm takes its folder with "ElbeVel" replaced by "ElbeVelSync" for
		// the old notifier's and deletes that folder, which is its own when the entry assembly (set by
		// whichever test ran Main first) is not named ElbeVel.
		private readonly string home = Path.Combine(Path.GetTempPath(), "ElbeVel-start-" + Guid.NewGuid().ToString("N"));
		private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		private Thread main;

		public StartTests()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
		}

		/// <summary>Folder MainForm uses; the entry assembly is ElbeVel once Main has run here.</summary>
		private string AppDataDir
		{
			get
			{
				Assembly entry = Assembly.GetEntryAssembly();
				return Path.Combine(home, "GarbeBex", entry == null ? "ElbeVel" : entry.GetName().Name);
			}
		}

		/// <summary>Runs ElbeVel.exe's Main in this process (so the feed store is the one the test reads) on a
		/// UI thread and returns its main window.</summary>
		private MainForm Start()
		{
			main = new Thread(() => AppDomain.CurrentDomain.ExecuteAssemblyByName(typeof(MainForm).Assembly.FullName, new string[0]));
			main.SetApartmentState(ApartmentState.STA);
			main.IsBackground = true;
			main.Start();
			MainForm form = null;
			Assert.True(WaitFor(() => (form = Find<MainForm>()) != null && form.IsHandleCreated), "MainForm did not start");
			return form;
		}

		/// <summary>The open window of type T on this test's UI thread (other tests' windows are skipped).</summary>
		private T Find<T>() where T : Form
		{
			foreach (Form f in OpenForms())
			{
				if (!(f is T) || !f.IsHandleCreated)
					continue;
				try
				{
					IAsyncResult r = f.BeginInvoke((Func<bool>) (() => Thread.CurrentThread == main));
					if (r.AsyncWaitHandle.WaitOne(2000) && (bool) f.EndInvoke(r))
						return (T) f;
				}
				catch (InvalidOperationException)
				{
				}
			}
			return null;
		}

		private static Form[] OpenForms()
		{
			return (Form[]) new System.Collections.ArrayList(Application.OpenForms).ToArray(typeof(Form));
		}

		private static bool WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddMilliseconds(Timeout);
			while (!condition())
			{
				if (DateTime.Now > end)
					return false;
				Thread.Sleep(100);
			}
			return true;
		}

		private static object OnUi(Form form, Func<object> f)
		{
			return form.Invoke(f);
		}

		public void Dispose()
		{
			MainForm form = Find<MainForm>();
			if (form != null && main != null)
			{
				// Exit (MainForm_Closing) tears the Windows sync down and then kills the process: here the
				// teardown runs and the windows are closed without the kill, the newest first (a dialog
				// or message box over the main window) until Main returns.
				BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic;
				MethodInfo closing = typeof(MainForm).GetMethod("MainForm_Closing", own);
				form.Invoke(new MethodInvoker(() =>
				{
					typeof(MainForm).GetMethod("DisableWindowsRSSPlatformSync", own).Invoke(form, null);
					form.FormClosing -= (FormClosingEventHandler) Delegate.CreateDelegate(typeof(FormClosingEventHandler), form, closing);
				}));
				DateTime end = DateTime.Now.AddMilliseconds(Timeout);
				while (!main.Join(200) && DateTime.Now < end)
				{
					Form[] open = OpenForms();
					if (open.Length > 0)
					{
						Form top = open[open.Length - 1];
						try { top.BeginInvoke(new MethodInvoker(top.Close)); } catch (InvalidOperationException) { }
					}
				}
			}
			// Program holds its single-instance mutex until the process ends; the next start in this process needs it.
			FieldInfo mutex = typeof(MainForm).Assembly.GetType("ElbeVel.Program").GetField("appMutex", BindingFlags.Static | BindingFlags.NonPublic);
			if (main != null && !main.IsAlive && mutex.GetValue(null) != null)
			{
				((Mutex) mutex.GetValue(null)).Close();
				mutex.SetValue(null, null);
			}
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
			try { Directory.Delete(home, true); } catch (IOException) { }
		}

		[Fact]
		public void FirstStart_WithoutAppConfig_OpensTheWizard()
		{
			Start();
			Assert.True(WaitFor(() => Find<ConfigurationWizard.ConfigurationWizardForm>() != null), "no wizard");
			Assert.False(File.Exists(Path.Combine(AppDataDir, "app.config")));
		}

		[Fact]
		public void FirstStart_NGClientConfigWithTheServiceUrlAlone_KeepsTheOtherDefaults()
		{
			// As start.sh writes it beside ElbeVel.exe.
			string file = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "NGClientConfig.xml");
			File.WriteAllText(file, "<NGClientConfig><BaseServicesUrl>http://127.0.0.1:1/</BaseServicesUrl></NGClientConfig>");
			try
			{
				Start();
				ConfigurationWizard.ConfigurationWizardForm wizard = null;
				Assert.True(WaitFor(() => (wizard = Find<ConfigurationWizard.ConfigurationWizardForm>()) != null), "no wizard");
				Assert.Equal("http://127.0.0.1:1/ True", wizard.Config.BaseServicesUrl + " " + wizard.Config.AllowDomainEdit);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void SavedConfiguration_FirstWindowsSync_BringsTheServiceFeedsIntoTheStore()
		{
			using (SyncServiceStandIn service = SyncServiceStandIn.Start("carol", "pw9"))
			using (FeedHttpServer web = new FeedHttpServer())
			{
				string url = web.Url("news-" + Guid.NewGuid().ToString("N") + ".xml");
				web.Set(new Uri(url).AbsolutePath, "application/rss+xml",
					"<?xml version='1.0'?><rss version='2.0'><channel><title>News</title><link>http://127.0.0.1/</link>"
					+ "<item><title>One</title><guid>urn:one</guid></item></channel></rss>");
				NGSubscriptionService subscriptions = new NGSubscriptionService();
				subscriptions.Url = service.BaseUrl + "Subscription.asmx";
				subscriptions.Credentials = new NetworkCredential("carol", "pw9");
				subscriptions.NGAPITokenValue = new GarbeBex.SyncManager.SubscriptionService.NGAPIToken();
				subscriptions.NGAPITokenValue.Token = GarbeBex.SyncManager.SyncManager.APITOKEN;
				subscriptions.AddSubscription(url, 0, null);
				new GarbeBex.WebFeedAPI.FeedManager().ClearSubscriptions();

				WriteConfig(service);
				using (Stream s = File.Create(Path.Combine(AppDataDir, "subs.opml")))
					new GarbeBex.SyncManager.SubscriptionManager().Save(s);

				MainForm form = Start();
				StatusStrip status = (StatusStrip) form.Controls.Find("statusStrip", true)[0];
				ListView rows = (ListView) form.Controls.Find("lvSubStatus", true)[0];
				Func<string> rowStates = () => (string) OnUi(form, () =>
				{
					string r = "";
					foreach (ListViewItem i in rows.Items)
						r += i.Text + " " + i.SubItems[3].Text + ";";
					return r;
				});
				Assert.True(WaitFor(() => ((string) OnUi(form, () => status.Items[0].Text)).StartsWith("Last synchronized")
					&& rowStates() == "OK " + url + ";"), "status: " + OnUi(form, () => status.Items[0].Text) + " rows: " + rowStates());
				Assert.True(new FeedsManagerClass().IsSubscribed(url));
			}
		}

		/// <summary>Writes app.config as the wizard saves it: Windows sync on, notifier and update check off.</summary>
		private void WriteConfig(SyncServiceStandIn service)
		{
			Directory.CreateDirectory(AppDataDir);
			Configuration config = new Configuration();
			config.UserName = "carol";
			config.Password = "pw9";
			config.BaseServicesUrl = service.BaseUrl;
			config.enableTrayReader = false;
			config.checkForUpdates = false;
			using (Stream s = File.Create(Path.Combine(AppDataDir, "app.config")))
				new XmlSerializer(typeof(Configuration)).Serialize(s, config);
		}

		/// <summary>Starts with app.config as the wizard saves it and waits for the first sync.</summary>
		private MainForm StartSynced(SyncServiceStandIn service)
		{
			WriteConfig(service);
			MainForm form = Start();
			StatusStrip status = (StatusStrip) form.Controls.Find("statusStrip", true)[0];
			Assert.True(WaitFor(() => ((string) OnUi(form, () => status.Items[0].Text)).StartsWith("Last synchronized")), "no sync");
			return form;
		}

		[Fact]
		public void HiddenAndShownAgain_KeepsItsWindow()
		{
			using (SyncServiceStandIn service = SyncServiceStandIn.Start("carol", "pw9"))
			{
				MainForm form = StartSynced(service);
				IntPtr window = (IntPtr) OnUi(form, () => form.Handle);
				// Hide Status and Show Status from the tray. Under Mono a window re-created on the way (setting ShowInTaskbar
				// does it) is left blank or without its column headers.
				MethodInfo show = typeof(MainForm).GetMethod("miShow_Click", BindingFlags.Instance | BindingFlags.NonPublic);
				MethodInfo hide = typeof(MainForm).GetMethod("HideApp", BindingFlags.Instance | BindingFlags.NonPublic);
				form.Invoke(new MethodInvoker(() => hide.Invoke(form, null)));
				form.Invoke(new MethodInvoker(() => show.Invoke(form, new object[] { null, EventArgs.Empty })));
				Assert.Equal(window, (IntPtr) OnUi(form, () => form.Handle));
			}
		}

		[Fact]
		public void CancelSynchronization_BeforeTheFirstMerge_EndsTheSync()
		{
			using (SyncServiceStandIn service = SyncServiceStandIn.Start("carol", "pw9"))
			{
				MainForm form = StartSynced(service);
				// As while a start's first subscription list is still asked for: the sync is on, no merge thread yet.
				BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic;
				typeof(MainForm).GetField("syncThread", own).SetValue(form, null);
				typeof(MainForm).GetField("windowsSyncActive", own).SetValue(form, true);
				MethodInfo cancel = typeof(MainForm).GetMethod("cmiCancelSync_Click", own);
				form.Invoke(new MethodInvoker(() => cancel.Invoke(form, new object[] { null, EventArgs.Empty })));
				Assert.False((bool) typeof(MainForm).GetField("windowsSyncActive", own).GetValue(form));
			}
		}

		[Fact]
		public void OptionsReset_WithTheNotifierOff_ReachesTheWizard()
		{
			using (SyncServiceStandIn service = SyncServiceStandIn.Start("carol", "pw9"))
			{
				MainForm form = StartSynced(service);
				form.BeginInvoke(new MethodInvoker(() => form.ShowConfigurationDialog(ConfigurationDialog.CONFIGURATION_TABS.General)));
				ConfigurationDialog options = null;
				Assert.True(WaitFor(() => (options = Find<ConfigurationDialog>()) != null), "no Options");
				options.BeginInvoke(new MethodInvoker(((Button) options.Controls.Find("btnReset", true)[0]).PerformClick));
				// The question "Do you want to reset GarbeBex Desktop?" answered Yes.
				Form question = null;
				Assert.True(WaitFor(() => (question = Array.Find(OpenForms(), f => f.GetType().Name == "MessageBoxForm")) != null), "no question");
				Button yes = null;
				question.Invoke(new MethodInvoker(() => yes = Array.Find(question.Controls.OfType<Button>().ToArray(), b => b.Text == "Yes")));
				question.BeginInvoke(new MethodInvoker(yes.PerformClick));
				Assert.True(WaitFor(() => Find<ConfigurationWizard.ConfigurationWizardForm>() != null), "no wizard");
			}
		}
	}
}
