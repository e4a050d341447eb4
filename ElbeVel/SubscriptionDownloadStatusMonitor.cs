/*
 * Keeps a table of SubscriptionDownloadStatus entries keyed by feed XML URL and persists it to a
 * file in the given folder. The constructor loads the table, and Dispose saves and then drops it,
 * so no other member can be used after Dispose. The UpdateStatus overloads create or change one
 * entry under a lock on this object, then pass it to OnFeedStatusUpdated. DeleteSubscription
 * removes an entry and calls OnFeedDeleted. Handlers run while the lock is held, so other threads
 * that call these methods wait until a handler returns.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.Serialization;

namespace ElbeVel
{
    public class SubscriptionDownloadStatusMonitor : IDisposable
    {
        private string _storeLocal;

        public SubscriptionDownloadStatusMonitor(string storeLocation)
        {
            _storeLocal = storeLocation;
            Load();
        }

        public void Dispose()
        {
            Save();
            htFeeds = null;
        }

        /// <summary>
        /// Keys are XML URL strings and values are SubscriptionDownloadStatus objects. Load assigns
        /// this field on every path, using an empty table when the file is missing or unreadable.
        /// </summary>
        private Hashtable htFeeds;

        public Hashtable SubscriptionDownloadMonitors
        {
            get
            {
                // Each call returns a new synchronized view over the same table. The view locks
                // the table's SyncRoot, not this object, so it does not exclude the methods that
                // lock this.
                return Hashtable.Synchronized(htFeeds);
            }
        }

        public void Clear()
        {
            htFeeds.Clear();
        }

        public delegate void FeedDeletedDelegate(string xmlUrl);

        public FeedDeletedDelegate OnFeedDeleted;

        /// <summary>
        /// Removing a URL that has no entry is not an error, and OnFeedDeleted is still called with
        /// that URL.
        /// </summary>
        public void DeleteSubscription(string xmlUrl)
        {
            lock (this)
            {
                htFeeds.Remove(xmlUrl);
                if (OnFeedDeleted != null)
                    OnFeedDeleted(xmlUrl);
            }
        }

        public delegate void FeedStatusUpdatedDelegate(SubscriptionDownloadStatus sds);

        public FeedStatusUpdatedDelegate OnFeedStatusUpdated;

        /// <summary>
        /// The loop walks a copy of the entries, so an update from another thread or a handler that
        /// adds or removes entries does not break it.
        /// </summary>
        public void ResetStatus()
        {
            foreach (SubscriptionDownloadStatus sds in new ArrayList(htFeeds.Values))
            {

                sds.DownloadStatus = Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_NONE;
                sds.OtherErrors = FEED_STATUS_ERROR.NONE;
                sds.StatusKnown = false;

                if (OnFeedStatusUpdated != null)
                    OnFeedStatusUpdated(sds);
            }
        }

        /// <summary>
        /// For a new URL this adds an entry whose status is unknown. For an existing URL only the
        /// title changes, and the stored URLs and status stay as they were.
        /// </summary>
        public void UpdateStatus(string title, string xmlUrl, string htmlUrl)
        {
            lock (this)
            {
                SubscriptionDownloadStatus sds = (SubscriptionDownloadStatus)htFeeds[xmlUrl];

                if (sds == null)
                {
                    sds = new SubscriptionDownloadStatus(title, xmlUrl, htmlUrl);
                }
                else
                {
                    sds.Title = title;
                }

                htFeeds[xmlUrl] = sds;

                if (OnFeedStatusUpdated != null)
                    OnFeedStatusUpdated(sds);
            }
        }

        /// <summary>
        /// This overload only changes an existing entry; for an unknown URL nothing is stored and
        /// no handler is called. The title and htmlUrl arguments are not used.
        /// </summary>
        public void UpdateStatus(string title, string xmlUrl, string htmlUrl, bool knownStatus)
        {
            lock (this)
            {
                SubscriptionDownloadStatus sds = (SubscriptionDownloadStatus)htFeeds[xmlUrl];

                if (sds != null)
                {
                    sds.StatusKnown = knownStatus;
                    htFeeds[xmlUrl] = sds;

                    if (OnFeedStatusUpdated != null)
                        OnFeedStatusUpdated(sds);
                }
            }
        }

        public void UpdateStatus(string title, string xmlUrl, string htmlUrl, Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR newDownloadStatus)
        {
            lock (this)
            {
                SubscriptionDownloadStatus sds = (SubscriptionDownloadStatus)htFeeds[xmlUrl];

                if (sds == null)
                {
                    sds = new SubscriptionDownloadStatus(title, xmlUrl, htmlUrl, newDownloadStatus);
                }
                else
                {
                    sds.DownloadStatus = newDownloadStatus;
                }

                // A download status and a status error exclude each other: setting one clears the
                // other. Here OtherErrors is cleared, and the overload below does the reverse.
                sds.OtherErrors = FEED_STATUS_ERROR.NONE;
                sds.StatusKnown = true;

                htFeeds[xmlUrl] = sds;

                if (OnFeedStatusUpdated != null)
                    OnFeedStatusUpdated(sds);
            }
        }

        public void UpdateStatus(string title, string xmlUrl, string htmlUrl, FEED_STATUS_ERROR feedStatusError)
        {
            lock (this)
            {
                SubscriptionDownloadStatus sds = (SubscriptionDownloadStatus)htFeeds[xmlUrl];

                if (sds == null)
                {
                    sds = new SubscriptionDownloadStatus(title, xmlUrl, htmlUrl, feedStatusError);
                }
                else
                {
                    sds.OtherErrors = feedStatusError;
                }

                // This clears any download error so the entry reports only the status error. It
                // also marks the entry known, which matters for a new entry, because its
                // constructor leaves that flag false.
                sds.DownloadStatus = Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_NONE;
                sds.StatusKnown = true;

                htFeeds[xmlUrl] = sds;

                if (OnFeedStatusUpdated != null)
                    OnFeedStatusUpdated(sds);
            }
        }

        internal void Save()
        {
            // FileMode.Create truncates an existing file, so each save replaces the whole previous
            // table. Unlike Load, failures here reach the caller, including through Dispose.
            string storeFile = Path.Combine(this._storeLocal, "NgFeedStatus.ng");
            using (FileStream fs = File.Open(storeFile, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(Hashtable), new Type[] { typeof(SubscriptionDownloadStatus) });
                lock (this)
                {
                    serializer.WriteObject(fs, htFeeds);
                }
                fs.Close();
            }
        }

        internal void Load()
        {
            try
            {
                string storeFile = Path.Combine(this._storeLocal, "NgFeedStatus.ng");
                if (File.Exists(storeFile))
                {
                    using (FileStream fs = File.Open(storeFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // The known-type list lets the serializer rebuild the
                        // SubscriptionDownloadStatus values inside the Hashtable; it must match
                        // the list used in Save.
                        DataContractSerializer serializer = new DataContractSerializer(typeof(Hashtable), new Type[] { typeof(SubscriptionDownloadStatus) });
                        htFeeds = (Hashtable)serializer.ReadObject(fs);
                        fs.Close();
                    }
                }
                else
                {
                    htFeeds = new Hashtable();
                }
            }
            catch
            {
                // A corrupt or unreadable file is dropped silently, and monitoring starts from an
                // empty table that the next Save writes over it.
                htFeeds = new Hashtable();
            }
        }
    }
}
