using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using GarbeBex.SyncManager;
using GarbeBex.SyncManager.PostService;
using GarbeBex.Util;

namespace ElbeVel.TrayAlert
{
	/// <summary>
	/// The notifier engine. It owns a SyncManager for the notifier's location
	/// (AlertsConfig.LocationName / LocationID) and checks every AlertInterval for the unread posts
	/// of the location's feeds (GetSubscriptionList, then GetNews per feed). The check runs on its
	/// own thread and drives MainForm only through Invoke; its results are taken over on the UI
	/// thread, so PostItems and ReaderPosts change only there. Errors and successes go to the
	/// WebServiceExceptionHandler as NOTIFIER. The options are kept as trayAlert.config in the
	/// application data folder.
	/// </summary>
	public class SystemTrayAlerter
	{
		public const string CONFIG_FILE_NAME = "trayAlert.config";
		private const string NG_OPML_NS = "http://garbebex.com/schema/opml";

		private string appDataDir;
		private GarbeBex.Data.Configuration config;
		private MainForm mainForm;
		private string installationType;
		private NGFeedManager ngFeedManager;
		private MSWebFeedsEventManager mswfm;
		private WebServiceExceptionHandler wsExHndlr;

		private SyncManager ngSyncManager;
		private AlertsConfig alertConfig;

		// postId -> PostItem: every unread post of the location
		private Hashtable postItems;
		// the same posts feed by feed in the location's order, each feed's as the service lists them
		private ArrayList orderedPosts;
		// the posts the reader pages through (all of orderedPosts or only the new ones)
		private ArrayList readerPosts;
		// the location's feeds (LocationFeedInfo) as the last check found them
		private ArrayList feeds;
		// feedId -> bool: false when the feed's posts changed since ReaderPosts was built
		private Hashtable feedInfoUpdated;
		private XmlElement foldersOpml = null;

		private bool newPosts = false;
		private bool syncActive = false;
		private bool updatingState = false;
		private string loadPostID = "-1";

		// The running check loop; null when stopped.
		private CheckRun checkRun = null;
		// Checks and post-state updates talk to the service one at a time, so a check never
		// offers a post whose read state is still on its way.
		private object serviceLock = new object();

		private delegate void TakeCheckResultsDelegate(ArrayList posts, ArrayList feeds, string syncToken);
		private delegate void RemoveSentPostsDelegate(string[] readPosts);

		/// <summary>
		/// One Start: the loop's stop signal, and whether its current check is cancelled.
		/// </summary>
		private class CheckRun
		{
			public ManualResetEvent StopEvent = new ManualResetEvent(false);
			public volatile bool Cancelled = false;

			public bool Stopped
			{
				get{return StopEvent.WaitOne(0, false);}
			}

			// The check in progress is to be left without taking over anything.
			public bool Dropped
			{
				get{return Cancelled || Stopped;}
			}
		}

		public SystemTrayAlerter(string appDataDir, GarbeBex.Data.Configuration config, MainForm mainForm, string installationType, NGFeedManager ngFeedManager, MSWebFeedsEventManager mswfm, WebServiceExceptionHandler wsExHndlr)
		{
			this.appDataDir = appDataDir;
			this.config = config;
			this.mainForm = mainForm;
			this.installationType = installationType;
			this.ngFeedManager = ngFeedManager;
			this.mswfm = mswfm;
			this.wsExHndlr = wsExHndlr;

			// A new alerter takes over the options an earlier one saved (the wizard saves them
			// through a first alerter before the configuration starts a second one).
			LoadConfiguration();

			ngSyncManager = new SyncManager(mainForm);
			ngSyncManager.Config = config;
			ngSyncManager.LocationName = alertConfig.LocationName;
			ngSyncManager.SyncToken = alertConfig.SyncToken;

			postItems = new Hashtable();
			orderedPosts = new ArrayList();
			readerPosts = new ArrayList();
			feeds = new ArrayList();
			feedInfoUpdated = new Hashtable();
		}

		#region Properties
		public AlertsConfig AlertConfigOptions
		{
			get{return alertConfig;}
			set{alertConfig = value;}
		}

		public SyncManager NGSyncManager
		{
			get{return ngSyncManager;}
		}

		public Hashtable PostItems
		{
			get{return postItems;}
		}

