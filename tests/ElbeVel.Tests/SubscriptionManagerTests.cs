/*
 * Checks SubscriptionManager against a small OPML list where outlines with xmlUrl are feeds, the
 * rest are folders, and ids sit in the ng namespace. The list is loaded either from the document
 * element or from a stream, and read back through lookups by path, URL and id. Other tests edit
 * the list by id, merge new outlines into it, and save it to a stream. Lookups that miss give
 * fixed values: -1 or 0 for ids, the empty string for URLs, and null for outlines.
 */
using System;
using System.IO;
using System.Xml;
using GarbeBex.Data;
using GarbeBex.SyncManager;
using Xunit;

namespace ElbeVel.Tests
{
	public class SubscriptionManagerTests
	{
		/// <summary>
		/// News (10) holds folder Tech (11) with feed Gadgets (101), plus feed Bob's (102). At the
		/// root are feed Top (103), the empty folder Empty (12), and folder Al's (14) with
		/// subfolder Sub (15). Names with apostrophes and the padded " News " test how paths are
		/// matched.
		/// </summary>
		const string Opml =
			"<opml xmlns:ng='http://garbebex.com/schema/opml'><head><title>t</title></head><body>" +
			"<outline text=' News ' ng:id='10'>" +
			"<outline text='Tech' ng:id='11'><outline text='Gadgets' xmlUrl='http://feeds.test/g' ng:id='101'/></outline>" +
			"<outline text=\"Bob's\" xmlUrl='http://feeds.test/b' ng:id='102'/>" +
			"</outline>" +
			"<outline text='Top' xmlUrl='http://feeds.test/top' ng:id='103'/>" +
			"<outline text='Empty' ng:id='12'/>" +
			"<outline text=\"Al's\" ng:id='14'><outline text='Sub' ng:id='15'/></outline>" +
			"</body></opml>";

		static SubscriptionManager Loaded()
		{
			XmlDocument d = new XmlDocument();
			d.LoadXml(Opml);
			SubscriptionManager sm = new SubscriptionManager();
			sm.Load(d.DocumentElement);
			return sm;
		}

