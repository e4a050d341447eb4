// Stands in for the Windows RSS Platform (msfeeds.dll): a feed and its items in the store, and how they are kept on disk.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;

namespace Microsoft.Feeds.Interop
{
	internal class FeedNode : IFeed
	{
		// Items that left the document are kept up to this many.
		private const int MaxItems = 200;

		internal string name;
		internal FolderNode parent;
		internal string url;
		internal bool deleted;
		internal string lastPath;
		internal List<ItemNode> items = new List<ItemNode>();
		private int nextId = 1;
		private string title = "", link = "", description = "", copyright = "";
		private DateTime pubDate = DateTime.MinValue, lastBuildDate = DateTime.MinValue;
		private DateTime lastDownloadTime = DateTime.MinValue, lastWriteTime = DateTime.UtcNow;
		private bool enclosures;
		internal FEEDS_DOWNLOAD_STATUS status = FEEDS_DOWNLOAD_STATUS.FDS_NONE;
		internal FEEDS_DOWNLOAD_ERROR lastError = FEEDS_DOWNLOAD_ERROR.FDE_NONE;

		internal FeedNode(string name, FolderNode parent, string url)
		{
			this.name = name;
			this.parent = parent;
			this.url = url;
		}

		internal string FullPath { get { return Store.Join(parent.FullPath, name); } }
		internal int Unread { get { return items.Count(i => !i.isRead); } }

		internal void Check()
		{
			if(deleted)
				throw Store.Gone();
		}
		internal void MarkDeleted()
		{
			lastPath = FullPath;
			deleted = true;
		}
		private T Get<T>(Func<T> value)
		{
			lock(Store.Lock) { Check(); return value(); }
		}

		public string Name { get { return Get(() => name); } }
		public string Path { get { return Get(() => FullPath); } }
		public object Parent { get { return Get(() => parent); } }
		public DateTime LastWriteTime { get { return Get(() => lastWriteTime); } }
		public FEEDS_DOWNLOAD_STATUS DownloadStatus { get { return Get(() => status); } }
		public FEEDS_DOWNLOAD_ERROR LastDownloadError { get { return Get(() => lastError); } }
		public string Title { get { return Get(() => title); } }
		public string Description { get { return Get(() => description); } }
		public string Link { get { return Get(() => link); } }
		public string Copyright { get { return Get(() => copyright); } }
		public DateTime LastBuildDate { get { return Get(() => lastBuildDate); } }
		public DateTime PubDate { get { return Get(() => pubDate); } }
		public DateTime LastDownloadTime { get { return Get(() => lastDownloadTime); } }
		public int UnreadItemCount { get { return Get(() => Unread); } }
		public int ItemCount { get { return Get(() => items.Count); } }
		/// <summary>
		/// Always "" in this stub, whereas the Windows RSS Platform gives the path of the local
		/// folder where the feed's enclosures are kept.
		/// </summary>
		public string LocalEnclosurePath { get { return Get(() => ""); } }
		public object Items { get { return Get(() => new SnapshotEnum(items)); } }
		public bool DownloadEnclosuresAutomatically
		{
			get { return Get(() => enclosures); }
			// Only the flag is stored and saved: this stub never downloads enclosures, whereas the
			// Windows RSS Platform fetches enclosures automatically when this flag is on.
			set { lock(Store.Lock) { Check(); enclosures = value; Store.Changed(); } }
		}

		public string Url
		{
			get { return Get(() => url); }
			set
			{
				lock(Store.Lock)
				{
					Check();
					if(value == url)
						return;
					Store.CheckUrl(value);
					url = value;
					string p = FullPath;
					Store.Raise(Ev.FeedUrlChanged, p, null, p);
					Store.Changed();
				}
			}
		}

		public void Rename(string newName)
		{
			lock(Store.Lock)
			{
				Check();
				Store.CheckName(newName);
				if(newName == name)
					return;
				if(parent.Taken(newName, this))
					throw new COMException("Already exists: " + newName, unchecked((int) 0x800700B7));
				string old = FullPath;
				name = newName;
				string p = FullPath;
				Store.Raise(Ev.FeedRenamed, p, old, p, old);
				Store.Changed();
			}
		}

		public void Move(string newParentPath)
		{
			lock(Store.Lock)
			{
				Check();
				FolderNode dest = (FolderNode) Store.Found(Store.FindFolder(newParentPath), newParentPath);
				if(dest == parent)
					return;
				if(dest.Taken(name, null))
					throw new COMException("Already exists: " + name, unchecked((int) 0x800700B7));
				string old = FullPath;
				parent.feeds.Remove(this);
				dest.feeds.Add(this);
				parent = dest;
				string p = FullPath;
				Store.Raise(Ev.FeedMovedFrom, p, old, p, old);
				Store.Raise(Ev.FeedMovedTo, p, old, p, old);
				Store.Changed();
			}
		}