		public ArrayList ReaderPosts
		{
			get{return readerPosts;}
		}

		public XmlElement FoldersOpml
		{
			get{return foldersOpml;}
			set{foldersOpml = value;}
		}

		public bool NewPosts
		{
			get{return newPosts;}
			set{newPosts = value;}
		}

		public bool SyncActive
		{
			get{return syncActive;}
			set{syncActive = value;}
		}

		public bool UpdatingState
		{
			get{return updatingState;}
		}

		/// <summary>
		/// The post a newly made reader starts at: the last one shown when a reader closed.
		/// </summary>
		public string LoadPostID
		{
			get{return loadPostID;}
		}
		#endregion

		#region Configuration
		private string ConfigFilePath
		{
			get{return Path.Combine(appDataDir, CONFIG_FILE_NAME);}
		}

		private void LoadConfiguration()
		{
			alertConfig = new AlertsConfig();
			if(File.Exists(ConfigFilePath))
			{
				try
				{
					XmlSerializer serializer = new XmlSerializer(typeof(AlertsConfig));
					using(FileStream fs = new FileStream(ConfigFilePath, FileMode.Open, FileAccess.Read))
					{
						alertConfig = (AlertsConfig)serializer.Deserialize(fs);
					}
				}
				catch(Exception e)
				{
					Logger.Error("SystemTrayAlerter.LoadConfiguration", e);
					alertConfig = new AlertsConfig();
				}
			}
		}

		public void SaveConfiguration()
		{
			lock(this)
			{
				try
				{
					XmlSerializer serializer = new XmlSerializer(typeof(AlertsConfig));
					using(FileStream fs = new FileStream(ConfigFilePath, FileMode.Create, FileAccess.Write))
					{
						serializer.Serialize(fs, alertConfig);
					}
				}
				catch(Exception e)
				{
					Logger.Error("SystemTrayAlerter.SaveConfiguration", e);
				}
			}
		}
		#endregion

		#region Checking
		/// <summary>
		/// Checks at once and then every AlertInterval until Stop. A second Start while running
		/// does nothing.
		/// </summary>
		public void Start()
		{
			lock(this)
			{
				if(checkRun != null)
					return;
				checkRun = new CheckRun();
				Thread thread = new Thread(new ParameterizedThreadStart(CheckLoop));
				thread.Name = "SystemTrayAlerter.Check";
				thread.IsBackground = true;
				thread.Start(checkRun);
			}
		}

		/// <summary>
		/// Ends the check loop without waiting for it: a check in progress is dropped and its
		/// thread ends at its next step.
		/// </summary>
		public void Stop()
		{
			lock(this)
			{
				if(checkRun != null)
				{
					checkRun.Cancelled = true;
					checkRun.StopEvent.Set();
					checkRun = null;
				}
			}
			syncActive = false;
		}

		/// <summary>
		/// Drops the check in progress (its results are not taken over); the loop checks again
		/// after the next AlertInterval.
		/// </summary>
		public void CancelCurrentProcessing()
		{
			lock(this)
			{
				if(checkRun != null)
					checkRun.Cancelled = true;
			}
		}

		private void CheckLoop(object state)
		{
			CheckRun run = (CheckRun)state;
			do
			{
				run.Cancelled = false;
				CheckForNotifications(run);
			}
			while(!run.StopEvent.WaitOne(alertConfig.AlertInterval, false));
		}

