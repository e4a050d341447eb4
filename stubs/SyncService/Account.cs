// Stand-in for the online GarbeBex subscription service (its data): the one account the stand-in
// serves, held in memory and, when a data file is given (--data), kept there across starts. Folders
// and feeds share one id sequence (ids > 0, 0 = root); every change bumps a revision that is handed
// out as the sync token ng:token. A location sees every feed of the account except those removed
// from it. Post ids are given out per (feed, item key) the first time GetNews sees an item;
// read/deleted states are the account's, shared by its locations (a post read in the notifier is
// read for the desktop sync too), and a list asked for with a sync token marks ng:updated the feeds
// whose post states changed since that token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace SyncService {
	[Serializable]
	public class Account {
		public const string NG_OPML_NS = "http://garbebex.com/schema/opml";

		public static Account Current = new Account();
		static string dataFile;

		/// <summary>At start: the account is kept in file (null: memory only); an existing file is loaded.</summary>
		public static void Open(string file) {
			dataFile = file;
			if (file != null && File.Exists(file))
				using (FileStream fs = File.OpenRead(file)) Current = (Account) new BinaryFormatter().Deserialize(fs);
		}

		/// <summary>After each request: writes the account anew to its file, if it has one.</summary>
		public void Save() {
			if (dataFile == null) return;
			lock (sync) {
				using (FileStream fs = File.Create(dataFile + ".tmp")) new BinaryFormatter().Serialize(fs, this);
				if (File.Exists(dataFile)) File.Replace(dataFile + ".tmp", dataFile, null);
				else File.Move(dataFile + ".tmp", dataFile);
			}
		}

		[Serializable] class FolderRec { public int Id; public string Name; public int ParentId; }
		[Serializable] class FeedRec { public int Id; public string Title; public string XmlUrl; public string HtmlUrl; public int FolderId; }
		[Serializable] class LocationRec { public int Id; public string Name; public HashSet<int> Excluded = new HashSet<int>(); }
		[Serializable] class Mark { public bool Read; public bool Deleted; }

		readonly object sync = new object();
		readonly Dictionary<int, FolderRec> folders = new Dictionary<int, FolderRec>();
		readonly Dictionary<int, FeedRec> feeds = new Dictionary<int, FeedRec>();
		readonly List<LocationRec> locations = new List<LocationRec>();
		readonly Dictionary<string, string> postIds = new Dictionary<string, string>();
		readonly Dictionary<string, Mark> marks = new Dictionary<string, Mark>();
		readonly Dictionary<string, int> postFeeds = new Dictionary<string, int>();
		readonly Dictionary<int, int> statesChanged = new Dictionary<int, int>();
		readonly Dictionary<string, ClippedPost> clippings = new Dictionary<string, ClippedPost>();
		int nextId = 1, nextLocationId = 1, nextPostId = 1, revision = 1;

		/// <summary>Newest release and newest beta the service offers (set at start; beta may be null).</summary>
		public string Release = "1.0.0.0", Beta = null;

		// ---- subscriptions ----

		/// <summary>The location's full subscription list as OPML (never a delta, whatever the token).</summary>
		public XmlElement GetSubscriptionList(string locationName, string syncToken) {
			lock (sync) {
				LocationRec loc = FindLocation(locationName);
				XmlElement opml = Opml(loc, true);
				int since, changed;
				if (int.TryParse(syncToken, out since))
					foreach (XmlElement o in opml.SelectNodes("//outline[@xmlUrl]"))
						if (statesChanged.TryGetValue(int.Parse(o.GetAttribute("id", NG_OPML_NS)), out changed) && changed > since)
							o.SetAttribute("updated", NG_OPML_NS, "true");
				return opml;
			}
		}

		public XmlElement GetFolders() {
			lock (sync) return Opml(null, false);
		}

		/// <summary>Adds the posted OPML's folders (found or created by name path) and unknown feeds; deletes and renames nothing.</summary>
		public XmlElement MergeSubscriptions(string locationName, XmlElement opml) {
			lock (sync) {
				Walk(Body(opml), 0);
				return GetSubscriptionList(locationName, "");
			}
		}

		/// <summary>The posted OPML becomes the account's whole tree, with new ids.</summary>
		public void ReplaceSubscriptions(XmlElement opml) {
			lock (sync) {
				folders.Clear();
				feeds.Clear();
				foreach (LocationRec l in locations) l.Excluded.Clear();
				Walk(Body(opml), 0);
				revision++;
			}
		}

		public int AddSubscription(string xmlUrl, int folderId) {
			FeedRec known;
			lock (sync) {
				CheckFolder(folderId);
				known = FeedByUrl(xmlUrl);
				if (known != null) return known.Id;
			}
			// The client keeps its own name; the channel's title is what a new feed is called.
			string title = xmlUrl, htmlUrl = "";
			try {
				XmlElement channel = (XmlElement) ReadFeed(xmlUrl).SelectSingleNode("channel");
				title = Child(channel, "title").Length > 0 ? Child(channel, "title") : xmlUrl;
				htmlUrl = Child(channel, "link");
			} catch (Exception) {
				// An unreachable feed is still subscribed, under its URL.
			}
			lock (sync) {
				CheckFolder(folderId);
				known = FeedByUrl(xmlUrl);
				if (known != null) return known.Id;
				return AddFeed(title, xmlUrl, htmlUrl, folderId).Id;
			}
		}

		public void DeleteSubscriptions(int[] feedIdList) {
			lock (sync) {
				foreach (int id in feedIdList ?? new int[0]) RemoveFeed(id);
				revision++;
			}
		}

		public void RenameSubscription(int subscriptionId, string newName) {
			lock (sync) {
				GetFeed(subscriptionId).Title = newName;
				revision++;
			}
		}

		public void MoveSubscription(int subscriptionId, int toFolderId) {
			lock (sync) {
				FeedRec f = GetFeed(subscriptionId);
				CheckFolder(toFolderId);
				f.FolderId = toFolderId;
				revision++;
			}
		}

		// ---- folders ----

		public int CreateFolder(string folderName, int parentId) {
			lock (sync) {
				CheckFolder(parentId);
				return AddFolder(folderName, parentId).Id;
			}
		}

		public int GetOrCreateFolder(string folderName, int parentId) {
			lock (sync) {
				CheckFolder(parentId);
				FolderRec f = FindFolder(folderName, parentId);
				return f != null ? f.Id : AddFolder(folderName, parentId).Id;
			}
		}

		/// <summary>Deletes the folder with its subfolders and feeds.</summary>
		public void DeleteFolder(int folderId) {
			lock (sync) {
				GetFolder(folderId);
				foreach (FeedRec f in new List<FeedRec>(feeds.Values)) {
					if (IsWithin(f.FolderId, folderId)) RemoveFeed(f.Id);
				}
				foreach (FolderRec f in new List<FolderRec>(folders.Values)) {
					if (IsWithin(f.Id, folderId)) folders.Remove(f.Id);
				}
				revision++;
			}
		}

		public void RenameFolder(int folderId, string newName) {
			lock (sync) {
				GetFolder(folderId).Name = newName;
				revision++;
			}
		}

		public void MoveFolder(int folderId, int newParentId) {
			lock (sync) {
				FolderRec f = GetFolder(folderId);
				CheckFolder(newParentId);
				if (IsWithin(newParentId, folderId))
					throw new InvalidOperationException("Folder " + folderId + " cannot be moved into itself");
				f.ParentId = newParentId;
				revision++;
			}
		}

		// ---- locations ----

		public KeyValuePair<int, string>[] GetLocations() {
			lock (sync) {
				List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
				foreach (LocationRec l in locations) list.Add(new KeyValuePair<int, string>(l.Id, l.Name));
				return list.ToArray();
			}
		}

		/// <summary>Returns the id of the named location, creating it if needed. Without
		/// addAllSubscriptions a new location starts without the account's current feeds.</summary>
		public int CreateLocation(string locationName, bool addAllSubscriptions) {
			lock (sync) {
				LocationRec l = FindLocation(locationName);
				if (l != null) return l.Id;
				l = new LocationRec { Id = nextLocationId++, Name = locationName };
				if (!addAllSubscriptions) l.Excluded.UnionWith(feeds.Keys);
				locations.Add(l);
				revision++;
				return l.Id;
			}
		}

		public void SetFeedAtLocation(int locationId, int feedId, bool shown) {
			lock (sync) {
				LocationRec l = locations.Find(x => x.Id == locationId);
				if (l == null) throw new InvalidOperationException("Unknown location " + locationId);
				GetFeed(feedId);
				if (shown) l.Excluded.Remove(feedId); else l.Excluded.Add(feedId);
				revision++;
			}
		}

		// ---- posts ----

		/// <summary>Downloads the feed's own xmlUrl and returns its items as RSS 2.0, each with its
		/// post id and its read state (the account's) (format: see Services.cs).</summary>
		public XmlElement GetNews(int feedId, string locationName, bool unreadOnly) {
			string xmlUrl;
			lock (sync) xmlUrl = GetFeed(feedId).XmlUrl;
			XmlElement src = ReadFeed(xmlUrl);
			XmlDocument doc = new XmlDocument();
			XmlElement rss = doc.CreateElement("rss");
			doc.AppendChild(rss);
			rss.SetAttribute("version", "2.0");
			rss.SetAttribute("xmlns:ng", NG_OPML_NS);
			XmlElement channel = Add(rss, "channel", null);
			channel.SetAttribute("id", NG_OPML_NS, feedId.ToString());
			XmlElement srcChannel = (XmlElement) src.SelectSingleNode("channel");
			Add(channel, "title", Child(srcChannel, "title"));
			Add(channel, "link", Child(srcChannel, "link"));
			Add(channel, "description", Child(srcChannel, "description"));
			lock (sync) {
				rss.SetAttribute("token", NG_OPML_NS, revision.ToString());
				Dictionary<string, Mark> at = marks;
				foreach (XmlElement item in src.SelectNodes("item")) {
					string key = Child(item, "guid");
					string postKey = feedId + "\n" + key;
					string postId;
					if (!postIds.TryGetValue(postKey, out postId)) {
						postId = (nextPostId++).ToString();
						postIds[postKey] = postId;
						postFeeds[postId] = feedId;
					}
					Mark m;
					at.TryGetValue(postId, out m);
					if (m != null && m.Deleted) continue;
					bool read = m != null && m.Read;
					if (unreadOnly && read) continue;
					XmlElement o = Add(channel, "item", null);
					o.SetAttribute("id", NG_OPML_NS, postId);
					o.SetAttribute("read", NG_OPML_NS, read ? "true" : "false");
					Add(o, "title", Child(item, "title"));
					Add(o, "link", Child(item, "link"));
					Add(o, "guid", key).SetAttribute("isPermaLink", "false");
					Add(o, "description", Child(item, "description"));
				}
			}
			return rss;
		}

		/// <summary>Records the states (for every location); returns the resulting state of every post named.</summary>
		public PostState[] SetState(string locationName, string[] deletedPosts, string[] readPosts, string[] unreadPosts) {
			lock (sync) {
				Dictionary<string, Mark> at = marks;
				List<string> touched = new List<string>();
				foreach (string id in readPosts ?? new string[0]) { Get(at, id).Read = true; touched.Add(id); }
				foreach (string id in unreadPosts ?? new string[0]) { Get(at, id).Read = false; touched.Add(id); }
				foreach (string id in deletedPosts ?? new string[0]) { Get(at, id).Deleted = true; touched.Add(id); }
				List<PostState> result = new List<PostState>();
				foreach (string id in new HashSet<string>(touched)) {
					result.Add(new PostState { postId = id, read = at[id].Read, deleted = at[id].Deleted });
				}
				revision++;
				int feedId;
				foreach (string id in touched)
					if (postFeeds.TryGetValue(id, out feedId)) statesChanged[feedId] = revision;
				return result.ToArray();
			}
		}

		public void ClipPosts(ClippedPost[] clippedPosts) {
			lock (sync) foreach (ClippedPost c in clippedPosts ?? new ClippedPost[0]) clippings[c.postId] = c;
		}

		public void UnClipPosts(string[] unClippedPosts) {
			lock (sync) foreach (string id in unClippedPosts ?? new string[0]) clippings.Remove(id);
		}

		// ---- helpers (callers hold the lock) ----

		XmlElement Opml(LocationRec loc, bool withFeeds) {
			XmlDocument doc = new XmlDocument();
			XmlElement opml = doc.CreateElement("opml");
			doc.AppendChild(opml);
			opml.SetAttribute("version", "1.1");
			opml.SetAttribute("xmlns:ng", NG_OPML_NS);
			opml.SetAttribute("token", NG_OPML_NS, revision.ToString());
			Add(Add(opml, "head", null), "title", "GarbeBex subscriptions");
			WriteFolder(Add(opml, "body", null), 0, loc, withFeeds);
			return opml;
		}

		void WriteFolder(XmlElement parent, int folderId, LocationRec loc, bool withFeeds) {
			foreach (FolderRec f in Sorted(folders.Values)) {
				if (f.ParentId != folderId) continue;
				XmlElement o = Outline(parent, f.Name, f.Id);
				WriteFolder(o, f.Id, loc, withFeeds);
			}
			if (!withFeeds) return;
			foreach (FeedRec f in Sorted(feeds.Values)) {
				if (f.FolderId != folderId || (loc != null && loc.Excluded.Contains(f.Id))) continue;
				XmlElement o = Outline(parent, f.Title, f.Id);
				o.SetAttribute("xmlUrl", f.XmlUrl);
				o.SetAttribute("htmlUrl", f.HtmlUrl);
				o.SetAttribute("useDefaultCredentials", NG_OPML_NS, "false");
			}
		}

		static IEnumerable<T> Sorted<T>(IEnumerable<T> items) {
			List<T> list = new List<T>(items);
			list.Sort((a, b) => Id(a).CompareTo(Id(b)));
			return list;
		}
		static int Id(object o) { return o is FolderRec ? ((FolderRec) o).Id : ((FeedRec) o).Id; }

		static XmlElement Outline(XmlElement parent, string name, int id) {
			XmlElement o = Add(parent, "outline", null);
			o.SetAttribute("text", name);
			o.SetAttribute("title", name);
			o.SetAttribute("id", NG_OPML_NS, id.ToString());
			return o;
		}

		static XmlElement Add(XmlElement parent, string name, string text) {
			XmlElement e = parent.OwnerDocument.CreateElement(name);
			if (text != null) e.InnerText = text;
			parent.AppendChild(e);
			return e;
		}

		static XmlElement Body(XmlElement opml) {
			foreach (XmlNode n in opml.ChildNodes) {
				if (n is XmlElement && n.LocalName == "body") return (XmlElement) n;
			}
			throw new InvalidOperationException("OPML without body");
		}

		void Walk(XmlElement parent, int folderId) {
			foreach (XmlNode n in parent.ChildNodes) {
				XmlElement o = n as XmlElement;
				if (o == null || o.LocalName != "outline") continue;
				string name = o.GetAttribute("text").Trim();
				if (name.Length == 0) name = o.GetAttribute("title").Trim();
				string xmlUrl = o.GetAttribute("xmlUrl");
				if (xmlUrl.Length > 0) {
					if (FeedByUrl(xmlUrl) == null) AddFeed(name.Length > 0 ? name : xmlUrl, xmlUrl, o.GetAttribute("htmlUrl"), folderId);
				} else {
					FolderRec f = FindFolder(name, folderId) ?? AddFolder(name, folderId);
					Walk(o, f.Id);
				}
			}
		}

		FeedRec AddFeed(string title, string xmlUrl, string htmlUrl, int folderId) {
			FeedRec f = new FeedRec { Id = nextId++, Title = title, XmlUrl = xmlUrl, HtmlUrl = htmlUrl, FolderId = folderId };
			feeds[f.Id] = f;
			revision++;
			return f;
		}

		FolderRec AddFolder(string name, int parentId) {
			FolderRec f = new FolderRec { Id = nextId++, Name = name, ParentId = parentId };
			folders[f.Id] = f;
			revision++;
			return f;
		}

		void RemoveFeed(int id) {
			feeds.Remove(id);
			foreach (LocationRec l in locations) l.Excluded.Remove(id);
		}

		FeedRec FeedByUrl(string xmlUrl) {
			foreach (FeedRec f in feeds.Values) if (f.XmlUrl == xmlUrl) return f;
			return null;
		}

		FolderRec FindFolder(string name, int parentId) {
			foreach (FolderRec f in Sorted(folders.Values)) if (f.ParentId == parentId && f.Name == name) return f;
			return null;
		}

		LocationRec FindLocation(string name) {
			return locations.Find(l => l.Name == name);
		}

		FeedRec GetFeed(int id) {
			FeedRec f;
			if (!feeds.TryGetValue(id, out f)) throw new InvalidOperationException("Unknown subscription " + id);
			return f;
		}

		FolderRec GetFolder(int id) {
			FolderRec f;
			if (!folders.TryGetValue(id, out f)) throw new InvalidOperationException("Unknown folder " + id);
			return f;
		}

		void CheckFolder(int id) {
			if (id != 0) GetFolder(id);
		}

		/// <summary>True when folder id is folderId or lies below it.</summary>
		bool IsWithin(int id, int folderId) {
			while (id != 0) {
				if (id == folderId) return true;
				id = folders[id].ParentId;
			}
			return false;
		}


		static Mark Get(Dictionary<string, Mark> at, string id) {
			Mark m;
			if (!at.TryGetValue(id, out m)) at[id] = m = new Mark();
			return m;
		}

		// ---- feed download: RSS 2.0, RSS 1.0 and Atom, read into <feed><channel>title/link/description</channel><item>title/link/guid/description</item>...</feed> ----

		static XmlElement ReadFeed(string xmlUrl) {
			HttpWebRequest req = (HttpWebRequest) WebRequest.Create(xmlUrl);
			req.Timeout = 30000;
			XmlDocument src = new XmlDocument();
			using (WebResponse resp = req.GetResponse())
			using (Stream s = resp.GetResponseStream()) src.Load(s);

			XmlDocument doc = new XmlDocument();
			XmlElement feed = doc.CreateElement("feed");
			doc.AppendChild(feed);
			XmlElement root = src.DocumentElement;
			XmlElement channel = Add(feed, "channel", null);
			if (root.LocalName == "feed") {
				// Atom
				Add(channel, "title", Child(root, "title"));
				Add(channel, "link", AtomLink(root));
				Add(channel, "description", Child(root, "subtitle"));
				foreach (XmlElement e in Children(root, "entry")) {
					string summary = Child(e, "summary");
					Item(feed, Child(e, "title"), AtomLink(e), Child(e, "id"), summary.Length > 0 ? summary : Child(e, "content"));
				}
			} else {
				// RSS 2.0 (rss/channel/item) or RSS 1.0 (rdf:RDF/channel + rdf:RDF/item)
				XmlElement ch = First(root, "channel");
				Add(channel, "title", Child(ch, "title"));
				Add(channel, "link", Child(ch, "link"));
				Add(channel, "description", Child(ch, "description"));
				foreach (XmlElement i in Children(root.LocalName == "rss" ? ch : root, "item")) {
					string guid = Child(i, "guid");
					if (guid.Length == 0) guid = i.GetAttribute("about", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
					if (guid.Length == 0) guid = Child(i, "link");
					if (guid.Length == 0) guid = Child(i, "title");
					Item(feed, Child(i, "title"), Child(i, "link"), guid, Child(i, "description"));
				}
			}
			return feed;
		}

		static void Item(XmlElement feed, string title, string link, string guid, string description) {
			XmlElement item = Add(feed, "item", null);
			Add(item, "title", title);
			Add(item, "link", link);
			Add(item, "guid", guid.Length > 0 ? guid : link.Length > 0 ? link : title);
			Add(item, "description", description);
		}

		static string AtomLink(XmlElement e) {
			foreach (XmlElement l in Children(e, "link")) {
				string rel = l.GetAttribute("rel");
				if (rel == "" || rel == "alternate") return l.GetAttribute("href");
			}
			return "";
		}

		static List<XmlElement> Children(XmlElement parent, string localName) {
			List<XmlElement> list = new List<XmlElement>();
			if (parent == null) return list;
			foreach (XmlNode n in parent.ChildNodes) {
				if (n is XmlElement && n.LocalName == localName) list.Add((XmlElement) n);
			}
			return list;
		}

		static XmlElement First(XmlElement parent, string localName) {
			List<XmlElement> list = Children(parent, localName);
			return list.Count > 0 ? list[0] : null;
		}

		static string Child(XmlElement parent, string localName) {
			XmlElement e = First(parent, localName);
			return e == null ? "" : e.InnerText.Trim();
		}
	}
}
