/*
 * Moves an existing folder under a new parent, first on the service and then in local storage. The
 * folder id comes from the old path and the parent id from the new path's parent folder. An
 * unknown folder id skips the call.
 */
using System.ComponentModel;

namespace ElbeVel
{
	class MSWebFeedsFolderMoveToEvent : MSWebFeedsFolderNewPathEvent
	{
		public MSWebFeedsFolderMoveToEvent(MSWebFeedsEventManager mswfManager, string path, string newPath, GarbeBex.SyncManager.SubscriptionManager subManager, GarbeBex.SyncManager.SyncManager syncManager, SubscriptionDownloadStatusMonitor sdsm) : base(mswfManager, path, newPath, subManager, syncManager, sdsm)
		{
		}

		public override void ProcessEvent()
		{
			LogMessage("Processing MSWebFeedsFolderMoveToEvent for path '" + _path + "'", false);
			GarbeBex.Data.WebFeedPath newPath = new GarbeBex.Data.WebFeedPath(_newPath);

			int folderId = sm.GetFolderId(_path, true);
			if (folderId > 0)
			{
				int parentFolderId = sm.GetFolderId(newPath.ParentFolder, true);
				// The outline only carries values: id holds the moved folder and folderId the new
				// parent. For example, moving folder 12 under folder 7 gives id "12" and folderId
				// "7", and the log reads "Folder 12 moved to 7".
				GarbeBex.Data.opmloutline fakeOutline = new GarbeBex.Data.opmloutline();
				fakeOutline.folderId = parentFolderId.ToString();
				fakeOutline.id = folderId.ToString();
				_userState = fakeOutline;
				syncm.MoveFolderAsync(folderId, parentFolderId, this);
			}
			else
			{
				_mswfManager.DequeueMSWebFeedEvent(this);
				_mswfManager.syncm_OnEventComplete(null, null);
			}
		}

		public override void ProcessCompleteEvent(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			GarbeBex.Data.opmloutline outline = (GarbeBex.Data.opmloutline)UserState;
			LogMessage("Folder " + outline.id + " moved to " + outline.folderId, true);
			sm.MoveFolderById(outline.id, outline.folderId);
		}

		public override void ProcessError(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			LogExceptionMessage("Folder moved failed for path '" + this._path + "': " + e.Error.Message);
		}
	}
}