		private void CheckForNotifications(CheckRun run)
		{
			bool hasError = false;
			syncActive = true;
			try
			{
				mainForm.Invoke(new MainForm.StartCheckForNotificationsDelegate(mainForm.StartCheckForNotifications));

				ArrayList posts = new ArrayList();
				ArrayList locationFeeds = new ArrayList();
				lock(serviceLock)
				{
					AlertsConfig options = alertConfig;

					// The location is made on the first check if Choose Location never set it.
					if(options.LocationID < 0)
					{
						options.LocationID = ngSyncManager.ConfigureLocation(options.LocationName);
						SaveConfiguration();
					}
					ngSyncManager.LocationName = options.LocationName;

					if(foldersOpml == null)
						foldersOpml = ngSyncManager.GetFolders();

					XmlElement subList = ngSyncManager.GetSubscriptionList(options.LocationName, options.SyncToken);
					foreach(XmlElement outline in subList.SelectNodes("//outline[@xmlUrl]"))
					{
						if(run.Dropped)
							return;

						LocationFeedInfo feed = new LocationFeedInfo(outline);
						locationFeeds.Add(feed);
						XmlElement news = ngSyncManager.GetNews(int.Parse(feed.feedId), options.LocationName, options.SyncToken, true);
						foreach(XmlElement item in news.SelectNodes("//item"))
						{
							posts.Add(new PostItem(feed, item));
						}
					}
					string syncToken = subList.GetAttribute("token", NG_OPML_NS);

					if(run.Dropped)
						return;

					// Taken over before the lock is left, so read states sent after this check
					// are removed after its posts come in.
					mainForm.Invoke(new TakeCheckResultsDelegate(TakeCheckResults), new object[]{posts, locationFeeds, syncToken});
				}

				wsExHndlr.ReportSuccess(WebServiceExceptionSource.NOTIFIER);

				mainForm.Invoke(new MainForm.UpdateTrayReaderDelegate(mainForm.UpdateTrayReader));
				if(newPosts)
				{
					mainForm.Invoke(new MethodInvoker(mainForm.ShowTrayReader));
				}
			}
			catch(Exception e)
			{
				hasError = true;
				if(!run.Dropped)
					wsExHndlr.ReportException(WebServiceExceptionSource.NOTIFIER, e);
			}
			finally
			{
				// A stopped loop leaves the tray to the loop that replaced it.
				if(!run.Stopped)
				{
					syncActive = false;
					try
					{
						mainForm.Invoke(new MainForm.EndCheckForNotificationsDelegate(mainForm.EndCheckForNotifications), new object[]{hasError});
					}
					catch(Exception e)
					{
						Logger.Error("SystemTrayAlerter.CheckForNotifications", e);
					}
				}
			}
		}

		/// <summary>
		/// Runs on the UI thread. Posts the reader has marked but not yet sent keep their marks.
		/// A post not known before makes NewPosts true.
		/// </summary>
		private void TakeCheckResults(ArrayList posts, ArrayList locationFeeds, string syncToken)
		{
			Hashtable items = new Hashtable();
			// feedId -> true for a feed whose posts are not the ones ReaderPosts was built from
			Hashtable changed = new Hashtable();
			Hashtable counts = new Hashtable();
			bool found = false;
			foreach(PostItem post in posts)
			{
				PostItem known = (PostItem)postItems[post.PostID];
				if(known != null)
				{
					post.Read = known.Read;
					post.Clipped = known.Clipped;
					post.IsNew = known.IsNew;
				}
				else
				{
					found = true;
					changed[post.FeedID.ToString()] = true;
				}
				items[post.PostID] = post;
				counts[post.FeedID.ToString()] = Count(counts, post.FeedID.ToString()) + 1;
			}
			foreach(PostItem post in postItems.Values)
			{
				counts[post.FeedID.ToString()] = Count(counts, post.FeedID.ToString()) - 1;
			}

			// A new feed list (a feed added to or removed from the location) rebuilds them all.
			bool sameFeeds = locationFeeds.Count == feeds.Count;
			for(int i = 0; sameFeeds && i < feeds.Count; i++)
			{
				sameFeeds = ((LocationFeedInfo)feeds[i]).feedId == ((LocationFeedInfo)locationFeeds[i]).feedId;
			}

			Hashtable updated = new Hashtable();
			foreach(LocationFeedInfo feed in locationFeeds)
			{
				updated[feed.feedId] = sameFeeds && feedInfoUpdated.ContainsKey(feed.feedId) && (bool)feedInfoUpdated[feed.feedId]
					&& !changed.ContainsKey(feed.feedId) && Count(counts, feed.feedId) == 0;
			}

			postItems = items;
			orderedPosts = posts;
			feeds = locationFeeds;
			feedInfoUpdated = updated;
			if(found)
				newPosts = true;

			if(syncToken != null && syncToken.Length > 0 && syncToken != alertConfig.SyncToken)
			{
				alertConfig.SyncToken = syncToken;
				ngSyncManager.SyncToken = syncToken;
				SaveConfiguration();
			}

			if(sameFeeds)
				UpdateAllFeedInfoNotUpdated();
			else
				RebuildReaderPosts();
		}

