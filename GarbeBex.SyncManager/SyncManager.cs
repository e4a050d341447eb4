/*
 * Wraps six generated web service proxies (subscriptions, folders, locations, feeds, posts and
 * product info) behind one object that a Windows Forms client drives. The constructor gives all
 * six the same user agent, gives five of them the shared API token, and wires their completion
 * events to private handlers. Each handler re-raises a matching public event, or
 * OnWebServiceCallFailed with the operation name when the call reported an error. Assigning Config
 * afterwards points every proxy at the configured base URL and hands out credentials, and the
 * location id it holds is filled in by ConfigureLocation or by the ConfigureLocationAsync chain.
 * Blocking wrappers call the proxies directly, while GetSubscriptionListAsync() and the
 * Replace/Merge async methods run those wrappers through delegate BeginInvoke and marshal the
 * result onto the parent control's thread.
 */
using System;
using System.Collections;
using System.Net;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Security.Authentication;
using GarbeBex.Data;
using GarbeBex.SyncManager.GarbeBexWebServices;
using GarbeBex.SyncManager.PostService;
using GarbeBex.SyncManager.LocationsService;
using GarbeBex.SyncManager.SubscriptionService;
using GarbeBex.SyncManager.FolderService;
using GarbeBex.SyncManager.ClientProductInfoServices;
namespace GarbeBex.SyncManager {
    /// <summary>
    /// Owns the proxies it creates; Dispose releases all six.
    /// </summary>
    public class SyncManager : IDisposable {

        /// <summary>
        /// Copied into each token header object, except the product-info proxy's, when the
        /// constructor runs, so changing it later affects only SyncManager instances built
        /// afterwards.
        /// </summary>
        public static string APITOKEN = "YOUR_API_TOKEN";

        private NGSubscriptionService sws;
        private NGFolderService fws;
        private NGLocationsService lws;
        private NGClientProductInfoServices cpi;
        private NGFeedService feedws;
        private NGPostService postws;

        /// <summary>
        /// Null until the Config setter runs. ConfigureLocation, the location handlers and
        /// RemoveSubscriptionFromLocationAsync(int, object) all read or write its locationId, so
        /// they need Config assigned first or they throw a NullReferenceException.
        /// </summary>
        private Configuration config = null;


        /// <summary>
        /// Name used to find or create the server-side location; ConfigureLocationAsync passes it
        /// as the call's user state, which the completion handler reads back as the name to match.
        /// </summary>
        public string LocationName = null;
        public string SyncToken = null;

        public event LogEvent OnEventLogged;
        public event EventHandler OnConfigurationComplete;
        public event SubscriptionsChangedEvent OnSubscriptionsChanged;
        public event MergeSubscriptionsCompleteEvent OnMergeSubscriptionsComplete;
        public event ReplaceSubscriptionsCompleteEvent OnReplaceSubscriptionsComplete;
        public event AddSubscriptionCompleteEvent OnAddSubscriptionComplete;
        public event DeleteSubscriptionCompleteEvent OnDeleteSubscriptionComplete;
        public event DeleteFolderCompleteEvent OnFolderDeleteComplete;
        public event CreateFolderCompleteEvent OnFolderCreateComplete;
        public event RenameFolderCompleteEvent OnFolderRenameComplete;
        public event MoveFolderCompleteEvent OnFolderMoveComplete;
        public event MoveSubscriptionCompleteEvent OnSubscriptionMoveComplete;
        public event RenameSubscriptionCompleteEvent OnSubscriptionRenameComplete;
        public event CheckForUpdatesCompleteEvent OnCheckForUpdatesComplete;
        public event RemoveSubscriptionFromLocationCompleteEvent OnRemoveSubscriptionFromLocationComplete;

        /// <summary>
        /// Raised with the operation's name and its event args whenever any wired asynchronous
        /// proxy call reports an error.
        /// </summary>
        public event WebServiceCallFailedEvent OnWebServiceCallFailed;
        /// <summary>
        /// Raised after a wired asynchronous call succeeds, in most handlers after the
        /// operation-specific event; lws_GetLocationsCompleted raises it first and
        /// lws_CreateLocationCompleted does not raise it.
        /// </summary>
        public event WebServiceCallSuccessEvent OnWebServiceCallSuccess;

