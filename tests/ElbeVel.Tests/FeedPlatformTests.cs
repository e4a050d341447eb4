using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using GarbeBex.WebFeedAPI;
using Microsoft.Feeds.Interop;
using Xunit;

namespace ElbeVel.Tests
{
	/// <summary>
	/// The Windows feed store (its stand-in) through GarbeBex.WebFeedAPI.FeedManager, as MSWebFeedsEventManager
	/// uses it. The store is the user's (the test run's XDG_DATA_HOME): every test works under its own tagged folder.
	/// </summary>
	public class FeedPlatformTests
	{
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

		/// <summary>A FeedManager whose events about the tagged paths are recorded in order.</summary>
		private sealed class Recorder : IDisposable
		{
			private readonly BlockingCollection<string> events = new BlockingCollection<string>();
			private readonly string tag;
			internal readonly FeedManager fm = new FeedManager();

			internal Recorder(string tag)
			{
				this.tag = tag;
				fm.OnFeedAdded += (p, o) => Add("FeedAdded " + p + " " + o.xmlUrl);
				fm.OnFeedRenamed += (o, n) => Add("FeedRenamed " + o + " " + n);
				fm.OnFeedMovedTo += (o, n) => Add("FeedMovedTo " + o + " " + n);
				fm.OnFeedDeleted += p => Add("FeedDeleted " + p);
				fm.OnFolderAdded += (p, o) => Add("FolderAdded " + p);
				fm.OnFolderRenamed += (o, n) => Add("FolderRenamed " + o + " " + n);
				fm.OnFolderMovedTo += (o, n) => Add("FolderMovedTo " + o + " " + n);
				fm.OnFolderDeleted += p => Add("FolderDeleted " + p);
				fm.OnFeedDownloadCompleted += (p, e) => Add("Downloaded " + p + " " + e);
				// The first use of the root folder hooks the events, as GetOPML or MergeSubscriptions do in the program.
				Assert.NotNull(fm.RootFolder);
			}
			private void Add(string e)
			{
				if(e.Contains(tag))
					events.Add(e);
			}
			internal void Expect(string e)
			{
				string got;
				Assert.True(events.TryTake(out got, Timeout), "no event; expected " + e);
				Assert.Equal(e, got);
			}
			public void Dispose()
			{
				fm.Dispose();
			}
		}

		private static string Tag()
		{
			return "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		/// <summary>Runs stubs/bin/feeds, the browser's stand-in, in a process of its own (on the store under dataHome when given).</summary>
		internal static string Feeds(string dataHome, params string[] args)
		{
			ProcessStartInfo psi = new ProcessStartInfo("bash", string.Join(" ", new[] { Path.Combine(SyncServiceStandIn.RepoRoot(), "stubs/bin/feeds") }.Concat(args).Select(a => "\"" + a + "\"")));
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			if(dataHome != null)
				psi.EnvironmentVariables["XDG_DATA_HOME"] = dataHome;
			using(Process p = Process.Start(psi))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				Assert.True(p.ExitCode == 0, string.Join(" ", args) + ": " + output);
				return output;
			}
		}

		private static string Rss(params string[] items)
		{
			return "<?xml version='1.0' encoding='utf-8'?><rss version='2.0'><channel><title>Channel</title><link>http://feeds.test/</link>"
				+ string.Concat(items.Select(i => "<item><title>" + i + "</title><guid>urn:" + i + "</guid></item>")) + "</channel></rss>";
		}

