using GarbeBex.WebFeedAPI;
using GarbeBex.Data;
using GarbeBex.SyncManager;
using System.Windows.Forms;

namespace ElbeVel
{
	#region Abstract Class MSWebFeedsEvent
	/// <summary>
	/// This is an abstract class that the custom event classes are based upon
	/// </summary>
	public abstract class MSWebFeedsEvent
	{	
		#region Events
		public event LogEvent OnEventLogged;
		public event LogException OnLogException;

		#endregion

		#region Public Properties
		public string Path {
			get { return _path; }
			set { _path = value; }
		}

		/// <summary>
		/// Carries data from ProcessEvent to ProcessCompleteEvent, because the async call only
		/// returns the event object itself.
		/// </summary>
		public object UserState {
			get { return _userState; }
			set { _userState = value; }
		}
		
		#endregion
		
		#region Protected Properties
		/// <summary>
		/// Every event must have a path.  For instance, OnFolderDelete provides the path
		/// to the folder that is being deleted.
		/// </summary>
		protected string _path;

		/// <summary>
		/// This is a copy of the SubscriptionManager class instance
		/// </summary>
		protected SubscriptionManager sm;

		/// <summary>
		/// This is a copy of the SyncManager class instance
		/// </summary>
		protected SyncManager syncm;

		/// <summary>
		/// This object provides a simple mechanism to send information between the synchronous
		/// part of an event and the asynchronous part of that event.
		/// </summary>
		protected object _userState;

		/// <summary>
		/// A reference to the parent object
		/// </summary>
		protected MSWebFeedsEventManager _mswfManager;
		#endregion
		
		#region Constructors
		/// <summary>
		/// We need certain common data for all events
		/// </summary>
		/// <param name="mswfManager"></param>
		/// <param name="path"></param>
		/// <param name="subManager"></param>
		/// <param name="syncManager"></param>
		public MSWebFeedsEvent(MSWebFeedsEventManager mswfManager, string path
			, SubscriptionManager subManager, SyncManager syncManager ) {
			this._path = path;
			this.sm = subManager;
			this.syncm = syncManager;
			this._mswfManager = mswfManager;
		}
		#endregion
		
		#region Public/Abstract Methods
		/// <summary>
		/// The subclasses must implement this method to actually perform the event
		/// </summary>
		public abstract void ProcessEvent();
		#endregion
		
		#region Event Completion Methods
		/// <summary>
		/// If everything went well, then the Async method calls
		/// always call this function when they are complete.
		/// </summary>
		/// <param name="e"></param>
		public abstract void ProcessCompleteEvent(System.ComponentModel.AsyncCompletedEventArgs e);

		/// <summary>
		/// If anything went wrong, then this function 
		/// is called with event info about why the Async
		/// method call failed.
		/// </summary>
		/// <param name="e"></param>
		public abstract void ProcessError(System.ComponentModel.AsyncCompletedEventArgs e);
		#endregion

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

	}       
	#endregion

	#region Abstract Class MSWebFeedsFolderNewPathEvent
	/// <summary>
	/// This code acts as an abstract class for all the new MSWebFeed Event classes
	/// that require two paths to be passed (like rename & MoveTo)
	/// </summary>
	internal abstract class MSWebFeedsFolderNewPathEvent : MSWebFeedsEvent
	{
		#region Private Properties
		/// <summary>
		/// This is the new path to the folder which events
		/// such as rename and moveto require.
		/// </summary>
		protected string _newPath;
		/// <summary>
		/// This is an instance of the subscription download status monitor
		/// </summary>
		protected SubscriptionDownloadStatusMonitor _sdsm;
		#endregion
		
		#region Public Properties
		/// <summary>
		/// Allows other classes to set and get the new path
		/// </summary>
		public string NewPath {
			get { return _newPath; }
			set { _newPath = value; }
		}
		#endregion

		#region Constructors
		public MSWebFeedsFolderNewPathEvent(MSWebFeedsEventManager mswfManager, string path, string newPath
					, SubscriptionManager subManager, SyncManager syncManager, SubscriptionDownloadStatusMonitor sdsm) 
					: base(mswfManager, path, subManager, syncManager) {
			_newPath = newPath;
			_sdsm = sdsm;
		}
		#endregion


	}
	#endregion

