using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using System.Windows.Forms;
using GarbeBex.Data;
using GarbeBex.SyncManager.GarbeBexWebServices;

namespace GarbeBex.SyncManager {
    /// <summary>
    /// Keeps the service side of the Windows sync: the posts of every synced feed with their read
    /// states as the service knows them, in NgFeedStore.ng in the application data folder. Posts
    /// come from the Feed service (GetNews); read states go back and forth between this store and
    /// the Windows feed store (MergeReadStates), and local reads reach the Post service (SetState).
    /// </summary>
    public class NGFeedManager : IDisposable {
        public static readonly string NG_OPML_NS = "http://garbebex.com/schema/opml";
        private static readonly string STORE_FILE = "NgFeedStore.ng";

        public delegate void AddSubscriptionCompleteEvent(string title, string xmlUrl, string htmlUrl, bool statusKnown);
        public delegate void GarbeBexFeedDownloadCompleteDelegate();

        public event AddSubscriptionCompleteEvent OnAddSubscriptionComplete;
        public event GarbeBexFeedDownloadCompleteDelegate OnGarbeBexFeedDownloadComplete;
        public event LogEvent OnEventLogged;
        public event LogException OnExceptionLogged;
        public event WebServiceCallFailedNonAsyncEvent OnWebServiceCallFailedNonAsync;
        public event WebServiceCallFailedEvent OnWebServiceCallFailed;
        public event WebServiceCallSuccessEvent OnWebServiceCallSuccess;

        public string LocationName = null;
        public string SyncToken = null;

        /// <summary>
        /// Set when a Windows sync has finished. Until then the store may be stale, so local read
        /// states are not pushed to the service.
        /// </summary>
        public bool LastSyncComplete = false;

        private string storeDir;
        private Control parentForm;
        private Configuration config = null;
        private NGFeedService feedws;
        private NGPostService postws;

        /// <summary>
        /// xmlUrl -> StoreFeed. Every access locks this table.
        /// </summary>
        private Hashtable store = new Hashtable();

        private class StorePost {
            public string PostId = "";
            public string Guid = "";
            public string Link = "";
            public string Title = "";
            public bool Read;
        }

        private class StoreFeed {
            public int FeedId;
            public string XmlUrl = "";
            public string Title = "";
            public string Link = "";
            public ArrayList Posts = new ArrayList();
        }

        public NGFeedManager(string appDataDir, Control parent) {
            this.storeDir = appDataDir;
            this.parentForm = parent;

            this.feedws = new NGFeedService();
            feedws.NGAPITokenValue = new GarbeBex.SyncManager.FeedService.NGAPIToken();
            feedws.NGAPITokenValue.Token = SyncManager.APITOKEN;
            feedws.UserAgent = "ElbeVel";

            this.postws = new NGPostService();
            postws.NGAPITokenValue = new GarbeBex.SyncManager.PostService.NGAPIToken();
            postws.NGAPITokenValue.Token = SyncManager.APITOKEN;
            postws.UserAgent = "ElbeVel";

            Load();
        }

        /// <summary>
        /// Rebases the feed and post services on the configured base URL and gives them its
        /// credentials, as SyncManager.Config does for its services.
        /// </summary>
        public Configuration Config {
            set {
                config = value;
                feedws.Credentials = value.Credentials;
                postws.Credentials = value.Credentials;

                Uri partialURL = new Uri(feedws.Url);
                feedws.Url = config.BaseServicesUrl.Substring(0, config.BaseServicesUrl.Length - 1) + partialURL.PathAndQuery;

                partialURL = new Uri(postws.Url);
                postws.Url = config.BaseServicesUrl.Substring(0, config.BaseServicesUrl.Length - 1) + partialURL.PathAndQuery;
            }
        }

        public ICredentials Credentials {
            set {
                feedws.Credentials = value;
                postws.Credentials = value;
            }
        }

