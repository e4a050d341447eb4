using System;
using System.Collections.Generic;
using GarbeBex.WebFeedAPI;
using GarbeBex.Data;
using GarbeBex.SyncManager;
using System.Collections;

namespace ElbeVel
{
	/// <summary>
	/// This class synchronizes all the MSWebFeedsEvents that part of the MSFeeds object module.
	/// </summary>
	public class MSWebFeedsEventManager : FeedManager 
	{
		#region Declarations
		private SubscriptionManager sm;
        private SubscriptionDownloadStatusMonitor subDownloadMonitor;
		private SyncManager syncm;
		private NGFeedManager ngFeedManager;

		/// <summary>
		/// Keyed by feed path, holding the feed's LastWriteTime ticks as of the last read state
		/// merge. An entry is removed when that feed's download completes, so the next item count
		/// change merges again.
		/// </summary>
		Hashtable feedDownloading = new Hashtable();
		Hashtable lastFeedUpdate = new Hashtable();

		ArrayList eventQueue;
		/// <summary>
		/// True from the start of an event until ProcessNextEvent finds the queue empty, so an event
		/// queued while another is running or finishing waits for ProcessNextEvent to start it.
		/// </summary>
		bool processingEvents;
		/// <summary>
		/// Feed ids waiting for a remove-from-location call. An ArrayList allows duplicates, and
		/// Remove drops only the first match, so an id added twice needs two removals.
		/// </summary>
		ArrayList alRemoveFromLocationFeedIds;

		/// <summary>
		/// Passed to every feed create event built after it is set. Set it before feeds are added
		/// so new subscriptions get the right location.
		/// </summary>
		public string LocationName ;

		#region EventDelegates
		public event LogEvent OnEventLogged;
		public event LogException OnLogException;

		public delegate void MSWebFeedEventProcessed();
		public event MSWebFeedEventProcessed OnMSWebFeedEventProcessed;

		public delegate void MSWebFeedDownloadComplete(string xmlUrl);
		public event MSWebFeedDownloadComplete OnMSWebFeedDownloadComplete;

		public event WebServiceCallFailedEvent OnWebServiceCallFailed;
		public event WebServiceCallSuccessEvent OnWebServiceCallSuccess;

		#endregion
		#endregion