		public void Delete()
		{
			lock(Store.Lock)
			{
				Check();
				MarkDeleted();
				parent.feeds.Remove(this);
				Store.Raise(Ev.FeedDeleted, lastPath, null, lastPath);
				Store.Changed();
			}
		}

		public object GetItem(int itemId)
		{
			lock(Store.Lock)
			{
				Check();
				return Store.Found(items.Find(i => i.id == itemId), itemId.ToString());
			}
		}

		public void MarkAllItemsRead()
		{
			lock(Store.Lock)
			{
				Check();
				bool changed = false;
				foreach(ItemNode i in items)
				{
					changed |= !i.isRead;
					i.isRead = true;
				}
				if(changed)
					RaiseCounts(Ev.UnreadCountChanged);
				Store.Changed();
			}
		}

		/// <summary>
		/// Under the lock: the feed's items were written (an item added, deleted, read or unread), so its
		/// LastWriteTime moves; then the feed's count changed, then each folder above it, up to the root.
		/// </summary>
		internal void RaiseCounts(int flags)
		{
			DateTime now = DateTime.UtcNow;
			lastWriteTime = now > lastWriteTime ? now : lastWriteTime.AddTicks(1);
			string p = FullPath;
			Store.Raise(Ev.FeedItemCountChanged, p, null, p, flags);
			for(FolderNode f = parent; f != null; f = f.parent)
			{
				string fp = f.FullPath;
				Store.Raise(Ev.FolderItemCountChanged, fp, null, fp, flags);
			}
		}

		/// <summary>Returns at once; a background thread fetches and raises the events. A feed already on its way is not asked twice.</summary>
		public void AsyncDownload()
		{
			lock(Store.Lock)
			{
				Check();
				if(status == FEEDS_DOWNLOAD_STATUS.FDS_PENDING || status == FEEDS_DOWNLOAD_STATUS.FDS_DOWNLOADING)
					return;
				status = FEEDS_DOWNLOAD_STATUS.FDS_PENDING;
			}
			Thread t = new Thread(() => Run());
			t.IsBackground = true;
			t.Name = "Feed download";
			t.Start();
		}

		public void Download()
		{
			lock(Store.Lock)
			{
				Check();
				status = FEEDS_DOWNLOAD_STATUS.FDS_PENDING;
			}
			FEEDS_DOWNLOAD_ERROR err = Run();
			if(err != FEEDS_DOWNLOAD_ERROR.FDE_NONE)
				throw new COMException("Download failed: " + err, unchecked((int) 0x80004005));
		}

		/// <summary>Fetches the feed, merges what it holds and raises FeedDownloading then one FeedDownloadCompleted.</summary>
		private FEEDS_DOWNLOAD_ERROR Run()
		{
			string fetchUrl = null;
			string p;
			lock(Store.Lock)
			{
				if(!deleted)
				{
					status = FEEDS_DOWNLOAD_STATUS.FDS_DOWNLOADING;
					fetchUrl = url;
					p = FullPath;
					Store.Raise(Ev.FeedDownloading, p, null, p);
				}
			}
			FEEDS_DOWNLOAD_ERROR err = FEEDS_DOWNLOAD_ERROR.FDE_NOT_EXIST;
			FeedDocument doc = null;
			if(fetchUrl != null)
				doc = FeedDocument.Download(fetchUrl, out err);
			lock(Store.Lock)
			{
				if(deleted)
				{
					err = FEEDS_DOWNLOAD_ERROR.FDE_NOT_EXIST;
					p = lastPath;
				}
				else
				{
					p = FullPath;
					if(doc != null)
						Merge(doc);
				}
				lastError = err;
				status = err == FEEDS_DOWNLOAD_ERROR.FDE_NONE ? FEEDS_DOWNLOAD_STATUS.FDS_DOWNLOADED : FEEDS_DOWNLOAD_STATUS.FDS_DOWNLOAD_FAILED;
				Store.Raise(Ev.FeedDownloadCompleted, p, null, p, err);
				Store.Changed();
			}
			return err;
		}

