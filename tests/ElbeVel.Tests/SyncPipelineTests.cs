/*
 * Runs the desktop sync pipeline end to end. Each test builds a Rig, which starts a
 * SyncServiceStandIn process and a FeedHttpServer, points the application data folder at a
 * temporary directory and empties the feed platform's subscriptions. The Rig then wires a
 * SubscriptionManager, SyncManager, NGFeedManager, status monitor and MSWebFeedsEventManager
 * together. Tests seed the service with OPML, run MergeManager through reflection, or change the
 * store from a separate feeds process. They then poll the service list and the local list until
 * both show the expected tree. Everything the managers log as an exception goes into Rig.Errors,
 * so a test can assert that none occurred.
 */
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
using GarbeBex.Data;
using GarbeBex.SyncManager;
using GarbeBex.SyncManager.GarbeBexWebServices;
using GarbeBex.WebFeedAPI;
using Microsoft.Feeds.Interop;
using Xunit;

namespace ElbeVel.Tests
{
	/// <summary>
	/// Issue 5: the Windows sync pipeline (MergeManager, MSWebFeedsEventManager, NGFeedManager,
	/// SubscriptionDownloadStatusMonitor) set up as MainForm does, against the sync-service stand-in,
	/// the feed-platform stand-in (emptied per test) and a temporary application data folder.
	/// </summary>
	public class SyncPipelineTests
	{
		/// <summary>
		/// Namespace of the ng: attributes read here, such as id, token, read and updated.
		/// </summary>
		private const string NG = "http://garbebex.com/schema/opml";

		/// <summary>
		/// Owns every piece of one test's pipeline. The constructor order matters: XDG_CONFIG_HOME
		/// is set before Dir is computed, and Dir exists before the monitor and NGFeedManager are
		/// built on it.
		/// </summary>
		private sealed class Rig : IDisposable
		{
			/// <summary>
			/// Saved so Dispose can put back the caller's value, including null, which removes the
			/// variable again.
			/// </summary>
			private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			/// <summary>
			/// A fresh directory per Rig, so subs.opml and store files never carry over between
			/// tests.
			/// </summary>
			private readonly string root = Path.Combine(Path.GetTempPath(), "pipeline-" + Guid.NewGuid().ToString("N"));
			internal readonly string Dir;
			internal readonly SyncServiceStandIn Service = SyncServiceStandIn.Start("bob", "pw");
			internal readonly FeedHttpServer Http = new FeedHttpServer();
			internal readonly Configuration Config = new Configuration();
			internal readonly SyncManager Syncm = new SyncManager(null);
			internal readonly SubscriptionManager Sm = new SubscriptionManager();
			internal readonly SubscriptionDownloadStatusMonitor Mon;
			/// <summary>
			/// Not readonly because a test disposes it and assigns a new manager to simulate a
			/// restart.
			/// </summary>
			internal NGFeedManager Ngfm;
			internal readonly MSWebFeedsEventManager Mswfm;
			/// <summary>
			/// Collects messages from the log events of NGFeedManager, MSWebFeedsEventManager and
			/// MergeManager.
			/// </summary>
			internal readonly List<string> Errors = new List<string>();

			internal Rig()
			{
				// AppDataDir (and subs.opml) is %APPDATA%\GarbeBex\<entry assembly>; under Mono %APPDATA% is XDG_CONFIG_HOME.
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);
				// Resolved after XDG_CONFIG_HOME points at root, so ApplicationData, and with it
				// Dir, lies inside the temporary directory.
				Dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarbeBex\\" + Assembly.GetEntryAssembly().GetName().Name);
				Directory.CreateDirectory(Dir);
				Config.UserName = "bob";
				Config.Password = "pw";
				Config.BaseServicesUrl = Service.BaseUrl;
				// The service authenticates with these credentials, so they are copied from Config
				// before any call.
				Syncm.Credentials = Config.Credentials;
				Syncm.LocationName = Config.LocationName;
				Syncm.Config = Config;
				Mon = new SubscriptionDownloadStatusMonitor(Dir);
				Ngfm = NewNGFeedManager();
				// Empties the platform store so feeds left by an earlier test cannot appear in
				// this test's merge.
				using(FeedManager fm = new FeedManager())
					fm.ClearSubscriptions();
				// Built after the store is cleared, so it starts from an empty store; its
				// exception log feeds Errors from then on.
				Mswfm = new MSWebFeedsEventManager(Sm, Syncm, Ngfm, Mon);
				Mswfm.OnLogException += Errors.Add;
			}