		public MSWebFeedsEventManager(SubscriptionManager subscriptionManager, SyncManager syncManager, NGFeedManager garbebexFeedManager, SubscriptionDownloadStatusMonitor subDownloadStatusMonitor) {
            this.subDownloadMonitor = subDownloadStatusMonitor;
			this.sm = subscriptionManager;
			this.syncm = syncManager;
			this.ngFeedManager = garbebexFeedManager;
			this.eventQueue = new ArrayList();
			this.alRemoveFromLocationFeedIds = new System.Collections.ArrayList();

			//hook up eventing
			base.EventLog += new LogEvent(LogMessage);
			base.ExceptionLog += new LogException(LogExceptionMessage);
			
			base.OnFolderDeleted += new PathEvent(fm_OnFolderDeleted);
			base.OnFeedDeleted += new PathEvent(fm_OnFeedDeleted);
			base.OnFeedRenamed += new PathMovedEvent(fm_OnFeedRenamed);
			base.OnFolderRenamed += new PathMovedEvent(fm_OnFolderRenamed);
			base.OnFolderAdded += new PathChangedEvent(fm_OnFolderAdded);
			base.OnFeedAdded += new PathChangedEvent(fm_OnFeedAdded);
			base.OnFeedItemCountChanged += new CountChangedEvent(fm_OnFeedItemCountChanged);
			base.OnFeedMovedTo += new PathMovedEvent(fm_OnFeedMovedTo);
			base.OnFeedUrlChanged += new PathChangedEvent(fm_OnFeedUrlChanged);
			base.OnFolderItemCountChanged += new CountChangedEvent(fm_OnFolderItemCountChanged);
			base.OnFolderMovedTo += new PathMovedEvent(fm_OnFolderMovedTo);
			
			base.OnFeedDownloadCompleted += new FeedDownloadCompletedEvent(fm_OnFeedDownloadCompleted);

			syncm.OnFolderDeleteComplete += new DeleteFolderCompleteEvent(syncm_OnEventComplete);
			syncm.OnFolderCreateComplete += new CreateFolderCompleteEvent(syncm_OnEventComplete);
			syncm.OnFolderRenameComplete += new RenameFolderCompleteEvent(syncm_OnEventComplete);
			syncm.OnFolderMoveComplete += new MoveFolderCompleteEvent(syncm_OnEventComplete);

			syncm.OnSubscriptionMoveComplete += new MoveSubscriptionCompleteEvent(syncm_OnEventComplete);
			syncm.OnAddSubscriptionComplete += new AddSubscriptionCompleteEvent(syncm_OnEventComplete);
			syncm.OnDeleteSubscriptionComplete += new DeleteSubscriptionCompleteEvent(syncm_OnEventComplete);
			syncm.OnSubscriptionRenameComplete += new RenameSubscriptionCompleteEvent(syncm_OnEventComplete);
			syncm.OnRemoveSubscriptionFromLocationComplete += new RemoveSubscriptionFromLocationCompleteEvent(syncm_OnEventComplete);
			// Failures are sent to the same handler as completions, so a failed call still
			// dequeues its event and starts the next one. Without this the queue would stall at
			// the failed event.
			syncm.OnWebServiceCallFailed += new WebServiceCallFailedEvent(syncm_OnEventComplete);
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Unsubscribing builds new delegates from the same target and method. Those compare
			// equal to the ones added in the constructor, so the handlers are removed as expected.
			base.Dispose();

			base.EventLog -= new LogEvent(LogMessage);
			base.ExceptionLog -= new LogException(LogExceptionMessage);

			base.OnFolderDeleted -= new PathEvent(fm_OnFolderDeleted);
			base.OnFeedDeleted -= new PathEvent(fm_OnFeedDeleted);
			base.OnFeedRenamed -= new PathMovedEvent(fm_OnFeedRenamed);
			base.OnFolderRenamed -= new PathMovedEvent(fm_OnFolderRenamed);
			base.OnFolderAdded -= new PathChangedEvent(fm_OnFolderAdded);
			base.OnFeedAdded -= new PathChangedEvent(fm_OnFeedAdded);
			base.OnFeedItemCountChanged -= new CountChangedEvent(fm_OnFeedItemCountChanged);
			base.OnFeedMovedTo -= new PathMovedEvent(fm_OnFeedMovedTo);
			base.OnFeedUrlChanged -= new PathChangedEvent(fm_OnFeedUrlChanged);
			base.OnFolderItemCountChanged -= new CountChangedEvent(fm_OnFolderItemCountChanged);
			base.OnFolderMovedTo -= new PathMovedEvent(fm_OnFolderMovedTo);

			base.OnFeedDownloadCompleted -= new FeedDownloadCompletedEvent(fm_OnFeedDownloadCompleted);

			syncm.OnFolderDeleteComplete -= new DeleteFolderCompleteEvent(syncm_OnEventComplete);
			syncm.OnFolderCreateComplete -= new CreateFolderCompleteEvent(syncm_OnEventComplete);
			syncm.OnFolderRenameComplete -= new RenameFolderCompleteEvent(syncm_OnEventComplete);
			syncm.OnFolderMoveComplete -= new MoveFolderCompleteEvent(syncm_OnEventComplete);

			syncm.OnSubscriptionMoveComplete -= new MoveSubscriptionCompleteEvent(syncm_OnEventComplete);
			syncm.OnAddSubscriptionComplete -= new AddSubscriptionCompleteEvent(syncm_OnEventComplete);
			syncm.OnDeleteSubscriptionComplete -= new DeleteSubscriptionCompleteEvent(syncm_OnEventComplete);
			syncm.OnSubscriptionRenameComplete -= new RenameSubscriptionCompleteEvent(syncm_OnEventComplete);
			syncm.OnRemoveSubscriptionFromLocationComplete -= new RemoveSubscriptionFromLocationCompleteEvent(syncm_OnEventComplete);
			syncm.OnWebServiceCallFailed -= new WebServiceCallFailedEvent(syncm_OnEventComplete);

		}

		#endregion

