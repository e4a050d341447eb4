using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using ElbeVel.TrayAlert;
using GarbeBex.Data;
using Xunit;

namespace ElbeVel.Tests
{
	/// <summary>
	/// Issue 8: the notifier as MainForm starts it from a saved configuration (Windows sync off,
	/// notifier on), against the sync-service stand-in whose feeds come from a local HTTP server.
	/// The service is reached through a relay that records each SOAP call.
	/// </summary>
	public class NotifierTests : IDisposable
	{
		private const string User = "ann";
		private const string Password = "pw1";
		private const int Timeout = 60000;

		private readonly string home = Path.Combine(Path.GetTempPath(), "elbevel-ntf-" + Guid.NewGuid().ToString("N"));
		private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		private readonly SyncServiceStandIn service;
		private readonly FeedHttpServer feeds = new FeedHttpServer();
		private readonly SoapRecorder relay;
		private MainForm form;

		public NotifierTests()
		{
			// MainForm, the alerter's options and the notifier log live under ApplicationData.
			Directory.CreateDirectory(home);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
			service = SyncServiceStandIn.Start(User, Password);
			relay = new SoapRecorder(service.BaseUrl);
			feeds.Set("a.xml", "application/rss+xml", Rss("Feed A", "a1", "a2"));
			feeds.Set("b.xml", "application/rss+xml", Rss("Feed B", "b1"));

			GarbeBex.SyncManager.SyncManager seed = new GarbeBex.SyncManager.SyncManager(null);
			seed.Config = Config(Password);
			XmlDocument opml = new XmlDocument();
			opml.LoadXml("<opml version=\"1.1\"><head/><body>"
				+ "<outline text=\"Feed A\" title=\"Feed A\" xmlUrl=\"" + feeds.Url("a.xml") + "\"/>"
				+ "<outline text=\"Feed B\" title=\"Feed B\" xmlUrl=\"" + feeds.Url("b.xml") + "\"/></body></opml>");
			seed.MergeSubscriptions(opml.DocumentElement);
		}