		[Fact]
		public void SubsOpmlSavesAndLoadsBack()
		{
			string file = Path.Combine(Path.GetTempPath(), "subs-" + Guid.NewGuid() + ".opml");
			try
			{
				// Saves to a real file and loads it into a new manager, so the values asserted
				// below come from the file.
				using(Stream s = File.Open(file, FileMode.Create, FileAccess.Write, FileShare.Read))
					Loaded().Save(s);
				SubscriptionManager sm = new SubscriptionManager();
				using(Stream s = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
					sm.Load(s);
				Assert.Equal(101, sm.GetFeedId("http://feeds.test/g"));
				Assert.Equal(10, sm.GetFolderId("News"));
				Assert.True(sm.HasSubscriptions);

				// an empty or broken file gives an empty list
				File.WriteAllText(file, "<opml><body>");
				using(Stream s = File.OpenRead(file))
					sm.Load(s);
				// The manager already held the saved list, so loading a broken file also drops the
				// earlier subscriptions instead of keeping them.
				Assert.False(sm.HasSubscriptions);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void FeedsAndFoldersAreFoundByPathUrlAndId()
		{
			SubscriptionManager sm = Loaded();
			// Load trims names, so " News " is found as "News"
			Assert.Equal(10, sm.GetFolderIdByName("News"));
			Assert.Equal(11, sm.GetFolderId(@"News\Tech"));
			// The empty path is the root with id 0, while a missing folder gives -1. A missing
			// feed URL gives 0 instead (see GetFeedId after the delete below).
			Assert.Equal(0, sm.GetFolderId(""));
			Assert.Equal(-1, sm.GetFolderId(@"News\Missing"));
			Assert.Equal(101, sm.GetFeedIdByPath(@"News\Tech\Gadgets"));
			Assert.Equal(102, sm.GetFeedIdByPath(@"News\Bob's"));
			Assert.Equal("http://feeds.test/b", sm.GetFeedXmlUrlByPath(@"News\Bob's"));
			Assert.Equal("http://feeds.test/top", sm.GetFeedXmlUrlById(103));
			Assert.Equal("", sm.GetFeedXmlUrlById(999));
			Assert.True(sm.IsSubscribed("http://feeds.test/top"));
			Assert.False(sm.ContainsFeed("http://feeds.test/none"));
			// A folder's id does not find a feed, so the result is null.
			Assert.Null(sm.GetFeed("10"));
			// Collects the feeds anywhere under News in document order: Gadgets inside Tech comes
			// before Bob's.
			Assert.Equal(new int[] { 101, 102 }, sm.GetAllSubIdsForFolderTree("News"));
			// Only folders are listed, so feed Bob's is left out of the News result.
			Assert.Equal(new string[] { @"News\Tech" }, sm.GetAllChildFolderPaths("News"));
			Assert.Equal(new string[] { @"Al's\Sub" }, sm.GetAllChildFolderPaths("Al's"));
			// a folder path asked for as a feed is not found
			Assert.Equal("", sm.GetFeedXmlUrlByPath("News"));
		}

		[Fact]
		public void RenameMoveAndDeleteById()
		{
			SubscriptionManager sm = Loaded();
			// Ids are passed as strings. Renaming keeps the id, so the new path finds the same
			// number.
			sm.RenameFolderById("11", "Science");
			Assert.Equal(11, sm.GetFolderId(@"News\Science"));
			sm.RenameFeedById("103", "Headlines");
			Assert.Equal(103, sm.GetFeedIdByPath("Headlines"));

			// Moves Top into Empty (id 12). A target folder id of "0" moves Tech to the root, and
			// the feeds inside it move too.
			sm.MoveFeedById("103", "12");
			Assert.Equal(103, sm.GetFeedIdByPath(@"Empty\Headlines"));
			sm.MoveFolderById("11", "0");
			Assert.Equal(101, sm.GetFeedIdByPath(@"Science\Gadgets"));

			sm.DeleteFeedById("102");
			Assert.False(sm.ContainsFeed("http://feeds.test/b"));
			// Deleting a folder also removes the feeds inside it, so Gadgets' URL is no longer
			// found and its id reads as 0.
			sm.DeleteFolderById("11");
			Assert.Equal(0, sm.GetFeedId("http://feeds.test/g"));

			sm.ClearSubscriptions();
			Assert.False(sm.HasSubscriptions);
		}

		[Fact]
		public void UnknownFolderIdsLeaveTheListAlone()
		{
			SubscriptionManager sm = Loaded();
			// Compares the whole OPML before and after: an unknown id given to move or delete
			// changes nothing and throws nothing.
			string before = sm.GetOPML().OuterXml;
			sm.MoveFolderById("99", "11");
			sm.DeleteFolderById("99");
			Assert.Equal(before, sm.GetOPML().OuterXml);
		}

		[Fact]
		public void ANewListFindsWhatIsAddedAndSaves()
		{
			SubscriptionManager sm = new SubscriptionManager();
			opmloutline folder = new opmloutline();
			folder.text = "Sport";
			folder.id = "13";
			folder.folderId = "0";
			// A parent id of "0" puts the folder at the root of a list that started empty. Saving
			// afterwards only has to complete without an exception.
			sm.MergeOutline(folder);
			Assert.Equal(13, sm.GetFolderId("Sport"));
			using(MemoryStream s = new MemoryStream())
				sm.Save(s);
		}

		[Fact]
		public void MergeOutlineAddsAFeedAndAFolder()
		{
			SubscriptionManager sm = Loaded();
			opmloutline feed = new opmloutline();
			feed.text = "New Feed";
			feed.xmlUrl = "http://feeds.test/new";
			feed.id = "104";
			// Parent id 11 puts the feed under Tech, so its path becomes News\Tech\New Feed.
			feed.folderId = "11";
			sm.MergeOutline(feed);
			Assert.Equal(104, sm.GetFeedIdByPath(@"News\Tech\New Feed"));

			opmloutline folder = new opmloutline();
			folder.text = "Sport";
			folder.id = "13";
			folder.folderId = "unknown";
			sm.MergeOutline(folder);
			// an unknown parent puts it at the root, and without xmlUrl it is a folder
			Assert.Equal(13, sm.GetFolderId("Sport"));
			// The id is written as an attribute in the ng namespace, and a folder gets no xmlUrl
			// attribute.
			Assert.NotNull(sm.GetFolder("13").Attributes["id", SubscriptionManager.NG_OPML_NS]);
			Assert.Null(sm.GetFolder("13").Attributes["xmlUrl"]);
		}
	}
}
