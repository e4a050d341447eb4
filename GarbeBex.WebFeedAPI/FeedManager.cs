using System;
using System.Collections;
using System.Xml;

using Microsoft.Feeds.Interop;

using GarbeBex.Data;

namespace GarbeBex.WebFeedAPI
{
	/// <summary>
	/// Owns the feed manager and acts as the event sink for the root folder, turning COM folder
	/// events into .NET events.
	/// </summary>
	public class FeedManager : IDisposable, IFeedFolderEvents
	{
		private FeedsManagerClass fmc;
		private FeedFolder rootFolder;
		/// <summary>
		/// Maps feed path to the Feed started by FeedDownloadAsync, keeping the wrapper alive until
		/// its completion event arrives.
		/// </summary>
		private Hashtable feedsDownloading = new Hashtable();

		public FeedManager()
		{
			fmc = new FeedsManagerClass();
		}
		public FeedManager(FeedsManagerClass mgr)
		{
			fmc = mgr;
		}
		
		public void DeleteFeed(string path)
		{
			fmc.DeleteFeed(path);
		}
		public void DeleteFolder(string path)
		{
			fmc.DeleteFolder(path);
		}
		public bool ExistsFeed(string path) 
		{
			return fmc.ExistsFeed(path);
		}
		public bool ExistsFolder(string path) 
		{
			return fmc.ExistsFolder(path);
		}
		public Feed GetFeed(string path)
		{
			// Returns null rather than throwing when the path or URL does not resolve.
			Feed rval = null;
			try {rval = new Feed(fmc.GetFeed(path));}
			catch (Exception)
			{
			}
			return rval;
		}
		public Feed GetFeedByUrl(string url)
		{
			Feed rval = null;
			try {rval = new Feed(fmc.GetFeedByUrl(url));}
			catch (Exception)
			{
			}
			return rval;
		}
		
		public FeedFolder GetFolder(string path)
		{
			return new FeedFolder(fmc.GetFolder(path));
		}
		
		public bool IsSubscribed(string url) 
		{
			return fmc.IsSubscribed(url);
		}
				
		public FeedFolder RootFolder 
		{ 
			get 
			{ 
				// Created lazily so event subscription only starts on first use; the same instance
				// is reused until Dispose.
				if(rootFolder == null)
				{
					rootFolder = new FeedFolder(fmc.RootFolder, this);
				}
				return rootFolder;
			} 
		}
		

		// Scorch the folder hierchary.
		public void ClearSubscriptions()
		{
			ProcessFeedFolderDelete((IFeedFolder) fmc.RootFolder);
		}
		
		/// <summary>
		/// Depth first: subfolders are emptied and deleted before this folder's feeds, so a folder
		/// is always empty when Delete is called.
		/// </summary>
		private void ProcessFeedFolderDelete(IFeedFolder parentFolder)
		{
			
			IFeedsEnum subfolders = (IFeedsEnum) parentFolder.Subfolders;
			foreach(IFeedFolder subfolder in subfolders)
			{
				ProcessFeedFolderDelete(subfolder);
			}
			
			if(System.Runtime.InteropServices.Marshal.IsComObject(subfolders)) System.Runtime.InteropServices.Marshal.ReleaseComObject(subfolders);
			IFeedsEnum feeds = (IFeedsEnum) parentFolder.Feeds;
			foreach(IFeed f in feeds)
			{
				
				try
				{
					f.Delete();
				}
				catch (Exception)
				{
					// This feed has a bad URL.  
				}
				if(System.Runtime.InteropServices.Marshal.IsComObject(f)) System.Runtime.InteropServices.Marshal.ReleaseComObject(f);
			}
			if(System.Runtime.InteropServices.Marshal.IsComObject(feeds)) System.Runtime.InteropServices.Marshal.ReleaseComObject(feeds);

			
			// The root cannot be deleted, so only its contents go; the root reference is also left
			// unreleased for the caller.
			if(!parentFolder.IsRoot)
			{
				parentFolder.Delete();
				if(System.Runtime.InteropServices.Marshal.IsComObject(parentFolder)) System.Runtime.InteropServices.Marshal.ReleaseComObject(parentFolder);
			}
		}
		
		
		// overwrite local subscriptions with the really important ones.
		public void ReplaceSubscriptions(XmlElement opml)
		{
			// Background sync and events are paused so the mass delete and re-create neither race
			// a sync nor flood listeners; ReplaceSubscriptions re-enables both afterward, also when
			// the clear fails.
			fmc.BackgroundSync(FEEDS_BACKGROUNDSYNC_ACTION.FBSA_DISABLE);
			RootFolder.RemoveEvents();
			try
			{
				ClearSubscriptions();
				MergeSubscriptions(opml);
			}
			finally
			{
				RootFolder.SetUpEvents(this);
				fmc.BackgroundSync(FEEDS_BACKGROUNDSYNC_ACTION.FBSA_ENABLE);
			}
		}
		
