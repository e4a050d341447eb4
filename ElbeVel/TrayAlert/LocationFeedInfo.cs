using System;
using System.Xml;

namespace ElbeVel.TrayAlert
{
	/// <summary>
	/// One feed of a GetSubscriptionList result as the Feed Manager lists it: built from an
	/// outline with an xmlUrl. feedId is the outline's ng:id (as text; the Feed Manager parses it
	/// when it sends an ADD or DELETE). action records what is to be sent for the feed.
	/// </summary>
	public class LocationFeedInfo
	{
		public enum LocationFeedAction
		{
			NONE,
			ADD,
			DELETE
		}

		private const string NG_OPML_NS = "http://garbebex.com/schema/opml";

		public string xmlUrl;
		public string text;
		public string feedId;
		public LocationFeedAction action = LocationFeedAction.NONE;

		public LocationFeedInfo(XmlElement outline)
		{
			xmlUrl = outline.GetAttribute("xmlUrl");
			// The caption is the outline's text, else its title, else the feed's address.
			text = outline.GetAttribute("text");
			if(text.Length == 0)
				text = outline.GetAttribute("title");
			if(text.Length == 0)
				text = xmlUrl;
			feedId = outline.GetAttribute("id", NG_OPML_NS);
		}
	}
}
