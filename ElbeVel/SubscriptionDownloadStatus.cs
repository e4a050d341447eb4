/*
 * Holds the last known download state of one feed subscription: its title, two URLs, a download
 * error, a separate status error, and a flag saying whether that state is known.
 * SubscriptionDownloadStatusMonitor keeps these objects in a Hashtable keyed by XmlUrl, updates
 * them, and writes them to disk.
 */
using System;

using Microsoft.Feeds.Interop;

namespace ElbeVel
{
    /// <summary>
    /// The monitor writes these objects with DataContractSerializer, which stores a [Serializable]
    /// type's private fields directly, so the trimming setters do not run when a saved entry is
    /// loaded.
    /// </summary>
    [Serializable]
    public class SubscriptionDownloadStatus
    {
        private string _title;
        private string _xmlUrl;
        private string _htmlUrl;
        private bool _statusKnown;
        private FEEDS_DOWNLOAD_ERROR _downloadStatus;
        private FEED_STATUS_ERROR _otherErrors;

        public string Title
        {
            get
            {
                return _title;
            }
            // Each title and URL setter trims its value, so it needs a non-null value; the
            // constructors instead trim only the arguments that are not null.
            set
            {
                _title = value.Trim();
            }
        }

        public string XmlUrl
        {
            get
            {
                return _xmlUrl;
            }
            set
            {
                _xmlUrl = value.Trim();
            }
        }

        public string HtmlUrl
        {
            get
            {
                return _htmlUrl;
            }
            set
            {
                _htmlUrl = value.Trim();
            }
        }

        public FEEDS_DOWNLOAD_ERROR DownloadStatus
        {
            get
            {
                return _downloadStatus;
            }
            // Assigning any download status also marks the state as known. Code that wants it
            // unknown must set StatusKnown to false afterwards, as ResetStatus does.
            set
            {
                _downloadStatus = value;
                _statusKnown = true;
            }
        }

        public FEED_STATUS_ERROR OtherErrors
        {
            get
            {
                return _otherErrors;
            }
            set
            {
                _otherErrors = value;
            }
        }

        /// <summary>
        /// True for any download status other than FDE_NONE; OtherErrors has no effect on it.
        /// </summary>
        public bool DownloadError
        {
            get
            {
                return (_downloadStatus != FEEDS_DOWNLOAD_ERROR.FDE_NONE);
            }
        }

        public bool StatusKnown
        {
            get
            {
                return _statusKnown;
            }
            set
            {
                _statusKnown = value;
            }
        }

        public SubscriptionDownloadStatus(string title, string xmlUrl, string htmlUrl, FEEDS_DOWNLOAD_ERROR downloadStatus)
        {
            _title = title;
            _xmlUrl = xmlUrl;
            _htmlUrl = htmlUrl;
            _statusKnown = true;
            _downloadStatus = downloadStatus;
            if (_title != null) _title = _title.Trim();
            if (_xmlUrl != null) _xmlUrl = _xmlUrl.Trim();
            if (_htmlUrl != null) _htmlUrl = _htmlUrl.Trim();
        }

        public SubscriptionDownloadStatus(string title, string xmlUrl, string htmlUrl)
        {
            _title = title;
            _xmlUrl = xmlUrl;
            _htmlUrl = htmlUrl;
            _statusKnown = false;
            if (_title != null) _title = _title.Trim();
            if (_xmlUrl != null) _xmlUrl = _xmlUrl.Trim();
            if (_htmlUrl != null) _htmlUrl = _htmlUrl.Trim();
        }
        /// <summary>
        /// Unlike the other constructors, this one sets neither the download status nor the known
        /// flag, so both keep their field defaults; the monitor's matching UpdateStatus sets them
        /// right after.
        /// </summary>
        public SubscriptionDownloadStatus(string title, string xmlUrl, string htmlUrl, FEED_STATUS_ERROR statusError)
        {
            _title = title;
            _xmlUrl = xmlUrl;
            _htmlUrl = htmlUrl;
            _otherErrors = statusError;
            if (_title != null) _title = _title.Trim();
            if (_xmlUrl != null) _xmlUrl = _xmlUrl.Trim();
            if (_htmlUrl != null) _htmlUrl = _htmlUrl.Trim();
        }
    }
}