        /// <summary>
        /// Control whose thread receives results of the delegate-based async calls; when it is null
        /// those results are dropped without raising OnSubscriptionsChanged.
        /// </summary>
        private Control parentForm;

        /// <summary>
        /// Each proxy namespace defines its own NGAPIToken type, so each proxy gets a separate
        /// token object holding the same string. The handlers wired here are the only path by which
        /// the event-based async calls reach this class's public events. URLs stay whatever the
        /// proxies start with until Config is assigned.
        /// </summary>
        public SyncManager(Control parent) {
            this.parentForm = parent;

            this.feedws = new NGFeedService();
            feedws.NGAPITokenValue = new GarbeBex.SyncManager.FeedService.NGAPIToken();
            feedws.NGAPITokenValue.Token = APITOKEN;
            feedws.UserAgent = "ElbeVel";

            this.postws = new NGPostService();
            this.postws.NGAPITokenValue = new GarbeBex.SyncManager.PostService.NGAPIToken();
            this.postws.NGAPITokenValue.Token = APITOKEN;
            this.postws.UserAgent = "ElbeVel";

            this.lws = new NGLocationsService();
            this.lws.NGAPITokenValue = new GarbeBex.SyncManager.LocationsService.NGAPIToken();
            this.lws.NGAPITokenValue.Token = APITOKEN;
            this.lws.GetLocationsCompleted += new GetLocationsCompletedEventHandler(lws_GetLocationsCompleted);
            this.lws.CreateLocationCompleted += new CreateLocationCompletedEventHandler(lws_CreateLocationCompleted);
            this.lws.RemoveSubscriptionCompleted +=new RemoveSubscriptionCompletedEventHandler(lws_RemoveSubscriptionCompleted);
            this.lws.UserAgent = "ElbeVel";

            this.sws = new NGSubscriptionService();
            this.sws.NGAPITokenValue = new GarbeBex.SyncManager.SubscriptionService.NGAPIToken();
            this.sws.NGAPITokenValue.Token = APITOKEN;
            sws.GetSubscriptionListCompleted+=new GetSubscriptionListCompletedEventHandler(sws_GetSubscriptionListCompleted);
            sws.ReplaceSubscriptionsCompleted+=new ReplaceSubscriptionsCompletedEventHandler(sws_ReplaceSubscriptionsCompleted);
            sws.MergeSubscriptionsCompleted+=new MergeSubscriptionsCompletedEventHandler(sws_MergeSubscriptionsCompleted);
            sws.AddSubscriptionCompleted += new GarbeBex.SyncManager.SubscriptionService.AddSubscriptionCompletedEventHandler(sws_AddSubscriptionCompleted);
            sws.DeleteSubscriptionsCompleted += new DeleteSubscriptionsCompletedEventHandler(sws_DeleteSubscriptionsCompleted);
            sws.MoveSubscriptionCompleted += new MoveSubscriptionCompletedEventHandler(sws_MoveSubscriptionCompleted);
            sws.RenameSubscriptionCompleted += new RenameSubscriptionCompletedEventHandler(sws_RenameSubscriptionCompleted);
            sws.UserAgent = "ElbeVel";


            this.fws = new NGFolderService();
            this.fws.NGAPITokenValue = new GarbeBex.SyncManager.FolderService.NGAPIToken();
            this.fws.NGAPITokenValue.Token = APITOKEN;
            fws.DeleteFolderCompleted += new DeleteFolderCompletedEventHandler(fws_DeleteFolderCompleted);
            fws.CreateFolderCompleted+=new CreateFolderCompletedEventHandler(fws_CreateFolderCompleted);
            fws.RenameFolderCompleted+=new RenameFolderCompletedEventHandler(fws_RenameFolderCompleted);
            fws.MoveFolderCompleted += new MoveFolderCompletedEventHandler(fws_MoveFolderCompleted);
            fws.UserAgent = "ElbeVel";


            // The product-info proxy gets no API token, and neither the Config nor the Credentials
            // setter gives it credentials; Config only rewrites its URL.
            this.cpi = new NGClientProductInfoServices();
            cpi.CheckForUpdatesCompleted += new CheckForUpdatesCompletedEventHandler(cpi_CheckForUpdatesCompleted);
            cpi.UserAgent = "ElbeVel";

        }

