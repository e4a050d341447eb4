/*
 * Renames an existing folder on the service and then locally. Only the name part of the new path
 * is sent to the service. The folder id is looked up from the old path, and an unknown id skips
 * the call.
 */
using System.ComponentModel;

namespace ElbeVel
{
	class MSWebFeedsFolderRenameEvent : MSWebFeedsFolderNewPathEvent
	{
		public MSWebFeedsFolderRenameEvent(MSWebFeedsEventManager mswfManager, string path, string newPath, GarbeBex.SyncManager.SubscriptionManager subManager, GarbeBex.SyncManager.SyncManager syncManager, SubscriptionDownloadStatusMonitor sdsm) : base(mswfManager, path, newPath, subManager, syncManager, sdsm)
		{
		}

		public override void ProcessEvent()
		{
			LogMessage("Processing MSWebFeedsFolderRenameEvent for path '" + _path + "'", false);
			int folderId = sm.GetFolderId(_path, true);
			if (folderId > 0)
			{
				GarbeBex.Data.WebFeedPath oldPath = new GarbeBex.Data.WebFeedPath(_path);
				GarbeBex.Data.WebFeedPath newPath = new GarbeBex.Data.WebFeedPath(_newPath);

				// serialize the folder id and name so we can update the local folder table on Async complete
				GarbeBex.Data.opmloutline fakeOutline = new GarbeBex.Data.opmloutline();
				fakeOutline.id = folderId.ToString();
				// The title field carries the new name, which is used for the local update, while
				// text keeps the old name only for the log. For example, renaming News to World
				// logs "Folder renamed from 'News' to 'World'".
				fakeOutline.title = newPath.Name;
				fakeOutline.text = oldPath.Name;
				_userState = fakeOutline;

				syncm.RenameFolderAsync(folderId, newPath.Name, this);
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
			LogMessage("Folder renamed from '" + outline.text + "' to '" + outline.title + "'", true);
			sm.RenameFolderById(outline.id, outline.title);
		}

		public override void ProcessError(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			LogExceptionMessage("Folder rename failed for path '" + this._path + "': " + e.Error.Message);
		}


 	}
}