		#region Public Functions

		#region Logging
		public void LogMessage(string message, bool userFriendly) {
			if(OnEventLogged != null)
				OnEventLogged(message, userFriendly);
		}
		public void LogExceptionMessage(string message) {
			if(OnLogException != null)
				OnLogException(message);
		}
		#endregion

		#region Queue/Dequeue Operations
		/// <summary>
		/// Queue this MSWebFeedEvents.  If no event was being processed when this event was
		/// queued, then we start processing it now.
		/// </summary>
		/// <param name="newEvent"></param>
		public void QueueMSWebFeedEvent(MSWebFeedsEvent newEvent) {
			bool wasProcessing;
			// The add and the flag are read under one lock, so of two threads queueing at once
			// only one sees no event being processed. Only that thread starts processing.
			lock(eventQueue) {
				LogMessage("Queue " + newEvent.GetType().ToString() + " for path '" + newEvent.Path + "'", false);
				eventQueue.Add(newEvent);
				wasProcessing = processingEvents;
				processingEvents = true;
			}
			//if we weren't already processing events, then start now.
			if(!wasProcessing) {
				ProcessNextEvent();
			}
		}

		/// <summary>
		/// Process the event at the head of this queue.  
		/// This function is called when an event is queued into an empty queue
		/// and after each event has completed.
		/// </summary>
		public void ProcessNextEvent() {
			// The head event is only peeked here, not removed. It stays queued until its
			// completion path dequeues it, which keeps later events from starting early.
			MSWebFeedsEvent mswfEvent = null;
			lock(eventQueue) {
				LogMessage("ProcessNextEvent eventQueue.Count: " + eventQueue.Count.ToString(), false);
				if(eventQueue.Count > 0) {
					mswfEvent = (MSWebFeedsEvent)eventQueue[0];
				} else {
					processingEvents = false;
				}
			}
			if(mswfEvent != null) {
				// Called outside the lock because ProcessEvent can complete synchronously and
				// reenter ProcessNextEvent. Synchronous completion goes through
				// DequeueMSWebFeedEvent and syncm_OnEventComplete.
				mswfEvent.ProcessEvent();
			}
		}

		/// <summary>
		/// Remove this MSWebFeedsEvent from the queue if it's already been processed.
		/// </summary>
		/// <param name="mswfEvent"></param>
		public void DequeueMSWebFeedEvent(MSWebFeedsEvent mswfEvent) {
			lock(eventQueue) {
				LogMessage("Removing " + mswfEvent.GetType().ToString() 
					+ " from queue for path '" + mswfEvent.Path + "'"
					, false);
				eventQueue.Remove(mswfEvent);
			}
		}


		#endregion
		
		#region Async completion method for any sm (SyncManager event generator)

		/// <summary>
		/// All async method call complete events in SyncManager call this function.
		/// We use the generic AsyncCompletedEventArgs call so we can use it for all events.
		/// This method then decides what type of event is it and then calls the proper event
		/// completion method.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void syncm_OnEventComplete(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
			// A null e is the signal used by events that finished without a server call. In that
			// case nothing is dequeued here, because the caller already did it, but the next event
			// is still started.
			if(e != null) {
				MSWebFeedsEvent mswfEvent = null;
				try {
					// A UserState that is not an MSWebFeedsEvent makes this return before
					// ProcessNextEvent. No further queued events are started from this call.
					mswfEvent = (MSWebFeedsEvent)e.UserState;
				} catch {
					return;
				}

				// The event is dequeued before its completion or error handler runs. Work that a
				// handler or another thread queues meanwhile is started by ProcessNextEvent below.
				DequeueMSWebFeedEvent(mswfEvent);				
				
				if(e.Error != null) {
					if(OnWebServiceCallFailed != null) {
						OnWebServiceCallFailed(mswfEvent.GetType().ToString(), e);
					}
					mswfEvent.ProcessError(e);				
				} else {
					if(OnWebServiceCallSuccess != null) {
						OnWebServiceCallSuccess();
					}
					mswfEvent.ProcessCompleteEvent(e);								
				}
			}
			if( OnMSWebFeedEventProcessed != null ) {
				OnMSWebFeedEventProcessed();
			}
			// Runs for every completion, success or failure. This is what keeps the queue moving.
			ProcessNextEvent();
		}
		#endregion