		/// <summary>
		/// Under the lock: takes the channel values and the items; an item already known (same guid, else link,
		/// else title and date) keeps its LocalId and read state. LastWriteTime moves only when something changed.
		/// </summary>
		private void Merge(FeedDocument doc)
		{
			bool changed = false;
			changed |= Set(ref title, doc.title) | Set(ref link, doc.link) | Set(ref description, doc.description) | Set(ref copyright, doc.copyright);
			changed |= Set(ref pubDate, doc.pubDate) | Set(ref lastBuildDate, doc.lastBuildDate);
			List<ItemNode> merged = new List<ItemNode>();
			HashSet<string> seen = new HashSet<string>();
			bool added = false;
			foreach(FeedDocument.Entry e in doc.entries)
			{
				if(!seen.Add(e.Key))
					continue;
				ItemNode item = items.Find(i => i.key == e.Key);
				if(item == null)
				{
					item = new ItemNode(this, nextId++, e.Key);
					added = true;
				}
				changed |= item.Update(e);
				merged.Add(item);
			}
			foreach(ItemNode old in items)
				if(!seen.Contains(old.key))
					merged.Add(old);
			while(merged.Count > MaxItems)
			{
				merged[merged.Count - 1].deleted = true;
				merged.RemoveAt(merged.Count - 1);
				added = true;
			}
			items = merged;
			DateTime now = DateTime.UtcNow;
			lastDownloadTime = now;
			if(changed || added)
				lastWriteTime = now > lastWriteTime ? now : lastWriteTime.AddTicks(1);
			if(added)
				RaiseCounts(Ev.ReadCountChanged | Ev.UnreadCountChanged);
		}

		/// <summary>The feed as a &lt;feed&gt; element with its items; a download on its way is saved as none.</summary>
		internal void Save(XmlWriter w)
		{
			w.WriteStartElement("feed");
			w.WriteAttributeString("name", name);
			w.WriteAttributeString("url", url);
			Attrs(w, "title", title, "link", link, "description", description, "copyright", copyright, "pubDate", pubDate,
				"lastBuildDate", lastBuildDate, "lastDownloadTime", lastDownloadTime, "lastWriteTime", lastWriteTime,
				"enclosures", enclosures, "status", status == FEEDS_DOWNLOAD_STATUS.FDS_PENDING || status == FEEDS_DOWNLOAD_STATUS.FDS_DOWNLOADING
				? FEEDS_DOWNLOAD_STATUS.FDS_NONE : status, "lastError", lastError, "nextId", nextId);
			foreach(ItemNode i in items)
				i.Save(w);
			w.WriteEndElement();
		}
		internal static FeedNode Load(XmlElement e, FolderNode parent)
		{
			FeedNode f = new FeedNode(e.GetAttribute("name"), parent, e.GetAttribute("url"));
			f.title = e.GetAttribute("title");
			f.link = e.GetAttribute("link");
			f.description = e.GetAttribute("description");
			f.copyright = e.GetAttribute("copyright");
			f.pubDate = Date(e, "pubDate");
			f.lastBuildDate = Date(e, "lastBuildDate");
			f.lastDownloadTime = Date(e, "lastDownloadTime");
			f.lastWriteTime = Date(e, "lastWriteTime");
			f.enclosures = e.GetAttribute("enclosures") == "True";
			f.status = (FEEDS_DOWNLOAD_STATUS) Enum.Parse(typeof(FEEDS_DOWNLOAD_STATUS), e.GetAttribute("status"));
			f.lastError = (FEEDS_DOWNLOAD_ERROR) Enum.Parse(typeof(FEEDS_DOWNLOAD_ERROR), e.GetAttribute("lastError"));
			f.nextId = int.Parse(e.GetAttribute("nextId"));
			foreach(XmlElement i in e.SelectNodes("item"))
				f.items.Add(ItemNode.Load(i, f));
			return f;
		}

		/// <summary>Writes name, value pairs as attributes: dates as DateTime.ToBinary, others as text; a null is left out.</summary>
		internal static void Attrs(XmlWriter w, params object[] pairs)
		{
			for(int i = 0; i < pairs.Length; i += 2)
				if(pairs[i + 1] != null)
					w.WriteAttributeString((string) pairs[i], pairs[i + 1] is DateTime ? ((DateTime) pairs[i + 1]).ToBinary().ToString(CultureInfo.InvariantCulture)
						: Convert.ToString(pairs[i + 1], CultureInfo.InvariantCulture));
		}
		internal static DateTime Date(XmlElement e, string name)
		{
			return DateTime.FromBinary(long.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture));
		}

