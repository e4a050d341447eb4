/*
 * Tests SyncManager against a SyncServiceStandIn account. xUnit creates a new instance, and so a
 * new service process and manager, for every test, and Dispose stops them. Asynchronous calls go
 * through Call, which clears last, starts the call, waits on one AutoResetEvent that every
 * completion and failure handler sets, then asserts that no failure was raised. Results are
 * compared as trees rendered by Tree.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml;
using GarbeBex.Data;
using GarbeBex.SyncManager;
using GarbeBex.SyncManager.ClientProductInfoServices;
using GarbeBex.SyncManager.FolderService;
using GarbeBex.SyncManager.SubscriptionService;
using Xunit;

namespace ElbeVel.Tests
{
	/// <summary>
	/// Issue 3: GarbeBex.SyncManager.SyncManager, set up as MainForm.CreateWRPSObjects does, against
	/// the sync-service stand-in (a fresh account per test).
	/// </summary>
	public class SyncServiceTests : IDisposable
	{
		private const string NG = "http://garbebex.com/schema/opml";
		/// <summary>
		/// In milliseconds, used for every wait on done.
		/// </summary>
		private const int Timeout = 60000;

		private readonly SyncServiceStandIn service = SyncServiceStandIn.Start("alice", "s3cret");
		private readonly Configuration config;
		private readonly SyncManager sm;
		/// <summary>
		/// Shared by every handler of every manager in a test; as an auto-reset event, each wait
		/// consumes exactly one signal.
		/// </summary>
		private readonly AutoResetEvent done = new AutoResetEvent(false);
		/// <summary>
		/// Set only by the failure handler. It holds the name of the completed call, for example
		/// "MoveFolderCompleted", and must be cleared again before the next Call.
		/// </summary>
		private object failedSender;
		private AsyncCompletedEventArgs last;

		public SyncServiceTests()
		{
			config = Config("s3cret");
			sm = Manager(config, null);
		}

		public void Dispose()
		{
			sm.Dispose();
			service.Dispose();
		}

		/// <summary>
		/// The password is a parameter so a test can build a configuration that the service
		/// rejects.
		/// </summary>
		private Configuration Config(string password)
		{
			Configuration c = new Configuration();
			c.UserName = "alice";
			c.Password = password;
			c.BaseServicesUrl = service.BaseUrl;
			return c;
		}

		/// <summary>The manager as MainForm builds it, every completion and failure ending in Done.</summary>
		private SyncManager Manager(Configuration c, Control parent)
		{
			SyncManager m = new SyncManager(parent);
			m.OnConfigurationComplete += delegate { done.Set(); };
			m.OnFolderCreateComplete += Done;
			m.OnFolderRenameComplete += Done;
			m.OnFolderMoveComplete += Done;
			m.OnFolderDeleteComplete += Done;
			m.OnAddSubscriptionComplete += Done;
			m.OnSubscriptionRenameComplete += Done;
			m.OnSubscriptionMoveComplete += Done;
			m.OnDeleteSubscriptionComplete += Done;
			m.OnRemoveSubscriptionFromLocationComplete += Done;
			m.OnCheckForUpdatesComplete += Done;
			// A failure also signals done, so a waiting caller wakes up and then finds
			// failedSender set.
			m.OnWebServiceCallFailed += delegate(object sender, AsyncCompletedEventArgs e) { failedSender = sender; Done(sender, e); };
			m.Credentials = c.Credentials;
			m.LocationName = c.LocationName;
			m.SyncToken = c.syncToken;
			m.Config = c;
			return m;
		}

		private void Done(object sender, AsyncCompletedEventArgs e)
		{
			last = e;
			done.Set();
		}

		/// <summary>Starts an async call and returns its completion, which must be a success.</summary>
		private AsyncCompletedEventArgs Call(Action start)
		{
			// Cleared so that a completion event without arguments leaves null rather than the
			// previous call's arguments.
			last = null;
			start();
			Assert.True(done.WaitOne(Timeout), "no completion event");
			Assert.Null(failedSender);
			return last;
		}

		private static XmlElement Plain(string body)
		{
			XmlDocument d = new XmlDocument();
			d.LoadXml("<opml version=\"1.1\"><head/><body>" + body + "</body></opml>");
			return d.DocumentElement;
		}

		/// <summary>The outline tree by text: "Folder(Feed,Sub()),Feed" (a folder always has parentheses).</summary>
		private static string Tree(XmlNode parent)
		{
			string s = "";
			foreach (XmlElement o in parent.SelectNodes("outline"))
			{
				// Example: folder News holding Sub, which holds feed A, then feed B, gives
				// "News(Sub(A)),B". A feed is an outline with a non-empty xmlUrl.
				s += (s.Length > 0 ? "," : "") + o.GetAttribute("text");
				if (o.GetAttribute("xmlUrl").Length == 0)
					s += "(" + Tree(o) + ")";
			}
			return s;
		}

		private string ListTree()
		{
			return Tree(sm.GetSubscriptionList().SelectSingleNode("body"));
		}

		private static int Id(XmlElement opml, string text)
		{
			// Uses the first outline with that text anywhere in the document.
			return int.Parse(((XmlElement) opml.SelectSingleNode("//outline[@text='" + text + "']")).GetAttribute("id", NG));
		}

		[Fact]
		public void ConfigureLocation_CreatesTheLocationOnceAndFindsItAfterwards()
		{
			// The asynchronous configuration stores the new location id in config.locationId.
			Call(sm.ConfigureLocationAsync);
			int id = config.locationId;
			Assert.True(id > 0);

			// With the id cleared, the synchronous call must find the existing location rather
			// than create a second one.
			config.locationId = -1;
			sm.ConfigureLocation();
			Assert.Equal(id, config.locationId);
			Assert.Equal(config.LocationName, Assert.Single(sm.GetLocations()).name);

			// A different name creates a new location, so the account then has two.
			Assert.NotEqual(id, sm.ConfigureLocation("Laptop"));
			Assert.Equal(2, sm.GetLocations().Length);
		}

		[Fact]
		public void GetSubscriptionListAsync_RaisesOnSubscriptionsChangedWithTheAccountsOpml()
		{
			sm.MergeSubscriptions(Plain("<outline text='News'><outline text='A' xmlUrl='http://127.0.0.1:9/a.xml'/></outline>"));
			XmlElement received = null;
			// The handler sets done itself, so Call's wait ends when the list arrives.
			sm.OnSubscriptionsChanged += delegate(XmlElement opml) { received = opml; done.Set(); };

			Call(() => sm.GetSubscriptionListAsync(config.LocationName, config.syncToken));
			Assert.Equal("News(A)", Tree(received.SelectSingleNode("body")));
			Assert.True(int.Parse(received.GetAttribute("token", NG)) > 0);

			// The overload without arguments runs on a delegate thread and raises the event
			// through the parent control, as MainForm's does.
			using (Form parent = new Form())
			{
				// The window is created so the manager can deliver its event through this form.
				IntPtr handle = parent.Handle;
				SyncManager withParent = Manager(config, parent);
				received = null;
				withParent.OnSubscriptionsChanged += delegate(XmlElement opml) { received = opml; done.Set(); };
				withParent.GetSubscriptionListAsync();
				DateTime end = DateTime.Now.AddMilliseconds(Timeout);
				// The event is delivered through the form's window, so its messages are pumped
				// while waiting in 20 ms steps.
				while (!done.WaitOne(20) && DateTime.Now < end)
					Application.DoEvents();
				Assert.Equal("News(A)", Tree(received.SelectSingleNode("body")));
			}
		}

		[Fact]
		public void MergeSubscriptions_AddsFeedAndFolderAndReturnsThemWithIds()
		{
			// News already exists, so the second merge must fill that folder instead of adding a
			// second one.
			sm.MergeSubscriptions(Plain("<outline text='News'/>"));
			XmlElement merged = sm.MergeSubscriptions(Plain(
				"<outline text='News'><outline text='Sub'><outline text='A' title='A' xmlUrl='http://127.0.0.1:9/a.xml'/></outline></outline>"
				+ "<outline text='B' xmlUrl='http://127.0.0.1:9/b.xml'/>"));

			Assert.Equal("News(Sub(A)),B", Tree(merged.SelectSingleNode("body")));
			Assert.Equal(merged.GetAttribute("token", NG), sm.GetSubscriptionList().GetAttribute("token", NG));
			foreach (XmlElement o in merged.SelectNodes("//outline"))
				Assert.True(int.Parse(o.GetAttribute("id", NG)) > 0);
			XmlElement a = (XmlElement) merged.SelectSingleNode("//outline[@xmlUrl]");
			Assert.Equal("A", a.GetAttribute("title"));
			// The merge adds ng:useDefaultCredentials="false" to a feed that did not have it.
			Assert.Equal("false", a.GetAttribute("useDefaultCredentials", NG));
		}

		[Fact]
		public void FolderCalls_CreateRenameMoveAndDeleteChangeTheList()
		{
			// Both folders are created at the top level, parent 0; Result is the new folder's id.
			int news = ((CreateFolderCompletedEventArgs) Call(() => sm.CreateFolderAsync("News", 0, "MYF", null))).Result;
			int tech = ((CreateFolderCompletedEventArgs) Call(() => sm.CreateFolderAsync("Tech", 0, "MYF", null))).Result;
			Assert.Equal("News(),Tech()", ListTree());

			Call(() => sm.RenameFolderAsync(tech, "Science", null));
			Call(() => sm.MoveFolderAsync(tech, news, null));
			Assert.Equal("News(Science())", ListTree());

			// A folder cannot move below itself: the fault reaches OnWebServiceCallFailed.
			sm.MoveFolderAsync(news, tech, null);
			Assert.True(done.WaitOne(Timeout));
			Assert.Equal("MoveFolderCompleted", failedSender);
			Assert.IsType<SoapException>(last.Error);
			// Cleared so the following Call does not fail on this expected fault.
			failedSender = null;

			Call(() => sm.DeleteFolderAsync(news, null));
			Assert.Equal("", ListTree());
		}

		[Fact]
		public void SubscriptionCalls_AddRenameMoveAndDeleteChangeTheList()
		{
			const string url = "http://127.0.0.1:9/feed.xml";
			int box = sm.GetOrCreateFolder("Box", 0, "MYF");
			// A feed added without a title is listed by its URL.
			int feed = ((AddSubscriptionCompletedEventArgs) Call(() => sm.AddSubscriptionAsync(url, 0, null, null))).Result;
			Assert.Equal("Box()," + url, ListTree());
			// Adding the same URL again returns the existing id rather than creating a second
			// feed.
			Assert.Equal(feed, ((AddSubscriptionCompletedEventArgs) Call(() => sm.AddSubscriptionAsync(url, box, null, null))).Result);

			Call(() => sm.RenameSubscriptionAsync(feed, "Mine", null));
			Call(() => sm.MoveSubscriptionAsync(feed, box, null));
			Assert.Equal("Box(Mine)", ListTree());

			Call(() => sm.DeleteSubscriptionsAsync(new int[] { feed }, null));
			Assert.Equal("Box()", ListTree());
		}

		[Fact]
		public void RemoveSubscriptionFromLocationAsync_HidesTheFeedFromThatLocationOnly()
		{
			// Creates the configured location and then a second one named Laptop, so hiding a feed
			// can be checked per location.
			sm.ConfigureLocation();
			int other = sm.ConfigureLocation("Laptop");
			XmlElement list = sm.MergeSubscriptions(Plain("<outline text='A' xmlUrl='http://127.0.0.1:9/a.xml'/><outline text='B' xmlUrl='http://127.0.0.1:9/b.xml'/>"));

			Call(() => sm.RemoveSubscriptionFromLocationAsync(Id(list, "A"), null));
			Assert.Equal("B", ListTree());
			// The Laptop location still sees both feeds.
			Assert.Equal("A,B", Tree(sm.GetSubscriptionList("Laptop", "").SelectSingleNode("body")));

			// Puts A back into the configured location's list.
			sm.AddFeedToLocation(config.locationId, Id(list, "A"));
			Assert.Equal("A,B", ListTree());
		}

		[Fact]
		public void WrongPassword_ReachesOnWebServiceCallFailedWith401()
		{
			Configuration wrong = Config("wrong");
			// This manager shares done and failedSender with the fixture, so the test reads its
			// result from them.
			using (SyncManager m = Manager(wrong, null))
			{
				m.ConfigureLocationAsync();
				Assert.True(done.WaitOne(Timeout));
			}
			Assert.Equal("GetLocationsCompleted", failedSender);
			WebException wex = Assert.IsType<WebException>(last.Error);
			Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse) wex.Response).StatusCode);
			// The failed call leaves locationId at -1.
			Assert.Equal(-1, wrong.locationId);
		}

		[Fact]
		public void CheckForUpdatesAsync_RaisesOnCheckForUpdatesCompleteWithTheNewerVersion()
		{
			// An older version gets two lines back: the newer version, then a URL under the
			// service's base address.
			CheckForUpdatesCompletedEventArgs e = (CheckForUpdatesCompletedEventArgs) Call(() => sm.CheckForUpdatesAsync("ElbeVel", "0.9.0.0", "False"));
			string[] lines = e.Result.Split('\n');
			Assert.Equal("1.0.0.0", lines[0]);
			Assert.StartsWith(service.BaseUrl, lines[1]);

			// Asking with the current version returns an empty string.
			Assert.Equal("", sm.CheckForUpdates("ElbeVel", "1.0.0.0", "True"));
		}
	}
}
