// Stands in for the Windows RSS Platform (msfeeds.dll): the user's feed store (folders, feeds, items), kept on
// disk and shared with other programs, its watchers and the background thread that delivers their events in order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

namespace Microsoft.Feeds.Interop
{
	public class FeedsManagerClass
	{
		public FeedsManagerClass()
		{
			Store.Open(30000, true);
		}

		public object RootFolder { get { return Store.Root; } }

		public bool IsSubscribed(string feedUrl)
		{
			lock(Store.Lock) return Store.FindByUrl(feedUrl) != null;
		}
		public bool ExistsFeed(string feedPath)
		{
			lock(Store.Lock) return Store.FindFeed(feedPath) != null;
		}
		public object GetFeed(string feedPath)
		{
			lock(Store.Lock) return Store.Found(Store.FindFeed(feedPath), feedPath);
		}
		public object GetFeedByUrl(string feedUrl)
		{
			lock(Store.Lock) return Store.Found(Store.FindByUrl(feedUrl), feedUrl);
		}
		public bool ExistsFolder(string folderPath)
		{
			lock(Store.Lock) return Store.FindFolder(folderPath) != null;
		}
		public object GetFolder(string folderPath)
		{
			lock(Store.Lock) return Store.Found(Store.FindFolder(folderPath), folderPath);
		}
		public void DeleteFeed(string feedPath)
		{
			((IFeed) GetFeed(feedPath)).Delete();
		}
		public void DeleteFolder(string folderPath)
		{
			((IFeedFolder) GetFolder(folderPath)).Delete();
		}
		// The stand-in has no scheduler of its own: the setting is kept; "run now" syncs at once.
		public void BackgroundSync(FEEDS_BACKGROUNDSYNC_ACTION action)
		{
			if(action == FEEDS_BACKGROUNDSYNC_ACTION.FBSA_RUNNOW)
				AsyncSyncAll();
			else
				lock(Store.Lock)
				{
					Store.BackgroundSyncEnabled = action == FEEDS_BACKGROUNDSYNC_ACTION.FBSA_ENABLE;
					Store.Changed();
				}
		}
		public void AsyncSyncAll()
		{
			lock(Store.Lock)
			{
				foreach(FeedNode f in Store.AllFeeds(Store.Root))
					f.AsyncDownload();
			}
		}
	}

	/// <summary>Event numbers: the index of each event in IFeedFolderEvents (1-6 folder events, 7-15 feed events).</summary>
	internal static class Ev
	{
		internal const int Error = 0, FolderAdded = 1, FolderDeleted = 2, FolderRenamed = 3, FolderMovedFrom = 4,
			FolderMovedTo = 5, FolderItemCountChanged = 6, FeedAdded = 7, FeedDeleted = 8, FeedRenamed = 9,
			FeedUrlChanged = 10, FeedMovedFrom = 11, FeedMovedTo = 12, FeedDownloading = 13,
			FeedDownloadCompleted = 14, FeedItemCountChanged = 15;
		// FEEDS_EVENTS_ITEM_COUNT_FLAGS
		internal const int ReadCountChanged = 1, UnreadCountChanged = 2;
	}

	internal static class Store
	{
		internal static readonly object Lock = new object();
		internal static readonly FolderNode Root = new FolderNode("", null);
		internal static bool BackgroundSyncEnabled = true;
		internal static readonly List<Watcher> Watchers = new List<Watcher>();
		// The store's folder: LocalApplicationData\Microsoft\Feeds, under Mono $XDG_DATA_HOME or ~/.local/share.
		internal static string Dir;
		private static FileStream lockFile;
		private static bool keeper;

