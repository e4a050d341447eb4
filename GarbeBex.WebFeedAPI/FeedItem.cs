/*
 * Wraps one COM feed item, exposing its fields as pass-through properties and its raw XML as a
 * parsed element. Dispose releases the COM reference and clears the field.
 */
using System;
using System.Xml;
using Microsoft.Feeds.Interop;

namespace GarbeBex.WebFeedAPI
{
	public class FeedItem : IDisposable
	{
		private IFeedItem item;
		private string guid;

		public FeedItem(object item)
		{
			this.item = (IFeedItem) item;
		}
		
		public void Dispose()
		{
			if(item != null && System.Runtime.InteropServices.Marshal.IsComObject(item)) System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
			item = null;
		}

		public string Author { get { return item.Author; } }
		public string Comments { get { return item.Comments; } }
		public void Delete() { item.Delete(); }
		public string Description { get { return item.Description; } }
		public string DownloadUrl { get { return item.DownloadUrl; } }
		public Object Enclosure { get { return item.Enclosure; } }
		public bool IsRead { get { return item.IsRead; } set { item.IsRead = value; } }
		public string Link { get { return item.Link; } }
		/// <summary>
		/// This returns the raw COM feed interface rather than a Feed wrapper, so it has no
		/// Dispose.
		/// </summary>
		public IFeed Parent { get { return (IFeed) item.Parent; } }
		public DateTime PubDate { get { return item.PubDate; } }
		public string Title { get { return item.Title; } }
		public XmlElement Xml() 
		{ 
			// Asks for the item XML with common feed extensions included. If loading fails, the
			// empty document's DocumentElement is null, so callers get null instead of an
			// exception.
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.LoadXml(item.Xml(FEEDS_XML_INCLUDE_FLAGS.FXIF_CF_EXTENSIONS));
			}
			catch {}
			return doc.DocumentElement;
		}
		public int id { get { return item.LocalId; } }
		public string Guid { get { return item.Guid; } }
	}
}
