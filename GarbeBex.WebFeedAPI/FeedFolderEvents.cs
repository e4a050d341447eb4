/*
 * Connects an IFeedFolderEvents sink to a watcher over this folder and later disconnects it.
 * SetUpEvents stores the sink and the watcher it gets from the folder in the shared fields sink
 * and watcher. It then subscribes each of the sink's sixteen methods to the watcher event of the
 * same name. RemoveEvents reads those two fields and unsubscribes the same sixteen methods. The
 * two methods must list the same events in step, and SetUpEvents must run first for RemoveEvents
 * to have anything to undo.
 */
using System;

using Microsoft.Feeds.Interop;

namespace GarbeBex.WebFeedAPI
{
	public partial class FeedFolder
	{
		/// <summary>
		/// Hooks the sink to a watcher over this folder and everything below it, for folder and feed
		/// events alike; callable again after RemoveEvents.
		/// </summary>
		internal void SetUpEvents(IFeedFolderEvents eventSink)
		{
			// The sink is kept in a field because RemoveEvents needs the same sink object to build
			// delegates equal to the ones added here. Calling this again without RemoveEvents
			// overwrites both fields, and the earlier watcher keeps its handlers.
			sink = eventSink;
			// FES_ALL covers this folder and everything below it. The two mask flags are OR-ed so
			// that one watcher reports both folder and feed events. The cast exposes the watcher's
			// .NET events so they can be subscribed below.
			watcher = (IFeedFolderEvents_Event) folder.GetWatcher(FEEDS_EVENTS_SCOPE.FES_ALL, FEEDS_EVENTS_MASK.FEM_FOLDEREVENTS | FEEDS_EVENTS_MASK.FEM_FEEDEVENTS);
			watcher.Error += new IFeedFolderEvents_ErrorEventHandler(sink.Error);
			watcher.FolderAdded += new IFeedFolderEvents_FolderAddedEventHandler(sink.FolderAdded);
			watcher.FolderDeleted += new IFeedFolderEvents_FolderDeletedEventHandler(sink.FolderDeleted);
			watcher.FolderRenamed += new IFeedFolderEvents_FolderRenamedEventHandler(sink.FolderRenamed);
			watcher.FolderMovedFrom += new IFeedFolderEvents_FolderMovedFromEventHandler(sink.FolderMovedFrom);
			watcher.FolderMovedTo += new IFeedFolderEvents_FolderMovedToEventHandler(sink.FolderMovedTo);
			watcher.FolderItemCountChanged += new IFeedFolderEvents_FolderItemCountChangedEventHandler(sink.FolderItemCountChanged);
			watcher.FeedAdded += new IFeedFolderEvents_FeedAddedEventHandler(sink.FeedAdded);
			watcher.FeedDeleted += new IFeedFolderEvents_FeedDeletedEventHandler(sink.FeedDeleted);
			watcher.FeedRenamed += new IFeedFolderEvents_FeedRenamedEventHandler(sink.FeedRenamed);
			watcher.FeedUrlChanged += new IFeedFolderEvents_FeedUrlChangedEventHandler(sink.FeedUrlChanged);
			watcher.FeedMovedFrom += new IFeedFolderEvents_FeedMovedFromEventHandler(sink.FeedMovedFrom);
			watcher.FeedMovedTo += new IFeedFolderEvents_FeedMovedToEventHandler(sink.FeedMovedTo);
			watcher.FeedDownloading += new IFeedFolderEvents_FeedDownloadingEventHandler(sink.FeedDownloading);
			watcher.FeedDownloadCompleted += new IFeedFolderEvents_FeedDownloadCompletedEventHandler(sink.FeedDownloadCompleted);
			watcher.FeedItemCountChanged += new IFeedFolderEvents_FeedItemCountChangedEventHandler(sink.FeedItemCountChanged);
		}

		/// <summary>
		/// Unhooks the sink; uses only the watcher and the sink, since Dispose clears folder first.
		/// </summary>
		internal void RemoveEvents()
		{
			// Both fields stay null until SetUpEvents has run, so on a folder that was never
			// hooked this returns without touching anything.
			if(watcher == null || sink == null)
				return;
			// Each new delegate wraps the same sink method as the one added in SetUpEvents, so the
			// two compare equal and -= finds the handler to remove. An event added to SetUpEvents
			// without a matching line here stays attached.
			watcher.Error -= new IFeedFolderEvents_ErrorEventHandler(sink.Error);
			watcher.FolderAdded -= new IFeedFolderEvents_FolderAddedEventHandler(sink.FolderAdded);
			watcher.FolderDeleted -= new IFeedFolderEvents_FolderDeletedEventHandler(sink.FolderDeleted);
			watcher.FolderRenamed -= new IFeedFolderEvents_FolderRenamedEventHandler(sink.FolderRenamed);
			watcher.FolderMovedFrom -= new IFeedFolderEvents_FolderMovedFromEventHandler(sink.FolderMovedFrom);
			watcher.FolderMovedTo -= new IFeedFolderEvents_FolderMovedToEventHandler(sink.FolderMovedTo);
			watcher.FolderItemCountChanged -= new IFeedFolderEvents_FolderItemCountChangedEventHandler(sink.FolderItemCountChanged);
			watcher.FeedAdded -= new IFeedFolderEvents_FeedAddedEventHandler(sink.FeedAdded);
			watcher.FeedDeleted -= new IFeedFolderEvents_FeedDeletedEventHandler(sink.FeedDeleted);
			watcher.FeedRenamed -= new IFeedFolderEvents_FeedRenamedEventHandler(sink.FeedRenamed);
			watcher.FeedUrlChanged -= new IFeedFolderEvents_FeedUrlChangedEventHandler(sink.FeedUrlChanged);
			watcher.FeedMovedFrom -= new IFeedFolderEvents_FeedMovedFromEventHandler(sink.FeedMovedFrom);
			watcher.FeedMovedTo -= new IFeedFolderEvents_FeedMovedToEventHandler(sink.FeedMovedTo);
			watcher.FeedDownloading -= new IFeedFolderEvents_FeedDownloadingEventHandler(sink.FeedDownloading);
			watcher.FeedDownloadCompleted -= new IFeedFolderEvents_FeedDownloadCompletedEventHandler(sink.FeedDownloadCompleted);
			watcher.FeedItemCountChanged -= new IFeedFolderEvents_FeedItemCountChangedEventHandler(sink.FeedItemCountChanged);
		}
	}
}
