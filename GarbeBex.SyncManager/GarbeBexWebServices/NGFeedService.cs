using System;
using System.CodeDom.Compiler;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace GarbeBex.SyncManager.GarbeBexWebServices
{
    /// <summary>
    /// Web services (SOAP) client abstraction for feed service
    /// </summary>
    /// <remarks> 
    /// Version 1.0.4.112 Re-factored code to proxy class
	/// This allows us to control web service request settings
    /// </remarks>
    public class NGFeedService : GarbeBex.SyncManager.FeedService.FeedWebService
    {
        /// <summary>
        /// The calling thread's last request. The download threads share one proxy, whose Abort
        /// reaches only its latest pending call (none once an aborted call has unwound), so an
        /// aborted thread aborts its own request through this.
        /// </summary>
        [ThreadStatic]
        public static WebRequest ThreadRequest;

        protected override WebRequest GetWebRequest(Uri uri)
        {
            HttpWebRequest request = (HttpWebRequest) base.GetWebRequest(uri);
            // Turning off keep-alive closes the connection after each request, so no connection
            // stays open between sync calls. The cast assumes an HTTP or HTTPS service URL.
            request.KeepAlive = false;
            ThreadRequest = request;
            return request;
        }
    }
}
