using System;
using System.CodeDom.Compiler;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace GarbeBex.SyncManager.GarbeBexWebServices
{
    /// <summary>
    /// Web services (SOAP) client abstraction for client product info service
    /// </summary>
    /// <remarks> 
    /// Version 1.0.4.112 Re-factored code to proxy class
	/// This allows us to control web service request settings
    /// </remarks>
    public class NGClientProductInfoServices : GarbeBex.SyncManager.ClientProductInfoServices.ClientProductInfo
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            HttpWebRequest request = (HttpWebRequest) base.GetWebRequest(uri);
            // Turning off keep-alive closes the connection after each request, so no connection
            // stays open between calls. The cast assumes an HTTP or HTTPS service URL.
            request.KeepAlive = false;
            return request;
        }
    }
}
