/*
 * Carries one queued feed's service id, feed URL and title, set once by the constructor and only
 * read afterwards.
 */
using System;

namespace GarbeBex.SyncManager {
    /// <summary>
    /// One feed queued by NGFeedManager.ProcessSubscriptions for download during a Windows sync.
    /// </summary>
    public class FeedDownloadInfo {
        private int feedId;
        private string xmlUrl;
        /// <summary>
        /// ProcessSubscriptions fills this from the outline's text, else its title, else the feed
        /// URL, so it is never empty there.
        /// </summary>
        private string title;

        public FeedDownloadInfo(int feedId, string xmlUrl, string title) {
            this.feedId = feedId;
            this.xmlUrl = xmlUrl;
            this.title = title;
        }

        public int FeedId {
            get { return feedId; }
        }

        public string XmlUrl {
            get { return xmlUrl; }
        }

        public string Title {
            get { return title; }
        }
    }
}
