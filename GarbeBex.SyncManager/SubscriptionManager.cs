using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Reflection;

namespace GarbeBex.SyncManager
{
    /// <summary>
    /// Provides support for saving/loading OPML, adding/removing
    /// feeds and folders from subscription list, etc.
    /// </summary>
    public class SubscriptionManager
    {
        XmlElement subscriptions;
        XmlNamespaceManager nsm;

        /// <summary>
        /// Namespace URI for the ng:id attribute that holds the sync service id of each folder and
        /// feed outline.
        /// </summary>
        public static readonly string NG_OPML_NS = "http://garbebex.com/schema/opml";

        /// <summary>
        /// Constructor that initializes the <see cref="subscriptions"/>
        /// with an empty OPML.
        /// </summary>
        public SubscriptionManager()
        {
            // create empty OPML for the subscription list
            subscriptions = CreateEmptyOPML();
            // The ng prefix is resolved only through this manager, so every id query that uses
            // @ng:id must pass nsm.
            nsm = new XmlNamespaceManager(subscriptions.OwnerDocument.NameTable);
            nsm.AddNamespace("ng", NG_OPML_NS);
        }
        
        /// <summary>
        /// Loads the subscription list from an OPML file.
        /// </summary>
        /// <param name="opmlStream">Stream containing OPML file.</param>
        public void Load(Stream opmlStream)
        {
            // An empty stream gives an empty list instead of a parse error.
            if(opmlStream.Length == 0)
            {
                subscriptions = CreateEmptyOPML();
                return;
            }
            
            // Malformed XML does not throw to the caller; the list is reset to an empty OPML
            // instead.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(opmlStream);
                subscriptions = (XmlElement)doc.SelectSingleNode("/opml");
            }
            catch(XmlException)
            {
                subscriptions = CreateEmptyOPML();
            }
        }

        /// <summary>
        /// Loads the subscription list from an OPML XmlElement.
        /// </summary>
        public void Load(XmlElement opmlDoc)
        {
            // Importing into a fresh document leaves the caller's element untouched and lets this
            // document own the copy.
            XmlDocument doc = new XmlDocument();
            subscriptions = (XmlElement)doc.ImportNode(opmlDoc, true);
            doc.AppendChild(subscriptions);
            // Trimming here matters because path lookups compare text and title for exact
            // equality, so " News " would never match "News".
            XmlNodeList outlines = subscriptions.SelectNodes("//outline");
            foreach(XmlNode node in outlines)
            {
                // trim text and title attributes
                XmlNode textAttr = node.Attributes["text"];
                if(textAttr != null && textAttr.Value.Length > 0)
                {
                    textAttr.Value = textAttr.Value.Trim();
                }

                XmlNode titleAttr = node.Attributes["title"];
                if(titleAttr != null && titleAttr.Value.Length > 0)
                {
                    titleAttr.Value = titleAttr.Value.Trim();
                }
            }
        }

        /// <summary>
        /// Saves the subscription list to an OPML file.
        /// </summary>
        public void Save()
        {
            // The file goes to %AppData%\GarbeBex\<entry assembly name>\subs.opml. The directory
            // must already exist, because File.Open does not create it.
            string dirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                            @"GarbeBex\" + Assembly.GetEntryAssembly().GetName().Name);
            string filePath = Path.Combine(dirPath, "subs.opml");
            
            // FileMode.Create truncates any earlier file, and FileShare.Read still lets other
            // readers open it while it is being written.
            using(Stream file = File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                //write it out
                Save(file);
                file.Close();
            }
        }

        /// <summary>
        /// Saves the subscription list to an OPML file.
        /// </summary>
        /// <param name="opmlStream">Stream containing OPML file.</param>
        public void Save(Stream opmlStream)
        {
            subscriptions.OwnerDocument.Save(opmlStream);
        }