			/// <summary>
			/// Builds an NGFeedManager on Dir, configured like the rig's, with an empty SyncToken.
			/// It is called once at construction and again after Ngfm is disposed, so the new
			/// manager reloads what the old one saved in Dir.
			/// </summary>
			internal NGFeedManager NewNGFeedManager()
			{
				NGFeedManager m = new NGFeedManager(Dir, null);
				m.Credentials = Config.Credentials;
				m.LocationName = Config.LocationName;
				m.SyncToken = "";
				m.Config = Config;
				m.OnExceptionLogged += Errors.Add;
				return m;
			}

			/// <summary>
			/// Serves an RSS 2.0 channel at path with one item per guid, the guid serving as that
			/// item's title, guid and link segment, and returns the feed's URL. For example,
			/// Feed("a.xml", "A", "g1") publishes channel A with a single item g1. The values are
			/// concatenated without escaping, so they must already be valid XML text.
			/// </summary>
			internal string Feed(string path, string title, params string[] guids)
			{
				StringBuilder sb = new StringBuilder("<rss version=\"2.0\"><channel><title>" + title + "</title><link>" + Http.Url("") + "</link><description>d</description>");
				foreach(string g in guids)
					sb.Append("<item><title>" + g + "</title><link>" + Http.Url(g) + "</link><guid>" + g + "</guid><description>d</description></item>");
				Http.Set(path, "application/rss+xml", sb.Append("</channel></rss>").ToString());
				return Http.Url(path);
			}

			/// <summary>Puts the outlines on the service through MergeSubscriptions.</summary>
			internal void Seed(string outlines)
			{
				XmlDocument d = new XmlDocument();
				// Wraps the outlines in an OPML 1.1 body so MergeSubscriptions receives a complete
				// document element.
				d.LoadXml("<opml version=\"1.1\"><head><title/></head><body>" + outlines + "</body></opml>");
				Syncm.MergeSubscriptions(d.DocumentElement);
			}

			internal XmlElement Online()
			{
				// The service's current list for the rig's location, fetched with an empty sync
				// token; it carries the token attribute and the ng:id of every outline.
				return Syncm.GetSubscriptionList(Config.LocationName, "");
			}

			/// <summary>DoSyncMerge's merge step: service list, Windows store list, last known list.</summary>
			internal string Merge(XmlElement online)
			{
				// MergeManager is looked up by name in the assembly that holds
				// MSWebFeedsEventManager and is created through reflection.
				Type t = typeof(MSWebFeedsEventManager).Assembly.GetType("ElbeVel.MergeManager");
				// The store OPML and the last known local list are read here, before the merge
				// changes either of them.
				object mm = Activator.CreateInstance(t, Ngfm, Mswfm, Sm, Syncm, online, Mswfm.GetOPML(new XmlDocument()), Sm.GetOPML(), Mon, Config);
				t.GetEvent("OnLogException").AddEventHandler(mm, new LogException(Errors.Add));
				// DoMerge returns the sync token; the first merge test checks that it equals the
				// token attribute of the list passed in.
				return (string)t.GetMethod("DoMerge").Invoke(mm, null);
			}

			/// <summary>
			/// A SOAP client for Subscription.asmx that changes the service directly, bypassing
			/// SyncManager, so the change only reaches the store through the next merge.
			/// </summary>
			internal NGSubscriptionService Subscriptions()
			{
				NGSubscriptionService s = new NGSubscriptionService();
				s.Url = Service.BaseUrl + "Subscription.asmx";
				s.Credentials = Config.Credentials;
				s.NGAPITokenValue = new GarbeBex.SyncManager.SubscriptionService.NGAPIToken();
				s.NGAPITokenValue.Token = "t";
				return s;
			}

			/// <summary>
			/// Managers that were handed other objects are disposed before those objects, then the
			/// servers stop. An IOException while deleting root is ignored so cleanup cannot hide
			/// the test's own result.
			/// </summary>
			public void Dispose()
			{
				Mswfm.Dispose();
				Ngfm.Dispose();
				Mon.Dispose();
				Syncm.Dispose();
				Http.Dispose();
				Service.Dispose();
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
				try { Directory.Delete(root, true); } catch(IOException) { }
			}
		}

