using System.ComponentModel;

namespace ElbeVel
{
	class MSWebFeedsFeedDeleteEvent : MSWebFeedsEvent
	{
		private SubscriptionDownloadStatusMonitor subDownloadMonitor;

		// in certain cases, we can get a delete url
		// in that case, subscription might have been already removed on client side
		// so we save the id first
		// this id is used to delete on server side
		private int subscriptionId;

		public MSWebFeedsFeedDeleteEvent(MSWebFeedsEventManager mswfManager, string path, GarbeBex.SyncManager.SubscriptionManager subManager, GarbeBex.SyncManager.SyncManager syncManager, SubscriptionDownloadStatusMonitor subDownloadMonitor)
			: base(mswfManager, path, subManager, syncManager)
		{
			this.subDownloadMonitor = subDownloadMonitor;
			subscriptionId = -1;
		}

		public int SubscriptionID
		{
			get { return subscriptionId; }
			set { subscriptionId = value; }
		}

		public override void ProcessEvent()
		{
			// With an empty path the id set through SubscriptionID is used as is.
			if(_path.Length > 0)
			{
				subscriptionId = sm.GetFeedIdByPath(_path);
			}

			// Only positive ids go to the server; anything else just dequeues and signals
			// completion.
			if (subscriptionId > 0)
			{
				_userState = subscriptionId;
                
                // Feeds flagged for removal from this location are detached from it rather than
                // deleted from the account.
                if (_mswfManager.FeedIdInRemoveFromLocationList(subscriptionId))
                {
                    syncm.RemoveSubscriptionFromLocationAsync(subscriptionId, this);
                }
                else
                {
                    syncm.DeleteSubscriptionsAsync(new int[] { subscriptionId }, this);
                }
			}
			else
			{
				_mswfManager.DequeueMSWebFeedEvent(this);
				_mswfManager.syncm_OnEventComplete(null, null);
			}
		}

		public override void ProcessCompleteEvent(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			int subId = (int)UserState;
			LogMessage("Feed '" + subId.ToString() + "' deleted", true);
            // The URL is looked up by id (the path may be empty) before the local row is deleted,
            // since it cannot be found afterwards.
            string xmlUrl = sm.GetFeedXmlUrlById(subId);
            subDownloadMonitor.DeleteSubscription(xmlUrl);
            sm.DeleteFeedById(subId.ToString());
            // Clears the removal flag for this id whichever server call was made.
            _mswfManager.RemoveFeedIdFromRemoveFromLocationList(subId);
		}

		public override void ProcessError(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			LogExceptionMessage("Feed delete failed for path '" + this._path + "': " + e.Error.Message);
		}
	}
}
