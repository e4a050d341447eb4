/*
 * Wraps a COM feed folder, creating, finding and listing the feeds and subfolders inside it and
 * handing each back in a new disposable wrapper. An event sink can be attached through the second
 * constructor. Dispose releases the folder and, when a watcher is set, detaches the events. Two
 * recursive builders turn the folder tree into OPML outlines. Each visits subfolders first, then
 * feeds, and wraps every child in a using block so its COM reference is released once its outline
 * is built.
 */
using System;
using System.Xml;

using Microsoft.Feeds.Interop;

using GarbeBex.Data;

namespace GarbeBex.WebFeedAPI
{
	public partial class FeedFolder : IDisposable
	{
		private IFeedFolder folder;

		/// <summary>
		/// Dispose detaches events only when watcher is non-null. The plain constructor starts it
		/// as null.
		/// </summary>
		private IFeedFolderEvents sink;
		private IFeedFolderEvents_Event watcher;

		internal FeedFolder(object folder)
		{
			this.folder = (IFeedFolder) folder;
			watcher = null;
		}
		internal FeedFolder(object folder, IFeedFolderEvents eventSink)
			: this(folder)
		{
			SetUpEvents(eventSink);
		}
		
		public void Dispose()
		{
			if(folder != null && System.Runtime.InteropServices.Marshal.IsComObject(folder)) System.Runtime.InteropServices.Marshal.ReleaseComObject(folder);
			folder = null;
			if(watcher != null)
			{
				RemoveEvents();
				sink = null;
				watcher = null;
			}
		}

		public Feed CreateFeed(string name, string url)
		{
			// we can not raw dog the name if it has filesystem reserve characters
			return new Feed(folder.CreateFeed(Util.EncodeName(name), url));
		}
		/// <summary>
		/// The name is encoded like in CreateFeed. A name longer than 120 characters, or one
		/// containing a backslash, is therefore stored differently from the text passed in.
		/// </summary>
		public FeedFolder CreateSubfolder(string name) 
		{
			return new FeedFolder(folder.CreateSubfolder(Util.EncodeName(name)));
		}
		public void Delete() 
		{
			folder.Delete();
		}
		public bool ExistsFeed(string name) 
		{
			return folder.ExistsFeed(name);
		}

		public bool ExistsSubfolder(string name) 
		{
			return folder.ExistsSubfolder(name);
		}
		public Feed[] Feeds
		{
			get
			{
				IFeedsEnum fe = (IFeedsEnum) folder.Feeds;
				// The arrays returned by Feeds and Subfolders hold new wrappers that the caller
				// must dispose; the enumerator is released before returning.
				Feed[] feeds = new Feed[fe.Count];
				for(int i=0;i<feeds.Length;i++)
				{
					feeds[i] = new Feed(fe.Item(i));
				}
				if(System.Runtime.InteropServices.Marshal.IsComObject(fe)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fe);
				return feeds;
			}
		}

		public Feed GetFeed(string name) 
		{
			return new Feed(folder.GetFeed(name));
		}
		
		public FeedFolder GetSubfolder(string name) 
		{
			return new FeedFolder(folder.GetSubfolder(name));
		}
		
		public void Move(string bstrPath) 
		{
			folder.Move(bstrPath);
		}
		public void Rename(string name) 
		{
			folder.Rename(name);
		}
		
		public FeedFolder[] Subfolders
		{
			get
			{
				IFeedsEnum fe = (IFeedsEnum) folder.Subfolders;
				FeedFolder[] ff = new FeedFolder[fe.Count];
				for(int i=0;i<ff.Length;i++)
				{
					ff[i] = new FeedFolder(fe.Item(i));
				}
				if(System.Runtime.InteropServices.Marshal.IsComObject(fe)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fe);
				return ff;
			}
		}
		public int TotalItemCount { get { return folder.TotalItemCount; } }
		public int TotalUnreadItemCount { get { return folder.TotalUnreadItemCount; } }

		public string name { get { return folder.Name; } }
		public string path { get { return folder.Path; } }
		/// <summary>
		/// Each read of Parent builds a new wrapper with no event sink, which the caller owns and
		/// must dispose.
		/// </summary>
		public FeedFolder Parent { get { return new FeedFolder(folder.Parent); } }
		
		public System.Xml.XmlElement CreateOutline(System.Xml.XmlDocument owner)
		{
			System.Xml.XmlElement folderOutline = owner.CreateElement("outline");

			// The folder name fills both the text and the title attributes, while a feed outline
			// writes only text and xmlUrl.
			folderOutline.Attributes.Append(owner.CreateAttribute("text")).Value = name;

			folderOutline.Attributes.Append(owner.CreateAttribute("title")).Value = name;

			IFeedsEnum subfolders = (IFeedsEnum) folder.Subfolders;
			IFeedsEnum feeds = (IFeedsEnum) folder.Feeds;
			// Subfolders are recursed before feeds, so a folder's child folders come before its
			// feeds in the output. Each child wrapper releases its COM object when its using block
			// ends.
			for(int i=0; i<subfolders.Count;i++)
			{
				using(FeedFolder f = new FeedFolder(subfolders.Item(i)))
					folderOutline.AppendChild(f.CreateOutline(owner));
			}
			for (int i=0; i<feeds.Count;i++)
			{
				using(Feed f = new Feed(feeds.Item(i)))
					folderOutline.AppendChild(f.CreateOutline(owner));
			}

			// Both enumerators are released only after the loops, because the loops read Count and
			// Item from them on every pass.
			if(System.Runtime.InteropServices.Marshal.IsComObject(subfolders)) System.Runtime.InteropServices.Marshal.ReleaseComObject(subfolders);
			if(System.Runtime.InteropServices.Marshal.IsComObject(feeds)) System.Runtime.InteropServices.Marshal.ReleaseComObject(feeds);
			subfolders = null;
			feeds = null;
			
			return folderOutline;
		}

		public GarbeBex.Data.opmloutline CreateOutline()
		{
			GarbeBex.Data.opmloutline folderOutline = new opmloutline();
			// Only text is set here; unlike the XML overload, this outline gets no title.
			folderOutline.text = folder.Name;
			
			IFeedsEnum subfolders = (IFeedsEnum) folder.Subfolders;
			IFeedsEnum feeds = (IFeedsEnum) folder.Feeds;
			
			// There is one slot per child. For example, 2 subfolders and 3 feeds give 5 slots:
			// folders at indexes 0 and 1, and feeds at indexes 2 to 4.
			folderOutline.outline = new opmloutline[subfolders.Count + feeds.Count];
			// i lives outside the loop so that, once the loop ends, it equals the subfolder count
			// and serves as the offset for the feeds.
			int i=0;
			for(; i<subfolders.Count;i++)
			{
				using(FeedFolder f = new FeedFolder(subfolders.Item(i)))
					folderOutline.outline[i] = f.CreateOutline();
			}
			for (int j=0; j<feeds.Count;j++)
			{
				using(Feed f = new Feed(feeds.Item(j)))
					folderOutline.outline[i+j] = f.CreateOutline();
			}
			
			if(System.Runtime.InteropServices.Marshal.IsComObject(subfolders)) System.Runtime.InteropServices.Marshal.ReleaseComObject(subfolders);
			if(System.Runtime.InteropServices.Marshal.IsComObject(feeds)) System.Runtime.InteropServices.Marshal.ReleaseComObject(feeds);
			subfolders = null;
			feeds = null;
			
			return folderOutline;
		}
	}
}