		#region Methods for the RemoveSubscriptionFromLocation queue
		public void AddFeedIdToRemoveFromLocationList(int feedId) {
			alRemoveFromLocationFeedIds.Add(feedId);
		}
		public bool FeedIdInRemoveFromLocationList(int feedId) {
			return alRemoveFromLocationFeedIds.Contains(feedId);
		}
		public void RemoveFeedIdFromRemoveFromLocationList(int feedId) {
			alRemoveFromLocationFeedIds.Remove(feedId);
		}
		#endregion

		#endregion

		#region FeedManager Event Handlers

		#region File-Level Event Handling
		private void fm_OnFeedRenamed(string oldPath, string newPath) {
			MSWebFeedsFeedRenamedEvent mswfRenamedEvent = new MSWebFeedsFeedRenamedEvent(this, oldPath, newPath, this.sm, this.syncm,this.subDownloadMonitor);
			mswfRenamedEvent.OnEventLogged += new LogEvent(LogMessage);
			mswfRenamedEvent.OnLogException += new LogException(LogExceptionMessage);
			QueueMSWebFeedEvent(mswfRenamedEvent);
		}

		private void fm_OnFeedDeleted(string path) {
            string xmlUrl = sm.GetFeedXmlUrlByPath(path);
            // An empty URL means the store has no record for the path, so there is no monitor
            // entry to delete.
            if (xmlUrl.Length > 0)
            {
                subDownloadMonitor.DeleteSubscription(xmlUrl);
            }

            
            // The feed path is looked up before the delete event is queued, because the event may
            // run later, after other queued events.
            MSWebFeedsFeedDeleteEvent mswfDeleteEvent = new MSWebFeedsFeedDeleteEvent(this, path, this.sm, this.syncm, this.subDownloadMonitor);
			mswfDeleteEvent.OnEventLogged += new LogEvent(LogMessage);
			mswfDeleteEvent.OnLogException += new LogException(LogExceptionMessage);
			QueueMSWebFeedEvent(mswfDeleteEvent);
		}

		#endregion

		#region Folder-Level Event Handling
		/// <summary>
		/// Folder Deleted Event Handling
		/// </summary>
		/// <param name="path"></param>
		private void fm_OnFolderDeleted(string path) {
            
            
            MSWebFeedsFolderDeleteEvent mswfDeleteEvent = new MSWebFeedsFolderDeleteEvent(this, path, this.sm, this.syncm, this.subDownloadMonitor);
			mswfDeleteEvent.OnEventLogged += new LogEvent(LogMessage);
			mswfDeleteEvent.OnLogException += new LogException(LogExceptionMessage);
			QueueMSWebFeedEvent(mswfDeleteEvent);

		}

		/// <summary>
		/// Folder Rename Event Handling
		/// </summary>
		/// <param name="oldPath"></param>
		/// <param name="newPath"></param>
		private void fm_OnFolderRenamed(string oldPath, string newPath) {
			MSWebFeedsFolderRenameEvent mswfRenameEvent = new MSWebFeedsFolderRenameEvent(this, oldPath, newPath, this.sm, this.syncm, this.subDownloadMonitor);
			mswfRenameEvent.OnEventLogged += new LogEvent(LogMessage);
			mswfRenameEvent.OnLogException += new LogException(LogExceptionMessage);
			QueueMSWebFeedEvent(mswfRenameEvent);
		}

		/// <summary>
		/// Handles when a folder is added
		/// </summary>
		/// <param name="path"></param>
		/// <param name="targetItem"></param>
		private void fm_OnFolderAdded(string path, opmloutline targetItem) {
			MSWebFeedsFolderCreateEvent mswfCreateEvent = new MSWebFeedsFolderCreateEvent(this, path, targetItem, this.sm, this.syncm);
			mswfCreateEvent.OnEventLogged += new LogEvent(LogMessage);
			mswfCreateEvent.OnLogException += new LogException(LogExceptionMessage);
			QueueMSWebFeedEvent(mswfCreateEvent);
		}