		/// <summary>The outline tree as text: folders "Name(children)", feeds "Name", siblings joined by ",".</summary>
		private static string Tree(XmlNode parent)
		{
			// Feeds are told apart from folders by the xmlUrl attribute. Example: a body holding
			// folder News with feed A, then feed B, gives "News(A),B", and an empty folder F gives
			// "F()".
			List<string> parts = new List<string>();
			foreach(XmlNode n in parent.SelectNodes("outline"))
			{
				XmlElement o = (XmlElement)n;
				parts.Add(o.GetAttribute("text") + (o.HasAttribute("xmlUrl") ? "" : "(" + Tree(o) + ")"));
			}
			return string.Join(",", parts);
		}

		/// <summary>
		/// Waits until the service and then the subscription manager show the tree. An event queued while
		/// the previous one's completion is still updating the subscription manager would see stale paths.
		/// </summary>
		private static void UntilTree(Rig r, string tree, string what)
		{
			// Both conditions are evaluated on every poll, so the subscription manager must have
			// caught up before the next store change is made.
			Until(() => Tree(r.Online().SelectSingleNode("body")) == tree && Tree(r.Sm.GetOPML().SelectSingleNode("body")) == tree, what);
		}

		private static XmlElement Outline(XmlNode opml, string xmlUrl)
		{
			// Returns the first outline in document order whose xmlUrl matches, or null when none
			// does.
			return (XmlElement)opml.SelectSingleNode("//outline[@xmlUrl='" + xmlUrl + "']");
		}

		private static void Until(Func<bool> condition, string what)
		{
			// Polls every 100 ms for up to 60 seconds; on timeout the assertion message names what
			// was awaited.
			DateTime end = DateTime.Now.AddSeconds(60);
			while(!condition())
			{
				Assert.True(DateTime.Now < end, "timed out waiting for " + what);
				Thread.Sleep(100);
			}
		}

		private static bool ReadOnService(Rig r, int feedId, string guid)
		{
			XmlElement news = r.Syncm.GetNews(feedId, r.Config.LocationName, "", false);
			// An item counts as read only when its ng:read attribute is exactly "true".
			return ((XmlElement)news.SelectSingleNode("channel/item[guid='" + guid + "']")).GetAttribute("read", NG) == "true";
		}

		private static bool ReadInStore(FeedManager fm, string path, string guid)
		{
			// Each Feed and FeedItem is disposed as it is visited; a guid that is never found ends
			// in InvalidOperationException.
			using(GarbeBex.WebFeedAPI.Feed f = fm.GetFeed(path))
				foreach(FeedItem item in f.Items)
					using(item)
						if(item.Guid == guid)
							return item.IsRead;
			throw new InvalidOperationException(guid);
		}

		[Fact]
		public void MergeCreatesServiceFeedsLocallySendsLocalFeedsAndReturnsTheToken()
		{
			using(Rig r = new Rig())
			{
				// A is only on the service, inside folder News, and B is only in the store, so one
				// merge must carry each to the other side.
				string a = r.Feed("a.xml", "A"), b = r.Feed("b.xml", "B");
				r.Seed("<outline text=\"News\"><outline text=\"A\" xmlUrl=\"" + a + "\"/></outline>");
				using(FeedManager fm = new FeedManager())
				using(fm.RootFolder.CreateFeed("B", b)) { }
				XmlElement online = r.Online();

				// The list is fetched first so the token returned by the merge can be compared
				// with the one the service handed out.
				string token = r.Merge(online);

				Assert.Empty(r.Errors);
				Assert.NotEqual("", token);
				Assert.Equal(online.GetAttribute("token", NG), token);
				// Store paths use a backslash between folder and feed.
				Assert.True(r.Mswfm.ExistsFeed("News\\A"));
				// B only gets a service id if the merge sent it up.
				string idB = Outline(r.Online(), b).GetAttribute("id", NG);
				Assert.NotEqual("", idB);
				XmlDocument subs = new XmlDocument();
				// subs.opml is the last known list written to Dir; it must hold the service id for
				// B and the merged tree.
				subs.Load(Path.Combine(r.Dir, "subs.opml"));
				Assert.Equal(idB, Outline(subs, b).GetAttribute("id", NG));
				Assert.Equal("News(A),B", Tree(subs.SelectSingleNode("/opml/body")));
			}
		}

