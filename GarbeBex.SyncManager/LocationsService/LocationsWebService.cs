// Client proxy for the locations web service (Locations.asmx), written in the form wsdl.exe
// generates for a document/literal service: synchronous calls, event-based async calls and
// their CompletedEventArgs. The completion delegates are in Locations.cs beside this file.
using System.ComponentModel;
using System.Web.Services;

namespace GarbeBex.SyncManager.LocationsService {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LocationsWebServiceSoap", Namespace="http://garbebex.com/webservices/")]
    public partial class LocationsWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public NGAPIToken NGAPITokenValue;
        
        private System.Threading.SendOrPostCallback GetLocationsOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateLocationOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemoveSubscriptionOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddSubscriptionOperationCompleted;
        
        /// <remarks/>
        public LocationsWebService() {
            string urlSetting = System.Configuration.ConfigurationManager.AppSettings["GarbeBex.SyncManager.LocationsService.LocationsWebService"];
            if ((urlSetting != null)) {
                this.Url = urlSetting;
            }
            else {
                this.Url = "http://services.example/Locations.asmx";
            }
        }
        
        /// <remarks/>
        public event GetLocationsCompletedEventHandler GetLocationsCompleted;
        
        /// <remarks/>
        public event CreateLocationCompletedEventHandler CreateLocationCompleted;
        
        /// <remarks/>
        public event RemoveSubscriptionCompletedEventHandler RemoveSubscriptionCompleted;
        
        /// <remarks/>
        public event AddSubscriptionCompletedEventHandler AddSubscriptionCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/GetLocations", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Location[] GetLocations() {
            object[] results = this.Invoke("GetLocations", new object[0]);
            return ((Location[])(results[0]));
        }
        
        /// <remarks/>
        public void GetLocationsAsync() {
            this.GetLocationsAsync(null);
        }
        
        /// <remarks/>
        public void GetLocationsAsync(object userState) {
            if ((this.GetLocationsOperationCompleted == null)) {
                this.GetLocationsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLocationsOperationCompleted);
            }
            this.InvokeAsync("GetLocations", new object[0], this.GetLocationsOperationCompleted, userState);
        }
        
        private void OnGetLocationsOperationCompleted(object arg) {
            if ((this.GetLocationsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLocationsCompleted(this, new GetLocationsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/CreateLocation", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int CreateLocation(string locationName, bool addAllSubscriptions) {
            object[] results = this.Invoke("CreateLocation", new object[] {
                        locationName,
                        addAllSubscriptions});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void CreateLocationAsync(string locationName, bool addAllSubscriptions) {
            this.CreateLocationAsync(locationName, addAllSubscriptions, null);
        }
        
        /// <remarks/>
        public void CreateLocationAsync(string locationName, bool addAllSubscriptions, object userState) {
            if ((this.CreateLocationOperationCompleted == null)) {
                this.CreateLocationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateLocationOperationCompleted);
            }
            this.InvokeAsync("CreateLocation", new object[] {
                        locationName,
                        addAllSubscriptions}, this.CreateLocationOperationCompleted, userState);
        }
        
        private void OnCreateLocationOperationCompleted(object arg) {
            if ((this.CreateLocationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateLocationCompleted(this, new CreateLocationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/RemoveSubscription", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveSubscription(int locationId, int feedId) {
            this.Invoke("RemoveSubscription", new object[] {
                        locationId,
                        feedId});
        }
        
        /// <remarks/>
        public void RemoveSubscriptionAsync(int locationId, int feedId) {
            this.RemoveSubscriptionAsync(locationId, feedId, null);
        }
        
        /// <remarks/>
        public void RemoveSubscriptionAsync(int locationId, int feedId, object userState) {
            if ((this.RemoveSubscriptionOperationCompleted == null)) {
                this.RemoveSubscriptionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRemoveSubscriptionOperationCompleted);
            }
            this.InvokeAsync("RemoveSubscription", new object[] {
                        locationId,
                        feedId}, this.RemoveSubscriptionOperationCompleted, userState);
        }
        
        private void OnRemoveSubscriptionOperationCompleted(object arg) {
            if ((this.RemoveSubscriptionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RemoveSubscriptionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("NGAPITokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://garbebex.com/webservices/AddSubscription", RequestNamespace="http://garbebex.com/webservices/", ResponseNamespace="http://garbebex.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddSubscription(int locationId, int feedId) {
            this.Invoke("AddSubscription", new object[] {
                        locationId,
                        feedId});
        }
        
        /// <remarks/>
        public void AddSubscriptionAsync(int locationId, int feedId) {
            this.AddSubscriptionAsync(locationId, feedId, null);
        }
        
        /// <remarks/>
        public void AddSubscriptionAsync(int locationId, int feedId, object userState) {
            if ((this.AddSubscriptionOperationCompleted == null)) {
                this.AddSubscriptionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddSubscriptionOperationCompleted);
            }
            this.InvokeAsync("AddSubscription", new object[] {
                        locationId,
                        feedId}, this.AddSubscriptionOperationCompleted, userState);
        }
        
        private void OnAddSubscriptionOperationCompleted(object arg) {
            if ((this.AddSubscriptionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddSubscriptionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
    public partial class Location {
        
        private int idField;
        
        private string nameField;
        
        /// <remarks/>
        public int id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetLocationsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetLocationsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public Location[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Location[])(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CreateLocationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal CreateLocationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
    public partial class GetUnreadCountCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetUnreadCountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
