// Stand-in for the online GarbeBex subscription service (its SOAP web services): the six .asmx
// services the client's proxies in GarbeBex.SyncManager call, document/literal, namespace
// http://garbebex.com/webservices/, SOAPAction = namespace + method name. Every service but
// ClientProductInfo needs the SOAP header <NGAPIToken><Token>..</Token></NGAPIToken>; a missing
// or empty token is a soap:Fault "Invalid API token". Errors (unknown ids, a folder moved into
// itself, a feed that cannot be downloaded) are soap:Faults with the reason as message.
//
// Subscription.GetSubscriptionList / MergeSubscriptions / Folder.GetFolders return OPML:
//   <opml version="1.1" xmlns:ng="http://garbebex.com/schema/opml" ng:token="<revision>">
//     <head><title/></head><body>
//       <outline text="Folder" title="Folder" ng:id="3">
//         <outline text="Feed" title="Feed" xmlUrl=".." htmlUrl=".." ng:id="4" ng:useDefaultCredentials="false"/>
//   (GetFolders: folders only. GetSubscriptionList with a syncToken adds ng:updated="true" to the feeds
//   whose post states Post.SetState changed since that token.)
//
// Feed.GetNews(feedId, locationName, syncToken, unreadOnly) downloads the feed's xmlUrl (RSS 2.0,
// RSS 1.0 or Atom) and returns RSS 2.0 (syncToken does not filter; unreadOnly leaves out read posts):
//   <rss version="2.0" xmlns:ng="http://garbebex.com/schema/opml" ng:token="<revision>">
//     <channel ng:id="<feedId>"><title/><link/><description/>
//       <item ng:id="<postId>" ng:read="true|false"><title/><link/>
//         <guid isPermaLink="false">the item's own guid (RSS 2.0), rdf:about (RSS 1.0), id (Atom),
//           else its link, else its title</guid><description/></item>
// A post id is a decimal string, stable for (feed, guid) while the service runs. Read and deleted
// states are the account's, whichever location sets them; deleted posts (Post.SetState) are left out.
//
// ClientProductInfo.CheckForUpdates(productName, versionString, includeBetas) reply (a string):
//   ""  (empty) when versionString is not older than the newest version offered: no update.
//   Otherwise at least three lines separated by "\n" (split on '\n'; drop a trailing '\r' if one
//   is there):
//     line 1: the newer version, dotted "major.minor.build.revision" as System.Version parses it
//             (e.g. "1.0.0.0"); this is the value to compare with / keep in ignoreUpdateVersions
//     line 2: the download URL of that version
//     line 3 and any further lines: release notes (free text, e.g. "ElbeVel 1.0.0.0 is available.")
//   The newest version offered is the release (--release, default 1.0.0.0) or, when includeBetas
//   is "True" (any case), the beta (--beta, none by default) if that is newer; its notes then end
//   with " (beta)". versionString must parse as a System.Version, else the reply is a soap:Fault.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace SyncService {
	public static class Ns {
		public const string SERVICES = "http://garbebex.com/webservices/";

		public static void CheckToken(NGAPIToken token) {
			if (token == null || string.IsNullOrEmpty(token.Token))
				throw new SoapException("Invalid API token", SoapException.ClientFaultCode);
		}
	}

	[XmlRoot(Namespace = Ns.SERVICES)]
	public class NGAPIToken : SoapHeader {
		public string Token;
	}

	public class Location {
		public int id;
		public string name;
	}

	public class NGOSCredential {
		public string username;
		public string password;
		public string domain;
		public bool useDefaultCredentials;
	}

	public class PostState {
		public string postId;
		public bool read;
		public bool deleted;
	}

	[Serializable]
	public class ClippedPost {
		public string postId;
		public int feedId;
	}

	[WebService(Namespace = Ns.SERVICES)]
	public class SubscriptionWebService : WebService {
		public NGAPIToken NGAPITokenValue;

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public XmlElement GetSubscriptionList(string locationName, string syncToken) {
			Ns.CheckToken(NGAPITokenValue);
			return Account.Current.GetSubscriptionList(locationName, syncToken);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public void ReplaceSubscriptions(string locationName, XmlElement opml) {
			Ns.CheckToken(NGAPITokenValue);
			Account.Current.ReplaceSubscriptions(opml);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public XmlElement MergeSubscriptions(string locationName, XmlElement opml) {
			Ns.CheckToken(NGAPITokenValue);
			return Account.Current.MergeSubscriptions(locationName, opml);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public int AddSubscription(string xmlUrl, int folderId, NGOSCredential creds) {
			Ns.CheckToken(NGAPITokenValue);
			return Account.Current.AddSubscription(xmlUrl, folderId);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public void DeleteSubscriptions(int[] feedIdList) {
			Ns.CheckToken(NGAPITokenValue);
			Account.Current.DeleteSubscriptions(feedIdList);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public void MoveSubscription(int subscriptionId, int toFolderId) {
			Ns.CheckToken(NGAPITokenValue);
			Account.Current.MoveSubscription(subscriptionId, toFolderId);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public void RenameSubscription(int subscriptionId, string newName) {
			Ns.CheckToken(NGAPITokenValue);
			Account.Current.RenameSubscription(subscriptionId, newName);
		}
	}

	/// <summary>One folder tree (root "MYF", parent id 0); the root argument names it and is not otherwise read.</summary>
	[WebService(Namespace = Ns.SERVICES)]
	public class FolderWebService : WebService {
		public NGAPIToken NGAPITokenValue;

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public int CreateFolder(string folderName, int parentId, string root) {
			Ns.CheckToken(NGAPITokenValue);
			return Account.Current.CreateFolder(folderName, parentId);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public void DeleteFolder(int folderId) {
			Ns.CheckToken(NGAPITokenValue);
			Account.Current.DeleteFolder(folderId);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public void RenameFolder(int folderId, string newName) {
			Ns.CheckToken(NGAPITokenValue);
			Account.Current.RenameFolder(folderId, newName);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public void MoveFolder(int folderId, int newParentId) {
			Ns.CheckToken(NGAPITokenValue);
			Account.Current.MoveFolder(folderId, newParentId);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public XmlElement GetFolders() {
			Ns.CheckToken(NGAPITokenValue);
			return Account.Current.GetFolders();
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public int GetOrCreateFolder(string folderName, int parentId, string rootFolder) {
			Ns.CheckToken(NGAPITokenValue);
			return Account.Current.GetOrCreateFolder(folderName, parentId);
		}
	}

	[WebService(Namespace = Ns.SERVICES)]
	public class LocationsWebService : WebService {
		public NGAPIToken NGAPITokenValue;

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public Location[] GetLocations() {
			// No token needed: the client's login check (ConnectTester) calls this with Basic auth alone.
			List<Location> list = new List<Location>();
			foreach (KeyValuePair<int, string> l in Account.Current.GetLocations()) list.Add(new Location { id = l.Key, name = l.Value });
			return list.ToArray();
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public int CreateLocation(string locationName, bool addAllSubscriptions) {
			Ns.CheckToken(NGAPITokenValue);
			return Account.Current.CreateLocation(locationName, addAllSubscriptions);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public void RemoveSubscription(int locationId, int feedId) {
			Ns.CheckToken(NGAPITokenValue);
			Account.Current.SetFeedAtLocation(locationId, feedId, false);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public void AddSubscription(int locationId, int feedId) {
			Ns.CheckToken(NGAPITokenValue);
			Account.Current.SetFeedAtLocation(locationId, feedId, true);
		}
	}

	[WebService(Namespace = Ns.SERVICES)]
	public class PostWebService : WebService {
		public NGAPIToken NGAPITokenValue;

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public PostState[] SetState(string locationName, string[] deletedPosts, string[] readPosts, string[] unreadPosts) {
			Ns.CheckToken(NGAPITokenValue);
			return Account.Current.SetState(locationName, deletedPosts, readPosts, unreadPosts);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public void ClipPosts(ClippedPost[] clippedPosts) {
			Ns.CheckToken(NGAPITokenValue);
			Account.Current.ClipPosts(clippedPosts);
		}

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public void UnClipPosts(string[] unClippedPosts) {
			Ns.CheckToken(NGAPITokenValue);
			Account.Current.UnClipPosts(unClippedPosts);
		}
	}

	[WebService(Namespace = Ns.SERVICES)]
	public class FeedWebService : WebService {
		public NGAPIToken NGAPITokenValue;

		[WebMethod, SoapHeader("NGAPITokenValue")]
		public XmlElement GetNews(int feedId, string locationName, string syncToken, bool unreadOnly) {
			Ns.CheckToken(NGAPITokenValue);
			return Account.Current.GetNews(feedId, locationName, unreadOnly);
		}
	}

	/// <summary>Anonymous: no credentials, no API token.</summary>
	[WebService(Namespace = Ns.SERVICES)]
	public class ClientProductInfo : WebService {
		[WebMethod]
		public string CheckForUpdates(string productName, string versionString, string includeBetas) {
			Account a = Account.Current;
			string newest = a.Release;
			if (string.Equals(includeBetas, "True", StringComparison.OrdinalIgnoreCase) && a.Beta != null && new Version(a.Beta) > new Version(newest))
				newest = a.Beta;
			if (new Version(versionString) >= new Version(newest)) return "";
			Uri url = HttpContext.Current.Request.Url;
			return newest + "\n"
				+ url.Scheme + "://" + url.Authority + "/download/" + Uri.EscapeDataString(productName) + "-" + newest + "\n"
				+ productName + " " + newest + (newest == a.Beta ? " (beta)" : "") + " is available.";
		}

		/// <summary>Echoes what arrived with the call: its SOAPAction and User-Agent headers.</summary>
		[WebMethod]
		public string TestSoapHeaders() {
			HttpRequest r = HttpContext.Current.Request;
			return "SOAPAction: " + r.Headers["SOAPAction"] + "\nUser-Agent: " + r.UserAgent;
		}
	}
}
