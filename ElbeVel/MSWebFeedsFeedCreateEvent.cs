/*
 * Mirrors a feed added on the local side to the subscription service and then to local storage.
 * ProcessEvent skips any feed whose URL the subscription manager already holds. Otherwise it
 * resolves the parent folder id, keeps the outline as user state and starts the asynchronous add.
 * ProcessCompleteEvent takes the service's id from the result, merges the outline locally and
 * starts the feed download, while ProcessError only logs.
 */
using System;
using System.ComponentModel;

namespace ElbeVel
{
	class MSWebFeedsFeedCreateEvent : MSWebFeedsEvent
	{
		private GarbeBex.Data.opmloutline _outline;

		private GarbeBex.SyncManager.NGFeedManager ngFeedManager;

		private string location;

		public GarbeBex.Data.opmloutline Outline
		{
			get{ return _outline; }
			set { _outline = value; }
		}

		public MSWebFeedsFeedCreateEvent(MSWebFeedsEventManager mswfManager, string path, GarbeBex.Data.opmloutline outline, GarbeBex.SyncManager.SubscriptionManager subManager, GarbeBex.SyncManager.SyncManager syncManager, GarbeBex.SyncManager.NGFeedManager garbeBexFeedManager, string locationName) : base(mswfManager, path, subManager, syncManager)
		{
			_outline = outline;
			ngFeedManager = garbeBexFeedManager;
			location = locationName;
		}

		public override void ProcessEvent()
		{
			LogMessage("FeedAdded Event", true);
            if(!sm.ContainsFeed(_outline.xmlUrl))
            {
				GarbeBex.Data.WebFeedPath wfp = new GarbeBex.Data.WebFeedPath(_path);
                int folderID = sm.GetFolderId(wfp.ParentFolder, true);
                // The folder id is stored on the outline, which becomes the user state that
                // ProcessCompleteEvent reads back and passes to MergeOutline.
                _outline.folderId = folderID.ToString();				
				_userState = _outline;
                syncm.AddSubscriptionAsync(_outline.xmlUrl, folderID, null, this);
			}
			else
			{
				// No service call is started on this branch, so the event removes itself from the
				// manager's queue and signals completion itself.
				_mswfManager.DequeueMSWebFeedEvent(this);
				_mswfManager.syncm_OnEventComplete(null, null);
			}
		}

		public override void ProcessCompleteEvent(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			GarbeBex.Data.opmloutline outline = (GarbeBex.Data.opmloutline)UserState;
            GarbeBex.SyncManager.SubscriptionService.AddSubscriptionCompletedEventArgs acce = (GarbeBex.SyncManager.SubscriptionService.AddSubscriptionCompletedEventArgs)e;
            // The returned id is kept as text on the outline and is parsed back to an int for the
            // download call below.
            outline.id = acce.Result.ToString();
			LogMessage("Feed created with id " + outline.id, true);
			sm.MergeOutline(outline);
            ngFeedManager.DownloadGarbeBexFeed(Int32.Parse(outline.id), outline.xmlUrl, outline.xmlUrl, location, "", true);
		}

		public override void ProcessError(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			LogExceptionMessage("Feed create failed for path '" + this._path + "': " + e.Error.Message);
		}
	}
}