	#region Class MSWebFeedsFeedMoveToEvent
	/// <summary>
	/// This class handles when a subscription is dragged and moved to folder or between folders
	/// </summary>
	internal class MSWebFeedsFeedMoveToEvent : MSWebFeedsFolderNewPathEvent
	{
		#region Constructor
		public MSWebFeedsFeedMoveToEvent(MSWebFeedsEventManager mswfManager, string path, string newPath
					, SubscriptionManager subManager, SyncManager syncManager, SubscriptionDownloadStatusMonitor sdsm) 
			: base(mswfManager, path, newPath, subManager, syncManager, sdsm) { }
		#endregion
		
		#region ProcessEvent Overridden
		/// <summary>
		/// Checks to see if this feed is synchronized.
		/// If it is, we move it.  If it isn't, there's no reason to do anything.
		/// </summary>
		public override void ProcessEvent()
		{
			LogMessage("Processing MSWebFeedsFeedMoveToEvent for path '" + _path + "'", false);

			// Only the parent folder of the new path is used. The feed keeps its own name.
			WebFeedPath wfp = new WebFeedPath(_newPath);
			int feedId = sm.GetFeedIdByPath(_path);
			if(feedId > 0) {
				// The true argument is passed when looking up the target folder's id, before the
				// move is sent.
				int folderId = sm.GetFolderId(wfp.ParentFolder, true);
				opmloutline uo = new opmloutline();
				uo.folderId = folderId.ToString();
				uo.id = (feedId).ToString();
				// Ids are stored as strings so ProcessCompleteEvent can pass them straight to
				// MoveFeedById.
				this._userState = uo;
				// The event passes itself as user state so the shared completion handler can find
				// it.
				syncm.MoveSubscriptionAsync(feedId, folderId, this);
			} else {
				_mswfManager.DequeueMSWebFeedEvent(this);
				_mswfManager.syncm_OnEventComplete(null, null);
			}
		}
		#endregion

		#region ProcessCompleteEvent Overridden
		public override void ProcessCompleteEvent(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			opmloutline uo = (opmloutline)this.UserState;
			LogMessage("Feed " + uo.id + " moved to " + uo.folderId, true);

			// The local store is changed only after the server accepts the move. On error the
			// store keeps the old folder.
			sm.MoveFeedById(uo.id, uo.folderId);
		}
		#endregion

		#region ProcessError Overridden
		public override void ProcessError(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			LogExceptionMessage("Feed move failed for path '" + _path + "': "+e.Error.Message);
		}
		#endregion

	}
	#endregion

	#region Class MSWebFeedsFeedRenamedEvent
	/// <summary>
	/// This class handles when a subscription is renamed via right-click or through F2 in the treeview
	/// </summary>
	internal class MSWebFeedsFeedRenamedEvent : MSWebFeedsFolderNewPathEvent
	{
		#region Constructor
		public MSWebFeedsFeedRenamedEvent(MSWebFeedsEventManager mswfManager, string path, string newPath, 
							SubscriptionManager subManager, SyncManager syncManager, SubscriptionDownloadStatusMonitor sdsm) 
			: base(mswfManager, path, newPath, subManager, syncManager,sdsm) {
		}
		#endregion
		
		#region ProcessEvent Overridden
		/// <summary>
		/// Checks to see if this feed is synchronized.
		/// If it is, we call the renaming web service
		/// function.  If not, we just finish the event.
		/// </summary>
		public override void ProcessEvent()
		{
			LogMessage("FeedRenamed Event for path '" + _path + "'", false);
			int feedId = sm.GetFeedIdByPath(_path);
			if(feedId > 0) {
				WebFeedPath wfp = new WebFeedPath(_newPath);
				opmloutline uo = new opmloutline();
				uo.id = (feedId).ToString();
				uo.text = wfp.Name;

				string xmlUrl = sm.GetFeedXmlUrlById(feedId);
                // The monitor gets the new name before the server call, so it shows the new name
                // even if the rename fails.
                _sdsm.UpdateStatus(wfp.Name, xmlUrl, "");

				this._userState = uo;
				syncm.RenameSubscriptionAsync(feedId, wfp.Name, this);
			} else {
				_mswfManager.DequeueMSWebFeedEvent(this);
				_mswfManager.syncm_OnEventComplete(null, null);
			}

		}
		#endregion

		#region ProcessCompleteEvent Overridden
		public override void ProcessCompleteEvent(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			opmloutline uo = (opmloutline)this.UserState;
			LogMessage("Feed renamed with id " + uo.id, true);
			// The local store is renamed only after the server call succeeds.
			sm.RenameFeedById(uo.id, uo.text);
		}
		#endregion

		#region ProcessError Overridden
		public override void ProcessError(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			LogExceptionMessage("Feed rename failed for path '" + _path + "': "+e.Error.Message);
		}
		#endregion
	}
	#endregion
}