        /// <summary>
        /// Keeps the configuration and rebases each proxy's URL: the base URL loses its last
        /// character and the full path and query of the proxy's current URL is appended. For a base
        /// of a host followed by '/' and a proxy path of '/svc/Folders.asmx', the result is the
        /// host plus '/svc/Folders.asmx', so the slash is not doubled. The base must end in a
        /// character that can be dropped; an empty base makes Substring throw, and a null value
        /// throws on value.Credentials.
        /// </summary>
        public Configuration Config {
            set {
                config = value;
                // Credentials go to five proxies here; the product-info proxy is left out.
                lws.Credentials = value.Credentials;
                sws.Credentials = value.Credentials;
                fws.Credentials = value.Credentials;
                feedws.Credentials = value.Credentials;
                postws.Credentials = value.Credentials;

                Uri partialURL = new Uri(fws.Url);
                fws.Url = config.BaseServicesUrl.Substring(0, config.BaseServicesUrl.Length - 1) + partialURL.PathAndQuery;

                partialURL = new Uri(sws.Url);
                sws.Url = config.BaseServicesUrl.Substring(0, config.BaseServicesUrl.Length - 1) + partialURL.PathAndQuery;

                partialURL = new Uri(lws.Url);
                lws.Url = config.BaseServicesUrl.Substring(0, config.BaseServicesUrl.Length - 1) + partialURL.PathAndQuery;

                partialURL = new Uri(cpi.Url);
                cpi.Url = config.BaseServicesUrl.Substring(0, config.BaseServicesUrl.Length - 1) + partialURL.PathAndQuery;

                partialURL = new Uri(feedws.Url);
                feedws.Url = config.BaseServicesUrl.Substring(0, config.BaseServicesUrl.Length - 1) + partialURL.PathAndQuery;

                partialURL = new Uri(postws.Url);
                postws.Url = config.BaseServicesUrl.Substring(0, config.BaseServicesUrl.Length - 1) + partialURL.PathAndQuery;
            }
        }

        /// <summary>
        /// Replaces credentials on the location, subscription and folder proxies only; the feed and
        /// post proxies keep the ones set by Config.
        /// </summary>
        public ICredentials Credentials {
            set {
                lws.Credentials = value;
                sws.Credentials = value;
                fws.Credentials = value;
            }
        }
         