		/// <summary>
		/// Handles when a folder is moved via Drag/Drop or cut/paste
		/// </summary>
		/// <param name="oldPath"></param>
		/// <param name="newPath"></param>
		private void fm_OnFolderMovedTo(string oldPath, string newPath) {
			MSWebFeedsFolderMoveToEvent mswfMoveToEvent = new MSWebFeedsFolderMoveToEvent(this, oldPath, newPath, this.sm, this.syncm, this.subDownloadMonitor);
			mswfMoveToEvent.OnEventLogged += new LogEvent(LogMessage);
			mswfMoveToEvent.OnLogException += new LogException(LogExceptionMessage);
			QueueMSWebFeedEvent(mswfMoveToEvent);
		}

		private void fm_OnFolderItemCountChanged(string path, int itemCount) {
		}

		#endregion

		#region Feed-Level Event Handling

		/// <summary>
		/// Feed URL changed - don't use this method.
		/// See http://msdn.microsoft.com/library/default.asp?url=/library/en-us/RSS_SDK/rss/Apps/RSS.asp
		/// to learn why.  Very tricky.
		/// </summary>
		/// <param name="path"></param>
		private void fm_OnFeedUrlChanged(string path, opmloutline targetItem) {
			LogMessage("FeedUrlChanged Event", true);
		}

		/// <summary>
		/// Called when a feed is moved via Drag/Drop or cut/paste
		/// </summary>
		/// <param name="oldPath"></param>
		/// <param name="newPath"></param>
		private void fm_OnFeedMovedTo(string oldPath, string newPath) {
			MSWebFeedsFeedMoveToEvent mswfMoveToEvent = new MSWebFeedsFeedMoveToEvent(this, oldPath, newPath, this.sm, this.syncm, this.subDownloadMonitor);
			mswfMoveToEvent.OnEventLogged += new LogEvent(LogMessage);
			mswfMoveToEvent.OnLogException += new LogException(LogExceptionMessage);
			QueueMSWebFeedEvent(mswfMoveToEvent);
		}

		/// <summary>
		/// Essentially, this is our way of knowing when we've got new articles.
		/// I don't think the name of this method is the best, however.  The 
		/// OnItemCountChanged Name suggests that there is an item deleted... and that's
		/// not true.  It really means that there are new articles available.
		/// </summary>
		/// <param name="path"></param>
		private void fm_OnFeedItemCountChanged(string path, int itemCount) {
			// Zero means the path has no known feed, so read states are not merged.
			int feedId = sm.GetFeedIdByPath( path );

			if( feedId != 0 ) {
			using(Feed f = this.GetFeed(path)) {

			if(f != null) {
				bool refreshReadArticles = false;
				// A path that is missing was either never merged or has finished downloading
				// since. Either way it is merged now.
				if(!Hashtable.Synchronized(feedDownloading).ContainsKey(path)) {
					//the ItemCountChanged event isn't fired when you first subscribe,
					//so sync the read articles on the first change too.
					refreshReadArticles = true;
				} else {
					try {
						long lastUpdate = (long)Hashtable.Synchronized(feedDownloading)[path];
						// The merge runs again only if the feed's LastWriteTime has moved since
						// the stored value. Repeated count changes with no new write are skipped.
						if( lastUpdate != f.LastWriteTime.Ticks ) {
							refreshReadArticles = true;
						}
					} catch(Exception e) {
						LogExceptionMessage("fm_OnFeedItemCountChanged: " + e.Message  );
						// If the stored value cannot be read as a long, the merge runs anyway, and
						// the entry is then overwritten with a fresh value.
						refreshReadArticles = true;
					}
				}

				if(refreshReadArticles == true) {
					LogMessage("Item Count Changed for '" + path + "'", true);
					ngFeedManager.MergeReadStates(path, this);
					// Stored as long ticks so the cast in the comparison above succeeds.
					Hashtable.Synchronized(feedDownloading)[path] = f.LastWriteTime.Ticks;
				}
			}

			}
			}
			
		}

