// Client proxy for the post web service (Post.asmx), written in the form wsdl.exe
// generates for a document/literal service: synchronous calls, event-based async calls and
// their CompletedEventArgs. The completion delegates are in Post.cs beside this file.
using System.ComponentModel;
using System.Web.Services;

namespace GarbeBex.SyncManager.PostService {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="PostWebServiceSoap", Namespace="http://garbebex.com/webservices/")]
    public partial class PostWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public NGAPIToken NGAPITokenValue;
        
        private System.Threading.SendOrPostCallback SetStateOperationCompleted;
        
        private System.Threading.SendOrPostCallback ClipPostsOperationCompleted;
        
        private System.Threading.SendOrPostCallback UnClipPostsOperationCompleted;
        
        /// <remarks/>
        public PostWebService() {
            string urlSetting = System.Configuration.ConfigurationManager.AppSettings["GarbeBex.SyncManager.PostService.PostWebService"];
            if ((urlSetting != null)) {
                this.Url = urlSetting;
            }
            else {
                this.Url = "http://services.example/Post.asmx";
            }
        }
        
        /// <remarks/>
        public event SetStateCompletedEventHandler SetStateCompleted;
        
        /// <remarks/>
        public event ClipPostsCompletedEventHandler ClipPostsCompleted;
        
        /// <remarks/>
        public event UnClipPostsCompletedEventHandler UnClipPostsCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/SetState", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PostState[] SetState(string locationName, string[] deletedPosts, string[] readPosts, string[] unreadPosts) {
            object[] results = this.Invoke("SetState", new object[] {
                        locationName,
                        deletedPosts,
                        readPosts,
                        unreadPosts});
            return ((PostState[])(results[0]));
        }
        
        /// <remarks/>
        public void SetStateAsync(string locationName, string[] deletedPosts, string[] readPosts, string[] unreadPosts) {
            this.SetStateAsync(locationName, deletedPosts, readPosts, unreadPosts, null);
        }
        
        /// <remarks/>
        public void SetStateAsync(string locationName, string[] deletedPosts, string[] readPosts, string[] unreadPosts, object userState) {
            if ((this.SetStateOperationCompleted == null)) {
                this.SetStateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetStateOperationCompleted);
            }
            this.InvokeAsync("SetState", new object[] {
                        locationName,
                        deletedPosts,
                        readPosts,
                        unreadPosts}, this.SetStateOperationCompleted, userState);
        }
        
        private void OnSetStateOperationCompleted(object arg) {
            if ((this.SetStateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetStateCompleted(this, new SetStateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/ClipPosts", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ClipPosts(ClippedPost[] clippedPosts) {
            this.Invoke("ClipPosts", new object[] {
                        clippedPosts});
        }
        
        /// <remarks/>
        public void ClipPostsAsync(ClippedPost[] clippedPosts) {
            this.ClipPostsAsync(clippedPosts, null);
        }
        
        /// <remarks/>
        public void ClipPostsAsync(ClippedPost[] clippedPosts, object userState) {
            if ((this.ClipPostsOperationCompleted == null)) {
                this.ClipPostsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnClipPostsOperationCompleted);
            }
            this.InvokeAsync("ClipPosts", new object[] {
                        clippedPosts}, this.ClipPostsOperationCompleted, userState);
        }
        
        private void OnClipPostsOperationCompleted(object arg) {
            if ((this.ClipPostsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ClipPostsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/UnClipPosts", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UnClipPosts(string[] unClippedPosts) {
            this.Invoke("UnClipPosts", new object[] {
                        unClippedPosts});
        }
        
        /// <remarks/>
        public void UnClipPostsAsync(string[] unClippedPosts) {
            this.UnClipPostsAsync(unClippedPosts, null);
        }
        
        /// <remarks/>
        public void UnClipPostsAsync(string[] unClippedPosts, object userState) {
            if ((this.UnClipPostsOperationCompleted == null)) {
                this.UnClipPostsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUnClipPostsOperationCompleted);
            }
            this.InvokeAsync("UnClipPosts", new object[] {
                        unClippedPosts}, this.UnClipPostsOperationCompleted, userState);
        }
        
        private void OnUnClipPostsOperationCompleted(object arg) {
            if ((this.UnClipPostsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UnClipPostsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
    public partial class PostState {
        
        private string postIdField;
        
        private bool readField;
        
        private bool deletedField;
        
        /// <remarks/>
        public string postId {
            get {
                return this.postIdField;
            }
            set {
                this.postIdField = value;
            }
        }
        
        /// <remarks/>
        public bool read {
            get {
                return this.readField;
            }
            set {
                this.readField = value;
            }
        }
        
        /// <remarks/>
        public bool deleted {
            get {
                return this.deletedField;
            }
            set {
                this.deletedField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://garbebex.com/webservices/")]
    public partial class ClippedPost {
        
        private string postIdField;
        
        private int feedIdField;
        
        /// <remarks/>
        public string postId {
            get {
                return this.postIdField;
            }
            set {
                this.postIdField = value;
            }
        }
        
        /// <remarks/>
        public int feedId {
            get {
                return this.feedIdField;
            }
            set {
                this.feedIdField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SetStateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SetStateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public PostState[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((PostState[])(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetLinksCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetLinksCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
    public partial class GetPostIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetPostIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetItemsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetItemsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
    public partial class GetLinkCountCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetLinkCountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
}
