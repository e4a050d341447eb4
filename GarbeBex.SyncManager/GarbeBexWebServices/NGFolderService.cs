using System;
using System.CodeDom.Compiler;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace GarbeBex.SyncManager.GarbeBexWebServices
{
    /// <summary>
    /// Web services (SOAP) client abstraction for folder service
    /// </summary>
    /// <remarks> 
    /// Version 1.0.4.112 Re-factored code to proxy class
	/// This allows us to control web service request settings
    /// </remarks>
    public class NGFolderService : GarbeBex.SyncManager.FolderService.FolderWebService
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            HttpWebRequest request = (HttpWebRequest) base.GetWebRequest(uri);
            // Turning off keep-alive closes the connection after each request, so no connection
            // stays open between sync calls. The cast assumes an HTTP or HTTPS service URL.
            request.KeepAlive = false;
            return request;
        }
    }
}