        /// <summary>
        /// Check if the current OPML file contains any feeds; returns false
        /// if there are no feeds.
        /// </summary>
        public bool HasSubscriptions
        {
            get
            {
                // Counts every outline, so a list that holds only empty folders still reports
                // true.
                XmlNodeList outlineList = subscriptions.GetElementsByTagName("outline");
                if (outlineList.Count > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns the id of the folder with a valid folderName</summary>
        /// <param name="folderName">Folder name to search.</param>
        /// <remarks version="1.0.4.145">
        /// If there are multiple folders with the same name, the first folder
        /// in the xml document is returned.
        /// </remarks>
        public int GetFolderIdByName(string folderName)
        {
            // An empty name means the root and gives 0. A name that is not found, or a folder
            // without ng:id, gives -1.
            if (folderName.Length == 0)
                return 0;
            int id = -1;
            
            XmlElement folder = null;
            try
            {
                //Find all outlines with a text attribute
                XmlNodeList nodeList = subscriptions.SelectNodes("//outline[@text]");
                // Only the text attribute is compared here, after trimming, and title is ignored.
                // The first match in document order wins.
                foreach (XmlNode outline in nodeList)
                {
                    if (outline.Attributes.GetNamedItem("text").Value.Trim() == folderName)
                    {
                        folder = (XmlElement) outline;
                        break;                        
                    }
                }
            }
            catch (System.Exception )
            {
                // Any failure during the search is treated as not found.
                folder = null;
            }

            if (folder != null)
            {
                //Look for the ng:id attribute
                XmlNode ngId = folder.Attributes["id", NG_OPML_NS];
                if (ngId != null)
                {
                    // This parse is outside the try, so a non-numeric ng:id throws to the caller.
                    id = int.Parse(ngId.Value);                    
                }
            }
            return id;
        }

        /// <summary>
        /// Returns a string containing the XPath query needed for finding a given
        /// path anywhere in the OPML subscription xml
        /// </summary>
        /// <param name="path">Folder path to search.</param>
        /// <returns>XPath query as a string</returns>

        private string GetFullXPathQueryByPath(string path)
        {
            // Each backslash segment becomes one level below body, matched on text or title. For
            // example "News\Tech" gives /opml/body/outline[@text='News' or
            // @title='News']/outline[@text='Tech' or @title='Tech'].
            string[] pathParts = path.Split('\\');
            string query = @"/opml/body";
            foreach (string pathPart in pathParts)
            {
                query += @"/outline[@text="
                    + SubscriptionManager.EscapeForXPath(pathPart)
                    + @" or @title="
                    + SubscriptionManager.EscapeForXPath(pathPart) + @"]";

            }
            return query;
        }
        
        /// <summary>
        /// Returns the id of the folder with a valid path.
        /// </summary>
        /// <param name="path">Folder path to search.</param>

        public int GetFolderId(string path)
        {
            return this.GetFolderId(path, true);
        }
        
        /// <summary>
        /// Returns the id of the folder or feed with a valid path</summary>
        /// <param name="path">Folder path to search.</param>
        /// <remarks version="1.0.4.145">
        /// If multiple folders appear with the given path, the first instance
        /// (in xml order) is returned.
        /// </remarks>

        public int GetFolderId(string path, bool folder)
        {
            // An empty path means the root and gives 0. Every other miss gives -1.
            if (path.Length == 0)
                return 0;

            int id = -1;
            if (!path.Contains("'"))
            {
                //simpler case if there's no apostrophe that could interfere
                //with the xpath-ness of the feed name.
                string query = GetFullXPathQueryByPath(path) + (folder ? "[not(@xmlUrl)]" : "[@xmlUrl]");
                XmlNode node = subscriptions.SelectSingleNode(query);
                if (node != null)
                {
                    XmlNode ngId = node.Attributes["id", NG_OPML_NS];
                    if (ngId != null)
                    {
                        // A non-numeric id leaves the result at -1.
                        try
                        {
                            id = int.Parse(ngId.Value);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                // Paths with an apostrophe are resolved by walking child nodes, so no value is
                // placed inside an XPath literal.
                string[] pathParts = path.Split('\\');

                //find the folder
                XmlNode parent = subscriptions.SelectSingleNode("//body");
                bool found = true;
                if (pathParts.Length > 1)
                {
                    // Every segment but the last must match a child, folder or feed, by text,
                    // falling back to title.
                    for (int iPart = 0; iPart < pathParts.Length - 1; iPart++)
                    {
                        string pathPart = pathParts[iPart];
                        found = false;

                        //look through all the children for one with the right text
                        foreach (XmlNode child in parent.ChildNodes)
                        {
                            string text = GetText(child);
                            if (text.Equals(pathPart))
                            {
                                found = true;
                                parent = child;
                                break;
                            }
                        }
                        if (!found)
                            break; // children don't exist
                    }
                }

                //find the feed
                if (found)
                {
                    string pathPart = pathParts[pathParts.Length - 1];
                    foreach (XmlNode child in parent.ChildNodes)
                    {
                        string text = GetText(child);
                        string url = GetXmlUrl(child);

                        //we match feed titles and feeds based on their having the right
                        //presence or absensence of an xmlUrl
                        if ((folder && url.Length == 0 && text.Equals(pathPart)) ||
                            (!folder && url.Length > 0 && text.Equals(pathPart)))
                        {

                            XmlNode ngId = child.Attributes["id", NG_OPML_NS];
                            if (ngId == null)
                                break;
                            try
                            {
                                id = int.Parse(ngId.Value);
                                break;
                            }
                            catch
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// Returns feed ID for a given feed XmlUrl.
        /// </summary>
        /// <param name="xmlUrl">URL to look for.</param>
        /// <returns>Feed ID.</returns>

        public int GetFeedId(string xmlUrl)
        {
            // Not found gives 0 here, unlike GetFolderId, which gives -1. IsSubscribed depends on
            // this.
            int id = 0;
            
            XmlElement feed = 
                (XmlElement)subscriptions.SelectSingleNode( String.Format("//outline[@xmlUrl={0}]", EscapeForXPath(xmlUrl)) );
            if(feed != null)
            {
                XmlNode ngId = feed.Attributes["id", NG_OPML_NS];
                if (ngId != null)
                    id = int.Parse(ngId.Value);

            }
            return id;

        }

        /// <summary>
        /// Checks if an XmlUrl is present in the list of subscriptions.
        /// </summary>
        /// <param name="xmlUrl">XmlUrl to look for.</param>
        /// <returns>True if the XmlUrl is present; otherwise, false.</returns>
        public bool IsSubscribed(string xmlUrl)
        {
            return GetFeedId(xmlUrl) > 0;
        }

        /// <summary>
        /// Returns the ID for a given feed element with a given folder path.
        /// </summary>
        /// <param name="path">Folder path to look in.</param>
        /// <returns>Feed ID</returns>

		public int GetFeedIdByPath(string path)
		{
            return GetFolderId(path, false);
		}

        /// <summary>
        /// Returns the XmlUrl for a given feed on the given folder path.
        /// </summary>
        /// <param name="path">Path of the feed.</param>
        /// <returns>XmlUrl if found; otherwise, an empty string.</returns>

		public string GetFeedXmlUrlByPath(string path)
        {
            int feedId = GetFolderId(path, false);
            // Both 0 (empty path) and -1 (not found) give an empty string.
            if (feedId > 0)
            {
                XmlElement feed = GetFeed(feedId.ToString());
                return GetXmlUrl(feed);
            }
            return "";
        }

        /// <summary>
        /// Gets the XmlUrl for a given feed based on its ID.
        /// </summary>
        /// <param name="feedId"></param>
        /// <returns>XmlUrl if found; otherwise, an empty string.</returns>

        public string GetFeedXmlUrlById(int feedId)
        {
            // Any failure, including a missing feed, gives an empty string.
            try
            {
                XmlElement feed = GetFeed(feedId.ToString());
                return GetXmlUrl(feed);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Removes all subscriptions.
        /// </summary>
        public void ClearSubscriptions()
        {
            // Replaces the whole document, so copies handed out earlier by GetOPML are not
            // affected.
            subscriptions = CreateEmptyOPML();
        }

        /// <summary>
        /// Creates an empty OPML document.
        /// </summary>
        private XmlElement CreateEmptyOPML()
        {
            XmlDocument xdoc = new XmlDocument();
            // Builds the shape <opml><head><title>subscriptions for
            // user</title></head><body/></opml>, with body as the root folder.
            XmlElement opml = xdoc.CreateElement("opml");
            opml.AppendChild(xdoc.CreateElement("head"))
                .AppendChild(xdoc.CreateElement("title"))
                .AppendChild(xdoc.CreateTextNode("subscriptions for "+Environment.UserName));
            opml.AppendChild(xdoc.CreateElement("body"));
            xdoc.AppendChild(opml);
            return opml;
        }

        /// <summary>
        /// Gets a copy of the complete OPML.
        /// </summary>
        /// <returns>List of all subscriptions.</returns>
        public XmlElement GetOPML()
        {
            // A deep clone, so callers cannot change the internal list through the returned
            // element.
            return (XmlElement)subscriptions.CloneNode(true);
        }

        /// <summary>
        /// Merges the given outline into the existing subscription list.
        /// </summary>
        /// <param name="target">Outline to merge.</param>
        public void MergeOutline(GarbeBex.Data.opmloutline target)
        {
            // An unknown folderId falls back to body, so the outline is added at the root.
            XmlElement parent = GetFolder(target.folderId);
            parent.AppendChild(GetXmlOutline(target));
        }

        /// <summary>
        /// Converts an outline object into an XmlElement.
        /// </summary>
        /// <param name="target">Object to import.</param>
        /// <returns>Outline as an XmlElement.</returns>
        public XmlElement GetXmlOutline(GarbeBex.Data.opmloutline target)
        {
            // put the item in the subscription list
            XmlElement element = subscriptions.OwnerDocument.CreateElement("outline");
            // The text attribute is always set. An outline with no xmlUrl is treated as a folder
            // everywhere else in this class.
            element.SetAttribute("text", target.text);
            if(target.xmlUrl != null)
                element.SetAttribute("xmlUrl", target.xmlUrl);

            element.SetAttribute("id", NG_OPML_NS, target.id);
            if (target.outline != null)
            {
                // Children are converted recursively in order, so a whole folder tree is copied.
                for (int i = 0; i < target.outline.Length; ++i)
                {
                    element.AppendChild(GetXmlOutline(target.outline[i]));
                }
            }

            return element;
        }

        /// <summary>
        /// Gets a folder from the subscription list.
        /// </summary>
        /// <param name="folderId">ID of the folder to get.</param>
        /// <returns>Matching folder, or the root folder if no matches
        /// were found.</returns>
        public XmlElement GetFolder(string folderId)
        {
            // find the folder
            XmlElement parent = (XmlElement)subscriptions.SelectSingleNode(
                String.Format("//outline[@ng:id=\"{0}\" and not(@xmlUrl)]", folderId), nsm);

            // if not found, then use the body as the parent
            if(parent == null)
            {
                // Whenever body exists, the result is never null. Callers that test for null
                // therefore never see a missing folder.
                parent = (XmlElement)subscriptions.SelectSingleNode("//body", nsm);
            }

            return parent;
        }

        /// <summary>
        /// Gets a feed from the subscription list.
        /// </summary>
        /// <param name="feedId">ID of the feed to get.</param>
        /// <returns>Matching feed.</returns>
        public XmlElement GetFeed(string feedId)
        {
            // Returns null when no feed has this id, because outlines without xmlUrl are excluded.
            return (XmlElement)subscriptions.SelectSingleNode( 
                String.Format("//outline[@ng:id=\"{0}\" and @xmlUrl]", feedId), nsm );
        }

        /// <summary>
        /// Checks if the subscription list contains a feed with a specific XmlUrl
        /// </summary>
        /// <param name="xmlUrl">XmlUrl of the feed to check.</param>
        /// <returns>True if the feed exists; otherwise, false.</returns>
        public bool ContainsFeed(string xmlUrl)
        {
            bool retVal = true;

            if(subscriptions.SelectSingleNode(String.Format("//outline[@xmlUrl={0}]", EscapeForXPath(xmlUrl))) == null)
            {
                retVal = false;
            }

            return retVal;
        }
                
        /// <summary>
        /// Renames a folder in the subscription list.
        /// </summary>
        /// <param name="folderId">ID of the folder to be renamed.</param>
        /// <param name="newFolderName">New name of the folder.</param>
        public void RenameFolderById(string folderId, string newFolderName)
        {
            XmlElement folder = GetFolder(folderId);
            // An unknown id gives body, which is left as it is.
            if (folder.Name == "outline")
            {
                // Both attributes are set because lookups use text first and title as a fallback.
                folder.SetAttribute("title",newFolderName);
                folder.SetAttribute("text", newFolderName);
            }
        }

        /// <summary>
        /// Renames a feed in the subscription list.
        /// </summary>
        /// <param name="feedId">ID of the feed to be renamed.</param>
        /// <param name="newFeedName">New name of the feed.</param>
        public void RenameFeedById(string feedId, string newFeedName)
        {
            XmlElement feed = GetFeed(feedId);
            if (feed != null)
            {
                feed.SetAttribute("title", newFeedName);
                feed.SetAttribute("text", newFeedName);
            }
        }       
    
        /// <summary>
        /// Deletes a folder from the subscription list.
        /// </summary>
        /// <param name="folderId">ID of the folder to be deleted.</param>
        public void DeleteFolderById(string folderId)
        {
            XmlElement folder = GetFolder(folderId);
            // An unknown id gives body, which is not deleted.
            if (folder != null && folder.Name == "outline")
            {
                XmlNode parent = folder.ParentNode;
                if (parent != null)
                {
                    // Removing the folder removes every feed and subfolder inside it as well.
                    parent.RemoveChild(folder);
                }
            }
        }

        /// <summary>
        /// Deletes a feed from the subscription list
        /// </summary>
        /// <param name="feedId">ID of the feed to be deleted.</param>
        public void DeleteFeedById(string feedId)
        {
            XmlElement feed = GetFeed(feedId);
            if (feed != null)
            {
                XmlNode parent = feed.ParentNode;
                if (parent != null)
                {
                    parent.RemoveChild(feed);
                }
            }
        }

        /// <summary>
        /// Moves a folder into another within the subscription list
        /// </summary>
        /// <param name="folderId">ID of folder to be moved.</param>
        /// <param name="parentId">Destination ID.</param>
        public void MoveFolderById(string folderId, string parentId)
        {
            XmlElement folder = GetFolder(folderId);
            XmlElement parent = GetFolder(parentId);
            // An unknown folder id gives body, which is not moved.
            if (folder != null && parent != null && folder.Name == "outline")
            {
                // The node is placed at the end of the destination's children. The destination
                // must not lie inside the folder being moved, or AppendChild throws.
                XmlNode oldParent = folder.ParentNode;
                if (oldParent != null)
                    oldParent.RemoveChild(folder);
                parent.AppendChild(folder);
            }
        }

        /// <summary>
        /// Moves a feed into another folder/location within the subscription list
        /// </summary>
        /// <param name="feedId">ID of the feed to be moved.</param>
        /// <param name="parentId">Destination ID.</param>
        public void MoveFeedById(string feedId, string parentId)
        {
            XmlElement feed = GetFeed(feedId);
            XmlElement parent = GetFolder(parentId);
            if (feed != null && parent != null)
            {
                XmlNode oldParent = feed.ParentNode;
                if (oldParent != null)
                    oldParent.RemoveChild(feed);
                parent.AppendChild(feed);
            }
        }

        /// <summary>
        /// Returns all the child folder paths (if none, an empty array)
        /// for a given starting path.
        /// </summary>
        /// <param name="startPath">Folder path to search under.</param>
        /// <remarks version="1.0.4.145">
        /// Renamed from GetFolderFeedsById, to more correctly characterize this.
        /// </remarks>
        public string[] GetAllChildFolderPaths(string startPath)
        {
            ArrayList childPaths = new ArrayList();

            string query = GetFullXPathQueryByPath(startPath);
            XmlNode parent = subscriptions.SelectSingleNode(query);
            if (parent != null)
            {
                // Only direct children are listed, not deeper descendants. Children without text
                // or title are skipped.
                foreach (XmlNode child in parent.ChildNodes)
                {
                    if (!IsFeed(child))
                    {
                        string text = GetText(child);
                        if (text.Length > 0)
                            childPaths.Add(startPath + @"\" + text);
                    }
                }

            }
            return (string[])childPaths.ToArray(typeof(string));
        }

        /// <summary>
        /// Returns all the child feed ids (if none, an empty array)
        /// for a given starting folder.
        /// </summary>
        /// <param name="startPath">Folder path to search under.</param>
        /// <remarks version="1.0.4.145">
        /// Previously, this excluded some feeds from the list. It now
        /// returns all feeds.
        /// </remarks>
        public int[] GetAllSubIdsForFolderTree(string startPath)
        {
            ArrayList feedIds = new ArrayList();

            int folderId = GetFolderId(startPath);
            string query;
            // -1 means the path was not found and gives an empty array. An empty path gives 0,
            // which resolves to body through GetFolder.
            if(folderId > -1)
            {
                XmlElement folder = GetFolder(folderId.ToString());
                // work on a copy of the folder
                XmlDocument feeds = new XmlDocument();
                // A separate document is needed because //outline on a node of the full list would
                // search the whole document, not just this folder.
                feeds.LoadXml(folder.OuterXml);

                // get all the feeds within this directory
                query = "//outline[@xmlUrl]";
                XmlNodeList feedList = feeds.SelectNodes(query);
                foreach(XmlNode child in feedList)
                {
                    XmlNode ngId = child.Attributes["id", NG_OPML_NS];
                    if (ngId != null)
                    {
                        try
                        {
                            // Ids that are not numeric are skipped quietly.
                            int id = int.Parse(ngId.Value);
                            feedIds.Add(id);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            return (int[])feedIds.ToArray(typeof(int));
        }

        /// <summary>
        /// Returns the text value for a given XML node.
        /// </summary>
        /// <param name="xnNode">Node of interest.</param>
        /// <remarks version="1.0.4.145">
        /// Checks the text attribute first; if it is missing or empty,
        /// the title attribute is used. Returns an empty string if neither
        /// is set.
        /// </remarks>
        private string GetText(XmlNode xnNode)
        {
            string textValue = "";
            XmlNode attribute = xnNode.Attributes["text"];
            // An empty text attribute counts as missing, so title is used.
            if (attribute != null && attribute.Value.Length > 0)
            {
                textValue = attribute.Value;
            }
            else
            {
                attribute = xnNode.Attributes["title"];
                if (attribute != null && attribute.Value.Length > 0)
                {
                    textValue = attribute.Value;
                }
            }
            return textValue;
        }

        /// <summary>
        /// Returns the xmlUrl for a given xml node.
        /// </summary>
        /// <param name="xnNode">Node of interest.</param>
        private string GetXmlUrl(XmlNode xnNode)
        {
            string xmlUrl = "";
            XmlNode attribute = xnNode.Attributes["xmlUrl"];
            if (attribute != null && attribute.Value.Length > 0)
            {
                xmlUrl = attribute.Value;
            }
            return xmlUrl;
        }

        /// <summary>
        /// Returns whether a given node is a feed.
        /// </summary>
        /// <param name="xnNode">Node of interest.</param>
        private bool IsFeed(XmlNode xnNode)
        {
            bool retVal = false;
            XmlNode attribute = xnNode.Attributes["xmlUrl"];
            // A present but empty xmlUrl counts as a folder.
            if (attribute != null && attribute.Value.Length > 0)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Returns str as an XPath string literal, quotes included. XPath literals have no escapes, so
        /// a value with an apostrophe becomes concat('Bob', "'", 's').
        /// </summary>
        public static string EscapeForXPath(string str)
        {
            if (str.IndexOf('\'') < 0)
                return "'" + str + "'";
            return "concat('" + str.Replace("'", "', \"'\", '") + "')";
        }
    }
}
