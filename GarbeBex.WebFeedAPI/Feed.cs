/*
 * Wraps one COM feed object from the Windows feed store, passing most properties and actions
 * straight through and wrapping returned items and the parent folder in new disposable wrappers.
 * Item enumerators are released as soon as the items are read out of them. Dispose releases the
 * COM reference and clears the field. The two outline builders export only the feed's name and URL
 * for OPML, one as a data object and one as an XML element.
 */
using System;
using Microsoft.Feeds.Interop;

using GarbeBex.Data;

namespace GarbeBex.WebFeedAPI
{
	public class Feed : IDisposable
	{
		private IFeed feed;

		internal Feed(object feed)
		{
			this.feed = (IFeed) feed;
		}
		
		public void Dispose()
		{
			// The wrapper is released only when the field holds a COM object, and nulling the
			// field makes a second Dispose do nothing.
			if(feed != null && System.Runtime.InteropServices.Marshal.IsComObject(feed)) System.Runtime.InteropServices.Marshal.ReleaseComObject(feed);
			feed = null;
		}

		public string Copyright { get { return feed.Copyright; } }
		public bool DownloadEnclosuresAutomatically
		{
			get { return feed.DownloadEnclosuresAutomatically; }
			set { feed.DownloadEnclosuresAutomatically = value; }
		}

		public void Delete() { feed.Delete(); }
		public string Description { get { return feed.Description; } }
		public FEEDS_DOWNLOAD_STATUS DownloadStatus() { return feed.DownloadStatus; }

		public FeedItem GetItem(int id)
		{
			return new FeedItem(feed.GetItem(id));
		}

		public FeedItem this[int index]
		{
			get
			{
				// Each access fetches a fresh enumerator, so every index lookup is a COM round
				// trip. The enumerator is released, but the item passes to the returned FeedItem,
				// which the caller then owns and disposes.
				IFeedsEnum fe = (IFeedsEnum) feed.Items;
				IFeedItem item = (IFeedItem) fe.Item(index);
				if(System.Runtime.InteropServices.Marshal.IsComObject(fe)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fe);
				return new FeedItem(item);
			}
		}

		public FeedItem[] Items
		{
			get 
			{ 
				IFeedsEnum fe = (IFeedsEnum) feed.Items;
				// The array is sized from Count before the loop, and each element wraps one item
				// that the caller must dispose.
				FeedItem[] items = new FeedItem[fe.Count];
				for(int i=0;i<fe.Count;i++)
				{
					items[i] = new FeedItem(fe.Item(i));
				}
				if(System.Runtime.InteropServices.Marshal.IsComObject(fe)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fe);
				return items;
			}
		}
		public DateTime LastBuildDate { get { return feed.LastBuildDate; } }
		public DateTime LastDownloadTime { get { return feed.LastDownloadTime; } }
		public DateTime LastWriteTime { get { return feed.LastWriteTime; } }
		public string Link 
		{ 
			get 
			{
				// Reading Link can throw from the COM side, and any exception yields an empty
				// string instead.
				string val = "";
				try 
				{ 
					val = feed.Link; 
				} 
				catch (Exception)
				{
				}
				return val;
			} 
		}
		public string LocalEnclosurePath { get { return feed.LocalEnclosurePath; } }

		public void MarkAllItemsRead() { feed.MarkAllItemsRead(); }
		public void Move(string bstrPath) { feed.Move(bstrPath); }
		public FeedFolder Parent { get { return new FeedFolder(feed.Parent); } }

		public DateTime PubDate { get { return feed.PubDate; } }
		public void Rename(string name) { feed.Rename(name); }
		public string Title { get { 
				// This uses the same fallback as Link: a failed read returns the empty string.
				string val = "";
				try 
				{ 
					val = feed.Title; 
				} 
				catch (Exception)
				{
				}
				return val;
			} }
		public int UnreadItemCount { get { return feed.UnreadItemCount; }  }
		
		public int itemCount { get { return feed.ItemCount; } }
		public string name { get { return feed.Name; } }
		public string path { get { return feed.Path; } }
		public string url { get { return feed.Url; } set { feed.Url = value; } }

		public opmloutline CreateOutline()
		{
			opmloutline item = new opmloutline();
			item.text = feed.Name;
			item.xmlUrl = feed.Url;
			return item;
		}

		public System.Xml.XmlElement CreateOutline(System.Xml.XmlDocument owner)
		{
			System.Xml.XmlElement item = owner.CreateElement("outline");

			// Reads the name and url properties, so this XML outline carries the same text and
			// xmlUrl as the data-object overload.
			item.Attributes.Append(owner.CreateAttribute("text")).Value = name;
	
			item.Attributes.Append(owner.CreateAttribute("xmlUrl")).Value = url;

			return item;
		}
		
		public void AsyncDownload()
		{
			feed.AsyncDownload();
			
		}
		public void Download()
		{
			feed.Download();
		}
	}
}
