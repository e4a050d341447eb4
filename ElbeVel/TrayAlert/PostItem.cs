using System;
using System.Xml;

namespace ElbeVel.TrayAlert
{
	/// <summary>
	/// One unread post of the notifier's location, read from an item of a GetNews result
	/// (ng:id is the post id). The reader sets Read, Clipped and IsNew; SystemTrayAlerter sends
	/// Read and Clipped to the service when the reader closes.
	/// </summary>
	public class PostItem
	{
		private const string NG_OPML_NS = "http://garbebex.com/schema/opml";

		public string PostID;
		public int FeedID;
		public string FeedTitle;
		public string Title;
		public string Link;
		public string Description;

		// Marked read in the reader, not yet sent.
		public bool Read = false;
		public bool Clipped = false;
		// Not yet shown in the reader.
		public bool IsNew = true;

		public PostItem(LocationFeedInfo feed, XmlElement item)
		{
			PostID = item.GetAttribute("id", NG_OPML_NS);
			FeedID = int.Parse(feed.feedId);
			FeedTitle = feed.text;
			Title = ChildText(item, "title");
			Link = ChildText(item, "link");
			Description = ChildText(item, "description");
		}

		private static string ChildText(XmlElement item, string name)
		{
			XmlNode node = item.SelectSingleNode(name);
			if(node == null)
				return "";
			return node.InnerText.Trim();
		}
	}
}
