// Stands in for the Windows RSS Platform (msfeeds.dll): the public interop surface the project uses.
using System;
using System.Collections;

namespace Microsoft.Feeds.Interop
{
	public enum FEEDS_DOWNLOAD_ERROR
	{
		FDE_NONE = 0, FDE_DOWNLOAD_FAILED = 1, FDE_INVALID_FEED_FORMAT = 2, FDE_NORMALIZATION_FAILED = 3,
		FDE_PERSISTENCE_FAILED = 4, FDE_DOWNLOAD_BLOCKED = 5, FDE_CANCELED = 6, FDE_UNSUPPORTED_AUTH = 7,
		FDE_BACKGROUND_DOWNLOAD_DISABLED = 8, FDE_NOT_EXIST = 9, FDE_UNSUPPORTED_MSXML = 10,
		FDE_UNSUPPORTED_DTD = 11, FDE_DOWNLOAD_SIZE_LIMIT_EXCEEDED = 12
	}
	public enum FEEDS_DOWNLOAD_STATUS { FDS_NONE = 0, FDS_PENDING = 1, FDS_DOWNLOADING = 2, FDS_DOWNLOADED = 3, FDS_DOWNLOAD_FAILED = 4 }
	public enum FEEDS_BACKGROUNDSYNC_ACTION { FBSA_DISABLE = 0, FBSA_ENABLE = 1, FBSA_RUNNOW = 2 }
	public enum FEEDS_XML_INCLUDE_FLAGS { FXIF_NONE = 0, FXIF_CF_EXTENSIONS = 1 }
	public enum FEEDS_EVENTS_SCOPE { FES_ALL = 0, FES_SELF_ONLY = 1, FES_SELF_AND_CHILDREN_ONLY = 2 }
	[Flags]
	public enum FEEDS_EVENTS_MASK { FEM_FOLDEREVENTS = 1, FEM_FEEDEVENTS = 2 }

	public interface IFeedsEnum : IEnumerable
	{
		int Count { get; }
		object Item(int index);
	}

	public interface IFeedFolder
	{
		object Feeds { get; }
		object Subfolders { get; }
		object CreateFeed(string feedName, string feedUrl);
		object CreateSubfolder(string folderName);
		bool ExistsFeed(string feedName);
		object GetFeed(string feedName);
		bool ExistsSubfolder(string folderName);
		object GetSubfolder(string folderName);
		void Delete();
		string Name { get; }
		void Rename(string folderName);
		string Path { get; }
		void Move(string newParentPath);
		object Parent { get; }
		bool IsRoot { get; }
		int TotalUnreadItemCount { get; }
		int TotalItemCount { get; }
		object GetWatcher(FEEDS_EVENTS_SCOPE scope, FEEDS_EVENTS_MASK mask);
	}

	/// <summary>
	/// Declares only part of the real IFeed interface of the Windows RSS Platform, which also has
	/// members such as Xml, LocalId, Interval, SyncSetting and CancelAsyncDownload; code built
	/// against this stub can reach only the members listed here.
	/// </summary>
	public interface IFeed
	{
		string Name { get; }
		void Rename(string name);
		string Url { get; set; }
		string Path { get; }
		void Move(string newParentPath);
		object Parent { get; }
		DateTime LastWriteTime { get; }
		void Delete();
		void Download();
		void AsyncDownload();
		bool DownloadEnclosuresAutomatically { get; set; }
		FEEDS_DOWNLOAD_STATUS DownloadStatus { get; }
		FEEDS_DOWNLOAD_ERROR LastDownloadError { get; }
		string Title { get; }
		string Description { get; }
		string Link { get; }
		string Copyright { get; }
		DateTime LastBuildDate { get; }
		DateTime PubDate { get; }
		DateTime LastDownloadTime { get; }
		void MarkAllItemsRead();
		object GetItem(int itemId);
		object Items { get; }
		int UnreadItemCount { get; }
		int ItemCount { get; }
		string LocalEnclosurePath { get; }
	}

