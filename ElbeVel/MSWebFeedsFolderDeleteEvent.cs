/*
 * Handles deletion of a folder tree by queueing smaller events rather than calling the service
 * itself. ProcessEvent queues one multi-feed delete covering every subscription under the tree. It
 * then walks the folder tree and queues one folder delete per folder, children before their
 * parent, and finally dequeues itself and signals completion. Each queued folder delete resolves
 * its folder id only when it runs and calls the service only if that id is positive. It removes
 * the local folder row on completion.
 */
using System;
using System.ComponentModel;

namespace ElbeVel
{
	class MSWebFeedsFolderDeleteEvent : MSWebFeedsEvent
	{
		private SubscriptionDownloadStatusMonitor subDownloadMonitor;

		public MSWebFeedsFolderDeleteEvent(MSWebFeedsEventManager mswfManager, string path, GarbeBex.SyncManager.SubscriptionManager subManager, GarbeBex.SyncManager.SyncManager syncManager, SubscriptionDownloadStatusMonitor subDownloadMonitor) : base(mswfManager, path, subManager, syncManager)
		{
			this.subDownloadMonitor = subDownloadMonitor;
		}

		public override void ProcessEvent()
		{
			LogMessage("Processing MSWebFeedsFolderDeleteEvent for path '" + _path + "'", false);
			// Feed deletion for the whole tree is queued before any of the folder deletions below.
			int[] subIds = sm.GetAllSubIdsForFolderTree(_path);
			if (subIds.Length > 0)
			{
				MSWebFeedsFeedDeleteMultiEvent mswfFeedDeleteMulti = new MSWebFeedsFeedDeleteMultiEvent(subIds, _mswfManager, _path, sm, syncm, subDownloadMonitor);
				_mswfManager.QueueMSWebFeedEvent(mswfFeedDeleteMulti);
			}

			// kick off recursive event to delete msweb sub folders in proper order
			DeleteRecursive(_path);
	
			// All of the work is delegated to the queued events, so this event completes
			// immediately.
			_mswfManager.DequeueMSWebFeedEvent(this);
			_mswfManager.syncm_OnEventComplete(null, null);
		}

		public override void ProcessCompleteEvent(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override void ProcessError(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			LogExceptionMessage("Folder delete failed for path '" + this._path + "': " + e.Error.Message);
		}

		private void DeleteRecursive(string path)
		{
			// Children are recursed into before the folder's own event is queued, which gives
			// post-order: for A containing B containing C, the queue receives C, then B, then A.
			string[] pathList = sm.GetAllChildFolderPaths(path);
			foreach (string folderPath in pathList)
			{
				DeleteRecursive(folderPath);
			}

            {
                MSWebFeedsDeleteFolderCallWSEvent msweFolderDeleteCallWS = new MSWebFeedsDeleteFolderCallWSEvent(_mswfManager, path, sm, syncm);
                _mswfManager.QueueMSWebFeedEvent(msweFolderDeleteCallWS);
            }
		}
	}

	class MSWebFeedsDeleteFolderCallWSEvent : MSWebFeedsEvent
	{
		public MSWebFeedsDeleteFolderCallWSEvent(MSWebFeedsEventManager mswfManager, string path, GarbeBex.SyncManager.SubscriptionManager subManager, GarbeBex.SyncManager.SyncManager syncManager) : base(mswfManager, path, subManager, syncManager)
		{
		}


		public override void ProcessEvent()
		{
			// The id is looked up when this event runs, not when it was queued; an id of zero or
			// below starts no call.
			int folderId = sm.GetFolderId(_path, true);
			if (folderId > 0)
			{
				_userState = folderId;
				syncm.DeleteFolderAsync(folderId, this);
			}
			else
			{
				_mswfManager.DequeueMSWebFeedEvent(this);
				_mswfManager.syncm_OnEventComplete(null, null);
			}
		}

		public override void ProcessCompleteEvent(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			int folderId = (int)UserState;
			LogMessage("Folder " + folderId + " deleted", true);
			sm.DeleteFolderById(folderId.ToString());
		}

		public override void ProcessError(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			LogExceptionMessage("Folder delete failed for path '" + this._path + "': " + e.Error.Message);
		}
	}
}
