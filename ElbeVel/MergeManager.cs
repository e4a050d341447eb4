/*
 * Merges three OPML outlines: the online list, the IE list and the last-known (lk) list. The merge
 * then applies the differences to both the online subscriptions and the IE-side feeds and folders.
 * DoMerge first walks the online body and builds a tree of OutlineObjects. Each object carries
 * flag bits for the IE actions it needs, and matched IE and lk nodes get a PROCESSED="TRUE"
 * attribute. Next, lk nodes left unprocessed become IE deletions, and IE nodes left unprocessed
 * are grafted into the tree as new online subscriptions. CreateMasterOpml writes the tree out and
 * fills the static action queue, syncm receives the master only when IE had new items, and then
 * ProcessOnlineChanges replays the queued creates, renames, moves and URL updates, with deletions
 * last.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;

namespace ElbeVel
{
	internal class MergeManager
	{
		/// <summary>
		/// Namespace URI for the ng-prefixed attributes read by GetNGAttributeValue (id, token,
		/// useDefaultCredentials, username), also bound to the "ng" prefix in nsm.
		/// </summary>
		public static readonly string NG_OPML_NS = "http://garbebex.com/schema/opml";
		/// <summary>
		/// The three outlines are each searched from their //body; merging writes PROCESSED
		/// attributes into lkOpml and ieOpml nodes, so both documents are modified by DoMerge.
		/// </summary>
		private XmlElement olOpml;
		private XmlElement lkOpml;
		private XmlElement ieOpml;
		private MSWebFeedsEventManager mswfm;
		private GarbeBex.SyncManager.SyncManager syncm;
		private GarbeBex.SyncManager.SubscriptionManager sm;
		private GarbeBex.SyncManager.NGFeedManager ngFeedManager;
		private SubscriptionDownloadStatusMonitor subDlStatusMon;
		private GarbeBex.Data.Configuration config;
		/// <summary>
		/// Built by CreateMasterOpml from the bodyObject tree; sent to syncm only when
		/// mergeRequired is true.
		/// </summary>
		private XmlDocument masterOpml;
		/// <summary>
		/// Root of the merge tree; online nodes become its descendants first, then IE-only nodes
		/// are attached by MergeIENode.
		/// </summary>
		private OutlineObject bodyObject;
		/// <summary>
		/// The action constants are bit flags held in IEAction and OLAction and tested with &amp;;
		/// for example RENAME plus MOVE gives 6, and both branches run in ProcessOnlineChanges.
		/// </summary>
		private readonly int NOACTION = 0;
		/// <summary>
		/// Static, so shared by every MergeManager; each constructor replaces them, discarding
		/// anything a previous instance had queued.
		/// </summary>
		private static Queue ieActionObjects;
		private static Stack ieDeleteObjects;
		private XmlNamespaceManager nsm;
		public event GarbeBex.Data.LogEvent OnEventLogged;
		public event GarbeBex.Data.LogException OnLogException;
		private readonly int CREATE = 1;
		private readonly int MOVE = 2;
		private readonly int RENAME = 4;
		private readonly int DELETE = 8;
		private readonly int UPDATE_XMLURL = 16;
		/// <summary>
		/// Set by ProcessIENode as soon as one IE node was not matched by the online or lk passes.
		/// </summary>
		private bool mergeRequired;
		public MergeManager(GarbeBex.SyncManager.NGFeedManager GarbeBexFeedManager, 
			MSWebFeedsEventManager MSWebFeedsManager, 
			GarbeBex.SyncManager.SubscriptionManager subManager, 
			GarbeBex.SyncManager.SyncManager syncManager, 
			XmlElement onlineOpml, 
			XmlElement ieOpml, 
			XmlElement lastKnownOpml, 
			SubscriptionDownloadStatusMonitor subDownloadStatusMon,
			GarbeBex.Data.Configuration mainConfig)
		{
			MergeManager.ieActionObjects = new Queue();
			MergeManager.ieDeleteObjects = new Stack();
			this.olOpml = onlineOpml;
			this.ieOpml = ieOpml;
			this.lkOpml = lastKnownOpml;
			this.sm = subManager;
			this.syncm = syncManager;
			this.mswfm = MSWebFeedsManager;
			this.ngFeedManager = GarbeBexFeedManager;
			this.subDlStatusMon = subDownloadStatusMon;
			this.config = mainConfig;
			nsm = new XmlNamespaceManager(onlineOpml.OwnerDocument.NameTable);
			nsm.AddNamespace("ng", NG_OPML_NS);
		}

		/// <summary>
		/// Raises OnEventLogged only when a handler is attached, otherwise the message is dropped;
		/// the action messages in ProcessOnlineChanges pass true, progress and debug messages pass
		/// false.
		/// </summary>
		public void LogMessage(string message, bool userFriendly)
		{
			if (null != OnEventLogged)
			{
				OnEventLogged(message, userFriendly);
			}
		}

		/// <summary>
		/// Exceptions are reported as text only; with no handler attached they disappear silently.
		/// </summary>
		public void LogExceptionMessage(string message)
		{
			if (null != OnLogException)
			{
				OnLogException(message);
			}
		}

		/// <summary>
		/// Returns the ng:token attribute of the online outline, or "" when it is absent or when
		/// any step throws; exceptions are logged and not rethrown, so IE changes and subscription
		/// reloads made before a failure stay in place.
		/// </summary>
		public string DoMerge()
		{
			XmlElement opml = null;
			string token = "";
			try
			{
				LogMessage("Starting merge", false);
				this.mergeRequired = false;
				// A missing body makes the foreach throw a NullReferenceException, which ends up
				// in the catch below.
				XmlNode olBody = this.olOpml.SelectSingleNode("//body");
				this.bodyObject = new OutlineObject();
				this.bodyObject.Text = "body";
				this.bodyObject.NodeType = OpmlNodeType.BODY;
				LogMessage("Process Online Nodes", false);
				// The online pass must run first: the PROCESSED marks it leaves are what the lk
				// and IE passes use to decide what is a deletion and what is new.
				foreach(XmlNode olNode in olBody.ChildNodes)
				{
					ProcessOnlineNode(olNode, this.bodyObject);
				}
				LogMessage("Process LK Nodes", false);
				XmlNode lkBody = this.lkOpml.SelectSingleNode("//body");
				foreach(XmlNode lkNode in lkBody.ChildNodes)
				{
					// Only lk nodes the online pass never matched remain unprocessed, meaning the
					// item no longer exists online; their IE counterparts are pushed for deletion.
					ProcessLKNode(lkNode);
				}

				LogMessage("Process IE Nodes", false);
				XmlNode ieBody = this.ieOpml.SelectSingleNode("//body");
				foreach(XmlNode ieNode in ieBody.ChildNodes)
				{
					// IE nodes still unprocessed at this point exist only on the IE side and are
					// added to the tree as new online subscriptions.
					ProcessIENode(ieNode);
				}
				
				// Create MasterOpml
				CreateMasterOpml();
				// Call AM to process changes
				if(mergeRequired)
				{
					LogMessage("Merging IE changes with Online", false);
					// Sends the merged outline and fetches the resulting list again with the
					// configured location and sync token; without IE additions the online outline
					// is loaded as it stands.
					syncm.MergeSubscriptions(this.masterOpml.DocumentElement);
					opml = syncm.GetSubscriptionList(this.config.LocationName, this.config.syncToken);
				}
				else
				{
					opml = this.olOpml;
				}
				// The subscription manager must be reloaded before ProcessOnlineChanges, because
				// CreateIEObject and UpdateIEObject look feeds up in sm to set ng:updated.
				this.sm.ClearSubscriptions();
				this.sm.Load(opml);
				this.sm.Save();

				// Process changes in IE
				ProcessOnlineChanges();

				// The token comes from the original online outline even when a merged list was
				// fetched above.
				token = GetNGAttributeValue(olOpml, "token");
			}
			catch(Exception ex)
			{
				LogExceptionMessage(ex.ToString());
			}
			return token;
		}

		/// <summary>
		/// Runs after CreateMasterOpml has filled the queue in tree order, so a folder is created
		/// before anything inside it. Within one outline the steps run in a fixed order: create,
		/// rename, move, then xmlUrl update. For example, folder "News" renamed online to "Daily"
		/// and moved under "X" is renamed via OldPath "News", OldPath becomes "Daily", then it is
		/// moved into "X", and queued paths under "Daily" become "X\Daily\...".
		/// </summary>
		private void ProcessOnlineChanges()
		{
			OutlineObject outline;
			
			// Need to process all the created folders first so that we can 
			// move folders into them
			while(ieActionObjects.Count > 0)
			{
				outline = (OutlineObject)ieActionObjects.Dequeue();
				if((outline.IEAction & CREATE) > 0)
				{
					LogMessage("Create " + outline.NodeType.ToString() + " '" + outline.Path + "'", true);
					CreateIEObject(outline);
				}
				if((outline.IEAction & RENAME) > 0)
				{
					LogMessage("Rename " + outline.NodeType.ToString() + " '" + outline.OldPath + "' to '" + outline.Text + "'", true);
					RenameIEObject(outline);
					
					// The renamed item's OldPath takes the new name; queued items below its old path
					// move with it: renaming "News" to "Daily" turns "News\Tech" into "Daily\Tech".
					string renamedPath = outline.OldPath;
					AdjustPathRename(outline, outline.OldText, outline.Text);
					foreach(OutlineObject oo in ieActionObjects)
					{
						AdjustPathMove(oo, renamedPath, outline.OldPath);
					}
				}
				// A move is skipped when OldPath already equals Path, so an item only renamed, or
				// already relocated by an earlier adjustment, is not moved again.
				if((outline.IEAction & MOVE) > 0 && !outline.OldPath.Equals(outline.Path))
				{
					LogMessage("Move " + outline.NodeType.ToString() + " '" + outline.OldPath + "' to '" + outline.Path + "'", true);
					MoveIEObject(outline);

					// Later queued items under the moved folder have their OldPath rewritten so
					// their own rename or move still finds them in IE.
					foreach(OutlineObject oo in ieActionObjects)
					{
						AdjustPathMove(oo, outline.OldPath, outline.Path);
					}
				}
				// OldXmlUrl is set only together with UPDATE_XMLURL in ProcessOnlineNode, so this
				// comparison runs only for outlines given that flag.
				if((outline.IEAction & UPDATE_XMLURL) > 0 && !outline.OldXmlUrl.Equals(outline.XmlUrl))
				{
					UpdateIEObject(outline);
				}
			}

			// Process the deletes after everything else.
			// Do the deepest ones first
			while(ieDeleteObjects.Count > 0)
			{
				// Items were pushed parent first during the recursive lk pass, so popping deletes
				// children before their folders.
				outline = (OutlineObject)ieDeleteObjects.Pop();
				if((outline.IEAction & DELETE) > 0)
				{
					if(outline.NodeType == OpmlNodeType.FEED)
					{
						LogMessage("Delete " + outline.NodeType.ToString() + " '" + outline.Text + "' (" + outline.XmlUrl + ")", true);
					}
					else
					{
						LogMessage("Delete " + outline.NodeType.ToString() + " '" + outline.Path + "'", true);
					}
					DeleteIEObject(outline);
				}
			}
		}

		/// <summary>
		/// The target folder is the text of Path before its last backslash, or "" for a top-level
		/// item; for example "News\Tech\Feed A" uses folder "News\Tech". When mswfm returns no
		/// folder nothing is created and nothing is logged. A failed create marks the status as
		/// FEED_CREATE_FAILED and logs the error without stopping the remaining actions. The folder
		/// is disposed whether the create succeeded or not.
		/// </summary>
		private void CreateIEObject(OutlineObject outlineObject)
		{
			string folderName = "";
			if(outlineObject.Path.Contains("\\"))
			{
				folderName = outlineObject.Path.Substring(0, outlineObject.Path.LastIndexOf('\\'));
			}


			GarbeBex.WebFeedAPI.FeedFolder folder = mswfm.GetFolder(folderName);
			if(folder != null)
			{
				try
				{
					try
					{
						if(outlineObject.NodeType == OpmlNodeType.FEED)
						{
							folder.CreateFeed(outlineObject.Text, outlineObject.XmlUrl);
							// The status monitor is told about the new feed before sm's element
							// for that URL is marked ng:updated; the lookup relies on sm having
							// been reloaded in DoMerge.
							subDlStatusMon.UpdateStatus(outlineObject.Text, outlineObject.XmlUrl, outlineObject.HtmlUrl);
							
							// set updated attribute of new feed
							XmlElement feed = sm.GetFeed(sm.GetFeedId(outlineObject.XmlUrl).ToString());
							feed.SetAttribute("ng:updated", "True");
						}
						else
						{
							folder.CreateSubfolder(outlineObject.Text);
						}
					}
					catch(Exception ex)
					{
						subDlStatusMon.UpdateStatus(outlineObject.Text, outlineObject.XmlUrl, outlineObject.HtmlUrl, FEED_STATUS_ERROR.FEED_CREATE_FAILED);
						LogExceptionMessage("Could not create feed - title: '" + outlineObject.Text + "' xmlUrl: '" + outlineObject.XmlUrl + "'");
						LogExceptionMessage(ex.Message);
					}
				}
				finally
				{
					if(folder != null)
					{
						folder.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// The destination is the parent part of the new Path. Feeds are found by XmlUrl, so their
		/// path does not matter, while folders are found by OldPath, which the AdjustPath methods
		/// keep pointing at the folder's current IE location.
		/// </summary>
		private void MoveIEObject(OutlineObject outlineObject)
		{
			// Get the folder we're moving them into
			string folderName = "";
			if(outlineObject.Path.Contains("\\"))
			{
				folderName = outlineObject.Path.Substring(0, outlineObject.Path.LastIndexOf('\\'));
			}

			if(outlineObject.NodeType == OpmlNodeType.FEED)
			{
				// Get the feed we have to move
				GarbeBex.WebFeedAPI.Feed feed = mswfm.GetFeedByUrl(outlineObject.XmlUrl);
				if(feed != null)
				{
					try
					{
						feed.Move(folderName);
					}
					finally
					{
						feed.Dispose();
					}
				}
			}
			else
			{
				// Get the folder we have to move and all its children
				GarbeBex.WebFeedAPI.FeedFolder folder = mswfm.GetFolder(outlineObject.OldPath);
				if(folder != null)
				{
					try
					{
						folder.Move(folderName);
					}
					finally
					{
						folder.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// The folder is looked up under OldPath before the new name exists, which is why
		/// ProcessOnlineChanges adjusts OldPath only after this call.
		/// </summary>
		private void RenameIEObject(OutlineObject outlineObject)
		{
			if(outlineObject.NodeType == OpmlNodeType.FEED)
			{
				GarbeBex.WebFeedAPI.Feed feed = mswfm.GetFeedByUrl(outlineObject.XmlUrl);
				if(feed != null)
				{
					try
					{
						feed.Rename(outlineObject.Text);
					}
					finally
					{
						feed.Dispose();
					}
				}
			}
			else
			{
				GarbeBex.WebFeedAPI.FeedFolder folder = mswfm.GetFolder(outlineObject.OldPath);
				if(folder != null)
				{
					try
					{
						folder.Rename(outlineObject.Text);
					}
					finally
					{
						folder.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// For feeds the download status is removed even when the IE feed cannot be found; folders
		/// are found by Path, which ProcessLKNode built from the IE node's location.
		/// </summary>
		private void DeleteIEObject(OutlineObject outlineObject)
		{
			if(outlineObject.NodeType == OpmlNodeType.FEED)
			{
				subDlStatusMon.DeleteSubscription(outlineObject.XmlUrl);
				GarbeBex.WebFeedAPI.Feed feed = mswfm.GetFeedByUrl(outlineObject.XmlUrl);
				if(feed != null)
				{
					try
					{
						feed.Delete();
					}
					finally
					{
						feed.Dispose();
					}
				}
			}
			else
			{
				GarbeBex.WebFeedAPI.FeedFolder folder = mswfm.GetFolder(outlineObject.Path);
				if(folder != null)
				{
					try
					{
						folder.Delete();
					}
					finally
					{
						folder.Dispose();
					}
				}
			}
		}
		
		/// <summary>
		/// Moves the monitor status from the old URL to the new one even when IE has no feed at the
		/// old URL. When the feed exists, its url is set to the new value and sm's element for the
		/// new URL is marked ng:updated.
		/// </summary>
		private void UpdateIEObject(OutlineObject outlineObject)
		{
			GarbeBex.WebFeedAPI.Feed feed = mswfm.GetFeedByUrl(outlineObject.OldXmlUrl);
			subDlStatusMon.DeleteSubscription(outlineObject.OldXmlUrl);
			subDlStatusMon.UpdateStatus(outlineObject.Text, outlineObject.XmlUrl, outlineObject.HtmlUrl);


			if(feed != null)
			{
				try
				{
					feed.url = outlineObject.XmlUrl;

					// set updated attribute of new feed
					XmlElement feedElement = sm.GetFeed(sm.GetFeedId(outlineObject.XmlUrl).ToString());
					feedElement.SetAttribute("ng:updated", "True");
				}
				finally
				{
					feed.Dispose();
				}
			}
		}

		/// <summary>
		/// Keeps a renamed outline's OldPath pointing at its current location: the parts equal to
		/// its old name take the new one.
		/// </summary>
		private void AdjustPathRename(OutlineObject oo, string oldText, string newText)
		{
			string oldPath = oo.OldPath;
			string[] pathParts = oldPath.Split('\\');
			StringBuilder newPath = new StringBuilder();
			string newPathPart;
			foreach(string pathPart in pathParts)
			{
				newPathPart = "";
				// Each part equal to oldText is replaced wherever it stands; for example OldPath
				// "A\News" with News renamed to Daily becomes "A\Daily".
				if(pathPart.Equals(oldText))
				{
					newPathPart = newText;
				}
				else
				{
					newPathPart = pathPart;
				}
				if(newPath.Length > 0)
				{
					newPath.Append(@"\");
				}
				newPath.Append(newPathPart);
			}
			oo.OldPath = newPath.ToString();
		}

		private void AdjustPathMove(OutlineObject oo, string oldPath, string newPath)
		{
			// Only a leading oldPath, whole parts, is replaced: moving "A" to "X\A" turns "A\B" into
			// "X\A\B" and leaves "AB" and "C\A" alone.
			if(oo.OldPath.Equals(oldPath) || oo.OldPath.StartsWith(oldPath + @"\"))
				oo.OldPath = newPath + oo.OldPath.Substring(oldPath.Length);
		}

		/// <summary>
		/// An unprocessed lk node was matched by neither full path nor ng:id online, so it is
		/// treated as removed online. Feeds are matched in IE by xmlUrl anywhere in the tree, and
		/// folders by their full path from body. A feed that IE also lacks only loses its download
		/// status. Recursion continues into every child, matched or not, and because the push is
		/// parent first, deeper items are deleted first.
		/// </summary>
		private void ProcessLKNode(XmlNode lkParent)
		{
			// GetAttributeValue returns "" for a missing attribute, so a node without the mark
			// counts as unprocessed.
			string processed = GetAttributeValue(lkParent, "PROCESSED");
			if(!processed.Equals("TRUE"))
			{
				LogMessage("Found unprocessed lk node", false);
				string title = GetAttributeValue(lkParent, "text");
				string xmlUrl = GetAttributeValue(lkParent, "xmlUrl");
				string htmlUrl = GetAttributeValue(lkParent, "htmlUrl");
				OpmlNodeType nodeType = xmlUrl.Length > 0 ? OpmlNodeType.FEED : OpmlNodeType.FOLDER;
			
				OutlineObject oo = new OutlineObject(null, title, "", xmlUrl, htmlUrl, nodeType);
				if(nodeType == OpmlNodeType.FEED)
				{
					XmlNode ieNode = ieOpml.SelectSingleNode(oo.XPathQueryNodeOnly);
					if(ieNode != null)
					{
						processed = GetAttributeValue(ieNode, "PROCESSED");
						if(!processed.Equals("TRUE"))
						{
							((XmlElement)ieNode).SetAttribute("PROCESSED", "TRUE");
							oo.IEAction = DELETE;
							ieDeleteObjects.Push(oo);
						}
					}
					else
					{
						subDlStatusMon.DeleteSubscription(xmlUrl);
					}
				}
				else
				{
					bool noQuote = true;
					string query = BuildFullPathFolderQuery(lkParent, out noQuote);
					XmlNode ieNode = null;
					// When any title on the folder's path contains an apostrophe, the folder is
					// located by walking text attributes with FindNodeByPath instead of the XPath
					// query.
					if(noQuote)
					{
						ieNode = ieOpml.SelectSingleNode(query);
					}
					else
					{
						string path = GetIEPath(lkParent);
						string newName = GetAttributeValue(lkParent, "text");
						ieNode = FindNodeByPath(newName, path, ieOpml, OpmlNodeType.FOLDER);
					}
					if(ieNode != null)
					{
						processed = GetAttributeValue(ieNode, "PROCESSED");
						if(!processed.Equals("TRUE"))
						{
							((XmlElement)ieNode).SetAttribute("PROCESSED", "TRUE");
							oo.IEAction = DELETE;
							// DeleteIEObject finds folders by Path, so it is rebuilt from the IE
							// node's ancestors plus the lk title; IE parents "A\B" and title "C"
							// give "A\B\C".
							string parentsPath = GetIEPath(ieNode);
							if(parentsPath.Length > 0)
							{
								parentsPath = parentsPath + @"\" + oo.Text;
							}
							else
							{
								parentsPath = oo.Text;
							}
							oo.Path = parentsPath;
							ieDeleteObjects.Push(oo);
						}
					}
				}
			}
			// keep processing deeper
			foreach(XmlNode node in lkParent.ChildNodes)
			{
				ProcessLKNode(node);
			}
		}

		/// <summary>
		/// Builds an absolute query with one outline step per ancestor, from body down to the
		/// folder: a folder "C" inside "A" gives "//body/outline[...A...]/outline[...C...]", where
		/// each step matches text or title and excludes feeds. The walk stops at the body element
		/// or at the document root. noQuote comes back false when any title on the path contains an
		/// apostrophe.
		/// </summary>
		private string BuildFullPathFolderQuery(XmlNode folderNode, out bool noQuote)
		{
			noQuote = true;
			StringBuilder query = new StringBuilder();
			string title = GetAttributeValue(folderNode, "text");
			if(title.Contains("'"))
			{
				noQuote = false;
			}
			query.Append("/outline[(@text=" + XPathHelper.EscapeForXPath(title) + " or @title=" + XPathHelper.EscapeForXPath(title) + ") and not(@xmlUrl)]");
			XmlNode currentNode;
			for(currentNode = folderNode.ParentNode; currentNode != null; currentNode = currentNode.ParentNode)
			{
				if(currentNode.Name.Equals("body"))
				{
					break;
				}
				title = GetAttributeValue(currentNode, "text");
				if(title.Contains("'"))
				{
					noQuote = false;
				}
				query.Insert(0, "/outline[(@text=" + XPathHelper.EscapeForXPath(title) + " or @title=" + XPathHelper.EscapeForXPath(title) + ") and not(@xmlUrl)]");
			}
			query.Insert(0, "//body");
			return query.ToString();
		}
		
		/// <summary>
		/// Each unprocessed IE node becomes an OutlineObject with OLAction CREATE, so
		/// CreateMasterOpml writes it out for the online side. It is attached at the position named
		/// by its IE path: "A\B" splits into "A" and "B", and a top-level node gives the single
		/// part "". Children are visited whatever the parent's state, so items inside a new folder
		/// are each attached separately.
		/// </summary>
		private void ProcessIENode(XmlNode ieParent)
		{
			string title;
			string xmlUrl;
			string htmlUrl, processed;
			processed = GetAttributeValue(ieParent, "PROCESSED");
			if(!processed.Equals("TRUE"))
			{
				LogMessage("Found unprocessed ie node", false);
				title = GetAttributeValue(ieParent, "text");
				xmlUrl = GetAttributeValue(ieParent, "xmlUrl");
				htmlUrl = GetAttributeValue(ieParent, "htmlUrl");
				OpmlNodeType nodeType = xmlUrl.Length > 0 ? OpmlNodeType.FEED : OpmlNodeType.FOLDER;
				OutlineObject oo = new OutlineObject(null, title, "", xmlUrl, htmlUrl, nodeType);
				oo.OLAction = CREATE;
				
				PrintNodeInfo(oo);
				string path = GetIEPath(ieParent);
				string[] parts;
				parts = path.Split('\\');

				mergeRequired = true;
				MergeIENode(oo, path, parts);
			}
			
			// keep processing deeper for folders
			foreach(XmlNode node in ieParent.ChildNodes)
			{
				ProcessIENode(node);
			}			
		}

		/// <summary>
		/// Descends from bodyObject, matching each part against folder Text or OldText, so a folder
		/// renamed online is still found under its IE name. When a part is missing, parent stays at
		/// the deepest folder matched; for example only "A" found for "A\B\C" attaches under "A".
		/// The fallback search may replace that with a folder whose OldPath equals the whole IE
		/// path.
		/// </summary>
		private void MergeIENode(OutlineObject outlineObject, string path, string[] pathParts)
		{
			OutlineObject parent = this.bodyObject;

			// this is a new folder belonging to the root
			if(pathParts.Length == 1 && pathParts[0].Length == 0)
			{
				parent = this.bodyObject;
			}
			else
			{
				bool foundPath = false;
				// look for matching part
				for(int i=0; i<pathParts.Length; i++)
				{
					foundPath = false;
					string pathPart = pathParts[i];
					foreach(OutlineObject ool in parent.Children)
					{
						if(ool.NodeType == OpmlNodeType.FOLDER)
						{
							if(ool.Text.Equals(pathPart) || ool.OldText.Equals(pathPart))
							{
								parent = ool;
								foundPath = true;
								break;
							}
						}
					}
					if(!foundPath)
					{
						break;
					}
				}
				if(foundPath)
				{
					LogMessage("Found correct spot", false);
				}
				else
				{
					if(pathParts.Length > 0)
					{
						LogMessage("DID NOT FIND correct spot - look at OldPaths", false);
						ArrayList oos = GetFlatArrayOfFolderOutlineObjects();
						foreach(OutlineObject oo in oos)
						{
							if(oo.OldPath.Equals(path))
							{
								LogMessage("Found correct spot", false);
								outlineObject.OldPath = path + @"\" + outlineObject.Text;
								parent = oo;	// we found it also
								break;
							}
						}
					}
				}
			}
			LogMessage("Adding ie " + outlineObject.NodeType.ToString() + " '" + outlineObject.Text + "' to existing node '" + parent.Text + "'", false);
			parent.Children.Add(outlineObject);
		}

		/// <summary>
		/// Lists folders in pre-order; AddOutlineObject neither lists nor descends into feeds.
		/// </summary>
		private ArrayList GetFlatArrayOfFolderOutlineObjects()
		{
			ArrayList returnList = new ArrayList();
			foreach(OutlineObject child in this.bodyObject.Children)
			{
				AddOutlineObject(child, returnList);
			}
			return returnList;
		}

		private void AddOutlineObject(OutlineObject parent, ArrayList allObjects)
		{
			if(parent.NodeType == OpmlNodeType.FOLDER)
			{
				allObjects.Add(parent);
				foreach(OutlineObject child in parent.Children)
				{
					AddOutlineObject(child, allObjects);
				}
			}
		}

		private string CleanText(string str)
		{
			return str.Trim();
		}
		
		/// <summary>
		/// Builds the OutlineObject for one online node and chooses its IE action, starting from
		/// CREATE and clearing it once an IE counterpart is found. Feeds are skipped, with their
		/// children, unless ng:useDefaultCredentials is "false" in any case and there is no
		/// ng:username; a missing attribute reads as "" and so also skips the feed. Skipped feeds
		/// never reach the tree, the master outline or IE.
		/// </summary>
		private void ProcessOnlineNode(XmlNode olParent, OutlineObject parentObject)
		{
			int action = CREATE;

			string title = GetAttributeValue(olParent, "text");
			string ngTitle = GetAttributeValue(olParent, "title");
			title = CleanText(title);
			string xmlUrl = GetAttributeValue(olParent, "xmlUrl");
			string htmlUrl = GetAttributeValue(olParent, "htmlUrl");
			string ngId = GetNGAttributeValue(olParent, "id");

			OpmlNodeType nodeType = xmlUrl.Length > 0 ? OpmlNodeType.FEED : OpmlNodeType.FOLDER;
			string useDefaultCredentials = GetNGAttributeValue(olParent, "useDefaultCredentials");
			string username = GetNGAttributeValue(olParent, "username");
			
			if(nodeType == OpmlNodeType.FEED)
			{
				if(!useDefaultCredentials.ToLower().Equals("false") || username.Length > 0)
				{
					// not supporting this for now
					return;
				}
			}
			// change empty title to title
			if(title.Length == 0)
			{
				if(ngTitle.Length == 0)
				{
					title = "[Feed " + ngId + "]";
				}
				else
				{
					title = CleanText(ngTitle);
				}
			}
				
			XmlNode ieNode, lkNode, ieFolderNode, lkFolderNode;
			ieNode = null;
			lkNode = null;
			ieFolderNode = null;
			lkFolderNode = null;
			
			OutlineObject oo = new OutlineObject(parentObject, title, ngId, xmlUrl, htmlUrl, nodeType);

			// A match on the full path (plus xmlUrl for feeds) means IE already holds the item in
			// the same place, so no action is needed; the lk match is marked so the lk pass will
			// not delete it.
			ieNode = ieOpml.SelectSingleNode(oo.XPathQueryFullPath);
			lkNode = lkOpml.SelectSingleNode(oo.XPathQueryFullPath);
			if(lkNode != null)
			{
				((XmlElement)lkNode).SetAttribute("PROCESSED", "TRUE");
			}
			// The looser lookups: feeds by xmlUrl anywhere in IE, folders by title anywhere, and
			// the lk node by ng:id through nsm.
			ieFolderNode = ieOpml.SelectSingleNode(oo.XPathQueryNodeOnly);
			lkFolderNode = lkOpml.SelectSingleNode(oo.XPathQueryNGID, nsm);
			if(lkFolderNode != null)
			{
				((XmlElement)lkFolderNode).SetAttribute("PROCESSED", "TRUE");
			}
			if(ieNode != null)
			{
				((XmlElement)ieNode).SetAttribute("PROCESSED", "TRUE");
				action = NOACTION;
			}
			else
			{
				// no exact match, 
				if(nodeType == OpmlNodeType.FEED)
				{
					// The feed exists in IE somewhere else or under another title. A rename is
					// added when the titles differ, and a move when the parent paths differ. The
					// move's OldPath uses the online title because the rename runs first in
					// ProcessOnlineChanges; for example IE "A\Old", online "B\New" gives OldPath
					// "A\New" and flags 6.
					if(ieFolderNode != null)
					{
						action -= CREATE; // remove create
						((XmlElement)ieFolderNode).SetAttribute("PROCESSED", "TRUE");
						string ieTitle = GetAttributeValue(ieFolderNode, "text");
						if(!ieTitle.Equals(title))
						{
							// Rename
							action += RENAME;
							// calc old path for rename
							string oldPath = GetIEPath(ieFolderNode);
							if(oldPath.Length > 0)
							{
								oldPath = oldPath + @"\" + ieTitle;
							}
							else
							{
								oldPath = ieTitle;
							}
							oo.OldPath = oldPath;
							oo.OldText = ieTitle;
						}
						string oolPath = GetIEPath(olParent);
						string ieFolderPath = GetIEPath(ieFolderNode);
						
						if(!oolPath.Equals(ieFolderPath))
						{
							// Move
							string oldParentPath = ieFolderPath;
							if(oldParentPath.Length > 0)
							{
								oldParentPath = oldParentPath + @"\" + title;
							}
							else
							{
								oldParentPath = title;
							}
							oo.OldPath = oldParentPath;
							action += MOVE;
						}
					}
					else if(lkFolderNode != null)
					{
						string lkXmlUrl = GetAttributeValue(lkFolderNode, "xmlUrl");
						XmlNode xmlUrlNode = ieOpml.SelectSingleNode("//outline[@xmlUrl=" + XPathHelper.EscapeForXPath(lkXmlUrl) + "]");
						if(xmlUrlNode != null)
						{
							// we need to update the xmlurl
							action = UPDATE_XMLURL;
							oo.OldXmlUrl = lkXmlUrl;
							((XmlElement)xmlUrlNode).SetAttribute("PROCESSED", "TRUE");
						}
					}
				}
				else
				{
					// The lk title is the folder's last-known name, so IE is searched by that
					// name; it is embedded between single quotes only when it contains no
					// apostrophe, and otherwise FindNodeByPath walks the lk path.
					if(lkFolderNode != null)
					{
						string lkTitle = GetAttributeValue(lkFolderNode, "text");
						if(!lkTitle.Contains("'"))
						{
							string query = "//outline[(@text='" + lkTitle + "' or @title='" + lkTitle + "') and not(@xmlUrl)]";
							ieFolderNode = ieOpml.SelectSingleNode(query);
						}
						else
						{
							string path = GetIEPath(lkFolderNode);
							ieFolderNode = FindNodeByPath(lkTitle, path, ieOpml, OpmlNodeType.FOLDER);
						}
						if(ieFolderNode != null)
						{
							action -= CREATE; // remove create
							((XmlElement)ieFolderNode).SetAttribute("PROCESSED", "TRUE");
						}
						// A differing lk title means the folder was renamed online; OldPath and
						// OldText carry the IE name that RenameIEObject needs.
						if(!lkTitle.Equals(title))
						{
							if(ieFolderNode != null)
							{
								// Rename
								action += RENAME;
								// calc old path for rename
								string oldPath = GetIEPath(ieFolderNode);
								if(oldPath.Length > 0)
								{
									oldPath = oldPath + @"\" + lkTitle;
								}
								else
								{
									oldPath = lkTitle;
								}
								oo.OldPath = oldPath;
								oo.OldText = lkTitle;
							}
						}
					}
					// ieFolderNode may come from the title lookup or from the lk search above; the
					// guard keeps CREATE from being subtracted twice, which would leave a negative
					// action.
					if(ieFolderNode != null)
					{
						((XmlElement)ieFolderNode).SetAttribute("PROCESSED", "TRUE");
						if((action & CREATE) > 0)
						{
							action -= CREATE; // remove create
						}
						string oolPath = GetIEPath(olParent);
						string ieFolderPath = GetIEPath(ieFolderNode);
						
						if(!oolPath.Equals(ieFolderPath))
						{
							// Move
							string oldParentPath = ieFolderPath;
							if(oldParentPath.Length > 0)
							{
								oldParentPath = oldParentPath + @"\" + title;
							}
							else
							{
								oldParentPath = title;
							}
							// An OldPath set by the rename step is kept, because it names the
							// folder as IE currently calls it, while the default here already uses
							// the online title.
							if(oo.OldPath.Length == 0)
							{
								oo.OldPath = oldParentPath;
							}
							action += MOVE;
						}
					}
				}
			}
			PrintNodeInfo(oo);
			oo.IEAction = action;
			// The object is attached before recursing, and the children receive it as parent, so
			// their Path and full-path query extend this one.
			parentObject.Children.Add(oo);
			foreach(XmlNode child in olParent)
			{
				ProcessOnlineNode(child, oo);
			}
		}

		/// <summary>
		/// Follows each non-empty path part from body through children whose text matches, then
		/// scans that node's children for a folder or feed named nodeName; the last match wins.
		/// Returns null when any part is missing, and the path "" searches the children of body.
		/// </summary>
		private XmlNode FindNodeByPath(string nodeName, string path, XmlElement opml, OpmlNodeType nodeType)
		{
			XmlNode returnNode = null;
			XmlNode parent = opml.SelectSingleNode("//body");
			string[] pathParts = path.Split('\\');
			bool foundPath = true;
			if(pathParts.Length > 0)
			{
				for(int i=0; i<pathParts.Length; i++)
				{
					string pathPart = pathParts[i];
					// if this is the root
					if(pathPart.Length == 0)
					{
						continue;
					}
					foundPath = false;
					foreach(XmlNode child in parent.ChildNodes)
					{
						string folderName = GetAttributeValue(child, "text");
						if(folderName.Equals(pathPart))
						{
							parent = child;
							foundPath = true;
							break;
						}
					}
					if(!foundPath)
					{
						break;
					}
				}
			}
			if(foundPath)
			{
				foreach(XmlNode child in parent.ChildNodes)
				{
					string folderName = GetAttributeValue(child, "text");
					string xmlUrl = GetAttributeValue(child, "xmlUrl");
					if((nodeType == OpmlNodeType.FOLDER && xmlUrl.Length == 0 && folderName.Equals(nodeName)) ||
						(nodeType == OpmlNodeType.FEED && xmlUrl.Length > 0 && folderName.Equals(nodeName)))
					{
						returnNode = child;
					}
				}
			}
			return returnNode;
		}
		
		/// <summary>
		/// Joins the text of the node's outline ancestors with backslashes, outermost first,
		/// excluding the node itself; a node under "A" then "B" gives "A\B", and a top-level node
		/// gives "".
		/// </summary>
		private string GetIEPath(XmlNode xnNode)
		{
			StringBuilder sb = new StringBuilder();
			XmlNode currentNode = xnNode.ParentNode;
			while(currentNode != null)
			{
				if(!currentNode.Name.Equals("outline"))
				{
					break;
				}
				string text = GetAttributeValue(currentNode, "text");
				if(sb.Length > 0)
				{
					sb.Insert(0, @"\");
				}
				sb.Insert(0, text);
				currentNode = currentNode.ParentNode;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Writes only when config.debugMode is set.
		/// </summary>
		private void PrintNodeInfo(OutlineObject oo)
		{
			if(this.config.debugMode)
			{
				LogMessage("----------------------------------------------------------------", false);
				LogMessage("Processing object", false);
				LogMessage("    Text       : " + oo.Text, false);
				LogMessage("    XmlUrl     : " + oo.XmlUrl, false);
				LogMessage("    NGID       : " + oo.NGID, false);
				LogMessage("    NodeType   : " + oo.NodeType.ToString(), false);
				LogMessage("    Path       : " + oo.Path, false);
				LogMessage("    OldPath    : " + oo.OldPath, false);
				LogMessage("    xpqFullPath: " + oo.XPathQueryFullPath, false);
				LogMessage("    xpqNodeOnly: " + oo.XPathQueryNodeOnly, false);
				LogMessage("    xpqNGID    : " + oo.XPathQueryNGID, false);
			}
		}
		
		/// <summary>
		/// Reads the attribute in the ng namespace; returns "" when it is absent.
		/// </summary>
		private string GetNGAttributeValue(XmlNode xnNode, string attributeName)
		{
			string returnValue = "";
			XmlNode child = xnNode.Attributes[attributeName, NG_OPML_NS];
			if(child != null)
			{
				returnValue = child.Value;
			}
			return returnValue;
		}

		/// <summary>
		/// Under installation type "nges" (any case) every "text" read uses "title" instead,
		/// including the path building in GetIEPath; the XPath queries test both attributes
		/// directly and are not affected.
		/// </summary>
		private string GetAttributeValue(XmlNode xnNode, string attributeName)
		{
			string returnValue = "";
			// Set Default text
			if(this.config.InstallationType.ToLower().Equals("nges") && attributeName.Equals("text"))
			{
				attributeName = "title";
			}
			XmlNode child = xnNode.Attributes[attributeName];
			if(child != null)
			{
				returnValue = child.Value;
			}
			return returnValue;
		}

		/// <summary>
		/// Also fills ieActionObjects as a side effect, so it must run before ProcessOnlineChanges;
		/// DoMerge calls it even when the master outline will not be sent.
		/// </summary>
		private void CreateMasterOpml()
		{
			OpmlWriter ow = new OpmlWriter();
			ow.StartOpmlDoc();
			foreach(OutlineObject oo in this.bodyObject.Children)
			{
				ProcessOutlineObject(oo, ow);
			}
			ow.CloseOpmlDoc();
			this.masterOpml = ow.OpmlDoc;
		}

		private void ProcessOutlineObject(OutlineObject outlineObject, OpmlWriter opmlWriter)
		{
			// Enqueued before the children are visited, which puts parents ahead of their
			// contents.
			if(outlineObject.IEAction > 0)
			{
				ieActionObjects.Enqueue(outlineObject);
			}
			if(outlineObject.NodeType == OpmlNodeType.FOLDER)
			{
				opmlWriter.StartFolder(outlineObject.Text);
				foreach(OutlineObject child in outlineObject.Children)
				{
					ProcessOutlineObject(child, opmlWriter);
				}
				opmlWriter.EndFolder();
			}
			else 
			{
				// Folders are always written, but only feeds with OLAction CREATE (those added
				// from IE) are; feeds from the online pass keep the default OLAction 0.
				if((outlineObject.OLAction & CREATE) > 0)
				{
					opmlWriter.AddSubscription(outlineObject.Text, outlineObject.Text, "", outlineObject.XmlUrl, "");
				}
			}
		}

		/// <summary>
		/// Node of the merge tree. The constructor computes Path and the three XPath queries once
		/// from the parent, so later changes to Text or Parent do not update them.
		/// </summary>
		internal class OutlineObject
		{
			private OutlineObject _parent;
			private string _text;
			private string _oldText;
			private string _xmlUrl;
			private string _oldXmlUrl;
			private string _htmlUrl;
			private string _ngid;
			private string _path;
			private string _oldPath;
			private string _xPathQueryFullPath;
			private string _xPathQueryNodeOnly;
			private string _xPathQueryNGID;
			private OpmlNodeType _nodeType;
			private int _ieAction;
			private int _olAction;
			private ArrayList _children;

			public OutlineObject Parent
			{
				get { return _parent; }
				set { _parent = value; }
			}

			public string Text
			{
				get { return _text; }
				set { _text = value; }
			}

			public string OldText
			{
				get { return _oldText; }
				set { _oldText = value; }
			}

			public string XmlUrl
			{
				get { return _xmlUrl; }
				set { _xmlUrl = value; }
			}

			public string OldXmlUrl
			{
				get { return _oldXmlUrl; }
				set { _oldXmlUrl = value; }
			}

			public string HtmlUrl
			{
				get { return _htmlUrl; }
				set { _htmlUrl = value; }
			}

			public string NGID
			{
				get { return _ngid; }
				set { _ngid = value; }
			}

			public string Path
			{
				get { return _path; }
				set { _path = value; }
			}

			public string OldPath
			{
				get { return _oldPath; }
				set { _oldPath = value; }
			}

			public string XPathQueryFullPath
			{
				get { return _xPathQueryFullPath; }
			}

			public string XPathQueryNodeOnly
			{
				get { return _xPathQueryNodeOnly; }
			}

			public string XPathQueryNGID
			{
				get { return _xPathQueryNGID; }
			}

			/// <summary>
			/// Setting BODY gives the root an empty Path and the query "//body", so children built
			/// under it get absolute queries.
			/// </summary>
			public OpmlNodeType NodeType
			{
				get { return _nodeType; }
				set
				{
					_nodeType = value;
					if(_nodeType == OpmlNodeType.BODY)
					{
						_path = "";
						_xPathQueryFullPath = "//body";
					}
				}
			}

			public int IEAction
			{
				get { return _ieAction; }
				set { _ieAction = value; }
			}

			public int OLAction
			{
				get { return _olAction; }
				set { _olAction = value; }
			}

			public ArrayList Children
			{
				get { return _children; }
			}

			/// <summary>
			/// OldXmlUrl and the three query fields stay null here; DoMerge uses this constructor
			/// only for the body root.
			/// </summary>
			public OutlineObject()
			{
				_parent = null;
				_text = "";
				_oldText = "";
				_xmlUrl = "";
				_ngid = "";
				_path = "";
				_oldPath = "";
				_htmlUrl = "";
				_nodeType = OpmlNodeType.FOLDER;
				_ieAction = 0;
				_children = new ArrayList();
			}

			/// <summary>
			/// Text and xmlUrl are trimmed, htmlUrl is not. A parent path "A" and text "B" give
			/// Path "A\B", while a child of the body root gets just "B".
			/// </summary>
			public OutlineObject(OutlineObject parent, string text, string ngId, string xmlUrl, string htmlUrl, OpmlNodeType nodeType)
			{
				_parent = parent;
				_text = text.Trim();
				_oldText = "";
				_xmlUrl = xmlUrl.Trim();
				_htmlUrl = htmlUrl;
				_ngid = ngId;
				_oldPath = "";
				_nodeType = nodeType;
				_ieAction = 0;
				_children = new ArrayList();
				if(_nodeType == OpmlNodeType.FEED)
				{
					_xPathQueryNodeOnly = "//outline[@xmlUrl=" + XPathHelper.EscapeForXPath(_xmlUrl) + "]";
					_xPathQueryNGID = "//outline[@ng:id='" + _ngid + "' and @xmlUrl]";
				}
				else
				{
					_xPathQueryNodeOnly = "//outline[(@text=" + XPathHelper.EscapeForXPath(text) + " or @title=" + XPathHelper.EscapeForXPath(text) + ") and not(@xmlUrl)]";
					_xPathQueryNGID = "//outline[@ng:id='" + _ngid + "' and not(@xmlUrl)]";
				}
				// Objects built with a null parent, as in the lk and IE passes, get an empty Path
				// and full-path query.
				if(_parent != null)
				{
					if(_parent.NodeType != OpmlNodeType.BODY && _parent.Path.Length > 0)
					{
						_path = _parent.Path + @"\" + _text;
					}
					else
					{
						_path = _text;
					}
					if(_nodeType == OpmlNodeType.FEED)
					{
						_xPathQueryFullPath = _parent.XPathQueryFullPath + "/outline[(@text=" + XPathHelper.EscapeForXPath(_text) + " or @title=" + XPathHelper.EscapeForXPath(_text) + ") and @xmlUrl=" + XPathHelper.EscapeForXPath(_xmlUrl) + "]";
					}
					else
					{
						_xPathQueryFullPath = _parent.XPathQueryFullPath + "/outline[(@text=" + XPathHelper.EscapeForXPath(_text) + " or @title=" + XPathHelper.EscapeForXPath(_text) + ") and not(@xmlUrl)]";
					}
				}
				else
				{
					_path = "";
					_xPathQueryFullPath = "";
				}
			}
		}

		/// <summary>
		/// BODY marks only the root object DoMerge creates; FOLDER and FEED are chosen by whether
		/// xmlUrl is non-empty.
		/// </summary>
		internal enum OpmlNodeType
		{
			FOLDER = 0,
			FEED = 1,
			BODY = 2
		}
	}
}