        /// <summary>
        /// First step of an event chain. lws_GetLocationsCompleted matches the name, and if none
        /// matches it starts CreateLocationAsync, whose handler stores the id.
        /// OnConfigurationComplete fires at the end of either successful branch.
        /// </summary>
        public void ConfigureLocationAsync() {
            // make async call
            this.lws.GetLocationsAsync(this.LocationName);
        }
        // This function configures the location the machine belongs to
        // based on the LocationName property.
        public void ConfigureLocation(){
            // Blocking lookup. The loop does not break, so when several locations share the name,
            // the last match's id wins.
            Location[] locations = this.lws.GetLocations();
            bool foundLocation = false;
            foreach( Location existingLocation in locations ) {
                if( existingLocation.name == this.LocationName ) {
                    foundLocation = true;
                    config.locationId = existingLocation.id;
                }
            }

            if( !foundLocation ) {
                try {
                    // Creates the location under the LocationName field used for the search above.
                    // A failed create is logged and thrown on to the caller.
                    config.locationId = this.lws.CreateLocation(this.LocationName, true);
                }
                catch( Exception e ) {
                    // The flag false marks the text as technical; because CreateLocation threw,
                    // config.locationId keeps its previous value.
                    LogEvent("Create location failed: "+ e.Message, false);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same search as ConfigureLocation() but for any name and without touching config. It
        /// returns the matching or newly created id, or -1 when creation fails; that failure is
        /// logged, not thrown. A failure in GetLocations itself is not caught and reaches the
        /// caller.
        /// </summary>
        public int ConfigureLocation(string locationName){
            int retval = -1;
            Location[] locations = this.lws.GetLocations();
            bool foundLocation = false;
            foreach( Location existingLocation in locations ) {
                if( existingLocation.name == locationName ) {
                    foundLocation = true;
                    retval = existingLocation.id;
                }
            }

            if( !foundLocation ) {
                try {
                    retval = this.lws.CreateLocation(locationName, true);
                }
                catch( Exception e ) {
                    LogEvent("Create location failed: "+ e.Message, false);
                }
            }

            return retval;

        }

        /// <summary>
        /// Success is reported before the search, so OnWebServiceCallSuccess fires even when a
        /// create call follows. Unlike the blocking version, the loop stops at the first matching
        /// name.
        /// </summary>
        private void lws_GetLocationsCompleted(object sender, GetLocationsCompletedEventArgs e) {
            if( e.Error != null ) {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("GetLocationsCompleted", e);
            } else {
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
                // The name comes back as the user state given by ConfigureLocationAsync, so a
                // change to LocationName while the call is in flight does not change what is
                // matched.
                string locationName = e.UserState.ToString();
                bool foundLocation = false;
                foreach (Location l in e.Result) {
                    if (l.name == locationName) {
                        foundLocation = true;
                        config.locationId = l.id;
                        break;
                    }
                }

                if (!foundLocation) {
                    // The name is passed again as user state; lws_CreateLocationCompleted stores
                    // the returned id and completes configuration.
                    this.lws.CreateLocationAsync(locationName, true);
                } else if (OnConfigurationComplete != null) {
                    OnConfigurationComplete(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// On error only OnWebServiceCallFailed fires, so OnConfigurationComplete is not raised and
        /// config.locationId keeps its previous value.
        /// </summary>
        private void lws_CreateLocationCompleted(object sender, CreateLocationCompletedEventArgs e) {
            if( e.Error != null ) {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("CreateLocationCompleted", e);
            } else {
                config.locationId = e.Result;
                if (OnConfigurationComplete != null) {
                    OnConfigurationComplete(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Handles the proxy's own GetSubscriptionListAsync(string, string) call and raises
        /// OnSubscriptionsChanged with the server's element directly, while the delegate-based path
        /// goes through SynchronizeCompleted and parentForm.
        /// </summary>
        private void sws_GetSubscriptionListCompleted(object sender, GetSubscriptionListCompletedEventArgs e) {
            if( e.Error == null ) {
                if( OnSubscriptionsChanged != null )
                    OnSubscriptionsChanged(e.Result);
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("GetSubscriptionListCompleted", e);
            }
        }

        /// <summary>
        /// The completion handlers from here on share one pattern. The operation-specific event
        /// gets the proxy as sender and the original args, so subscribers read the result and user
        /// state themselves, then OnWebServiceCallSuccess fires. On error only
        /// OnWebServiceCallFailed fires, named after the proxy event.
        /// </summary>
        private void sws_MergeSubscriptionsCompleted(object sender, MergeSubscriptionsCompletedEventArgs e) {
            if( e.Error == null ) {
                if( OnMergeSubscriptionsComplete != null )
                    OnMergeSubscriptionsComplete(sender, e);
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("MergeSubscriptionsCompleted", e);
            }
        }

        /// <summary>
        /// These args carry no typed result, so subscribers learn only success or failure and the
        /// user state.
        /// </summary>
        private void sws_ReplaceSubscriptionsCompleted(object sender,
                System.ComponentModel.AsyncCompletedEventArgs e) {
            if( e.Error == null ) {
                if( OnReplaceSubscriptionsComplete != null )
                    OnReplaceSubscriptionsComplete(sender, e);
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("ReplaceSubscriptionsCompleted", e);
            }
        }
        private void sws_AddSubscriptionCompleted(object sender, AddSubscriptionCompletedEventArgs e) {
            if( e.Error == null ) {
                if( OnAddSubscriptionComplete != null ) {
                    OnAddSubscriptionComplete(sender, e);
                }
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("AddSubscriptionCompleted", e);
            }
        }
        /// <summary>
        /// One event covers the whole id list passed to DeleteSubscriptionsAsync; the user state
        /// given there comes back in e.UserState.
        /// </summary>
        private void sws_DeleteSubscriptionsCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
            if( e.Error == null ) {
                if( OnDeleteSubscriptionComplete != null ) {
                    OnDeleteSubscriptionComplete(sender, e);
                }
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("DeleteSubscriptionsCompleted", e);
            }
        }
        private void sws_MoveSubscriptionCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
            if( e.Error == null ) {
                if( OnSubscriptionMoveComplete != null ) {
                    OnSubscriptionMoveComplete(sender, e);
                }
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("MoveSubscriptionCompleted", e);
            }
        }
        private void sws_RenameSubscriptionCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
            if( e.Error == null ) {
                if( OnSubscriptionRenameComplete != null ) {
                    OnSubscriptionRenameComplete(sender, e);
                }
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("RenameSubscriptionCompleted", e);
            }
        }

        /// <summary>
        /// Takes two opml documents and returns an arraylist of InstructionDifference objects
        /// </summary>
        /// <param name="o1">First OPML file</param>
        /// <param name="o2">Second OPML file</param>
        /// <returns>ArrayList of InstructionDifference's</returns>
        public ArrayList CalculateDifferences(OpmlDocument o1, OpmlDocument o2){
            return new ArrayList();
        }

        /// <summary>
        /// Folder completions pair with the logged CreateFolderAsync, DeleteFolderAsync,
        /// RenameFolderAsync and MoveFolderAsync calls; the user state passed there lets
        /// subscribers match each reply to its request.
        /// </summary>
        private void fws_DeleteFolderCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
            if( e.Error == null ) {
                if( OnFolderDeleteComplete != null ) {
                    OnFolderDeleteComplete(sender, e);
                }
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("DeleteFolderCompleted", e);
            }
        }

        /// <summary>
        /// Passes its typed CreateFolderCompletedEventArgs on unchanged, unlike the delete, rename
        /// and move handlers, which pass plain AsyncCompletedEventArgs.
        /// </summary>
        private void fws_CreateFolderCompleted(object sender, CreateFolderCompletedEventArgs e) {
            if( e.Error == null ) {
                if( OnFolderCreateComplete != null ) {
                    OnFolderCreateComplete(sender, e);
                }
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("CreateFolderCompleted", e);
            }
        }

        private void fws_RenameFolderCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
            if( e.Error == null ) {
                if( OnFolderRenameComplete != null ) {
                    OnFolderRenameComplete(sender, e);
                }
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("RenameFolderCompleted", e);
            }
        }

        private void fws_MoveFolderCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
            if( e.Error == null ) {
                if( OnFolderMoveComplete != null ) {
                    OnFolderMoveComplete(sender, e);
                }
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("MoveFolderCompleted", e);
            }
        }
        /// <summary>
        /// Completes both RemoveSubscriptionFromLocationAsync overloads, since both call the same
        /// proxy method.
        /// </summary>
        private void lws_RemoveSubscriptionCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
            if( e.Error == null ) {
                if (OnRemoveSubscriptionFromLocationComplete != null) 
                    OnRemoveSubscriptionFromLocationComplete(sender, e);
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("RemoveSubscriptionCompleted", e);
            }
        }

        /// <summary>
        /// Completes CheckForUpdatesAsync only; the blocking CheckForUpdates returns its string
        /// directly and never comes through here.
        /// </summary>
        private void cpi_CheckForUpdatesCompleted(object sender, CheckForUpdatesCompletedEventArgs e) {
            if( e.Error == null ) {
                if( OnCheckForUpdatesComplete != null ) {
                    OnCheckForUpdatesComplete(sender, e);
                }
                if (OnWebServiceCallSuccess != null) OnWebServiceCallSuccess();
            } else {
                if( this.OnWebServiceCallFailed!=null )
                    this.OnWebServiceCallFailed("CheckForUpdatesCompleted", e);
            }
        }



        /// <summary>
        /// Nothing is detached from the proxies' events and the fields are not cleared; each proxy
        /// is only disposed.
        /// </summary>
        public void Dispose() {
            this.sws.Dispose();
            this.fws.Dispose();
            this.lws.Dispose();
            this.feedws.Dispose();
            this.postws.Dispose();
            this.cpi.Dispose();
        }

        /// <summary>
        /// Forwards to OnEventLogged only when there is a subscriber. The flag is true only for
        /// exceptions from the delegate-based calls, telling subscribers that the text is meant for
        /// the user.
        /// </summary>
        private void LogEvent(string msg,bool userFriendly) {
            if( OnEventLogged != null ) {
                OnEventLogged(msg, userFriendly);
            }
        }

        /// <summary>
        /// Signatures for running GetSubscriptionList() and ReplaceSubscriptions or
        /// MergeSubscriptions through BeginInvoke; the Completed callbacks cast back to these types
        /// to call EndInvoke.
        /// </summary>
        public delegate XmlElement SynchronizeDelegate();
        public delegate XmlElement SynchronizeWithXmlDelegate(XmlElement xmlElement);

        public XmlElement GetSubscriptionList() {
            // Sends an empty sync token; the overload below lets the caller pass one.
            return sws.GetSubscriptionList(this.LocationName,"");
        }
        public XmlElement GetSubscriptionList(string locationName, string syncToken) {
            return sws.GetSubscriptionList(locationName, syncToken);
        }

        /// <summary>
        /// Returns the element it sent, so the delegate path reports the client's own list to
        /// OnSubscriptionsChanged.
        /// </summary>
        public XmlElement ReplaceSubscriptions(XmlElement xmlElement) {
            sws.ReplaceSubscriptions(this.LocationName, xmlElement);
            return xmlElement;
        }

        public XmlElement MergeSubscriptions(XmlElement xmlElement) {
            // Returns the server's merged element, which the delegate path forwards to
            // OnSubscriptionsChanged.
            return sws.MergeSubscriptions(this.LocationName, xmlElement);
        }

        public string CheckForUpdates(string productName, string versionString, string includeBetas) {
            return cpi.CheckForUpdates(productName, versionString, includeBetas);
        }

        public XmlElement GetNews(int feedId, string locationName, string syncToken, bool unreadOnly) {
            return feedws.GetNews(feedId, locationName, syncToken, unreadOnly);
        }

        public GarbeBex.SyncManager.PostService.PostState[] SetState(string locationName, string[] deletedPosts, string[] readPosts, string[] unreadPosts){
            return this.postws.SetState(locationName, deletedPosts, readPosts, unreadPosts);
        }
        public void ClipPosts(GarbeBex.SyncManager.PostService.ClippedPost[] clippedPosts){
            this.postws.ClipPosts(clippedPosts);
        }
        public void UnClipPosts(string[] unClippedPosts){
            this.postws.UnClipPosts(unClippedPosts);
        }

        /// <summary>
        /// Blocking wrappers from here down take their location or folder ids as arguments and do
        /// not read config.locationId.
        /// </summary>
        public void RemoveFeedFromLocation(int locationId, int feedId) {
            this.lws.RemoveSubscription(locationId, feedId);
        }
        public void AddFeedToLocation(int locationId, int feedId) {
            this.lws.AddSubscription(locationId, feedId);
        }
        public GarbeBex.SyncManager.LocationsService.Location[] GetLocations() {
            return this.lws.GetLocations();
        }

        public XmlElement GetFolders() {
            return this.fws.GetFolders();
        }
        public int GetOrCreateFolder(string folderName, int parentId,  string rootFolder) {
            return fws.GetOrCreateFolder(folderName, parentId, rootFolder);
        }
        /// <summary>
        /// AsyncCallback for GetSubscriptionListAsync(), run on a thread-pool thread. The cast to
        /// the remoting AsyncResult recovers the delegate, and EndInvoke rethrows any exception
        /// from the call. The result is then marshalled to parentForm's thread with Control.Invoke,
        /// which blocks until subscribers return. Exceptions, including those thrown by
        /// subscribers, are logged as user-facing text and not rethrown.
        /// </summary>
        public void SynchronizeCompleted(IAsyncResult ar) {
            SynchronizeDelegate del = (SynchronizeDelegate) ((System.Runtime.Remoting.Messaging.AsyncResult) ar).AsyncDelegate;
            try {
                XmlElement result = del.EndInvoke(ar);
                if( parentForm != null)
                    parentForm.Invoke(OnSubscriptionsChanged, new object[]{result});
            } catch( Exception e) {
                LogEvent(e.ToString(), true);
            }
        }

        /// <summary>
        /// Same as SynchronizeCompleted, but for the one-argument delegate used by
        /// ReplaceSubscriptionsAsync and MergeSubscriptionsAsync.
        /// </summary>
        public void SynchronizeWithXmlCompleted(IAsyncResult ar) {
            SynchronizeWithXmlDelegate del = (SynchronizeWithXmlDelegate) ((System.Runtime.Remoting.Messaging.AsyncResult) ar).AsyncDelegate;
            try {
                XmlElement result = del.EndInvoke(ar);
                if( parentForm != null)
                    parentForm.Invoke(OnSubscriptionsChanged, new object[]{result});
            } catch( Exception e) {
                LogEvent(e.ToString(), true);
            }
        }

        /// <summary>
        /// Parameterless overload: runs GetSubscriptionList() with LocationName on the thread pool.
        /// The (string, string) overload below uses the proxy's event-based call and
        /// sws_GetSubscriptionListCompleted instead.
        /// </summary>
        public void GetSubscriptionListAsync() {
            SynchronizeDelegate fd = new SynchronizeDelegate(this.GetSubscriptionList);

            AsyncCallback cb = new AsyncCallback(this.SynchronizeCompleted);

            // No state object is passed; the callback finds the delegate through the AsyncResult
            // instead.
            fd.BeginInvoke(cb, null);
        }

        public void ReplaceSubscriptionsAsync(XmlElement xmlElement) {
            SynchronizeWithXmlDelegate fd = new SynchronizeWithXmlDelegate(this.ReplaceSubscriptions);

            AsyncCallback cb = new AsyncCallback(this.SynchronizeWithXmlCompleted);

            fd.BeginInvoke(xmlElement, cb, null);
        }

        public void MergeSubscriptionsAsync(XmlElement xmlElement) {
            SynchronizeWithXmlDelegate fd = new SynchronizeWithXmlDelegate(this.MergeSubscriptions);

            AsyncCallback cb = new AsyncCallback(this.SynchronizeWithXmlCompleted);

            fd.BeginInvoke(xmlElement, cb, null);
        }

        /// <summary>
        /// Event-based calls from here down return at once; their results arrive through the
        /// handlers wired in the constructor.
        /// </summary>
        public void CheckForUpdatesAsync(string product, string version, string includeBetas) {
            this.cpi.CheckForUpdatesAsync(product, version, includeBetas);
        }

        public void DeleteSubscriptionsAsync(int[] feedIdList, object userState) {
            this.sws.DeleteSubscriptionsAsync(feedIdList, userState);
        }

        public void RemoveSubscriptionFromLocationAsync(int feedId, object userState) {
            // Reads config.locationId, so location configuration must have completed; before then
            // it sends whatever id config holds, and with Config unassigned it throws.
            this.lws.RemoveSubscriptionAsync(this.config.locationId, feedId,userState);
        }
        public void RemoveSubscriptionFromLocationAsync(int locationId, int feedId, object userState) {
            this.lws.RemoveSubscriptionAsync(locationId, feedId, userState);
        }
        public void AddSubscriptionAsync(string xmlUrl, int folderId, NGOSCredential creds, object userState) {
            this.sws.AddSubscriptionAsync(xmlUrl, folderId, creds, userState);
        }
        public void RenameSubscriptionAsync(int subscriptionId, string newName, object userState) {
            this.sws.RenameSubscriptionAsync(subscriptionId, newName, userState);
        }
        public void MoveSubscriptionAsync(int subscriptionId, int toFolderId, object userState) {
            this.sws.MoveSubscriptionAsync(subscriptionId, toFolderId, userState); 
        }
        public void GetSubscriptionListAsync(string location, string syncToken) {
            this.sws.GetSubscriptionListAsync(location, syncToken);
        }

        public void CreateFolderAsync(string folderName, int parentId, string root, object userState) {
            // Logged with the flag false before the call, so the log shows the request even if the
            // call later fails.
            this.LogEvent("CreateFolderAsync: '" + folderName + "', " + parentId + ", " + root, false);
            this.fws.CreateFolderAsync(folderName, parentId, root, userState);
        }
        public void DeleteFolderAsync(int folderId, object userState) {
            this.LogEvent("DeleteFolderAsync: " + folderId, false);
            this.fws.DeleteFolderAsync(folderId, userState);
        }
        public void RenameFolderAsync(int folderId, string newName, object userState) {
            this.LogEvent("RenameFolderAsync: " + folderId + ", '" + newName + "'", false);
            this.fws.RenameFolderAsync(folderId, newName, userState);
        }
        public void MoveFolderAsync(int folderId, int newParentId, object userState) {
            this.LogEvent("MoveFolderAsync: " + folderId + ", " + newParentId, false);
            this.fws.MoveFolderAsync(folderId, newParentId, userState);
        }

    }
}