		[Fact]
		public void MergeAppliesServiceRenamesAndDeletesToTheStore()
		{
			using(Rig r = new Rig())
			{
				string a = r.Feed("a.xml", "A"), c = r.Feed("c.xml", "C");
				r.Seed("<outline text=\"A\" xmlUrl=\"" + a + "\"/><outline text=\"C\" xmlUrl=\"" + c + "\"/>");
				r.Merge(r.Online());
				Assert.True(r.Mswfm.ExistsFeed("A") && r.Mswfm.ExistsFeed("C"));
				using(NGSubscriptionService s = r.Subscriptions())
				{
					// Sm.GetFeedId gives the service ids recorded by the first merge; the rename
					// and delete go straight to the service.
					s.RenameSubscription(r.Sm.GetFeedId(a), "A2");
					s.DeleteSubscriptions(new int[] { r.Sm.GetFeedId(c) });
				}

				r.Merge(r.Online());

				Assert.True(r.Mswfm.ExistsFeed("A2"));
				Assert.False(r.Mswfm.ExistsFeed("A"));
				Assert.False(r.Mswfm.IsSubscribed(c));
			}
		}

		[Fact]
		public void MergeMatchesAFolderWithAnApostropheOnBothSides()
		{
			using(Rig r = new Rig())
			{
				string a = r.Feed("a.xml", "A");
				// The same folder name, apostrophe included, exists on the service and in the
				// store; the merge must match the two rather than create a second folder.
				r.Seed("<outline text=\"Bob's\"><outline text=\"A\" xmlUrl=\"" + a + "\"/></outline>");
				using(FeedManager fm = new FeedManager())
				using(GarbeBex.WebFeedAPI.FeedFolder f = fm.RootFolder.CreateSubfolder("Bob's"))
				using(f.CreateFeed("A", a)) { }

				r.Merge(r.Online());

				Assert.Empty(r.Errors);
				Assert.Equal("Bob's(A)", Tree(r.Online().SelectSingleNode("body")));
			}
		}

		[Fact]
		public void StoreChangesByAnotherProgramReachTheService()
		{
			using(Rig r = new Rig())
			{
				string x = r.Feed("x.xml", "X", "p1");
				r.Merge(r.Online());
				// Local read states are only sent after a completed sync, which the read step
				// below relies on.
				r.Ngfm.LastSyncComplete = true;
				List<string> added = new List<string>();
				// Records each completed download as "title url known"; the assertion expects
				// known to be False for a newly subscribed feed.
				r.Ngfm.OnAddSubscriptionComplete += (title, xmlUrl, htmlUrl, known) => added.Add(title + " " + xmlUrl + " " + known);

				// Each change made as the browser makes it: by stubs/bin/feeds, in a process of its own.
				FeedPlatformTests.Feeds(null, "mkdir", "F");
				// Every step waits for the previous tree on both sides, so each queued event sees
				// paths that are already current.
				UntilTree(r, "F()", "folder created");
				FeedPlatformTests.Feeds(null, "subscribe", x);
				UntilTree(r, "F(),X", "feed created");
				Until(() => added.Count == 1, "feed downloaded");
				int id = r.Sm.GetFeedId(x);
				// The local id must be the one the service assigned to the feed.
				Assert.Equal(Outline(r.Online(), x).GetAttribute("id", NG), id.ToString());
				Assert.Equal("X " + x + " False", added[0]);
				FeedPlatformTests.Feeds(null, "read", "X", "1");
				Until(() => ReadOnService(r, id, "p1"), "read state sent");

				FeedPlatformTests.Feeds(null, "move", "X", "F");
				UntilTree(r, "F(X)", "feed moved");
				FeedPlatformTests.Feeds(null, "rename", "F/X", "Y");
				UntilTree(r, "F(Y)", "feed renamed");
				FeedPlatformTests.Feeds(null, "rename", "F", "G");
				UntilTree(r, "G(Y)", "folder renamed");
				FeedPlatformTests.Feeds(null, "mkdir", "H");
				UntilTree(r, "G(Y),H()", "second folder created");
				FeedPlatformTests.Feeds(null, "move", "G", "H");
				UntilTree(r, "H(G(Y))", "folder moved");
				FeedPlatformTests.Feeds(null, "delete", "H/G/Y");
				UntilTree(r, "H(G())", "feed deleted");
				FeedPlatformTests.Feeds(null, "delete", "H");
				UntilTree(r, "", "folders deleted");
			}
		}