		private static int Count(Hashtable counts, string feedId)
		{
			if(counts.ContainsKey(feedId))
				return (int)counts[feedId];
			return 0;
		}

		/// <summary>
		/// Rebuilds ReaderPosts when the posts of any feed changed since it was last built: all
		/// unread posts (SHOW_ALL_UNREAD) or only those the reader has not shown yet
		/// (SHOW_ONLY_NEW), feed by feed in the location's order.
		/// </summary>
		public void UpdateAllFeedInfoNotUpdated()
		{
			bool allUpdated = true;
			foreach(bool feedUpdated in feedInfoUpdated.Values)
			{
				if(!feedUpdated)
					allUpdated = false;
			}
			if(!allUpdated)
				RebuildReaderPosts();
		}

		private void RebuildReaderPosts()
		{
			ArrayList list = new ArrayList();
			foreach(PostItem post in orderedPosts)
			{
				if(alertConfig.PostShow == PostShowType.SHOW_ALL_UNREAD || post.IsNew)
					list.Add(post);
			}

			Hashtable updated = new Hashtable();
			foreach(LocationFeedInfo feed in feeds)
				updated[feed.feedId] = true;
			feedInfoUpdated = updated;
			readerPosts = list;
		}
		#endregion

		#region Post states
		/// <summary>
		/// Called when the reader closes. The reader starts at lastPostId next time. When the user
		/// did something in the reader, the posts marked read go to SetState, the clipped to
		/// ClipPosts and the unclipped to UnClipPosts, on a worker thread; UpdatingState is true
		/// until that is done.
		/// </summary>
		public void SetPostStates(ArrayList clippedPosts, ArrayList unClippedPosts, bool interacted, string lastPostId)
		{
			loadPostID = lastPostId;
			if(!interacted)
				return;

			ArrayList read = new ArrayList();
			foreach(PostItem post in postItems.Values)
			{
				if(post.Read)
					read.Add(post.PostID);
			}
			string[] readPosts = (string[])read.ToArray(typeof(string));
			ClippedPost[] clipped = (ClippedPost[])clippedPosts.ToArray(typeof(ClippedPost));
			string[] unClipped = (string[])unClippedPosts.ToArray(typeof(string));
			if(readPosts.Length == 0 && clipped.Length == 0 && unClipped.Length == 0)
				return;

			updatingState = true;
			string locationName = alertConfig.LocationName;
			Thread thread = new Thread(delegate()
			{
				SendPostStates(locationName, readPosts, clipped, unClipped);
			});
			thread.Name = "SystemTrayAlerter.SetPostStates";
			thread.IsBackground = true;
			thread.Start();
		}

		private void SendPostStates(string locationName, string[] readPosts, ClippedPost[] clipped, string[] unClipped)
		{
			try
			{
				lock(serviceLock)
				{
					if(readPosts.Length > 0)
						ngSyncManager.SetState(locationName, new string[0], readPosts, new string[0]);
					if(clipped.Length > 0)
						ngSyncManager.ClipPosts(clipped);
					if(unClipped.Length > 0)
						ngSyncManager.UnClipPosts(unClipped);
				}
				wsExHndlr.ReportSuccess(WebServiceExceptionSource.NOTIFIER);
				mainForm.Invoke(new RemoveSentPostsDelegate(RemoveSentPosts), new object[]{readPosts});
			}
			catch(Exception e)
			{
				wsExHndlr.ReportException(WebServiceExceptionSource.NOTIFIER, e);
			}
			finally
			{
				updatingState = false;
			}
		}

		/// <summary>
		/// Runs on the UI thread: posts the service now holds as read are no longer unread.
		/// </summary>
		private void RemoveSentPosts(string[] readPosts)
		{
			Hashtable items = new Hashtable(postItems);
			foreach(string postId in readPosts)
			{
				PostItem post = (PostItem)items[postId];
				if(post != null)
				{
					items.Remove(postId);
					feedInfoUpdated[post.FeedID.ToString()] = false;
				}
			}
			ArrayList list = new ArrayList();
			foreach(PostItem post in orderedPosts)
			{
				if(items.ContainsKey(post.PostID))
					list.Add(post);
			}
			postItems = items;
			orderedPosts = list;
			UpdateAllFeedInfoNotUpdated();
			mainForm.UpdateTrayIcon();
		}
		#endregion
	}
}