	public interface IFeedItem
	{
		string Xml(FEEDS_XML_INCLUDE_FLAGS includeFlags);
		string Title { get; }
		string Link { get; }
		string Guid { get; }
		string Description { get; }
		DateTime PubDate { get; }
		string Comments { get; }
		string Author { get; }
		object Enclosure { get; }
		bool IsRead { get; set; }
		int LocalId { get; }
		object Parent { get; }
		void Delete();
		string DownloadUrl { get; }
	}

	public interface IFeedFolderEvents
	{
		void Error();
		void FolderAdded(string Path);
		void FolderDeleted(string Path);
		void FolderRenamed(string Path, string oldPath);
		void FolderMovedFrom(string Path, string oldPath);
		void FolderMovedTo(string Path, string oldPath);
		void FolderItemCountChanged(string Path, int itemCountType);
		void FeedAdded(string Path);
		void FeedDeleted(string Path);
		void FeedRenamed(string Path, string oldPath);
		void FeedUrlChanged(string Path);
		void FeedMovedFrom(string Path, string oldPath);
		void FeedMovedTo(string Path, string oldPath);
		void FeedDownloading(string Path);
		void FeedDownloadCompleted(string Path, FEEDS_DOWNLOAD_ERROR Error);
		void FeedItemCountChanged(string Path, int itemCountType);
	}

	public delegate void IFeedFolderEvents_ErrorEventHandler();
	public delegate void IFeedFolderEvents_FolderAddedEventHandler(string Path);
	public delegate void IFeedFolderEvents_FolderDeletedEventHandler(string Path);
	public delegate void IFeedFolderEvents_FolderRenamedEventHandler(string Path, string oldPath);
	public delegate void IFeedFolderEvents_FolderMovedFromEventHandler(string Path, string oldPath);
	public delegate void IFeedFolderEvents_FolderMovedToEventHandler(string Path, string oldPath);
	public delegate void IFeedFolderEvents_FolderItemCountChangedEventHandler(string Path, int itemCountType);
	public delegate void IFeedFolderEvents_FeedAddedEventHandler(string Path);
	public delegate void IFeedFolderEvents_FeedDeletedEventHandler(string Path);
	public delegate void IFeedFolderEvents_FeedRenamedEventHandler(string Path, string oldPath);
	public delegate void IFeedFolderEvents_FeedUrlChangedEventHandler(string Path);
	public delegate void IFeedFolderEvents_FeedMovedFromEventHandler(string Path, string oldPath);
	public delegate void IFeedFolderEvents_FeedMovedToEventHandler(string Path, string oldPath);
	public delegate void IFeedFolderEvents_FeedDownloadingEventHandler(string Path);
	public delegate void IFeedFolderEvents_FeedDownloadCompletedEventHandler(string Path, FEEDS_DOWNLOAD_ERROR Error);
	public delegate void IFeedFolderEvents_FeedItemCountChangedEventHandler(string Path, int itemCountType);

	public interface IFeedFolderEvents_Event
	{
		event IFeedFolderEvents_ErrorEventHandler Error;
		event IFeedFolderEvents_FolderAddedEventHandler FolderAdded;
		event IFeedFolderEvents_FolderDeletedEventHandler FolderDeleted;
		event IFeedFolderEvents_FolderRenamedEventHandler FolderRenamed;
		event IFeedFolderEvents_FolderMovedFromEventHandler FolderMovedFrom;
		event IFeedFolderEvents_FolderMovedToEventHandler FolderMovedTo;
		event IFeedFolderEvents_FolderItemCountChangedEventHandler FolderItemCountChanged;
		event IFeedFolderEvents_FeedAddedEventHandler FeedAdded;
		event IFeedFolderEvents_FeedDeletedEventHandler FeedDeleted;
		event IFeedFolderEvents_FeedRenamedEventHandler FeedRenamed;
		event IFeedFolderEvents_FeedUrlChangedEventHandler FeedUrlChanged;
		event IFeedFolderEvents_FeedMovedFromEventHandler FeedMovedFrom;
		event IFeedFolderEvents_FeedMovedToEventHandler FeedMovedTo;
		event IFeedFolderEvents_FeedDownloadingEventHandler FeedDownloading;
		event IFeedFolderEvents_FeedDownloadCompletedEventHandler FeedDownloadCompleted;
		event IFeedFolderEvents_FeedItemCountChangedEventHandler FeedItemCountChanged;
	}
}