		[Fact]
		public void AFolderWithAnApostropheRenamedInTheStoreIsRenamedInTheLocalList()
		{
			using(Rig r = new Rig())
			{
				r.Merge(r.Online());
				FeedPlatformTests.Feeds(null, "mkdir", "Bob's");
				UntilTree(r, "Bob's()", "folder created");
				FeedPlatformTests.Feeds(null, "rename", "Bob's", "Bob");
				UntilTree(r, "Bob()", "folder renamed");
			}
		}

		[Fact]
		public void AStoreChangeQueuedAsTheLastEventFinishesIsSentOnce()
		{
			using(Rig r = new Rig())
			{
				r.Merge(r.Online());
				List<string> log = new List<string>();
				// The log is written from event-handler threads, so it is read and written under a
				// lock.
				Func<string, int> count = m => { lock(log) return log.FindAll(l => l == m).Count; };
				bool handled = false;
				// The next change is queued after the finished event has left the queue, before its handlers are done.
				r.Mswfm.OnMSWebFeedEventProcessed += () =>
				{
					// Runs only for the first processed event, F. It creates G and blocks until
					// G's queue entry is logged, so G is queued while F's completion is still
					// running.
					if(handled)
						return;
					FeedPlatformTests.Feeds(null, "mkdir", "G");
					SpinWait.SpinUntil(() => count("Queue ElbeVel.MSWebFeedsFolderCreateEvent for path 'G'") == 1, 30000);
					handled = true;
				};
				r.Mswfm.OnEventLogged += (message, userFriendly) =>
				{
					lock(log)
						log.Add(message);
					// Holds back the processing of G until the first handler has finished, which
					// keeps the race open.
					if(message == "Processing MSWebFeedsFolderCreateEvent for path 'G'")
						SpinWait.SpinUntil(() => handled, 30000);
				};
				FeedPlatformTests.Feeds(null, "mkdir", "F");
				UntilTree(r, "F(),G()", "folders created");
				// G must be processed exactly once despite being queued during F's completion.
				Assert.Equal(1, count("Processing MSWebFeedsFolderCreateEvent for path 'G'"));
			}
		}

		[Fact]
		public void NGFeedManagerKeepsPostsAndMergesReadStatesBothWays()
		{
			using(Rig r = new Rig())
			{
				string a = r.Feed("a.xml", "A", "g1", "g2", "g3");
				r.Seed("<outline text=\"A\" xmlUrl=\"" + a + "\"/>");
				XmlElement online = r.Online();
				int id = int.Parse(Outline(online, a).GetAttribute("id", NG));
				XmlElement news = r.Syncm.GetNews(id, r.Config.LocationName, "", false);
				string g1 = ((XmlElement)news.SelectSingleNode("channel/item[guid='g1']")).GetAttribute("id", NG);
				// Records g1 as read on the service before any download; the store check after
				// MergeReadStates depends on this.
				r.Syncm.SetState(r.Config.LocationName, new string[0], new string[] { g1 }, new string[0]);

				// The queue holds a FeedDownloadInfo for each feed that needs downloading; on the
				// first pass that is only A.
				Queue q = r.Ngfm.ProcessSubscriptions(online);
				Assert.Single(q.ToArray());
				FeedDownloadInfo fdi = (FeedDownloadInfo)q.Dequeue();
				Assert.Equal(id + " " + a + " A", fdi.FeedId + " " + fdi.XmlUrl + " " + fdi.Title);
				Assert.True(r.Ngfm.DownloadGarbeBexFeed(fdi.FeedId, fdi.XmlUrl, fdi.Title, r.Config.LocationName, "", false));
				// Known and not marked updated by the merge: not queued again.
				Assert.Empty(r.Ngfm.ProcessSubscriptions(online).ToArray());
				// An ng:updated value of "True" on the outline queues the feed again.
				Outline(online, a).SetAttribute("ng:updated", "True");
				Assert.Single(r.Ngfm.ProcessSubscriptions(online).ToArray());

				// The posts come back from NgFeedStore.ng after a restart.
				r.Ngfm.Dispose();
				r.Ngfm = r.NewNGFeedManager();
				using(FeedManager fm = new FeedManager())
				{
					using(GarbeBex.WebFeedAPI.Feed f = fm.RootFolder.CreateFeed("A", a))
						f.Download();
					using(GarbeBex.WebFeedAPI.Feed f = fm.GetFeed("A"))
						foreach(FeedItem item in f.Items)
							using(item)
								if(item.Guid == "g2")
									item.IsRead = true;

					// Brings the service's read of g1 into the store; g3 is unread on both sides
					// and stays that way.
					r.Ngfm.MergeReadStates("A", fm);
					Assert.True(ReadInStore(fm, "A", "g1"));
					Assert.False(ReadInStore(fm, "A", "g3"));
					// Local reads wait for a completed sync.
					Assert.False(ReadOnService(r, id, "g2"));

					// With a completed sync, the same call also sends g2 as read, and leaves g3
					// unread on the service.
					r.Ngfm.LastSyncComplete = true;
					r.Ngfm.MergeReadStates("A", fm);
					Assert.True(ReadOnService(r, id, "g2"));
					Assert.False(ReadOnService(r, id, "g3"));
				}
				Assert.Empty(r.Errors);
			}
		}