		/// <summary>
		/// At the first use in the process: the process that holds the lock on store.lock keeps the store: it
		/// loads store.xml, saves it after each change and, when it serves, applies the changes other programs
		/// (stubs/bin/feeds) leave in requests\ through the same methods, so its watchers hear of them as of its
		/// own. Waits up to waitMs for another program's short hold; a process that gets no lock (a second
		/// ElbeVel) reads the store and keeps its changes to itself. Returns whether this process keeps it.
		/// </summary>
		internal static bool Open(int waitMs, bool serve)
		{
			lock(Lock)
			{
				if(Dir != null)
					return keeper;
				Dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Feeds");
				Directory.CreateDirectory(Path.Combine(Dir, "requests"));
				lockFile = new FileStream(Path.Combine(Dir, "store.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				DateTime end = DateTime.UtcNow.AddMilliseconds(waitMs);
				while(!TryKeep() && DateTime.UtcNow < end)
					Thread.Sleep(100);
				if(!serve)
					return keeper;
				// A process that gets no lock reads store.xml only here and never again, so it
				// never sees what other programs change later. In the Windows RSS Platform, by
				// contrast, every program works on the one shared Common Feed List.
				if(!keeper)
					Load();
				else
				{
					Thread t = new Thread(Serve);
					t.IsBackground = true;
					t.Name = "Feeds requests";
					t.Start();
				}
				return keeper;
			}
		}

		/// <summary>Under the lock: takes the store when no other process keeps it, and loads it.</summary>
		internal static bool TryKeep()
		{
			try
			{
				lockFile.Lock(0, 1);
			}
			catch(IOException)
			{
				return false;
			}
			keeper = true;
			Load();
			return true;
		}

		private static void Load()
		{
			string file = Path.Combine(Dir, "store.xml");
			if(!File.Exists(file))
				return;
			XmlDocument d = new XmlDocument();
			d.Load(file);
			BackgroundSyncEnabled = d.DocumentElement.GetAttribute("backgroundSync") != "false";
			Root.Load(d.DocumentElement);
		}

		/// <summary>Called under the lock after each change: the keeper writes the whole store anew.</summary>
		internal static void Changed()
		{
			// A process that does not keep the store never writes its changes, so they are lost
			// when it ends and no other program sees them. The Windows RSS Platform, by contrast,
			// keeps every program's changes in the shared store.
			if(!keeper)
				return;
			string file = Path.Combine(Dir, "store.xml"), tmp = file + ".tmp";
			XmlWriterSettings ws = new XmlWriterSettings();
			ws.Indent = true;
			using(XmlWriter w = XmlWriter.Create(tmp, ws))
			{
				w.WriteStartElement("feeds");
				w.WriteAttributeString("backgroundSync", BackgroundSyncEnabled ? "true" : "false");
				Root.Save(w);
				w.WriteEndElement();
			}
			if(File.Exists(file))
				File.Replace(tmp, file, null);
			else
				File.Move(tmp, file);
		}

		/// <summary>The keeper's loop over requests\: NAME.req (the command's arguments, one a line) becomes NAME.run
		/// while it is applied and NAME.out (exit code, then the output) when done.</summary>
		private static void Serve()
		{
			string dir = Path.Combine(Dir, "requests");
			while(true)
			{
				try
				{
					foreach(string req in Directory.GetFiles(dir, "*.req").OrderBy(f => f, StringComparer.Ordinal))
					{
						string run = Path.ChangeExtension(req, ".run"), tmp = Path.ChangeExtension(req, ".tmp");
						File.Move(req, run);
						StringWriter o = new StringWriter();
						int code = FeedsCommand.Run(File.ReadAllLines(run), o);
						File.WriteAllText(tmp, code + "\n" + o);
						File.Move(tmp, Path.ChangeExtension(req, ".out"));
						File.Delete(run);
					}
				}
				catch(Exception)
				{
				}
				Thread.Sleep(200);
			}
		}

		internal static bool Same(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}
		internal static string Join(string parent, string name)
		{
			return parent.Length == 0 ? name : parent + "\\" + name;
		}
		internal static object Found(object node, string what)
		{
			if(node == null)
				throw new COMException("The system cannot find the file specified: " + what, unchecked((int) 0x80070002));
			return node;
		}
		internal static Exception Gone()
		{
			return new COMException("The item was deleted", unchecked((int) 0x80070002));
		}
		internal static void CheckName(string name)
		{
			if(string.IsNullOrEmpty(name) || name.IndexOf('\\') >= 0)
				throw new ArgumentException("Invalid name: " + name);
		}
		internal static void CheckUrl(string url)
		{
			Uri u;
			if(url == null || !Uri.TryCreate(url, UriKind.Absolute, out u))
				throw new ArgumentException("Invalid URL: " + url);
			FeedNode other = FindByUrl(url);
			if(other != null)
				throw new COMException("Already subscribed: " + url, unchecked((int) 0x800700B7));
		}

		internal static FolderNode FindFolder(string path)
		{
			if(path == null)
				return null;
			FolderNode f = Root;
			if(path.Length == 0)
				return f;
			foreach(string part in path.Split('\\'))
			{
				f = f.Sub(part);
				if(f == null)
					return null;
			}
			return f;
		}
		internal static FeedNode FindFeed(string path)
		{
			if(string.IsNullOrEmpty(path))
				return null;
			int i = path.LastIndexOf('\\');
			FolderNode f = i < 0 ? Root : FindFolder(path.Substring(0, i));
			return f == null ? null : f.FeedNamed(path.Substring(i + 1));
		}
		internal static FeedNode FindByUrl(string url)
		{
			foreach(FeedNode f in AllFeeds(Root))
				if(string.Equals(f.url, url, StringComparison.Ordinal))
					return f;
			return null;
		}
		internal static List<FeedNode> AllFeeds(FolderNode from)
		{
			List<FeedNode> all = new List<FeedNode>(from.feeds);
			foreach(FolderNode sub in from.folders)
				all.AddRange(AllFeeds(sub));
			return all;
		}

		/// <summary>
		/// Called under the lock: queues the event for every watcher whose scope and mask cover it,
		/// with the handlers hooked at this moment.
		/// </summary>
		internal static void Raise(int ev, string path, string oldPath, params object[] args)
		{
			foreach(Watcher w in Watchers)
			{
				Delegate d = w.handlers[ev];
				if(d != null && w.Covers(ev, path, oldPath))
					Dispatcher.Post(w, ev, d, args);
			}
		}
	}

	internal static class Dispatcher
	{
		private class Pending
		{
			internal Watcher watcher;
			internal int ev;
			internal Delegate handlers;
			internal object[] args;
		}
		private static readonly Queue<Pending> queue = new Queue<Pending>();
		private static Thread thread;

		internal static void Post(Watcher w, int ev, Delegate d, object[] args)
		{
			lock(queue)
			{
				queue.Enqueue(new Pending { watcher = w, ev = ev, handlers = d, args = args });
				if(thread == null)
				{
					thread = new Thread(Run);
					thread.IsBackground = true;
					thread.Name = "Feeds events";
					thread.Start();
				}
				Monitor.Pulse(queue);
			}
		}

		private static void Run()
		{
			while(true)
			{
				Pending p;
				lock(queue)
				{
					while(queue.Count == 0)
						Monitor.Wait(queue);
					p = queue.Dequeue();
				}
				foreach(Delegate h in p.handlers.GetInvocationList())
				{
					// A handler removed since the change gets nothing.
					if(!p.watcher.Has(p.ev, h))
						continue;
					try
					{
						h.DynamicInvoke(p.args);
					}
					catch(Exception)
					{
					}
				}
			}
		}
	}

	internal class Watcher : IFeedFolderEvents_Event
	{
		private readonly FolderNode folder;
		private readonly FEEDS_EVENTS_SCOPE scope;
		private readonly FEEDS_EVENTS_MASK mask;
		internal readonly Delegate[] handlers = new Delegate[16];

		internal Watcher(FolderNode folder, FEEDS_EVENTS_SCOPE scope, FEEDS_EVENTS_MASK mask)
		{
			this.folder = folder;
			this.scope = scope;
			this.mask = mask;
		}

		private void Add(int ev, Delegate d)
		{
			lock(Store.Lock)
			{
				handlers[ev] = Delegate.Combine(handlers[ev], d);
				if(!Store.Watchers.Contains(this))
					Store.Watchers.Add(this);
			}
		}
		private void Remove(int ev, Delegate d)
		{
			lock(Store.Lock)
			{
				handlers[ev] = Delegate.Remove(handlers[ev], d);
				if(handlers.All(h => h == null))
					Store.Watchers.Remove(this);
			}
		}
		internal bool Has(int ev, Delegate d)
		{
			lock(Store.Lock)
				return handlers[ev] != null && Array.IndexOf(handlers[ev].GetInvocationList(), d) >= 0;
		}

		internal bool Covers(int ev, string path, string oldPath)
		{
			if(folder.deleted)
				return false;
			if(ev >= Ev.FolderAdded && ev <= Ev.FolderItemCountChanged && (mask & FEEDS_EVENTS_MASK.FEM_FOLDEREVENTS) == 0)
				return false;
			if(ev >= Ev.FeedAdded && (mask & FEEDS_EVENTS_MASK.FEM_FEEDEVENTS) == 0)
				return false;
			string fp = folder.FullPath;
			return InScope(fp, path) || (oldPath != null && InScope(fp, oldPath));
		}
		private bool InScope(string fp, string p)
		{
			if(Store.Same(p, fp))
				return true;
			int i = p.LastIndexOf('\\');
			string parent = i < 0 ? "" : p.Substring(0, i);
			if(scope == FEEDS_EVENTS_SCOPE.FES_SELF_ONLY)
				return false;
			if(scope == FEEDS_EVENTS_SCOPE.FES_SELF_AND_CHILDREN_ONLY)
				return Store.Same(parent, fp);
			return fp.Length == 0 || p.StartsWith(fp + "\\", StringComparison.OrdinalIgnoreCase);
		}

		public event IFeedFolderEvents_ErrorEventHandler Error { add { Add(Ev.Error, value); } remove { Remove(Ev.Error, value); } }
		public event IFeedFolderEvents_FolderAddedEventHandler FolderAdded { add { Add(Ev.FolderAdded, value); } remove { Remove(Ev.FolderAdded, value); } }
		public event IFeedFolderEvents_FolderDeletedEventHandler FolderDeleted { add { Add(Ev.FolderDeleted, value); } remove { Remove(Ev.FolderDeleted, value); } }
		public event IFeedFolderEvents_FolderRenamedEventHandler FolderRenamed { add { Add(Ev.FolderRenamed, value); } remove { Remove(Ev.FolderRenamed, value); } }
		public event IFeedFolderEvents_FolderMovedFromEventHandler FolderMovedFrom { add { Add(Ev.FolderMovedFrom, value); } remove { Remove(Ev.FolderMovedFrom, value); } }
		public event IFeedFolderEvents_FolderMovedToEventHandler FolderMovedTo { add { Add(Ev.FolderMovedTo, value); } remove { Remove(Ev.FolderMovedTo, value); } }
		public event IFeedFolderEvents_FolderItemCountChangedEventHandler FolderItemCountChanged { add { Add(Ev.FolderItemCountChanged, value); } remove { Remove(Ev.FolderItemCountChanged, value); } }
		public event IFeedFolderEvents_FeedAddedEventHandler FeedAdded { add { Add(Ev.FeedAdded, value); } remove { Remove(Ev.FeedAdded, value); } }
		public event IFeedFolderEvents_FeedDeletedEventHandler FeedDeleted { add { Add(Ev.FeedDeleted, value); } remove { Remove(Ev.FeedDeleted, value); } }
		public event IFeedFolderEvents_FeedRenamedEventHandler FeedRenamed { add { Add(Ev.FeedRenamed, value); } remove { Remove(Ev.FeedRenamed, value); } }
		public event IFeedFolderEvents_FeedUrlChangedEventHandler FeedUrlChanged { add { Add(Ev.FeedUrlChanged, value); } remove { Remove(Ev.FeedUrlChanged, value); } }
		public event IFeedFolderEvents_FeedMovedFromEventHandler FeedMovedFrom { add { Add(Ev.FeedMovedFrom, value); } remove { Remove(Ev.FeedMovedFrom, value); } }
		public event IFeedFolderEvents_FeedMovedToEventHandler FeedMovedTo { add { Add(Ev.FeedMovedTo, value); } remove { Remove(Ev.FeedMovedTo, value); } }
		public event IFeedFolderEvents_FeedDownloadingEventHandler FeedDownloading { add { Add(Ev.FeedDownloading, value); } remove { Remove(Ev.FeedDownloading, value); } }
		public event IFeedFolderEvents_FeedDownloadCompletedEventHandler FeedDownloadCompleted { add { Add(Ev.FeedDownloadCompleted, value); } remove { Remove(Ev.FeedDownloadCompleted, value); } }
		public event IFeedFolderEvents_FeedItemCountChangedEventHandler FeedItemCountChanged { add { Add(Ev.FeedItemCountChanged, value); } remove { Remove(Ev.FeedItemCountChanged, value); } }
	}

	internal class SnapshotEnum : IFeedsEnum
	{
		private readonly object[] items;

		internal SnapshotEnum(IEnumerable<object> items)
		{
			this.items = items.ToArray();
		}
		public int Count { get { return items.Length; } }
		public object Item(int index) { return items[index]; }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	internal class FolderNode : IFeedFolder
	{
		internal string name;
		internal FolderNode parent;
		internal bool deleted;
		internal readonly List<FolderNode> folders = new List<FolderNode>();
		internal readonly List<FeedNode> feeds = new List<FeedNode>();

		internal FolderNode(string name, FolderNode parent)
		{
			this.name = name;
			this.parent = parent;
		}

		internal string FullPath { get { return parent == null ? "" : Store.Join(parent.FullPath, name); } }
		internal FolderNode Sub(string n) { return folders.Find(f => Store.Same(f.name, n)); }
		internal FeedNode FeedNamed(string n) { return feeds.Find(f => Store.Same(f.name, n)); }
		// Feeds and folders share one name space in a folder, as files and directories do.
		internal bool Taken(string n, object except)
		{
			return folders.Exists(f => f != except && Store.Same(f.name, n)) || feeds.Exists(f => f != except && Store.Same(f.name, n));
		}
		private void Check()
		{
			if(deleted)
				throw Store.Gone();
		}
		private void CheckNotRoot()
		{
			Check();
			if(parent == null)
				throw new InvalidOperationException("The root folder cannot be changed");
		}
		internal void MarkDeleted()
		{
			deleted = true;
			foreach(FeedNode f in feeds)
				f.MarkDeleted();
			foreach(FolderNode f in folders)
				f.MarkDeleted();
		}

		public object Feeds
		{
			get { lock(Store.Lock) { Check(); return new SnapshotEnum(feeds.OrderBy(f => f.name, StringComparer.OrdinalIgnoreCase)); } }
		}
		public object Subfolders
		{
			get { lock(Store.Lock) { Check(); return new SnapshotEnum(folders.OrderBy(f => f.name, StringComparer.OrdinalIgnoreCase)); } }
		}

		public object CreateFeed(string feedName, string feedUrl)
		{
			lock(Store.Lock)
			{
				Check();
				Store.CheckName(feedName);
				if(Taken(feedName, null))
					throw new COMException("Already exists: " + feedName, unchecked((int) 0x800700B7));
				Store.CheckUrl(feedUrl);
				FeedNode f = new FeedNode(feedName, this, feedUrl);
				feeds.Add(f);
				string p = f.FullPath;
				Store.Raise(Ev.FeedAdded, p, null, p);
				Store.Changed();
				return f;
			}
		}
		public object CreateSubfolder(string folderName)
		{
			lock(Store.Lock)
			{
				Check();
				Store.CheckName(folderName);
				if(Taken(folderName, null))
					throw new COMException("Already exists: " + folderName, unchecked((int) 0x800700B7));
				FolderNode f = new FolderNode(folderName, this);
				folders.Add(f);
				string p = f.FullPath;
				Store.Raise(Ev.FolderAdded, p, null, p);
				Store.Changed();
				return f;
			}
		}
		public bool ExistsFeed(string feedName)
		{
			lock(Store.Lock) { Check(); return FeedNamed(feedName) != null; }
		}
		public object GetFeed(string feedName)
		{
			lock(Store.Lock) { Check(); return Store.Found(FeedNamed(feedName), feedName); }
		}
		public bool ExistsSubfolder(string folderName)
		{
			lock(Store.Lock) { Check(); return Sub(folderName) != null; }
		}
		public object GetSubfolder(string folderName)
		{
			lock(Store.Lock) { Check(); return Store.Found(Sub(folderName), folderName); }
		}

		/// <summary>Deletes the folder with all below it; one FolderDeleted tells of it.</summary>
		public void Delete()
		{
			lock(Store.Lock)
			{
				CheckNotRoot();
				string p = FullPath;
				MarkDeleted();
				parent.folders.Remove(this);
				Store.Raise(Ev.FolderDeleted, p, null, p);
				Store.Changed();
			}
		}

		public string Name { get { lock(Store.Lock) { Check(); return name; } } }
		public string Path { get { lock(Store.Lock) { Check(); return FullPath; } } }
		public object Parent { get { lock(Store.Lock) { Check(); return parent; } } }
		public bool IsRoot { get { return parent == null; } }

		public void Rename(string folderName)
		{
			lock(Store.Lock)
			{
				CheckNotRoot();
				Store.CheckName(folderName);
				if(folderName == name)
					return;
				if(parent.Taken(folderName, this))
					throw new COMException("Already exists: " + folderName, unchecked((int) 0x800700B7));
				string old = FullPath;
				name = folderName;
				string p = FullPath;
				Store.Raise(Ev.FolderRenamed, p, old, p, old);
				Store.Changed();
			}
		}

		public void Move(string newParentPath)
		{
			lock(Store.Lock)
			{
				CheckNotRoot();
				FolderNode dest = (FolderNode) Store.Found(Store.FindFolder(newParentPath), newParentPath);
				if(dest == parent)
					return;
				for(FolderNode x = dest; x != null; x = x.parent)
					if(x == this)
						throw new InvalidOperationException("A folder cannot move into itself");
				if(dest.Taken(name, null))
					throw new COMException("Already exists: " + name, unchecked((int) 0x800700B7));
				string old = FullPath;
				parent.folders.Remove(this);
				dest.folders.Add(this);
				parent = dest;
				string p = FullPath;
				Store.Raise(Ev.FolderMovedFrom, p, old, p, old);
				Store.Raise(Ev.FolderMovedTo, p, old, p, old);
				Store.Changed();
			}
		}

		public int TotalItemCount
		{
			get { lock(Store.Lock) { Check(); return Store.AllFeeds(this).Sum(f => f.items.Count); } }
		}
		public int TotalUnreadItemCount
		{
			get { lock(Store.Lock) { Check(); return Store.AllFeeds(this).Sum(f => f.Unread); } }
		}

		public object GetWatcher(FEEDS_EVENTS_SCOPE scope, FEEDS_EVENTS_MASK mask)
		{
			lock(Store.Lock) { Check(); return new Watcher(this, scope, mask); }
		}

		/// <summary>The folders and feeds below this one as &lt;folder name&gt; and &lt;feed&gt; elements.</summary>
		internal void Save(XmlWriter w)
		{
			foreach(FolderNode f in folders)
			{
				w.WriteStartElement("folder");
				w.WriteAttributeString("name", f.name);
				f.Save(w);
				w.WriteEndElement();
			}
			foreach(FeedNode f in feeds)
				f.Save(w);
		}
		internal void Load(XmlElement e)
		{
			foreach(XmlElement c in e.SelectNodes("folder"))
			{
				FolderNode f = new FolderNode(c.GetAttribute("name"), this);
				folders.Add(f);
				f.Load(c);
			}
			foreach(XmlElement c in e.SelectNodes("feed"))
				feeds.Add(FeedNode.Load(c, this));
		}
	}
}
