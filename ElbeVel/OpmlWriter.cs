using System;
using System.Collections;
using System.Xml;

namespace ElbeVel
{
	/// <summary>
	/// Builds a plain OPML document (&lt;opml version&gt;&lt;head&gt;&lt;title/&gt;&lt;/head&gt;&lt;body&gt;...)
	/// outline by outline: folders are nested outlines without xmlUrl, subscriptions outlines
	/// with xmlUrl. MergeManager uses it for the master OPML it sends with MergeSubscriptions.
	/// An EndFolder without a matching StartFolder is ignored.
	/// </summary>
	internal class OpmlWriter
	{
		private XmlDocument opmlDoc;
		private Stack parents;

		public OpmlWriter()
		{
			opmlDoc = new XmlDocument();
			parents = new Stack();
		}

		public XmlDocument OpmlDoc
		{
			get { return opmlDoc; }
		}

		public void StartOpmlDoc()
		{
			opmlDoc = new XmlDocument();
			parents.Clear();
			XmlElement opml = opmlDoc.CreateElement("opml");
			opml.SetAttribute("version", "1.1");
			opmlDoc.AppendChild(opml);
			XmlElement head = opmlDoc.CreateElement("head");
			head.AppendChild(opmlDoc.CreateElement("title"));
			opml.AppendChild(head);
			XmlElement body = opmlDoc.CreateElement("body");
			opml.AppendChild(body);
			parents.Push(body);
		}

		public void StartFolder(string text)
		{
			XmlElement folder = opmlDoc.CreateElement("outline");
			folder.SetAttribute("text", text);
			folder.SetAttribute("title", text);
			Current.AppendChild(folder);
			parents.Push(folder);
		}

		public void EndFolder()
		{
			if(parents.Count > 1)
			{
				parents.Pop();
			}
		}

		/// <summary>
		/// Empty optional values (htmlUrl, description) are left out.
		/// </summary>
		public void AddSubscription(string text, string title, string htmlUrl, string xmlUrl, string description)
		{
			XmlElement feed = opmlDoc.CreateElement("outline");
			feed.SetAttribute("text", text);
			feed.SetAttribute("title", title);
			if(htmlUrl != null && htmlUrl.Length > 0)
			{
				feed.SetAttribute("htmlUrl", htmlUrl);
			}
			feed.SetAttribute("xmlUrl", xmlUrl);
			if(description != null && description.Length > 0)
			{
				feed.SetAttribute("description", description);
			}
			Current.AppendChild(feed);
		}

		/// <summary>
		/// Closes any folders still open.
		/// </summary>
		public void CloseOpmlDoc()
		{
			while(parents.Count > 1)
			{
				parents.Pop();
			}
		}

		private XmlElement Current
		{
			get
			{
				if(parents.Count == 0)
				{
					StartOpmlDoc();
				}
				return (XmlElement)parents.Peek();
			}
		}
	}
}