		[Fact]
		public void StoreChangesRaiseFeedManagerEventsWithOldAndNewPaths()
		{
			string t = Tag(), a = t + "A", b = t + "B", url = "http://127.0.0.1/" + t + ".xml";
			using(Recorder r = new Recorder(t))
			{
				// Changed as a user changes it in the browser: through another manager on the same store.
				FeedsManagerClass store = new FeedsManagerClass();
				IFeedFolder root = (IFeedFolder) store.RootFolder;
				IFeedFolder fa = (IFeedFolder) root.CreateSubfolder(a);
				r.Expect("FolderAdded " + a);
				IFeedFolder sub = (IFeedFolder) fa.CreateSubfolder("Sub");
				r.Expect("FolderAdded " + a + "\\Sub");
				root.CreateSubfolder(b);
				r.Expect("FolderAdded " + b);
				IFeed feed = (IFeed) fa.CreateFeed("F", url);
				r.Expect("FeedAdded " + a + "\\F " + url);
				feed.Rename("G");
				r.Expect("FeedRenamed " + a + "\\F " + a + "\\G");
				feed.Move(b);
				r.Expect("FeedMovedTo " + a + "\\G " + b + "\\G");
				sub.Rename("Sub2");
				r.Expect("FolderRenamed " + a + "\\Sub " + a + "\\Sub2");
				sub.Move(b);
				r.Expect("FolderMovedTo " + a + "\\Sub2 " + b + "\\Sub2");
				feed.Delete();
				r.Expect("FeedDeleted " + b + "\\G");
				store.DeleteFolder(b);
				// One event for the folder, none for the folder inside it.
				r.Expect("FolderDeleted " + b);
				fa.Delete();
				r.Expect("FolderDeleted " + a);
			}
		}

		[Fact]
		public void OpmlMergeExportAndClear()
		{
			string t = Tag(), url1 = "http://127.0.0.1/" + t + "/1.xml", url2 = "http://127.0.0.1/" + t + "/2.xml";
			using(FeedManager fm = new FeedManager())
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<opml version='1.1'><body><outline text='" + t + "'><outline text='Inner'><outline text='One' xmlUrl='" + url1
					+ "'/></outline><outline text='Two' xmlUrl='" + url2 + "'/></outline></body></opml>");
				fm.MergeSubscriptions(doc.DocumentElement);
				Assert.Equal(url1, fm.GetFeed(t + "\\Inner\\One").url);
				Assert.Equal(url2, fm.GetFeed(t + "\\Two").url);

				XmlElement opml = fm.GetOPML(new XmlDocument());
				XmlNode folder = opml.SelectSingleNode("body/outline[@text='" + t + "']");
				Assert.Equal(url1, folder.SelectSingleNode("outline[@text='Inner']/outline[@text='One']/@xmlUrl").Value);
				Assert.Equal(url2, folder.SelectSingleNode("outline[@text='Two']/@xmlUrl").Value);

				// A feed already subscribed is moved to where the OPML has it, not added twice.
				doc.LoadXml("<opml><body><outline text='" + t + "'><outline text='One' xmlUrl='" + url1 + "'/></outline></body></opml>");
				fm.MergeSubscriptions(doc.DocumentElement);
				Assert.True(fm.ExistsFeed(t + "\\One"));
				Assert.False(fm.ExistsFeed(t + "\\Inner\\One"));

				// A feed outline with inner content or an end tag of its own is one feed; the outline after it and its folder's end still count.
				doc.LoadXml("<opml><body><outline text='" + t + "'><outline text='Three' xmlUrl='" + url1 + "3'><outline text='Note'/></outline><outline text='Four' xmlUrl='"
					+ url1 + "4'></outline></outline><outline text='" + t + "5' xmlUrl='" + url1 + "5'/></body></opml>");
				fm.MergeSubscriptions(doc.DocumentElement);
				Assert.Equal(new[] { "Four", "One", "Three", "Two" }, fm.GetFolder(t).Feeds.Select(f => f.name));
				Assert.False(fm.ExistsFolder(t + "\\Note"));
				Assert.True(fm.ExistsFeed(t + "5"));

