/*
 * Drives the configuration wizard in a real modal dialog: Run shows it with ShowDialog and posts a
 * drive delegate into the dialog's own message loop. The delegate moves through pages by setting
 * controls found by name and clicking buttons. WaitFor pumps messages, so background work such as
 * the connection test can report back to the form. Tests that reach the connection test first call
 * UseService, so the proxy URL points at a SyncServiceStandIn started with known credentials.
 * After the dialog closes, assertions read the wizard's config and alertConfig fields.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeVel.ConfigurationWizard;
using ElbeVel.TrayAlert;
using GarbeBex.Data;
using Xunit;

namespace ElbeVel.Tests
{
	/// <summary>
	/// The configuration wizard as MainForm runs it (ShowDialog), driven page by page through
	/// its buttons; the connection test runs against the sync-service stand-in.
	/// </summary>
	public class WizardTests
	{
		/// <summary>
		/// Searches nested controls and takes the first match; if no control has that name,
		/// indexing the empty array throws, so the test fails at once.
		/// </summary>
		static T Find<T>(Control form, string name) where T : Control
		{
			return (T) form.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// Looks only at the form's direct children and returns the first visible cwBasePage, taken
		/// as the current page, or null when none is visible.
		/// </summary>
		static Control Page(Form form)
		{
			foreach (Control c in form.Controls)
				if (c is cwBasePage && c.Visible)
					return c;
			return null;
		}

		/// <summary>
		/// Runs on the UI thread: DoEvents lets queued messages run, including results marshalled
		/// back from the connection test, and the 10 ms sleep keeps the loop from spinning; after
		/// 60 s the TimeoutException reaches Run's catch like any failed assertion.
		/// </summary>
		static void WaitFor(Func<bool> condition)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!condition())
			{
				if (sw.ElapsedMilliseconds > 60000)
					throw new TimeoutException("wizard did not get there");
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		static void Click(Form form, string button)
		{
			Button b = Find<Button>(form, button);
			// PerformClick does nothing on a disabled button, so without this check the test would
			// go on silently from the wrong page.
			Assert.True(b.Enabled, button + " is enabled");
			b.PerformClick();
		}

		/// <summary>
		/// Shows the wizard modally and runs drive inside its message loop once it is shown.
		/// </summary>
		static DialogResult Run(ConfigurationWizardForm wizard, Action drive)
		{
			Exception failure = null;
			wizard.Shown += delegate
			{
				// Shown fires inside ShowDialog; BeginInvoke queues drive so it runs within the
				// modal loop, and ShowDialog returns once a button or the catch below sets a
				// DialogResult.
				wizard.BeginInvoke(new MethodInvoker(delegate
				{
					try
					{
						drive();
					}
					catch (Exception ex)
					{
						// say where the wizard stood (and what the connection test reported)
						Control[] problem = wizard.Controls.Find("txtProblem", true);
						// Prefixes the failure with the current page's Name and txtProblem's text,
						// or "no page" and an empty string when neither exists.
						failure = new Exception((Page(wizard) == null ? "no page" : Page(wizard).Name) + ": " + (problem.Length > 0 ? problem[0].Text : ""), ex);
						// a running connection test reports back through this message loop: let it
						// end, so that the closing guard lets the wizard close
						Stopwatch sw = Stopwatch.StartNew();
						while (wizard.connectionTestThread != null && wizard.connectionTestThread.IsAlive && sw.ElapsedMilliseconds < 120000)
						{
							Application.DoEvents();
							Thread.Sleep(10);
						}
						wizard.connectionTestThread = null;
						// Setting DialogResult closes the modal form; ShowDialog then returns, and
						// the saved failure is rethrown on the test thread instead of being lost
						// inside the message loop.
						wizard.DialogResult = DialogResult.Abort;
					}
				}));
			};
			DialogResult result = wizard.ShowDialog();
			wizard.Dispose();
			if (failure != null)
				throw failure;
			return result;
		}

		static ConfigurationWizardForm FullWizard(string baseUrl, bool windowsRssAvailable)
		{
			Configuration config = new Configuration();
			config.BaseServicesUrl = baseUrl;
			// FULL_CONFIG runs intro, credentials, connection test and finish; windowsRssAvailable
			// decides whether the sync choice page appears after the test.
			return new ConfigurationWizardForm(config, new AlertsConfig(), windowsRssAvailable, ConfigurationWizardForm.FULL_CONFIG);
		}

		/// <summary>
		/// ConnectTester.TestSoapHeaders builds the ClientProductInfo proxy at its default Url,
		/// which the proxy takes from appSettings: point that entry at the stand-in. Once the web
		/// services configuration is loaded, appSettings is one cached (read-only) collection.
		/// </summary>
		static void UseService(SyncServiceStandIn service)
		{
			// Loads the section first, so the collection unlocked below is the cached instance the
			// proxy reads later.
			System.Configuration.ConfigurationManager.GetSection("system.web/webServices");
			NameValueCollection settings = System.Configuration.ConfigurationManager.AppSettings;
			// Clearing the non-public IsReadOnly flag lets the indexer assignment below succeed
			// instead of throwing.
			typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, false, null);
			settings["GarbeBex.SyncManager.ClientProductInfoServices.ClientProductInfo"] = service.BaseUrl + "ClientProductInfo.asmx";
		}

		static void PassIntro(Form wizard)
		{
			WaitFor(() => Page(wizard) is cwIntroPage);
			Click(wizard, "btnNext");
		}

		static void Login(Form wizard, string user, string password)
		{
			Assert.IsType<cwCredentialsPage>(Page(wizard));
			Find<TextBox>(wizard, "txtUserName").Text = user;
			Find<TextBox>(wizard, "txtPassword").Text = password;
			Click(wizard, "btnNext");
		}

		/// <summary>
		/// Waits until the connection test page has moved on by itself (test passed) or offers
		/// Back (test failed).
		/// </summary>
		static void PassConnectionTest(Form wizard)
		{
			// Ends the wait either way: a passed test changes the page, and a failed test enables
			// Back on the same page; the assertion below then fails only in the failed case.
			WaitFor(() => !(Page(wizard) is cwConnectionTestPage) || Find<Button>(wizard, "btnBack").Enabled);
			Assert.IsNotType<cwConnectionTestPage>(Page(wizard));
		}

		[Fact]
		public void FullWizard_LoginPassesConnectionTest_FinishReturnsOkWithTheChoices()
		{
			using (SyncServiceStandIn service = SyncServiceStandIn.Start("alice", "s3cret"))
			{
				UseService(service);
				ConfigurationWizardForm wizard = FullWizard(service.BaseUrl, true);
				DialogResult result = Run(wizard, delegate
				{
					WaitFor(() => Page(wizard) is cwIntroPage);
					// Unchecking the notifier is why enableTrayReader ends up false, while Windows
					// sync stays on and brings up the sync page.
					Find<CheckBox>(wizard, "chkNotifier").Checked = false;
					Click(wizard, "btnNext");
					Login(wizard, "alice", "s3cret");
					PassConnectionTest(wizard);
					Assert.IsType<cwWPSyncIntroIntialSyncPage>(Page(wizard));
					// This choice is what the final assertion sees as
					// InitialSubscriptionSource.WebFeeds.
					Find<RadioButton>(wizard, "rbReplaceGarbeBex").Checked = true;
					Click(wizard, "btnNext");
					Assert.IsType<cwFinishPage>(Page(wizard));
					Click(wizard, "btnFinish");
				});

				Assert.Equal(DialogResult.OK, result);
				Assert.Equal("alice", wizard.config.UserName);
				Assert.Equal("s3cret", wizard.config.Password);
				Assert.True(wizard.config.enableWindowsSync);
				Assert.False(wizard.config.enableTrayReader);
				Assert.Equal(Configuration.InitialSubscriptionSource.WebFeeds, wizard.config.subscriptionChoice);
			}
		}

		[Fact]
		public void FullWizard_WrongPassword_StopsAtConnectionTestWithLoginMessage()
		{
			using (SyncServiceStandIn service = SyncServiceStandIn.Start("alice", "s3cret"))
			{
				UseService(service);
				ConfigurationWizardForm wizard = FullWizard(service.BaseUrl, true);
				DialogResult result = Run(wizard, delegate
				{
					PassIntro(wizard);
					Login(wizard, "alice", "wrong");
					WaitFor(() => Find<Button>(wizard, "btnBack").Enabled);
					Assert.IsType<cwConnectionTestPage>(Page(wizard));
					Assert.Equal("Could not connect to GarbeBex using the username and password supplied.", Find<TextBox>(wizard, "txtProblem").Text);
					// A failed test keeps Next disabled, so a bad login cannot move past this
					// page.
					Assert.False(Find<Button>(wizard, "btnNext").Enabled);
					Click(wizard, "btnBack");
					Assert.IsType<cwCredentialsPage>(Page(wizard));
					Click(wizard, "btnCancel");
				});

				Assert.Equal(DialogResult.Cancel, result);
			}
		}

		[Fact]
		public void CredentialsPage_EmptyUserName_StaysOnThePage()
		{
			// The URL is never contacted: an empty user name is rejected on the credentials page
			// before any connection test.
			ConfigurationWizardForm wizard = FullWizard("http://127.0.0.1:9/", true);
			DialogResult result = Run(wizard, delegate
			{
				PassIntro(wizard);
				Login(wizard, "", "s3cret");
				// One round of messages lets any pending page change run before checking that the
				// page stayed.
				Application.DoEvents();
				Assert.IsType<cwCredentialsPage>(Page(wizard));
				Assert.True(Find<Label>(wizard, "lblError").Visible);
				Click(wizard, "btnCancel");
			});

			Assert.Equal(DialogResult.Cancel, result);
		}

		[Fact]
		public void FullWizard_WithoutWindowsRssPlatform_SkipsSyncPageAndBackSkipsTheTest()
		{
			using (SyncServiceStandIn service = SyncServiceStandIn.Start("alice", "s3cret"))
			{
				UseService(service);
				ConfigurationWizardForm wizard = FullWizard(service.BaseUrl, false);
				DialogResult result = Run(wizard, delegate
				{
					WaitFor(() => Page(wizard) is cwIntroPage);
					// Without the RSS platform, Windows sync is disabled, so no sync page follows
					// and enableWindowsSync stays false.
					Assert.False(Find<CheckBox>(wizard, "chkWindowsSync").Enabled);
					Click(wizard, "btnNext");
					Login(wizard, "alice", "s3cret");
					PassConnectionTest(wizard);
					Assert.IsType<cwFinishPage>(Page(wizard));
					// Back from finish skips the connection test page and returns to credentials.
					Click(wizard, "btnBack");
					Assert.IsType<cwCredentialsPage>(Page(wizard));
					Click(wizard, "btnCancel");
				});

				Assert.Equal(DialogResult.Cancel, result);
				Assert.False(wizard.config.enableWindowsSync);
			}
		}

		[Fact]
		public void Cancel_WhileConnectionTestRuns_IsRefusedUntilTheTestEnds()
		{
			// a server that accepts the test's connection and never answers
			TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			// Port 0 lets the OS pick a free port, read back from LocalEndpoint to build the URL.
			ConfigurationWizardForm wizard = FullWizard("http://127.0.0.1:" + ((IPEndPoint) silent.LocalEndpoint).Port + "/", true);
			DialogResult result = Run(wizard, delegate
			{
				PassIntro(wizard);
				// Starting the accept before Login and waiting for it makes sure the connection
				// test is under way when Cancel is clicked.
				Task<TcpClient> accepted = silent.AcceptTcpClientAsync();
				Login(wizard, "alice", "s3cret");
				WaitFor(() => accepted.IsCompleted);
				Click(wizard, "btnCancel");
				Application.DoEvents();
				// Cancel is refused while the test runs, so the dialog stays visible on the test
				// page.
				Assert.True(wizard.Visible);
				Assert.IsType<cwConnectionTestPage>(Page(wizard));

				// Dropping the connection makes the test fail and enable Back; only then does a
				// second Cancel close the dialog.
				silent.Stop();
				accepted.Result.Close();
				WaitFor(() => Find<Button>(wizard, "btnBack").Enabled);
				Click(wizard, "btnCancel");
			});

			Assert.Equal(DialogResult.Cancel, result);
		}

		[Fact]
		public void NotifierWizard_ShowsOptionsThenFinish_KeepsAlertSettings()
		{
			AlertsConfig alerts = new AlertsConfig();
			alerts.NotifyShow = NotifyShowType.POPUP;
			alerts.AlertShowInterval = 7000;
			alerts.PostShow = PostShowType.SHOW_ONLY_NEW;
			alerts.DisplayOption = DisplayType.SUMMARY;
			alerts.AlertInterval = 600000;
			ConfigurationWizardForm wizard = new ConfigurationWizardForm(new Configuration(), alerts, false, ConfigurationWizardForm.NOTIFIER_CONFIG);
			DialogResult result = Run(wizard, delegate
			{
				WaitFor(() => Page(wizard) is cwNotifierOptionsPage);
				Assert.True(Find<RadioButton>(wizard, "rbPopup").Checked);
				// AlertShowInterval is in milliseconds and the control shows seconds: 7000 appears
				// as 7.
				Assert.Equal(7m, Find<NumericUpDown>(wizard, "numShowAlertFor").Value);
				// the first page has no page to go back to
				Assert.False(Find<Button>(wizard, "btnBack").Enabled);
				Find<RadioButton>(wizard, "rbTitles").Checked = true;
				// rbTitles maps to HEADLINE; numAlertCheck is in minutes, so 15 becomes
				// AlertInterval 900000 (15 × 60000 ms), as asserted below.
				Find<NumericUpDown>(wizard, "numAlertCheck").Value = 15;
				Click(wizard, "btnNext");
				Assert.IsType<cwFinishPage>(Page(wizard));
				Click(wizard, "btnFinish");
			});

			Assert.Equal(DialogResult.OK, result);
			Assert.True(wizard.config.enableTrayReader);
			Assert.Equal(NotifyShowType.POPUP, wizard.alertConfig.NotifyShow);
			Assert.Equal(7000, wizard.alertConfig.AlertShowInterval);
			Assert.Equal(PostShowType.SHOW_ONLY_NEW, wizard.alertConfig.PostShow);
			Assert.Equal(DisplayType.HEADLINE, wizard.alertConfig.DisplayOption);
			Assert.Equal(900000, wizard.alertConfig.AlertInterval);
			// the wizard edited a copy
			Assert.Equal(DisplayType.SUMMARY, alerts.DisplayOption);
		}
	}
}