		// add significant new subscriptions but don't clear the folders first.
		public void MergeSubscriptions(XmlElement opml)
		{

			try
			{
				XmlNodeReader reader = new XmlNodeReader(opml);
				// Starts at the root and walks the tree: it moves into a folder on a folder outline
				// and back to Parent at each folder's end.
				FeedFolder currentFolder = RootFolder;
				// Set when skipping a feed's inner xml has already moved the reader onto the next node.
				bool atNextNode = false;
				// For each open outline that is not a feed: whether it entered a folder.
				Stack foldersEntered = new Stack();

				while(atNextNode || reader.Read())
				{
					atNextNode = false;
					if(reader.NodeType == XmlNodeType.Element && reader.Name=="outline")
					{
						// This element is maintained to check if the current element has children
						bool isEmpty = reader.IsEmptyElement;
						// This element is maintained to determine if this outline hasa feed
						bool xmlUrlFound = false;
						bool folderFound = false;

						// Loop around all the available attributes for an element... we need xmlUrl (and text)
						if(reader.HasAttributes)
						{
							string xmlUrl = null;
							string text = null;
							for(int i=0;i<reader.AttributeCount;i++)
							{
								reader.MoveToAttribute(i);
								// Both casings are accepted because OPML files vary; title is only
								// a fallback when text has not been seen yet.
								if(reader.Name == "xmlUrl" || reader.Name=="xmlurl")
								{
									xmlUrl = reader.Value;
								}
								else if (reader.Name == "text")
								{
									text = reader.Value;
								}
								else if (reader.Name == "title" && text==null)
								{
									// fall back to title if the text wasnt found
									text = reader.Value;
								}
							}
							if(xmlUrl != null)
							{
								xmlUrlFound = true;	// Now we know we have an outline with a url

								try
								{
									if(fmc.IsSubscribed(xmlUrl))
									{
										IFeed feed = (IFeed) fmc.GetFeedByUrl(xmlUrl);
										// An existing subscription is moved rather than
										// duplicated, so it ends up in the folder the OPML places
										// it in.
										feed.Move(currentFolder.path);
										if(System.Runtime.InteropServices.Marshal.IsComObject(feed)) System.Runtime.InteropServices.Marshal.ReleaseComObject(feed);
									}
									else
									{
										try
										{
											currentFolder.CreateFeed(text, xmlUrl);	
										}
										catch (Exception e)
										{
											LogException(e.ToString());
										}
									}

								}
								catch (Exception e)
								{
									// This feed has a bad title.  
									LogException(e.ToString());
								}
							}
							else if(text != null)
							{
								folderFound = true;
								// no xmlurl so this outline is a folder.
								// because they aren't using controlled vocabularies here, 
								// they could use spaces or periods in their titles, we cant create a subfolder structure
								// along the path.  Create first then move to subfolder.
								if(!currentFolder.ExistsSubfolder(text))
								{
									// Folders are created one level at a time, since names may
									// contain spaces or periods that a single path could not
									// express.
									currentFolder = currentFolder.CreateSubfolder(text);
								}
								else
								{
									// Follow the folder
									currentFolder = currentFolder.GetSubfolder(text);
								}
							}
						}

						// Folder logic 
						if(!isEmpty)
						{
							// A feed outline with children is skipped whole so its inner outlines
							// are not taken as folders or feeds; from the element (not its last
							// attribute) ReadInnerXml leaves the reader on the node after the end
							// tag, so no EndElement pops a folder and that node is read next.
							if(xmlUrlFound)
							{
								// read past the stupid inner xml so we stop getting inner nodes
								reader.MoveToElement();
								reader.ReadInnerXml();
								atNextNode = true;
							}
							else
							{
								foldersEntered.Push(folderFound);
							}
						}
						else
						{
							// Folder logic.
							if(folderFound)
							{
								// A self-closing folder outline gets no EndElement, so the step
								// back up to the parent happens here.
								currentFolder = currentFolder.Parent;
							}
						}
					}
					else if(reader.NodeType == XmlNodeType.EndElement && reader.Name=="outline")
					{
						// An outline end tag steps up one level when its non-empty outline opened
						// a folder; an outline with neither feed URL nor name entered none.
						if((bool) foldersEntered.Pop())
							currentFolder = currentFolder.Parent;

					}

				}
			}
			catch(Exception e)
			{
				// Any parse failure stops the merge partway; folders and feeds made before it stay
				// in place, and the failure goes to the exception log.
				LogException(e.ToString());
			}
		}