        /// <summary>
        /// Queues the feeds of the subscription list that need a download: those the merge marked
        /// updated and those not yet in the store. Feeds that need their own credentials are left
        /// out, as the merge leaves them out of the Windows store.
        /// </summary>
        public Queue ProcessSubscriptions(XmlElement opml) {
            Queue q = new Queue();
            try {
                foreach (XmlElement outline in opml.SelectNodes(".//outline[@xmlUrl]")) {
                    string xmlUrl = outline.GetAttribute("xmlUrl").Trim();
                    if (xmlUrl.Length == 0)
                        continue;
                    string useDefaultCredentials = outline.GetAttribute("useDefaultCredentials", NG_OPML_NS);
                    if (!useDefaultCredentials.ToLower().Equals("false") || outline.GetAttribute("username", NG_OPML_NS).Length > 0)
                        continue;
                    int feedId;
                    if (!Int32.TryParse(outline.GetAttribute("id", NG_OPML_NS), out feedId))
                        continue;

                    // The merge sets "ng:updated" with SetAttribute, which gives a prefixed name
                    // without a namespace; the service would send it in the NG namespace.
                    XmlAttribute updated = outline.Attributes["ng:updated"];
                    if (updated == null)
                        updated = outline.Attributes["updated", NG_OPML_NS];
                    bool isUpdated = updated != null && updated.Value.ToLower().Equals("true");
                    bool known;
                    lock (store) {
                        known = store.ContainsKey(xmlUrl);
                    }
                    if (isUpdated || !known) {
                        string title = outline.GetAttribute("text").Trim();
                        if (title.Length == 0)
                            title = outline.GetAttribute("title").Trim();
                        if (title.Length == 0)
                            title = xmlUrl;
                        q.Enqueue(new FeedDownloadInfo(feedId, xmlUrl, title));
                    }
                }
            } catch (Exception ex) {
                LogException("ProcessSubscriptions: " + ex.ToString());
            }
            LogEvent("Feeds to download from GarbeBex: " + q.Count, false);
            return q;
        }

