/*
 * Creates a folder on the service for a locally added folder path and records it locally once the
 * service returns its id. A path whose folder id is already known locally is skipped. Otherwise
 * the parent's id is resolved and the new folder is created under that parent, using the name
 * taken from the path.
 */
using System.ComponentModel;

namespace ElbeVel
{
	class MSWebFeedsFolderCreateEvent : MSWebFeedsEvent
	{
		private GarbeBex.Data.opmloutline _outline;
		public GarbeBex.Data.opmloutline Outline
		{
			get{ return _outline; }
			set { _outline = value; }
		}

		public MSWebFeedsFolderCreateEvent(MSWebFeedsEventManager mswfManager, string path, GarbeBex.Data.opmloutline outline, GarbeBex.SyncManager.SubscriptionManager subManager, GarbeBex.SyncManager.SyncManager syncManager) : base(mswfManager, path, subManager, syncManager)
		{
			_outline = outline;
		}

		public override void ProcessEvent()
		{
			LogMessage("Processing MSWebFeedsFolderCreateEvent for path '" + _path + "'", false);
            // A result of -1 is the value tested here to mean the folder is not yet known locally;
            // any other value skips creation.
            if (sm.GetFolderId(_path, true) == -1)
			{ 				
				GarbeBex.Data.WebFeedPath wfp = new GarbeBex.Data.WebFeedPath(_path);
                int parentFolderID = sm.GetFolderId(wfp.ParentFolder, true);
                // The parent id is kept on the outline, which is the user state that
                // ProcessCompleteEvent reads back and merges.
                _outline.folderId = parentFolderID.ToString();

				_userState = _outline;
				syncm.CreateFolderAsync(wfp.Name, parentFolderID, "MYF", this);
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
            GarbeBex.SyncManager.FolderService.CreateFolderCompletedEventArgs ccfe = (GarbeBex.SyncManager.FolderService.CreateFolderCompletedEventArgs)e;
            // The service's new folder id becomes the outline id before the merge, so the local
            // row carries the server id.
            outline.id = ccfe.Result.ToString();
			LogMessage("Folder created with id " + outline.id, true);
            sm.MergeOutline(outline);
		}

		public override void ProcessError(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			LogExceptionMessage("Folder create failed for path '" + this._path + "': " + e.Error.Message);
		}
	}
}