		public void Dispose()
		{
			if(form != null)
			{
				SystemTrayAlerter alerter = (SystemTrayAlerter)typeof(MainForm).GetField("sysTrayAlerter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				if(alerter != null)
					alerter.Stop();
				// A check that was already waiting on MainForm.Invoke finishes before the form goes.
				DateTime drained = DateTime.Now.AddMilliseconds(500);
				while(DateTime.Now < drained)
				{
					Application.DoEvents();
					Thread.Sleep(20);
				}
				// As MainForm_Closing does before the exit: Mono's tray icon otherwise reaches for
				// X from its finalizer at the end of the run.
				((NotifyIcon)typeof(MainForm).GetField("niNgIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Visible = false;
				form.Dispose();
			}
			relay.Dispose();
			feeds.Dispose();
			service.Dispose();
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
			Directory.Delete(home, true);
		}

		private Configuration Config(string password)
		{
			Configuration c = new Configuration();
			c.UserName = User;
			c.Password = password;
			c.BaseServicesUrl = relay.BaseUrl;
			c.enableWindowsSync = false;
			c.enableTrayReader = true;
			return c;
		}

		private static string Rss(string title, params string[] items)
		{
			StringBuilder sb = new StringBuilder("<rss version=\"2.0\"><channel><title>" + title + "</title><link>http://127.0.0.1/</link>");
			foreach(string item in items)
				sb.Append("<item><title>" + item + "</title><link>http://127.0.0.1/" + item + "</link><guid>" + item + "</guid><description>&lt;p&gt;Text of " + item + "&lt;/p&gt;</description></item>");
			return sb.Append("</channel></rss>").ToString();
		}

		private static string AppDataDir
		{
			get{return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarbeBex\\" + Assembly.GetEntryAssembly().GetName().Name);}
		}

		/// <summary>
		/// Saves trayAlert.config as the program does and starts the configuration (Windows sync
		/// off, notifier on) as MainForm_Load does after loading app.config: the notifier checks at
		/// once and then every second. StartConfiguration is called directly because under Mono
		/// showing MainForm raises Load twice (MainForm_SizeChanged and HideApp toggle
		/// ShowInTaskbar, which re-creates the window), which would start a second notifier.
		/// </summary>
		private void StartNotifier(string password)
		{
			form = new MainForm("GarbeBex Desktop", false);
			AlertsConfig options = new AlertsConfig();
			options.LocationName = "Desk";
			options.NotifyShow = NotifyShowType.NONE;
			options.AlertInterval = 1000;
			using(Stream s = File.Create(Path.Combine(AppDataDir, SystemTrayAlerter.CONFIG_FILE_NAME)))
				new XmlSerializer(typeof(AlertsConfig)).Serialize(s, options);
			IntPtr window = form.Handle;
			typeof(MainForm).GetField("config", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, Config(password));
			typeof(MainForm).GetMethod("StartConfiguration", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
		}

		private AlertsConfig SavedOptions()
		{
			using(Stream s = File.OpenRead(Path.Combine(AppDataDir, SystemTrayAlerter.CONFIG_FILE_NAME)))
				return (AlertsConfig)new XmlSerializer(typeof(AlertsConfig)).Deserialize(s);
		}

		/// <summary>Pumps the UI thread (the alerter reaches MainForm through Invoke) until done.</summary>
		private static void WaitFor(Func<bool> done, string what)
		{
			DateTime end = DateTime.Now.AddMilliseconds(Timeout);
			while(!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.True(done(), "timed out waiting for " + what);
		}

		/// <summary>Waits for the next check to be taken over (each one brings a new PostItems).</summary>
		private void WaitForNextCheck()
		{
			Hashtable seen = form.PostItems;
			WaitFor(() => !ReferenceEquals(seen, form.PostItems), "the next check");
		}

		private static T Find<T>(Form f, string name) where T : Control
		{
			return (T)f.Controls.Find(name, true)[0];
		}

		private static ListViewItem FeedItem(ListView lv, string xmlUrl)
		{
			foreach(ListViewItem item in lv.Items)
			{
				if(((LocationFeedInfo)item.Tag).xmlUrl == xmlUrl)
					return item;
			}
			return null;
		}

		private static ArrayList Titles(ArrayList posts)
		{
			ArrayList titles = new ArrayList();
			foreach(PostItem post in posts)
				titles.Add(post.Title);
			return titles;
		}

		[Fact]
		public void OneCheckFindsTheUnreadPostsOfTheLocationAndSetsNewPosts()
		{
			StartNotifier(Password);
			WaitFor(() => form.PostItems.Count == 3, "three unread posts");

			Assert.True(form.NotifierNewItems);
			Assert.Equal(new ArrayList(new string[] { "a1", "a2", "b1" }), Titles(form.ReaderPostItems));
			Assert.True(SavedOptions().LocationID > 0);
		}

		[Fact]
		public void PostsReadAndClippedInTheReaderAreSentAndTheReadOneIsNotOfferedAgain()
		{
			StartNotifier(Password);
			WaitFor(() => form.PostItems.Count == 3, "three unread posts");
			string first = ((PostItem)form.ReaderPostItems[0]).PostID;

			form.ShowTrayReader(false);
			GarbeBex.TrayReader reader = null;
			foreach(Form f in Application.OpenForms)
				if(f is GarbeBex.TrayReader)
					reader = (GarbeBex.TrayReader)f;
			Assert.True(reader.Visible);
			Assert.False(form.NotifierNewItems);
			Find<Button>(reader, "btnClip").PerformClick();
			Find<Button>(reader, "btnMarkRead").PerformClick();
			Assert.Equal(((PostItem)form.ReaderPostItems[1]).PostID, reader.LastPostID);
			Find<Button>(reader, "btnClose").PerformClick();

			WaitFor(() => form.PostItems.Count == 2, "the read post to leave the unread posts");
			Assert.False(reader.Visible);
			WaitForNextCheck();
			Assert.False(form.PostItems.ContainsKey(first));
			Assert.Equal(2, form.PostItems.Count);
			Assert.Contains(relay.Calls, c => c.Contains("/ClipPosts\"") && c.Contains("<postId>" + first + "</postId>"));
			Assert.Contains(relay.Calls, c => c.Contains("/SetState\"") && c.Contains(">" + first + "<"));
		}

		[Fact]
		public void ChooseLocationCreatesAndSelectsALocation()
		{
			StartNotifier(Password);
			WaitFor(() => form.PostItems.Count == 3, "the first check");
			AlertsConfig options = SavedOptions();
			ArrayList listed = new ArrayList();

			ChooseLocation dlg = new ChooseLocation(form.NotifierSyncManager, options);
			bool closed = false, errorClosed = false, openAfterError = false;
			dlg.FormClosed += delegate { closed = true; };
			dlg.Shown += delegate
			{
				listed.AddRange(Find<ListBox>(dlg, "lbLocations").Items);
				// An empty name: the Error box is shown and closed, and the dialog stays open for input.
				System.Windows.Forms.Timer closeError = new System.Windows.Forms.Timer();
				closeError.Tick += delegate
				{
					foreach(Form f in new ArrayList(Application.OpenForms))
					{
						if(f != dlg && f.Text == "Error")
						{
							errorClosed = true;
							closeError.Dispose();
							f.Close();
						}
					}
				};
				closeError.Start();
				Find<TextBox>(dlg, "txtLocation").Text = "";
				Find<Button>(dlg, "btnOk").PerformClick();
				openAfterError = errorClosed && !closed;
				Find<TextBox>(dlg, "txtLocation").Text = "Kitchen";
				Find<Button>(dlg, "btnOk").PerformClick();
			};
			Assert.Equal(DialogResult.OK, dlg.ShowDialog());
			Assert.True(openAfterError, "an empty name closed Choose Location");

			Assert.Contains("Desk", listed.ToArray());
			Assert.Equal("Kitchen", options.LocationName);
			Assert.Equal("", options.SyncToken);
			bool created = false;
			foreach(GarbeBex.SyncManager.LocationsService.Location l in form.NotifierSyncManager.GetLocations())
				created |= l.name == "Kitchen" && l.id == options.LocationID;
			Assert.True(created);
		}

		/// <summary>
		/// Shows a notifier dialog as the Options menu does and does the user's part once it is shown.
		/// A status dialog still up after 20 s is closed, so one that never closes fails the test
		/// instead of holding the run.
		/// </summary>
		private static DialogResult ShowDialog(Form dlg, Action user)
		{
			bool stuck = false;
			System.Windows.Forms.Timer watchdog = new System.Windows.Forms.Timer();
			watchdog.Interval = 20000;
			watchdog.Tick += delegate
			{
				foreach(Form f in new ArrayList(Application.OpenForms))
				{
					if(f is StatusDialog && f.Visible)
					{
						stuck = true;
						f.Close();
					}
				}
			};
			dlg.Shown += delegate { user(); };
			watchdog.Start();
			DialogResult result = dlg.ShowDialog();
			watchdog.Dispose();
			Assert.False(stuck, "a status dialog never closed");
			return result;
		}

		/// <summary>
		/// The workers that finish at once: an account without locations lists none, and OK with the
		/// name unchanged calls nothing; each status dialog still closes.
		/// </summary>
		[Fact]
		public void ChooseLocationWithoutLocationsAndWithTheNameUnchangedClosesItsStatusDialogs()
		{
			GarbeBex.SyncManager.SyncManager sm = new GarbeBex.SyncManager.SyncManager(null);
			sm.Config = Config(Password);
			AlertsConfig options = new AlertsConfig();
			options.LocationName = "Desk";
			ChooseLocation dlg = new ChooseLocation(sm, options);
			Assert.Equal(DialogResult.OK, ShowDialog(dlg, delegate
			{
				Assert.Empty(Find<ListBox>(dlg, "lbLocations").Items);
				Find<Button>(dlg, "btnOk").PerformClick();
			}));
			Assert.Equal("Desk", options.LocationName);
		}

		[Fact]
		public void FeedManagerOkAfterMovesThatCancelOutClosesItsStatusDialog()
		{
			StartNotifier(Password);
			WaitFor(() => form.PostItems.Count == 3, "the first check");
			TrayAlert.FeedManager dlg = new TrayAlert.FeedManager(form.NotifierSyncManager, SavedOptions(), form.InstallType);
			Assert.Equal(DialogResult.OK, ShowDialog(dlg, delegate
			{
				FeedItem(Find<ListView>(dlg, "lstVwLocFeeds"), feeds.Url("b.xml")).Selected = true;
				Find<Button>(dlg, "btnLeftOne").PerformClick();
				FeedItem(Find<ListView>(dlg, "lstVwAllFeeds"), feeds.Url("b.xml")).Selected = true;
				Find<Button>(dlg, "btnRightOne").PerformClick();
				Find<Button>(dlg, "btnOk").PerformClick();
			}));
		}

		[Fact]
		public void FeedManagerRemovesAndAddsAFeedOfTheLocationAndTheNextCheckSeesIt()
		{
			StartNotifier(Password);
			WaitFor(() => form.PostItems.Count == 3, "the first check");
			AlertsConfig options = SavedOptions();

			// A check already under way may still bring the old list, so wait for a later one.
			MoveFeed(options, "lstVwLocFeeds", "btnLeftOne");
			WaitFor(() => form.PostItems.Count == 2, "a check without feed B");
			Assert.Equal(new ArrayList(new string[] { "a1", "a2" }), Titles(form.ReaderPostItems));

			MoveFeed(options, "lstVwAllFeeds", "btnRightOne");
			WaitFor(() => form.PostItems.Count == 3, "a check with feed B again");
			Assert.Equal(new ArrayList(new string[] { "a1", "a2", "b1" }), Titles(form.ReaderPostItems));
		}

		/// <summary>Moves feed B out of the given list of the Feed Manager and saves.</summary>
		private void MoveFeed(AlertsConfig options, string fromList, string button)
		{
			TrayAlert.FeedManager dlg = new TrayAlert.FeedManager(form.NotifierSyncManager, options, form.InstallType);
			dlg.Shown += delegate
			{
				FeedItem(Find<ListView>(dlg, fromList), feeds.Url("b.xml")).Selected = true;
				Find<Button>(dlg, button).PerformClick();
				Find<Button>(dlg, "btnOk").PerformClick();
			};
			Assert.Equal(DialogResult.OK, dlg.ShowDialog());
		}

		[Fact]
		public void AFailingServiceIsReportedAsNotifier()
		{
			StartNotifier("wrong");
			string log = Path.Combine(AppDataDir, "notifer.log");
			WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("Exception Reported - NOTIFIER"), "the NOTIFIER report");
			Assert.Empty(form.PostItems);
		}

		/// <summary>
		/// Passes every request on to the service and keeps each one's SOAPAction and body.
		/// </summary>
		private sealed class SoapRecorder : IDisposable
		{
			private readonly HttpListener listener = new HttpListener();
			private readonly string target;
			private readonly List<string> calls = new List<string>();

			public string BaseUrl { get; private set; }

			public List<string> Calls
			{
				get { lock(calls) return new List<string>(calls); }
			}

			public SoapRecorder(string target)
			{
				this.target = target;
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
				probe.Stop();
				listener.Prefixes.Add(BaseUrl);
				listener.Start();
				Thread t = new Thread(delegate()
				{
					try
					{
						while(true)
						{
							HttpListenerContext c = listener.GetContext();
							ThreadPool.QueueUserWorkItem(delegate { Relay(c); });
						}
					}
					catch(Exception)
					{
					}
				});
				t.IsBackground = true;
				t.Start();
			}

			private void Relay(HttpListenerContext c)
			{
				try
				{
					HttpWebRequest r = (HttpWebRequest)WebRequest.Create(target + c.Request.Url.PathAndQuery.TrimStart('/'));
					r.Method = c.Request.HttpMethod;
					r.AllowAutoRedirect = false;
					foreach(string name in new string[] { "SOAPAction", "Authorization" })
						if(c.Request.Headers[name] != null)
							r.Headers[name] = c.Request.Headers[name];
					MemoryStream body = new MemoryStream();
					c.Request.InputStream.CopyTo(body);
					lock(calls)
						calls.Add(c.Request.Headers["SOAPAction"] + " " + Encoding.UTF8.GetString(body.ToArray()));
					if(c.Request.HttpMethod == "POST")
					{
						r.ContentType = c.Request.ContentType;
						using(Stream s = r.GetRequestStream())
							s.Write(body.ToArray(), 0, (int)body.Length);
					}
					HttpWebResponse resp;
					try
					{
						resp = (HttpWebResponse)r.GetResponse();
					}
					catch(WebException e) when (e.Response != null)
					{
						resp = (HttpWebResponse)e.Response;
					}
					using(resp)
					{
						c.Response.StatusCode = (int)resp.StatusCode;
						c.Response.ContentType = resp.ContentType;
						if(resp.Headers["WWW-Authenticate"] != null)
							c.Response.AddHeader("WWW-Authenticate", resp.Headers["WWW-Authenticate"]);
						using(Stream s = resp.GetResponseStream())
							s.CopyTo(c.Response.OutputStream);
					}
					c.Response.Close();
				}
				catch(Exception)
				{
					c.Response.Abort();
				}
			}

			public void Dispose()
			{
				listener.Close();
			}
		}
	}
}