        /// <summary>
        /// Gets the feed's posts and their read states from the Feed service into the store.
        /// Never throws: a failure is reported through OnWebServiceCallFailedNonAsync and gives
        /// false. newSubscription is set for a feed just added in the Windows store; its status
        /// row is then made and the Windows store's download is started.
        /// </summary>
        public bool DownloadGarbeBexFeed(int feedId, string xmlUrl, string title, string locationName, string syncToken, bool newSubscription) {
            bool result = false;
            string channelTitle = "";
            string channelLink = "";
            if (locationName == null)
                locationName = this.LocationName;
            try {
                LogEvent("Downloading '" + title + "' from GarbeBex", true);
                XmlElement news = feedws.GetNews(feedId, locationName, syncToken, false);
                if (OnWebServiceCallSuccess != null)
                    OnWebServiceCallSuccess();

                XmlNode channel = (news.LocalName == "channel") ? news : news.SelectSingleNode("channel");
                StoreFeed sf = new StoreFeed();
                sf.FeedId = feedId;
                sf.XmlUrl = xmlUrl;
                if (channel != null) {
                    channelTitle = ChildText(channel, "title");
                    channelLink = ChildText(channel, "link");
                    foreach (XmlNode item in channel.SelectNodes("item")) {
                        StorePost post = new StorePost();
                        post.PostId = ((XmlElement)item).GetAttribute("id", NG_OPML_NS);
                        if (post.PostId.Length == 0)
                            continue;
                        post.Read = ((XmlElement)item).GetAttribute("read", NG_OPML_NS).ToLower().Equals("true");
                        post.Guid = ChildText(item, "guid");
                        post.Link = ChildText(item, "link");
                        post.Title = ChildText(item, "title");
                        sf.Posts.Add(post);
                    }
                }
                sf.Title = (channelTitle.Length > 0) ? channelTitle : title;
                sf.Link = channelLink;
                lock (store) {
                    store[xmlUrl] = sf;
                }
                if (config != null && config.debugMode)
                    LogEvent("Downloaded " + sf.Posts.Count + " posts for '" + sf.Title + "' (" + xmlUrl + ")", false);
                result = true;
            } catch (Exception ex) {
                // A download cancelled with its thread gives up its own request and so its connection
                // (under Mono the abort arrives wrapped in a WebException).
                if ((Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) != 0 && NGFeedService.ThreadRequest != null)
                    NGFeedService.ThreadRequest.Abort();
                LogException("DownloadGarbeBexFeed '" + xmlUrl + "': " + ex.Message);
                if (OnWebServiceCallFailedNonAsync != null) {
                    try {
                        OnWebServiceCallFailedNonAsync(this, ex);
                    } catch (Exception hex) {
                        LogException(hex.ToString());
                    }
                }
            }

            // The feed is subscribed in the Windows store either way, so its row and the Windows
            // download follow even when the service download failed.
            if (newSubscription) {
                try {
                    if (OnAddSubscriptionComplete != null)
                        OnAddSubscriptionComplete((channelTitle.Length > 0) ? channelTitle : title, xmlUrl, channelLink, false);
                    if (OnGarbeBexFeedDownloadComplete != null)
                        OnGarbeBexFeedDownloadComplete();
                } catch (Exception ex) {
                    LogException(ex.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Matches the items of the Windows store feed at path to the feed's stored posts (by
        /// guid, else by link). Items the service has read are marked read; items read locally
        /// but unread on the service are sent to the Post service once a sync has completed.
        /// </summary>
        public void MergeReadStates(string path, GarbeBex.WebFeedAPI.FeedManager feedManager) {
            try {
                ArrayList readPosts = new ArrayList();
                using (GarbeBex.WebFeedAPI.Feed f = feedManager.GetFeed(path)) {
                    if (f == null)
                        return;
                    string xmlUrl = f.url;
                    int marked = 0;
                    lock (store) {
                        StoreFeed sf = (StoreFeed)store[xmlUrl];
                        if (sf == null)
                            return;
                        foreach (GarbeBex.WebFeedAPI.FeedItem item in f.Items) {
                            using (item) {
                                StorePost post = FindPost(sf, item.Guid, item.Link);
                                if (post == null)
                                    continue;
                                if (post.Read && !item.IsRead) {
                                    item.IsRead = true;
                                    marked++;
                                } else if (!post.Read && item.IsRead) {
                                    readPosts.Add(post.PostId);
                                }
                            }
                        }
                    }
                    if (marked > 0)
                        LogEvent("Marked " + marked + " items read in '" + path + "'", false);
                }

                if (readPosts.Count > 0 && LastSyncComplete) {
                    try {
                        GarbeBex.SyncManager.PostService.PostState[] states = postws.SetState(this.LocationName, new string[0], (string[])readPosts.ToArray(typeof(string)), new string[0]);
                        if (OnWebServiceCallSuccess != null)
                            OnWebServiceCallSuccess();
                        if (states != null) {
                            lock (store) {
                                foreach (StoreFeed sf in store.Values) {
                                    foreach (GarbeBex.SyncManager.PostService.PostState ps in states) {
                                        StorePost post = FindPostById(sf, ps.postId);
                                        if (post != null)
                                            post.Read = ps.read;
                                    }
                                }
                            }
                        }
                        LogEvent("Sent " + readPosts.Count + " read items of '" + path + "' to GarbeBex", false);
                    } catch (Exception ex) {
                        LogException("SetState for '" + path + "': " + ex.Message);
                        if (OnWebServiceCallFailedNonAsync != null)
                            OnWebServiceCallFailedNonAsync(this, ex);
                    }
                }
            } catch (Exception ex) {
                LogException("MergeReadStates '" + path + "': " + ex.ToString());
            }
        }

        /// <summary>
        /// Empties the store in memory and on disk, so the next sync downloads every feed again.
        /// </summary>
        public void ClearNGStore() {
            lock (store) {
                store.Clear();
                try {
                    string storeFile = Path.Combine(storeDir, STORE_FILE);
                    if (File.Exists(storeFile))
                        File.Delete(storeFile);
                } catch (Exception ex) {
                    LogException("ClearNGStore: " + ex.Message);
                }
            }
            LogEvent("GarbeBex feed store cleared", false);
        }

        public void DumpStore() {
            lock (store) {
                LogEvent("GarbeBex feed store: " + store.Count + " feeds", false);
                foreach (StoreFeed sf in store.Values) {
                    int read = 0;
                    foreach (StorePost post in sf.Posts) {
                        if (post.Read)
                            read++;
                    }
                    LogEvent("  " + sf.FeedId + " '" + sf.Title + "' " + sf.XmlUrl + " posts: " + sf.Posts.Count + " read: " + read, false);
                }
            }
        }

        public void Dispose() {
            Save();
            feedws.Dispose();
            postws.Dispose();
        }

        private static StorePost FindPost(StoreFeed sf, string guid, string link) {
            if (guid != null && guid.Length > 0) {
                foreach (StorePost post in sf.Posts) {
                    if (post.Guid == guid)
                        return post;
                }
            }
            if (link != null && link.Length > 0) {
                foreach (StorePost post in sf.Posts) {
                    if (post.Link == link || post.Guid == link)
                        return post;
                }
            }
            return null;
        }

        private static StorePost FindPostById(StoreFeed sf, string postId) {
            foreach (StorePost post in sf.Posts) {
                if (post.PostId == postId)
                    return post;
            }
            return null;
        }

        private static string ChildText(XmlNode parent, string name) {
            XmlNode child = parent.SelectSingleNode(name);
            return (child == null) ? "" : child.InnerText.Trim();
        }

        private void Save() {
            try {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("NgFeedStore");
                doc.AppendChild(root);
                lock (store) {
                    foreach (StoreFeed sf in store.Values) {
                        XmlElement feed = doc.CreateElement("feed");
                        feed.SetAttribute("id", sf.FeedId.ToString());
                        feed.SetAttribute("xmlUrl", sf.XmlUrl);
                        feed.SetAttribute("title", sf.Title);
                        feed.SetAttribute("link", sf.Link);
                        foreach (StorePost post in sf.Posts) {
                            XmlElement p = doc.CreateElement("post");
                            p.SetAttribute("id", post.PostId);
                            p.SetAttribute("guid", post.Guid);
                            p.SetAttribute("link", post.Link);
                            p.SetAttribute("title", post.Title);
                            p.SetAttribute("read", post.Read ? "true" : "false");
                            feed.AppendChild(p);
                        }
                        root.AppendChild(feed);
                    }
                    doc.Save(Path.Combine(storeDir, STORE_FILE));
                }
            } catch (Exception ex) {
                LogException("Saving the GarbeBex feed store failed: " + ex.Message);
            }
        }

        /// <summary>
        /// A missing or unreadable store file gives an empty store.
        /// </summary>
        private void Load() {
            Hashtable loaded = new Hashtable();
            try {
                string storeFile = Path.Combine(storeDir, STORE_FILE);
                if (File.Exists(storeFile)) {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(storeFile);
                    foreach (XmlElement feed in doc.DocumentElement.SelectNodes("feed")) {
                        StoreFeed sf = new StoreFeed();
                        sf.FeedId = Int32.Parse(feed.GetAttribute("id"));
                        sf.XmlUrl = feed.GetAttribute("xmlUrl");
                        sf.Title = feed.GetAttribute("title");
                        sf.Link = feed.GetAttribute("link");
                        foreach (XmlElement p in feed.SelectNodes("post")) {
                            StorePost post = new StorePost();
                            post.PostId = p.GetAttribute("id");
                            post.Guid = p.GetAttribute("guid");
                            post.Link = p.GetAttribute("link");
                            post.Title = p.GetAttribute("title");
                            post.Read = p.GetAttribute("read") == "true";
                            sf.Posts.Add(post);
                        }
                        loaded[sf.XmlUrl] = sf;
                    }
                }
            } catch {
                loaded = new Hashtable();
            }
            store = loaded;
        }

        private void LogEvent(string msg, bool userFriendly) {
            if (OnEventLogged != null)
                OnEventLogged(msg, userFriendly);
        }

        private void LogException(string msg) {
            if (OnExceptionLogged != null)
                OnExceptionLogged(msg);
        }
    }
}