				fm.ClearSubscriptions();
				Assert.Empty(fm.RootFolder.Subfolders);
				Assert.Empty(fm.RootFolder.Feeds);
			}
		}

		[Fact]
		public void ReplaceWhoseClearFailsHooksEventsAndBackgroundSyncAgain()
		{
			string t = Tag();
			using(Recorder r = new Recorder(t))
			{
				// Still listed but deleted, as when another program deletes the folder while the clear runs.
				object gone = ((IFeedFolder) new FeedsManagerClass().RootFolder).CreateSubfolder(t);
				r.Expect("FolderAdded " + t);
				FieldInfo deleted = gone.GetType().GetField("deleted", BindingFlags.NonPublic | BindingFlags.Instance);
				deleted.SetValue(gone, true);
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<opml><body/></opml>");
				Assert.Throws<COMException>(() => r.fm.ReplaceSubscriptions(doc.DocumentElement));
				deleted.SetValue(gone, false);
				r.fm.RootFolder.CreateSubfolder(t + "B");
				r.Expect("FolderAdded " + t + "B");
				Assert.Contains("backgroundSync=\"true\"", File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Feeds", "store.xml")));
				r.fm.ClearSubscriptions();
			}
		}

		[Fact]
		public void DownloadTakesChannelAndItemsAndKeepsReadStateAcrossARestart()
		{
			string t = Tag(), path = t + "\\News";
			using(FeedHttpServer http = new FeedHttpServer())
			using(Recorder r = new Recorder(t))
			{
				string url = http.Url(t + ".xml");
				http.Set(t + ".xml", "application/rss+xml", Rss("a", "b"));
				r.fm.RootFolder.CreateSubfolder(t).CreateFeed("News", url);
				r.Expect("FolderAdded " + t);
				r.Expect("FeedAdded " + path + " " + url);
				r.fm.FeedDownloadAsync(url);
				r.Expect("Downloaded " + path + " FDE_NONE");
				Feed f = r.fm.GetFeed(path);
				Assert.Equal("Channel", f.Title);
				Assert.Equal("http://feeds.test/", f.Link);
				FeedItem[] items = f.Items;
				Assert.Equal(new[] { "a", "b" }, items.Select(i => i.Title));
				items[1].IsRead = true;
				int idB = items[1].id;
				DateTime written = f.LastWriteTime;

				// Read state is not content, and the same document again changes nothing.
				r.fm.FeedDownloadAsync(url);
				r.Expect("Downloaded " + path + " FDE_NONE");
				Assert.Equal(written, f.LastWriteTime);

				http.Set(t + ".xml", "application/rss+xml", Rss("c", "a", "b"));
				r.fm.FeedDownloadAsync(url);
				r.Expect("Downloaded " + path + " FDE_NONE");
				Assert.NotEqual(written, f.LastWriteTime);
				Assert.Equal(new[] { "c", "a", "b" }, f.Items.Select(i => i.Title));
				Assert.True(f.GetItem(idB).IsRead);
				Assert.Equal(1, f.Items.Count(i => i.IsRead));

				// The next start, a new process on the store as this one saved it, finds the feed and its read states.
				string home = Path.Combine(Path.GetTempPath(), t), dir = Path.Combine(home, "Microsoft", "Feeds");
				Directory.CreateDirectory(dir);
				File.Copy(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Feeds", "store.xml"), Path.Combine(dir, "store.xml"));
				Assert.Contains("feed   " + path + "  " + url + "  FDS_DOWNLOADED FDE_NONE\n  3 unread c\n  1 unread a\n  2 read   b\n", Feeds(home, "list"));
				Directory.Delete(home, true);
			}
		}

		[Fact]
		public void MissingFeedDocumentCompletesAsDownloadFailed()
		{
			string t = Tag();
			using(FeedHttpServer http = new FeedHttpServer())
			using(Recorder r = new Recorder(t))
			{
				string url = http.Url(t + "/missing.xml");
				r.fm.RootFolder.CreateSubfolder(t).CreateFeed("Gone", url);
				r.Expect("FolderAdded " + t);
				r.Expect("FeedAdded " + t + "\\Gone " + url);
				r.fm.FeedDownloadAsync(url);
				r.Expect("Downloaded " + t + "\\Gone FDE_DOWNLOAD_FAILED");
			}
		}
	}
}
