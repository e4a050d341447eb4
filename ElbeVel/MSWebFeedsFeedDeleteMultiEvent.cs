/*
 * Deletes a given set of subscriptions on the service in one call, then removes each of them from
 * the download monitor and from local storage. An empty array starts no call and completes at
 * once, and the array must not be null because its Length is read.
 */
using System.ComponentModel;

namespace ElbeVel
{
	class MSWebFeedsFeedDeleteMultiEvent : MSWebFeedsEvent
	{
		private SubscriptionDownloadStatusMonitor subDownloadMonitor;

		private int[] subscriptionIds;

		public int[] SubscriptionIds
		{
			get{ return subscriptionIds; }
		}

		public MSWebFeedsFeedDeleteMultiEvent(int[] subIds, MSWebFeedsEventManager mswfManager, string path, GarbeBex.SyncManager.SubscriptionManager subManager, GarbeBex.SyncManager.SyncManager syncManager, SubscriptionDownloadStatusMonitor subDownloadMonitor)
			: base(mswfManager, path, subManager, syncManager)
		{
			this.subscriptionIds = subIds;

			this.subDownloadMonitor = subDownloadMonitor;
		}

		public override void ProcessEvent()
		{
			if (subscriptionIds.Length > 0)
			{
				_userState = subscriptionIds;
				syncm.DeleteSubscriptionsAsync(subscriptionIds, this);
			}
			else
			{
				_mswfManager.DequeueMSWebFeedEvent(this);
				_mswfManager.syncm_OnEventComplete(null, null);
			}
		}

		public override void ProcessCompleteEvent(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			// The ids are read back from user state, which holds the same array that was passed to
			// DeleteSubscriptionsAsync.
			int[] subIds = (int[])UserState;

			foreach (int subId in subIds)
			{
				LogMessage("Feed '" + subId.ToString() + "' deleted", true);
				// The URL must be looked up while the local row still exists, because after
				// DeleteFeedById it can no longer be found.
				string xmlUrl = sm.GetFeedXmlUrlById(subId);
				subDownloadMonitor.DeleteSubscription(xmlUrl);
				sm.DeleteFeedById(subId.ToString());
			}
		}

		public override void ProcessError(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			LogExceptionMessage("Feed delete multiple failed for path '" + this._path + "': " + e.Error.Message);
		}
	}
}