		internal static bool Set<T>(ref T field, T value)
		{
			if(EqualityComparer<T>.Default.Equals(field, value))
				return false;
			field = value;
			return true;
		}
	}

	internal class ItemNode : IFeedItem
	{
		internal readonly FeedNode feed;
		internal readonly int id;
		internal readonly string key;
		internal bool isRead;
		internal bool deleted;
		private string title = "", link = "", guid = "", description = "", comments = "", author = "";
		private string enclosure;
		private DateTime pubDate = DateTime.MinValue;

		internal ItemNode(FeedNode feed, int id, string key)
		{
			this.feed = feed;
			this.id = id;
			this.key = key;
		}

		internal bool Update(FeedDocument.Entry e)
		{
			return FeedNode.Set(ref title, e.title) | FeedNode.Set(ref link, e.link) | FeedNode.Set(ref guid, e.guid)
				| FeedNode.Set(ref description, e.description) | FeedNode.Set(ref comments, e.comments)
				| FeedNode.Set(ref author, e.author) | FeedNode.Set(ref enclosure, e.enclosure) | FeedNode.Set(ref pubDate, e.pubDate);
		}

		internal void Save(XmlWriter w)
		{
			w.WriteStartElement("item");
			FeedNode.Attrs(w, "id", id, "key", key, "read", isRead, "title", title, "link", link, "guid", guid, "description", description,
				"comments", comments, "author", author, "enclosure", enclosure, "pubDate", pubDate);
			w.WriteEndElement();
		}
		internal static ItemNode Load(XmlElement e, FeedNode feed)
		{
			ItemNode i = new ItemNode(feed, int.Parse(e.GetAttribute("id")), e.GetAttribute("key"));
			i.isRead = e.GetAttribute("read") == "True";
			i.title = e.GetAttribute("title");
			i.link = e.GetAttribute("link");
			i.guid = e.GetAttribute("guid");
			i.description = e.GetAttribute("description");
			i.comments = e.GetAttribute("comments");
			i.author = e.GetAttribute("author");
			i.enclosure = e.HasAttribute("enclosure") ? e.GetAttribute("enclosure") : null;
			i.pubDate = FeedNode.Date(e, "pubDate");
			return i;
		}

		private T Get<T>(Func<T> value)
		{
			lock(Store.Lock)
			{
				if(deleted || feed.deleted)
					throw Store.Gone();
				return value();
			}
		}

		public string Title { get { return Get(() => title); } }
		public string Link { get { return Get(() => link); } }
		public string Guid { get { return Get(() => guid); } }
		public string Description { get { return Get(() => description); } }
		public DateTime PubDate { get { return Get(() => pubDate); } }
		public string Comments { get { return Get(() => comments); } }
		public string Author { get { return Get(() => author); } }
		// The enclosure's URL; no caller reads members of it.
		public object Enclosure { get { return Get(() => (object) enclosure); } }
		public int LocalId { get { return Get(() => id); } }
		public object Parent { get { return Get(() => feed); } }
		public string DownloadUrl { get { return Get(() => feed.url); } }

		public bool IsRead
		{
			get { return Get(() => isRead); }
			set
			{
				lock(Store.Lock)
				{
					Get(() => 0);
					if(isRead == value)
						return;
					isRead = value;
					feed.RaiseCounts(Ev.UnreadCountChanged);
					Store.Changed();
				}
			}
		}

		public void Delete()
		{
			lock(Store.Lock)
			{
				Get(() => 0);
				deleted = true;
				feed.items.Remove(this);
				feed.RaiseCounts(Ev.ReadCountChanged | Ev.UnreadCountChanged);
				Store.Changed();
			}
		}

		/// <summary>The item as an RSS 2.0 &lt;item&gt;; with the CF extensions also its id and read state.</summary>
		public string Xml(FEEDS_XML_INCLUDE_FLAGS includeFlags)
		{
			lock(Store.Lock)
			{
				Get(() => 0);
				const string cf = "http://www.microsoft.com/schemas/rss/core/2005";
				StringBuilder sb = new StringBuilder();
				XmlWriterSettings ws = new XmlWriterSettings();
				ws.OmitXmlDeclaration = true;
				using(XmlWriter w = XmlWriter.Create(sb, ws))
				{
					w.WriteStartElement("item");
					bool ext = includeFlags == FEEDS_XML_INCLUDE_FLAGS.FXIF_CF_EXTENSIONS;
					if(ext)
						w.WriteAttributeString("xmlns", "cf", null, cf);
					Element(w, "title", title);
					Element(w, "link", link);
					Element(w, "description", description);
					Element(w, "author", author);
					Element(w, "comments", comments);
					Element(w, "guid", guid);
					if(pubDate != DateTime.MinValue)
						Element(w, "pubDate", pubDate.ToString("r", CultureInfo.InvariantCulture));
					if(enclosure != null)
					{
						w.WriteStartElement("enclosure");
						w.WriteAttributeString("url", enclosure);
						w.WriteEndElement();
					}
					if(ext)
					{
						w.WriteElementString("id", cf, id.ToString(CultureInfo.InvariantCulture));
						w.WriteElementString("read", cf, isRead ? "true" : "false");
					}
					w.WriteEndElement();
				}
				return sb.ToString();
			}
		}
		private static void Element(XmlWriter w, string name, string value)
		{
			if(value.Length > 0)
				w.WriteElementString(name, value);
		}
	}
}
