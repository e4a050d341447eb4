// Stands in for the Windows RSS Platform (msfeeds.dll): fetching a feed over WebRequest and reading
// RSS 2.0, RSS 1.0 and Atom 1.0 into channel values and entries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace Microsoft.Feeds.Interop
{
	internal class FeedDocument
	{
		private const int MaxBytes = 4 * 1024 * 1024;
		private const int TimeoutMs = 45000;
		private const string Rdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		private const string Rss1 = "http://purl.org/rss/1.0/";
		private const string Atom = "http://www.w3.org/2005/Atom";
		private const string Dc = "http://purl.org/dc/elements/1.1/";

		internal class Entry
		{
			internal string title, link, guid, description, comments, author, enclosure;
			internal DateTime pubDate;

			// Identity across downloads: guid, else link, else title and date.
			internal string Key
			{
				get
				{
					if(guid.Length > 0) return "g:" + guid;
					if(link.Length > 0) return "l:" + link;
					return "t:" + title + "|" + pubDate.Ticks;
				}
			}
		}

		internal string title, link, description, copyright;
		internal DateTime pubDate, lastBuildDate;
		internal readonly List<Entry> entries = new List<Entry>();

		/// <summary>Fetches and reads the feed; returns null with the error when it fails.</summary>
		internal static FeedDocument Download(string url, out FEEDS_DOWNLOAD_ERROR err)
		{
			byte[] body;
			try
			{
				body = Fetch(url, out err);
			}
			catch(Exception)
			{
				err = FEEDS_DOWNLOAD_ERROR.FDE_DOWNLOAD_FAILED;
				return null;
			}
			if(body == null)
				return null;
			XmlDocument xml = new XmlDocument();
			XmlReaderSettings rs = new XmlReaderSettings();
			rs.DtdProcessing = DtdProcessing.Prohibit;
			rs.XmlResolver = null;
			try
			{
				using(XmlReader r = XmlReader.Create(new MemoryStream(body), rs))
					xml.Load(r);
			}
			catch(XmlException)
			{
				err = Encoding.UTF8.GetString(body).IndexOf("<!DOCTYPE", StringComparison.Ordinal) >= 0
					? FEEDS_DOWNLOAD_ERROR.FDE_UNSUPPORTED_DTD : FEEDS_DOWNLOAD_ERROR.FDE_INVALID_FEED_FORMAT;
				return null;
			}
			FeedDocument doc = Read(xml.DocumentElement);
			err = doc == null ? FEEDS_DOWNLOAD_ERROR.FDE_INVALID_FEED_FORMAT : FEEDS_DOWNLOAD_ERROR.FDE_NONE;
			return doc;
		}

		private static byte[] Fetch(string url, out FEEDS_DOWNLOAD_ERROR err)
		{
			WebRequest req = WebRequest.Create(url);
			req.Timeout = TimeoutMs;
			HttpWebRequest http = req as HttpWebRequest;
			if(http != null)
			{
				http.ReadWriteTimeout = TimeoutMs;
				http.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			}
			try
			{
				using(WebResponse resp = req.GetResponse())
				using(Stream s = resp.GetResponseStream())
				{
					MemoryStream ms = new MemoryStream();
					byte[] buf = new byte[8192];
					int n;
					while((n = s.Read(buf, 0, buf.Length)) > 0)
					{
						ms.Write(buf, 0, n);
						if(ms.Length > MaxBytes)
						{
							err = FEEDS_DOWNLOAD_ERROR.FDE_DOWNLOAD_SIZE_LIMIT_EXCEEDED;
							return null;
						}
					}
					err = FEEDS_DOWNLOAD_ERROR.FDE_NONE;
					return ms.ToArray();
				}
			}
			catch(WebException e)
			{
				HttpWebResponse r = e.Response as HttpWebResponse;
				err = FEEDS_DOWNLOAD_ERROR.FDE_DOWNLOAD_FAILED;
				if(r != null)
				{
					if(r.StatusCode == HttpStatusCode.Unauthorized || r.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
						err = FEEDS_DOWNLOAD_ERROR.FDE_UNSUPPORTED_AUTH;
					r.Close();
				}
				return null;
			}
		}

		private static FeedDocument Read(XmlElement root)
		{
			FeedDocument d = new FeedDocument();
			if(root.LocalName == "rss" && root.NamespaceURI.Length == 0)
			{
				XmlElement ch = Child(root, "channel", "");
				if(ch == null)
					return null;
				d.Channel(ch, "", Text(ch, "copyright", ""), Text(ch, "pubDate", "", Dc, "date"), Text(ch, "lastBuildDate", ""));
				foreach(XmlElement i in Children(ch, "item", ""))
				{
					XmlElement enc = Child(i, "enclosure", "");
					d.Add(i, "", Text(i, "guid", ""), Text(i, "author", "", Dc, "creator"), Text(i, "comments", ""),
						Text(i, "pubDate", "", Dc, "date"), enc == null ? null : enc.GetAttribute("url"));
				}
				return d;
			}
			if(root.LocalName == "RDF" && root.NamespaceURI == Rdf)
			{
				XmlElement ch = Child(root, "channel", Rss1);
				if(ch == null)
					return null;
				d.Channel(ch, Rss1, Text(ch, "rights", Dc), Text(ch, "date", Dc), "");
				foreach(XmlElement i in Children(root, "item", Rss1))
					d.Add(i, Rss1, i.GetAttribute("about", Rdf), Text(i, "creator", Dc), "", Text(i, "date", Dc), null);
				return d;
			}
			// Only the Atom 1.0 namespace is read here, so an Atom 0.3 feed ends as
			// FDE_INVALID_FEED_FORMAT in this stub, unlike the Windows RSS Platform, which also
			// reads Atom 0.3.
			if(root.LocalName == "feed" && root.NamespaceURI == Atom)
			{
				d.title = Text(root, "title", Atom);
				d.link = AtomLink(root, "alternate");
				d.description = Text(root, "subtitle", Atom);
				d.copyright = Text(root, "rights", Atom);
				d.pubDate = DateTime.MinValue;
				d.lastBuildDate = ParseDate(Text(root, "updated", Atom));
				foreach(XmlElement e in Children(root, "entry", Atom))
				{
					Entry n = new Entry();
					n.title = Text(e, "title", Atom);
					n.link = AtomLink(e, "alternate");
					n.guid = Text(e, "id", Atom);
					if(n.guid.Length == 0)
						n.guid = n.link;
					n.description = Text(e, "summary", Atom);
					if(n.description.Length == 0)
						n.description = Text(e, "content", Atom);
					XmlElement author = Child(e, "author", Atom);
					n.author = author == null ? "" : Text(author, "name", Atom);
					n.comments = AtomLink(e, "replies");
					string date = Text(e, "published", Atom);
					n.pubDate = ParseDate(date.Length > 0 ? date : Text(e, "updated", Atom));
					string enc = AtomLink(e, "enclosure");
					n.enclosure = enc.Length > 0 ? enc : null;
					d.entries.Add(n);
				}
				return d;
			}
			return null;
		}

		private void Channel(XmlElement ch, string ns, string rights, string date, string buildDate)
		{
			title = Text(ch, "title", ns);
			link = Text(ch, "link", ns);
			description = Text(ch, "description", ns);
			copyright = rights.Length > 0 ? rights : Text(ch, "rights", Dc);
			pubDate = ParseDate(date);
			lastBuildDate = ParseDate(buildDate);
		}

		private void Add(XmlElement i, string ns, string guid, string author, string comments, string date, string enclosure)
		{
			Entry n = new Entry();
			n.title = Text(i, "title", ns);
			n.link = Text(i, "link", ns);
			n.guid = guid;
			n.description = Text(i, "description", ns);
			n.author = author;
			n.comments = comments;
			n.pubDate = ParseDate(date);
			n.enclosure = string.IsNullOrEmpty(enclosure) ? null : enclosure;
			entries.Add(n);
		}

		private static IEnumerable<XmlElement> Children(XmlElement parent, string name, string ns)
		{
			foreach(XmlNode n in parent.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if(e != null && e.LocalName == name && e.NamespaceURI == ns)
					yield return e;
			}
		}
		private static XmlElement Child(XmlElement parent, string name, string ns)
		{
			foreach(XmlElement e in Children(parent, name, ns))
				return e;
			return null;
		}
		/// <summary>The text of the first child named (name, ns), else of the fallback (ns2, name2); "" when absent.</summary>
		private static string Text(XmlElement parent, string name, string ns, string ns2 = null, string name2 = null)
		{
			XmlElement e = Child(parent, name, ns);
			if(e == null && ns2 != null)
				e = Child(parent, name2, ns2);
			return e == null ? "" : e.InnerText.Trim();
		}
		private static string AtomLink(XmlElement parent, string rel)
		{
			foreach(XmlElement l in Children(parent, "link", Atom))
			{
				string r = l.GetAttribute("rel");
				if(r == rel || (r.Length == 0 && rel == "alternate"))
					return l.GetAttribute("href");
			}
			return "";
		}

		private static readonly string[] Zones = { "GMT", "0", "UT", "0", "UTC", "0", "Z", "0", "EST", "-5", "EDT", "-4",
			"CST", "-6", "CDT", "-5", "MST", "-7", "MDT", "-6", "PST", "-8", "PDT", "-7" };

		/// <summary>RFC 822 (RSS 2.0) or ISO 8601 (Atom, dc:date), as UTC; MinValue when absent or unreadable.</summary>
		internal static DateTime ParseDate(string s)
		{
			s = s.Trim();
			if(s.Length == 0)
				return DateTime.MinValue;
			string[] parts = s.Substring(s.IndexOf(',') + 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			DateTime d;
			if(parts.Length >= 4 && DateTime.TryParseExact(string.Join(" ", parts, 0, 4), new string[] { "d MMM yyyy HH:mm:ss", "d MMM yyyy HH:mm", "d MMM yy HH:mm:ss", "d MMM yy HH:mm" },
				CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
			{
				TimeSpan offset = TimeSpan.Zero;
				string zone = parts.Length > 4 ? parts[4] : "GMT";
				int i = Array.IndexOf(Zones, zone.ToUpperInvariant());
				int hhmm;
				if(i >= 0 && i % 2 == 0)
					offset = TimeSpan.FromHours(int.Parse(Zones[i + 1], CultureInfo.InvariantCulture));
				else if(zone.Length == 5 && int.TryParse(zone, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out hhmm))
					offset = new TimeSpan(hhmm / 100, hhmm % 100, 0);
				return DateTime.SpecifyKind(d - offset, DateTimeKind.Utc);
			}
			if(DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out d))
				return d;
			return DateTime.MinValue;
		}
	}
}
