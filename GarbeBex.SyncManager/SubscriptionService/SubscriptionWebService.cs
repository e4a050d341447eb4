// Client proxy for the subscription web service (Subscription.asmx), written in the form wsdl.exe
// generates for a document/literal service: synchronous calls, event-based async calls and
// their CompletedEventArgs. The completion delegates are in Subscription.cs beside this file.
using System.ComponentModel;
using System.Web.Services;

namespace GarbeBex.SyncManager.SubscriptionService {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SubscriptionWebServiceSoap", Namespace="http://garbebex.com/webservices/")]
    public partial class SubscriptionWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public NGAPIToken NGAPITokenValue;
        
        private System.Threading.SendOrPostCallback GetSubscriptionListOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReplaceSubscriptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MergeSubscriptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddSubscriptionOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteSubscriptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MoveSubscriptionOperationCompleted;
        
        private System.Threading.SendOrPostCallback RenameSubscriptionOperationCompleted;
        
        /// <remarks/>
        public SubscriptionWebService() {
            string urlSetting = System.Configuration.ConfigurationManager.AppSettings["GarbeBex.SyncManager.SubscriptionService.SubscriptionWebService"];
            if ((urlSetting != null)) {
                this.Url = urlSetting;
            }
            else {
                this.Url = "http://services.example/Subscription.asmx";
            }
        }
        
        /// <remarks/>
        public event GetSubscriptionListCompletedEventHandler GetSubscriptionListCompleted;
        
        /// <remarks/>
        public event ReplaceSubscriptionsCompletedEventHandler ReplaceSubscriptionsCompleted;
        
        /// <remarks/>
        public event MergeSubscriptionsCompletedEventHandler MergeSubscriptionsCompleted;
        
        /// <remarks/>
        public event AddSubscriptionCompletedEventHandler AddSubscriptionCompleted;
        
        /// <remarks/>
        public event DeleteSubscriptionsCompletedEventHandler DeleteSubscriptionsCompleted;
        
        /// <remarks/>
        public event MoveSubscriptionCompletedEventHandler MoveSubscriptionCompleted;
        
        /// <remarks/>
        public event RenameSubscriptionCompletedEventHandler RenameSubscriptionCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/GetSubscriptionList", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement GetSubscriptionList(string locationName, string syncToken) {
            object[] results = this.Invoke("GetSubscriptionList", new object[] {
                        locationName,
                        syncToken});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <remarks/>
        public void GetSubscriptionListAsync(string locationName, string syncToken) {
            this.GetSubscriptionListAsync(locationName, syncToken, null);
        }
        