		public delegate void ErrorEvent();
		public delegate void PathChangedEvent(string path, opmloutline targetItem);
		public delegate void PathEvent(string path);
		public delegate void PathMovedEvent(string oldPath, string newPath);
		public delegate void CountChangedEvent(string path, int itemCount);
		public delegate void FeedDownloadCompletedEvent(string path, FEEDS_DOWNLOAD_ERROR fde);
		public delegate void AsyncDownloadCompleteEvent(string path, FEEDS_DOWNLOAD_ERROR fde);
		
		public event ErrorEvent OnEventError;

		// Folder events
		public event PathChangedEvent OnFolderAdded;
		public event PathEvent OnFolderDeleted;
		public event PathMovedEvent OnFolderRenamed;
		public event PathMovedEvent OnFolderMovedTo;
		
		public event CountChangedEvent OnFolderItemCountChanged;

		// Feed Events
		public event PathChangedEvent OnFeedAdded;
		public event PathEvent OnFeedDeleted;
		public event PathMovedEvent OnFeedRenamed;
		
		public event PathChangedEvent OnFeedUrlChanged;
		public event PathMovedEvent OnFeedMovedTo;
		
		public event CountChangedEvent OnFeedItemCountChanged;
		public event FeedDownloadCompletedEvent OnFeedDownloadCompleted;
		
		public event AsyncDownloadCompleteEvent OnAsyncDownloadComplete;
		
		// Manager wrappers for the sink interface
		void IFeedFolderEvents.Error()
		{
			if(OnEventError != null)
			{
				this.OnEventError();
			}
		}
		void IFeedFolderEvents.FeedAdded(string bstrPath) 
		{
			if(OnFeedAdded != null)
			{
				opmloutline outline;
				// The outline is built from a short-lived wrapper so no COM reference outlives the
				// handler.
				using(Feed f = new Feed(fmc.GetFeed(bstrPath)))
					outline = f.CreateOutline();
				OnFeedAdded(bstrPath, outline);
			}
		}
		void IFeedFolderEvents.FeedDeleted(string bstrPath) 
		{
	 		if(OnFeedDeleted != null)
			{
				OnFeedDeleted(bstrPath);
			}
		}

		void IFeedFolderEvents.FeedDownloadCompleted(string bstrPath, FEEDS_DOWNLOAD_ERROR fde)
		{
			// The table is synchronized because completion events may arrive on another thread
			// than FeedDownloadAsync.
			Feed f = (Feed)Hashtable.Synchronized(feedsDownloading)[bstrPath];
			if(f != null)
			{
				// Removing these references like this depends on Dispose() being more or less
				// equivelent to removing all references.  
				f.Dispose();
				Hashtable.Synchronized(feedsDownloading)[bstrPath]=null;
				Hashtable.Synchronized(feedsDownloading).Remove(bstrPath);
			}

			if (OnFeedDownloadCompleted != null)
			{
				OnFeedDownloadCompleted(bstrPath, fde);
			}
		}

		void IFeedFolderEvents.FeedDownloading(string bstrPath) 
		{

		}

		void IFeedFolderEvents.FeedItemCountChanged(string bstrPath,int lItemCount) 
		{

	 		if(OnFeedItemCountChanged != null)
			{
				OnFeedItemCountChanged(bstrPath, lItemCount);
			}
		}
		void IFeedFolderEvents.FeedMovedFrom(string bstrPath,string bstrOldPath) 
		{

		}
		void IFeedFolderEvents.FeedMovedTo(string bstrPath,string bstrOldPath) 
		{
	 		if(OnFeedMovedTo != null)
			{
				// The handler receives old path first, then new, which reverses the COM argument
				// order; the same holds for renames and folder moves.
				OnFeedMovedTo(bstrOldPath, bstrPath);
			}
		}
		void IFeedFolderEvents.FeedRenamed(string bstrPath,string bstrOldPath) 
		{
	 		if(OnFeedRenamed != null)
			{
				OnFeedRenamed(bstrOldPath, bstrPath);
			}
		}
		void IFeedFolderEvents.FeedUrlChanged(string bstrPath) 
		{
			if(OnFeedUrlChanged != null)
			{
				using(Feed f = new Feed(fmc.GetFeed(bstrPath)))
					OnFeedUrlChanged(bstrPath, f.CreateOutline());
			}
		}
		void IFeedFolderEvents.FolderAdded(string pbstrPath) 
		{
			if(OnFolderAdded != null)
			{
				using(FeedFolder ff = new FeedFolder(fmc.GetFolder(pbstrPath)))
					OnFolderAdded(pbstrPath, ff.CreateOutline());
			}
		}
		void IFeedFolderEvents.FolderDeleted(string pbstrPath) 
		{
	 		if(OnFolderDeleted != null)
			{
				OnFolderDeleted(pbstrPath);
			}
		}
		void IFeedFolderEvents.FolderItemCountChanged(string pbstrPath,int lTotalItemCount) 
		{
		
	 		if(OnFolderItemCountChanged != null)
			{
				OnFolderItemCountChanged(pbstrPath, lTotalItemCount);
			}
		}
		void IFeedFolderEvents.FolderMovedFrom(string pbstrPath,string pbstrOldPath) 
		{
		}
		void IFeedFolderEvents.FolderMovedTo(string pbstrPath,string pbstrOldPath) 
		{
	 		if(OnFolderMovedTo != null)
			{
				OnFolderMovedTo(pbstrOldPath, pbstrPath);
			}
		}
		void IFeedFolderEvents.FolderRenamed(string pbstrPath,string pbstrOldPath) 
		{
	 		if(OnFolderRenamed != null)
			{
				OnFolderRenamed(pbstrOldPath, pbstrPath);
			}
		}