		[Fact]
		public void DownloadFromAFailingServiceGivesFalseAndReportsIt()
		{
			// Binding port 0 yields a free port; stopping the listener right away leaves nothing
			// on it, so the download's connection fails.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string dir = Path.Combine(Path.GetTempPath(), "pipeline-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Configuration c = new Configuration();
			c.BaseServicesUrl = "http://127.0.0.1:" + port + "/";
			List<string> seen = new List<string>();
			using(NGFeedManager m = new NGFeedManager(dir, null))
			{
				m.Config = c;
				m.OnWebServiceCallFailedNonAsync += (sender, ex) => seen.Add("failed " + ex.GetType().Name);
				m.OnWebServiceCallSuccess += () => seen.Add("success");
				m.OnAddSubscriptionComplete += (title, xmlUrl, htmlUrl, known) => seen.Add("added " + title + " " + known);
				m.OnGarbeBexFeedDownloadComplete += () => seen.Add("done");

				// Returns false and raises failure, then completion with known False, then done,
				// and never raises success.
				Assert.False(m.DownloadGarbeBexFeed(7, "http://127.0.0.1/f.xml", "F", null, "", true));
			}
			Assert.Equal(new string[] { "failed WebException", "added F False", "done" }, seen.ToArray());
			Directory.Delete(dir, true);
		}

		[Fact]
		public void EveryServiceErrorFromTheThirdOnIsReported()
		{
			using(Rig r = new Rig())
			using(MainForm form = new MainForm("GarbeBex Desktop", false))
			{
				// Reading Handle creates the form's window.
				IntPtr window = form.Handle;
				BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic;
				// The form's private fields are reached by reflection to use the rig's
				// configuration and exception handler.
				typeof(MainForm).GetField("config", own).SetValue(form, r.Config);
				WebServiceExceptionHandler h = (WebServiceExceptionHandler)typeof(MainForm).GetField("wsExHndlr", own).GetValue(form);
				// Reports are counted only once Initilizing is false.
				h.Initilizing = false;
				for(int i = 1; i <= 4; i++)
				{
					// As each Synchronize does before it starts.
					h.ForceClearErrors();
					h.ReportException(WebServiceExceptionSource.WINDOWS_SYNC, new WebException("failure " + i));
					Assert.Equal(i >= 3, h.HasError);
				}
				// The status label holds the text of the last reported exception.
				Assert.Equal("failure 4", ((ToolStripStatusLabel)typeof(MainForm).GetField("statusLabel", own).GetValue(form)).Text);
				// As MainForm_Closing does: Mono's tray icon otherwise closes its balloon from its finalizer.
				((NotifyIcon)typeof(MainForm).GetField("niNgIcon", own).GetValue(form)).Visible = false;
			}
		}