		/// <summary>
		/// Feed Added Event Handling
		/// </summary>
		/// <param name="path"></param>
		/// <param name="targetItem"></param>
		private void fm_OnFeedAdded(string path, opmloutline targetItem) {
			MSWebFeedsFeedCreateEvent mswfCreateEvent = new MSWebFeedsFeedCreateEvent(this, path, targetItem, this.sm, this.syncm, this.ngFeedManager, LocationName);
			mswfCreateEvent.OnEventLogged += new LogEvent(LogMessage);
			mswfCreateEvent.OnLogException += new LogException(LogExceptionMessage);
			QueueMSWebFeedEvent(mswfCreateEvent);
		}

		/// <summary>
		/// Whenever a feed is finished, this function is called
		/// </summary>
		/// <param name="path"></param>
		/// <param name="fde"></param>
		public void fm_OnFeedDownloadCompleted(string path, Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR fde) {

			LogMessage("Download Complete Detected for '" + path + "'", true);
			
			//clean up the feedDownloading list.
			Hashtable.Synchronized(feedDownloading).Remove(path);

			int feedId = sm.GetFeedIdByPath(path);


			//validate that this thing is a feed
			if( feedId != 0 ) {

				if(fde == Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_NONE) {
					try {
						using(Feed f = this.GetFeed(path)) {

						//GetFeed called here can throw exceptions when deleting a folder
						//because MS Feeds downloads those feeds once more when syncing them.
						if(f != null) {
							// Title is used for successful downloads, but name is used for failed ones
							// below.
							subDownloadMonitor.UpdateStatus(f.Title, f.url, f.Link, fde);
							if(this.OnMSWebFeedDownloadComplete != null) {
								this.OnMSWebFeedDownloadComplete(f.url);
							}

							//attempt to merge the read states when the item is downloaded
							ngFeedManager.MergeReadStates(path, this);
						}
						}
					} catch(Exception ex) {
						LogExceptionMessage(ex.ToString());
					}
				} else {
					using(Feed f = this.GetFeed(path)) {
					if(f != null) {
						// Stays empty if reading Link throws. The status is still recorded with an
						// empty link.
						string link = "";
						try {
							link = f.Link;
						} catch(Exception ex) {
							//this happens when we unsubscribe a feed but it's got an
							//unread count, and a successive sync happens and tried
							//to update it because it's leftover in the download chache.
							LogExceptionMessage(ex.Message);
						}
						subDownloadMonitor.UpdateStatus(f.name, f.url, link, fde);
						if(this.OnMSWebFeedDownloadComplete != null) {
							this.OnMSWebFeedDownloadComplete(f.url);
						}
					}
					}

					string reason = "";
					// Any error code not listed below is reported as "Unspecified Feed Download
					// Error".
					if(fde == Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_DOWNLOAD_FAILED) {
						reason = "Unable To Download";
					} else if(fde == Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_CANCELED) {
						reason = "Download Canceled";
					} else if(fde == Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_DOWNLOAD_BLOCKED) {
						reason = "Download Blocked";
					} else if(fde == Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_INVALID_FEED_FORMAT) {
						reason = "Invalid Feed Format";
					} else if(fde == Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_NORMALIZATION_FAILED) {
						reason = "Feed Normalization Failed";
					} else if(fde == Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_PERSISTENCE_FAILED) {
						reason = "Feed Persistence Failed";
					} else if(fde == Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_UNSUPPORTED_DTD) {
						reason = "Unsupported DTD";
					} else if(fde == Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_UNSUPPORTED_MSXML) {
						reason = "Unsupported MSXML";
					} else if(fde == Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_UNSUPPORTED_AUTH) {
						reason = "Unsupported Authentication";
					} else if(fde == Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_DOWNLOAD_SIZE_LIMIT_EXCEEDED) {
						reason = "Download size limit exceeded";
					} else if(fde == Microsoft.Feeds.Interop.FEEDS_DOWNLOAD_ERROR.FDE_NOT_EXIST) {
						reason = "Feed does not exist";
					} else {
						reason = "Unspecified Feed Download Error";
					}

					this.LogExceptionMessage(
						String.Format("Feed Download Failed. TITLE: {0} REASON: {1}"
						, path
						, reason));
				}
			} 
		}
		#endregion

		#endregion

	}
}
