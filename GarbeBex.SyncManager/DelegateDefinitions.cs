using System;
using System.ComponentModel;
using System.Web.Services;
using System.Xml;
using GarbeBex.SyncManager.SubscriptionService;
using GarbeBex.SyncManager.ClientProductInfoServices;
using GarbeBex.SyncManager.FolderService;
using GarbeBex.Data;

namespace GarbeBex.SyncManager
{
	/// <summary>
	/// Delegate definition for the update subscriptions finished event.
	/// </summary>
	public delegate void SubscriptionsChangedEvent(XmlElement opml);

	/// <summary>
	/// Succinct form of the AsyncCompletedEventHandler for the sync web
	/// service calls.  AsyncCompletedEventHandler uses the built-in 
	/// CompletedEventArgs.
	/// </summary>
	public delegate void WebServiceCallFailedEvent(object sender, AsyncCompletedEventArgs e);
    /// <summary>
    /// The counterpart of WebServiceCallFailedEvent for synchronous calls. There is no
    /// AsyncCompletedEventArgs in that case, so it receives the thrown exception directly.
    /// </summary>
    public delegate void WebServiceCallFailedNonAsyncEvent(object sender, Exception ex);

	/// <summary>
	/// Generic delegate for successful webservice call.
	/// </summary>
	public delegate void WebServiceCallSuccessEvent();

	/// <summary>
	/// Delegate definition for the AddSubscription complete event.
	/// </summary>
	public delegate void AddSubscriptionCompleteEvent(object sender, AddSubscriptionCompletedEventArgs e);

	/// <summary>
	/// Delegate definition for the CheckForUpdates complete event.
	/// </summary>
	public delegate void CheckForUpdatesCompleteEvent(object sender, CheckForUpdatesCompletedEventArgs e);

	/// <summary>
	/// Delegate definition for the CreateFolder complete event.
	/// </summary>
	public delegate void CreateFolderCompleteEvent(object sender, CreateFolderCompletedEventArgs e);

	/// <summary>
	/// Delegate definition for the DeleteFolder complete event.
	/// </summary>
	public delegate void DeleteFolderCompleteEvent(object sender, AsyncCompletedEventArgs e);

	/// <summary>
	/// Delegate definition for the DeleteSubscription complete event.
	/// </summary>
	public delegate void DeleteSubscriptionCompleteEvent(object sender, AsyncCompletedEventArgs e);

	/// <summary>
	/// Delegate definition for the MergeSubscriptions complete event.
	/// </summary>
	public delegate void MergeSubscriptionsCompleteEvent(object sender, MergeSubscriptionsCompletedEventArgs e);

	/// <summary>
	/// Delegate definition for the MoveFolder complete event.
	/// </summary>
	public delegate void MoveFolderCompleteEvent(object sender, AsyncCompletedEventArgs e);

	/// <summary>
	/// Delegate definition for the MoveSubscription complete event.
	/// </summary>
	public delegate void MoveSubscriptionCompleteEvent(object sender, AsyncCompletedEventArgs e);

	/// <summary>
	/// Delegate definition for the RemoveSubscriptionFromLocation complete event.
	/// </summary>
	public delegate void RemoveSubscriptionFromLocationCompleteEvent(object sender, AsyncCompletedEventArgs e);

	/// <summary>
	/// Delegate definition for the RenameFolder complete event.
	/// </summary>
	public delegate void RenameFolderCompleteEvent(object sender, AsyncCompletedEventArgs e);

	/// <summary>
	/// Delegate definition for the RenameSubscription complete event.
	/// </summary>
	public delegate void RenameSubscriptionCompleteEvent(object sender, AsyncCompletedEventArgs e);

	/// <summary>
	/// Delegate definition for the ReplaceSubscriptions complete event.
	/// </summary>
	public delegate void ReplaceSubscriptionsCompleteEvent(object sender, AsyncCompletedEventArgs e);
}