		[Fact]
		public void ACancelledDownloadGivesUpItsConnection()
		{
			// A service that takes each request and never answers; two connections per host.
			TcpListener held = new TcpListener(IPAddress.Loopback, 0);
			held.Start();
			Configuration c = new Configuration();
			c.BaseServicesUrl = "http://127.0.0.1:" + ((IPEndPoint)held.LocalEndpoint).Port + "/";
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pipeline-" + Guid.NewGuid().ToString("N"))).FullName;
			using(NGFeedManager m = new NGFeedManager(dir, null))
			{
				m.Config = c;
				// The service never answers. With two connections per host, the third download
				// only reaches the service if the aborted ones gave theirs up.
				for(int i = 1; i <= 3; i++)
				{
					Thread t = new Thread(() => m.DownloadGarbeBexFeed(7, "http://127.0.0.1/f.xml", "F", null, "", false));
					t.Start();
					// Waits up to 10 seconds for the download's connection to be pending at the
					// listener.
					Assert.True(SpinWait.SpinUntil(held.Pending, 10000), "download " + i + " did not reach the service");
					// Accepts the connection and reads the request without replying, so the
					// download stays blocked until it is aborted.
					held.AcceptSocket().Receive(new byte[4096]);
					t.Abort();
					t.Join();
				}
			}
			held.Stop();
			Directory.Delete(dir, true);
		}

		[Fact]
		public void StatusMonitorKeepsStatusesInNgFeedStatusAcrossARestart()
		{
			string dir = Path.Combine(Path.GetTempPath(), "pipeline-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// UpdateStatus with no error code leaves a feed's status unknown, while an error code
			// sets it; the restart must keep both kinds.
			SubscriptionDownloadStatusMonitor m = new SubscriptionDownloadStatusMonitor(dir);
			m.UpdateStatus("A", "http://127.0.0.1/a", "", FEEDS_DOWNLOAD_ERROR.FDE_DOWNLOAD_FAILED);
			m.UpdateStatus("B", "http://127.0.0.1/b", "", FEED_STATUS_ERROR.FEED_CREATE_FAILED);
			m.UpdateStatus("C", "http://127.0.0.1/c", "");
			// Dispose writes NgFeedStatus.ng, and the new monitor on the same directory reads it
			// back.
			m.Dispose();
			Assert.True(File.Exists(Path.Combine(dir, "NgFeedStatus.ng")));

			m = new SubscriptionDownloadStatusMonitor(dir);
			Hashtable h = m.SubscriptionDownloadMonitors;
			SubscriptionDownloadStatus sa = (SubscriptionDownloadStatus)h["http://127.0.0.1/a"];
			SubscriptionDownloadStatus sb = (SubscriptionDownloadStatus)h["http://127.0.0.1/b"];
			SubscriptionDownloadStatus sc = (SubscriptionDownloadStatus)h["http://127.0.0.1/c"];
			Assert.Equal("A FDE_DOWNLOAD_FAILED True", sa.Title + " " + sa.DownloadStatus + " " + sa.StatusKnown);
			Assert.Equal(FEED_STATUS_ERROR.FEED_CREATE_FAILED, sb.OtherErrors);
			Assert.False(sc.StatusKnown);
			m.Dispose();
			Directory.Delete(dir, true);
		}

		[Fact]
		public void StatusMonitorResetKeepsAnUpdateFromAnotherThreadOutOfItsLoop()
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pipeline-" + Guid.NewGuid().ToString("N"))).FullName;
			SubscriptionDownloadStatusMonitor m = new SubscriptionDownloadStatusMonitor(dir);
			m.UpdateStatus("A", "http://127.0.0.1/a", "", FEEDS_DOWNLOAD_ERROR.FDE_NONE);
			m.UpdateStatus("B", "http://127.0.0.1/b", "", FEEDS_DOWNLOAD_ERROR.FDE_NONE);
			// A download completes on the platform's thread while the end of a sync greys the list out.
			Thread download = new Thread(() => m.UpdateStatus("C", "http://127.0.0.1/c", "", FEEDS_DOWNLOAD_ERROR.FDE_NONE));
			// ResetStatus calls this for each feed it resets. The first call starts an update of C
			// from another thread and waits at most a second, because that update may have to wait
			// until the reset ends.
			m.OnFeedStatusUpdated = sds =>
			{
				if(download.ThreadState == ThreadState.Unstarted)
				{
					download.Start();
					download.Join(1000);
				}
			};
			m.ResetStatus();
			download.Join();
			Hashtable h = m.SubscriptionDownloadMonitors;
			// A was reset to unknown, while C, added during the reset, keeps its known status.
			Assert.False(((SubscriptionDownloadStatus)h["http://127.0.0.1/a"]).StatusKnown);
			Assert.True(((SubscriptionDownloadStatus)h["http://127.0.0.1/c"]).StatusKnown);
			m.Dispose();
			Directory.Delete(dir, true);
		}
	}
}