        /// <remarks/>
        public void GetSubscriptionListAsync(string locationName, string syncToken, object userState) {
            if ((this.GetSubscriptionListOperationCompleted == null)) {
                this.GetSubscriptionListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSubscriptionListOperationCompleted);
            }
            this.InvokeAsync("GetSubscriptionList", new object[] {
                        locationName,
                        syncToken}, this.GetSubscriptionListOperationCompleted, userState);
        }
        
        private void OnGetSubscriptionListOperationCompleted(object arg) {
            if ((this.GetSubscriptionListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSubscriptionListCompleted(this, new GetSubscriptionListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/ReplaceSubscriptions", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ReplaceSubscriptions(string locationName, System.Xml.XmlElement opml) {
            this.Invoke("ReplaceSubscriptions", new object[] {
                        locationName,
                        opml});
        }
        
        /// <remarks/>
        public void ReplaceSubscriptionsAsync(string locationName, System.Xml.XmlElement opml) {
            this.ReplaceSubscriptionsAsync(locationName, opml, null);
        }
        
        /// <remarks/>
        public void ReplaceSubscriptionsAsync(string locationName, System.Xml.XmlElement opml, object userState) {
            if ((this.ReplaceSubscriptionsOperationCompleted == null)) {
                this.ReplaceSubscriptionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReplaceSubscriptionsOperationCompleted);
            }
            this.InvokeAsync("ReplaceSubscriptions", new object[] {
                        locationName,
                        opml}, this.ReplaceSubscriptionsOperationCompleted, userState);
        }
        
        private void OnReplaceSubscriptionsOperationCompleted(object arg) {
            if ((this.ReplaceSubscriptionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReplaceSubscriptionsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/MergeSubscriptions", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement MergeSubscriptions(string locationName, System.Xml.XmlElement opml) {
            object[] results = this.Invoke("MergeSubscriptions", new object[] {
                        locationName,
                        opml});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <remarks/>
        public void MergeSubscriptionsAsync(string locationName, System.Xml.XmlElement opml) {
            this.MergeSubscriptionsAsync(locationName, opml, null);
        }
        
        /// <remarks/>
        public void MergeSubscriptionsAsync(string locationName, System.Xml.XmlElement opml, object userState) {
            if ((this.MergeSubscriptionsOperationCompleted == null)) {
                this.MergeSubscriptionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMergeSubscriptionsOperationCompleted);
            }
            this.InvokeAsync("MergeSubscriptions", new object[] {
                        locationName,
                        opml}, this.MergeSubscriptionsOperationCompleted, userState);
        }
        
        private void OnMergeSubscriptionsOperationCompleted(object arg) {
            if ((this.MergeSubscriptionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MergeSubscriptionsCompleted(this, new MergeSubscriptionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/AddSubscription", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddSubscription(string xmlUrl, int folderId, NGOSCredential creds) {
            object[] results = this.Invoke("AddSubscription", new object[] {
                        xmlUrl,
                        folderId,
                        creds});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AddSubscriptionAsync(string xmlUrl, int folderId, NGOSCredential creds) {
            this.AddSubscriptionAsync(xmlUrl, folderId, creds, null);
        }
        
        /// <remarks/>
        public void AddSubscriptionAsync(string xmlUrl, int folderId, NGOSCredential creds, object userState) {
            if ((this.AddSubscriptionOperationCompleted == null)) {
                this.AddSubscriptionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddSubscriptionOperationCompleted);
            }
            this.InvokeAsync("AddSubscription", new object[] {
                        xmlUrl,
                        folderId,
                        creds}, this.AddSubscriptionOperationCompleted, userState);
        }
        
        private void OnAddSubscriptionOperationCompleted(object arg) {
            if ((this.AddSubscriptionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddSubscriptionCompleted(this, new AddSubscriptionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/DeleteSubscriptions", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteSubscriptions(int[] feedIdList) {
            this.Invoke("DeleteSubscriptions", new object[] {
                        feedIdList});
        }
        
        /// <remarks/>
        public void DeleteSubscriptionsAsync(int[] feedIdList) {
            this.DeleteSubscriptionsAsync(feedIdList, null);
        }
        
        /// <remarks/>
        public void DeleteSubscriptionsAsync(int[] feedIdList, object userState) {
            if ((this.DeleteSubscriptionsOperationCompleted == null)) {
                this.DeleteSubscriptionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteSubscriptionsOperationCompleted);
            }
            this.InvokeAsync("DeleteSubscriptions", new object[] {
                        feedIdList}, this.DeleteSubscriptionsOperationCompleted, userState);
        }
        
        private void OnDeleteSubscriptionsOperationCompleted(object arg) {
            if ((this.DeleteSubscriptionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteSubscriptionsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/MoveSubscription", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void MoveSubscription(int subscriptionId, int toFolderId) {
            this.Invoke("MoveSubscription", new object[] {
                        subscriptionId,
                        toFolderId});
        }
        
        /// <remarks/>
        public void MoveSubscriptionAsync(int subscriptionId, int toFolderId) {
            this.MoveSubscriptionAsync(subscriptionId, toFolderId, null);
        }
        
        /// <remarks/>
        public void MoveSubscriptionAsync(int subscriptionId, int toFolderId, object userState) {
            if ((this.MoveSubscriptionOperationCompleted == null)) {
                this.MoveSubscriptionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMoveSubscriptionOperationCompleted);
            }
            this.InvokeAsync("MoveSubscription", new object[] {
                        subscriptionId,
                        toFolderId}, this.MoveSubscriptionOperationCompleted, userState);
        }
        
        private void OnMoveSubscriptionOperationCompleted(object arg) {
            if ((this.MoveSubscriptionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MoveSubscriptionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/RenameSubscription", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RenameSubscription(int subscriptionId, string newName) {
            this.Invoke("RenameSubscription", new object[] {
                        subscriptionId,
                        newName});
        }
        
        /// <remarks/>
        public void RenameSubscriptionAsync(int subscriptionId, string newName) {
            this.RenameSubscriptionAsync(subscriptionId, newName, null);
        }
        
        /// <remarks/>
        public void RenameSubscriptionAsync(int subscriptionId, string newName, object userState) {
            if ((this.RenameSubscriptionOperationCompleted == null)) {
                this.RenameSubscriptionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRenameSubscriptionOperationCompleted);
            }
            this.InvokeAsync("RenameSubscription", new object[] {
                        subscriptionId,
                        newName}, this.RenameSubscriptionOperationCompleted, userState);
        }
        
        private void OnRenameSubscriptionOperationCompleted(object arg) {
            if ((this.RenameSubscriptionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RenameSubscriptionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://garbebex.com/webservices/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://garbebex.com/webservices/", IsNullable=false)]
    public partial class NGAPIToken : System.Web.Services.Protocols.SoapHeader {
        
        private string tokenField;
        
        /// <remarks/>
        public string Token {
            get {
                return this.tokenField;
            }
            set {
                this.tokenField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://garbebex.com/webservices/")]
    public partial class NGOSCredential {
        
        private string usernameField;
        
        private string passwordField;
        
        private string domainField;
        
        private bool useDefaultCredentialsField;
        
        /// <remarks/>
        public string username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
            }
        }
        
        /// <remarks/>
        public string password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
        
        /// <remarks/>
        public string domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
        
        /// <remarks/>
        public bool useDefaultCredentials {
            get {
                return this.useDefaultCredentialsField;
            }
            set {
                this.useDefaultCredentialsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetSubscriptionListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetSubscriptionListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Xml.XmlElement Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Xml.XmlElement)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class MergeSubscriptionsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal MergeSubscriptionsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Xml.XmlElement Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Xml.XmlElement)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AddSubscriptionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AddSubscriptionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetUpdatesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetUpdatesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Xml.XmlElement Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Xml.XmlElement)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetSubscriptionCountsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetSubscriptionCountsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Xml.XmlElement Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Xml.XmlElement)(this.results[0]));
            }
        }
    }
}