		public void FeedDownloadAsync(string xmlUrl)
		{
			Feed f = GetFeedByUrl(xmlUrl);
			if(f != null)
			{
				f.AsyncDownload();
				// The Feed is kept until FeedDownloadCompleted fires; the key is the path, so a
				// second download of the same feed replaces the entry without disposing the first
				// wrapper.
				Hashtable.Synchronized(feedsDownloading)[f.path]=f;
			}
		}
		
		// Forwards to the core library and AsyncSyncAll. 
		public void DownloadAllAsync()
		{
			fmc.AsyncSyncAll();
		}

		public XmlElement GetOPML(XmlDocument ownerDoc)
		{
			XmlElement rootElem = (XmlElement) ownerDoc.AppendChild(ownerDoc.CreateElement("opml"));

			// OPML 1.1 layout: head holds a title, body holds the outlines.
			rootElem.Attributes.Append(ownerDoc.CreateAttribute("version")).Value = "1.1";
			
			XmlNode headElem = rootElem.AppendChild(ownerDoc.CreateElement("head"));
			headElem.AppendChild(ownerDoc.CreateElement("title")).AppendChild(ownerDoc.CreateTextNode("Subscriptions for " + Environment.UserName));
			
			XmlNode outlineElem = rootElem.AppendChild(ownerDoc.CreateElement("body"));

			// This is an unwrap I guess since the outline is really the opml/body
			XmlElement rootFolderElem = RootFolder.CreateOutline(ownerDoc);

			// The root folder's own outline is dropped; its children move up into body.
			// AppendChild takes each node out of its old parent, so index 0 always points at the
			// next child.
			while(rootFolderElem.ChildNodes.Count>0)
			{
				outlineElem.AppendChild(rootFolderElem.ChildNodes.Item(0));
			}
			
			return rootElem;
		}
		
		public OpmlDocument GetOPML()
		{ 
			OpmlDocument o = new OpmlDocument();
			o.head = new OpmlHead();
			o.head.title = "subscriptions for " + Environment.UserName;
			
			// As with the XML form, the root folder's children become the body.
			o.body = RootFolder.CreateOutline().outline;
			

			return o;
		}

		public void Dispose()
		{
			if(rootFolder != null) {rootFolder.Dispose(); rootFolder = null;}
			// Only the root wrapper is released; the feed manager reference is just dropped.
			fmc = null;
		}

		LogEvent Log;
		public event LogEvent EventLog 
		{ 
			add { Log = (LogEvent) Delegate.Combine(Log, value); }
			remove { Log = (LogEvent) Delegate.Remove(Log, value); }
		}
		LogException ELog;
		public event LogException ExceptionLog 
		{
			add { ELog = (LogException) Delegate.Combine(ELog, value); }
			remove { ELog = (LogException) Delegate.Remove(ELog, value); }
		}

		private void LogMessage(string msg, bool userFriendly)
		{
			if (Log != null)
				Log(msg, userFriendly);
		}
		private void LogMessage(string fmt, params object[] args)
		{
			LogMessage(string.Format(fmt, args), false);
		}
		private void LogException(string msg)
		{
			if (ELog != null)
				ELog(msg);
		}
		private void LogException(string fmt, params object[] args)
		{
			LogException(string.Format(fmt, args));
		}
	}
}
