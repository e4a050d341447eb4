/*
 * Runs a staged connectivity check against a web-service endpoint and reports progress to a
 * Windows Forms control. ConnectTester holds static probes: an unauthenticated HEAD request, a
 * SOAP header call, and an authenticated GetLocations call whose URL is rebuilt from a base URL.
 * HTTP failures pass through CheckStatusCode, which may turn them into NGConnectionException.
 * ConnectionTestSuite stores the URL and credentials, runs the probes in order, and sends each
 * status line and the final pass/fail flag to the control through Control.Invoke. Each stage
 * rethrows, so the first failure ends the run.
 */
using System;
using System.Web;
using System.Net;
using System.Web.Mail;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Security.Cryptography;

using GarbeBex.SyncManager;
using ElbeVel.Utility.BusinessLogic;
using GarbeBex.NGSConRCWrapper;


namespace ElbeVel
{
	internal class ConnectTester 
	{
		public static readonly string YAHOO_URL     = @"http://www.yahoo.com";
		public static readonly string GOOGLE_URL    = @"http://www.google.com";

		public static void TestYahooConnection()
		{
			TestNonCredentialedConnection(YAHOO_URL);
		}

		public static void TestGoogleConnection()
		{
			TestNonCredentialedConnection(GOOGLE_URL);
		}

		public static void TestGarbeBexServicesConnection()
		{
			// A 401 or 302 reply counts as reachable, because the server answered. Any other
			// status goes to CheckStatusCode with throwException true, which may throw
			// NGConnectionException; otherwise the original WebException is rethrown.
			try
			{
				TestNonCredentialedConnection("http://services.feedservice.example");
			}
			catch(WebException wex)
			{
				HttpWebResponse theResponse = (HttpWebResponse)wex.Response;
				if(theResponse != null)
				{
					if(theResponse.StatusCode == HttpStatusCode.Unauthorized || theResponse.StatusCode == HttpStatusCode.Found)
						return;
				}
				if(wex.Response != null)
				{
					CheckStatusCode(((HttpWebResponse)wex.Response).StatusCode, ((HttpWebResponse)wex.Response).StatusDescription, wex, true, false);
				}
				throw wex;
			}
		}

		public static void TestNonCredentialedConnection(string url)
		{
			HttpWebResponse result = null;
			try 
			{
				HttpWebRequest theRequest = (HttpWebRequest)WebRequest.Create(url);
				// Redirects are not followed, so the status that gets checked is the first
				// server's own reply.
				theRequest.AllowAutoRedirect = false;
				theRequest.Method = "HEAD";
				theRequest.Timeout = 30 * 1000;
				result = (HttpWebResponse)theRequest.GetResponse();
				// Passes false for redirectCausesError, unlike the WebException overload of
				// CheckStatusCode, which passes true.
				CheckStatusCode(result.StatusCode, result.StatusDescription, null, true, false);
			}
			catch(WebException wex)
			{
				HttpWebResponse theResponse = (HttpWebResponse)wex.Response;
				// The finally block closes the error response as well.
				result = theResponse;
				if(theResponse != null)
				{
					if(theResponse.StatusCode == HttpStatusCode.Unauthorized || theResponse.StatusCode == HttpStatusCode.Found)
						return;
				}
				if(theResponse != null)
				{
					CheckStatusCode(theResponse.StatusCode, theResponse.StatusDescription, wex, true, false);
				}
				throw wex;
			}
			finally
			{
				if (result != null)
				{
					result.Close();
				}
			}
		}

		public static void TestSoapHeaders()
		{
			GarbeBex.SyncManager.GarbeBexWebServices.NGClientProductInfoServices testService = 
				new GarbeBex.SyncManager.GarbeBexWebServices.NGClientProductInfoServices();
			testService.Timeout = 30 * 1000;
			testService.TestSoapHeaders();
		}

		/// <summary>
		/// Default credentials take priority. Otherwise an empty domain selects the two-argument
		/// NetworkCredential. Unless useDefaultCreds is true, domain must not be null, because its
		/// Length is read.
		/// </summary>
		public static void TestGarbeBexCredentials(string baseServicesUrl, string userName, string password, 
			string domain, bool useDefaultCreds)
		{
			try
			{
				GarbeBex.SyncManager.GarbeBexWebServices.NGLocationsService testService = 
					new GarbeBex.SyncManager.GarbeBexWebServices.NGLocationsService();
				
				if(useDefaultCreds)
				{
					testService.Credentials = CredentialCache.DefaultCredentials;
				}
				else if(domain.Length == 0)
				{
					testService.Credentials = new NetworkCredential(userName, password);
				}
				else
				{
					testService.Credentials = new NetworkCredential(userName, password, domain);
				}

				System.Uri origUri = new System.Uri ( testService.Url );
				
				testService.Url = baseServicesUrl.Substring(0,baseServicesUrl.Length - 1) + origUri.PathAndQuery;
				testService.Timeout = 30 * 1000;
				
				testService.GetLocations();
			}
			catch(WebException wex)
			{
				// Redirects count as errors here. If HandleStatusCode flags the status,
				// NGConnectionException is thrown in place of the WebException below.
				CheckStatusCode(wex, true);
				throw wex;
			}
		}

		/// <summary>
		/// Returns null when the exception carries no HTTP response, so there is no status to
		/// classify.
		/// </summary>
		public static NGConnectionException CheckStatusCode(WebException webEx, bool throwException)
		{
			HttpWebResponse response = (HttpWebResponse)webEx.Response;
			if (response != null)
			{
				return CheckStatusCode(response.StatusCode, response.StatusDescription, webEx, throwException, true);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Builds an exception only when HandleStatusCode flags the code. It then either throws it
		/// or returns it, depending on throwException; an unflagged code returns null.
		/// </summary>
		public static NGConnectionException CheckStatusCode(HttpStatusCode hsc, string statusMessage, Exception innerException, bool throwException, bool redirectCausesError)
		{
			NGConnectionException ex = null;
			if(NGConnectionException.HandleStatusCode(hsc, redirectCausesError))
			{
				ex = new NGConnectionException(hsc, statusMessage, innerException);
				if (throwException)
				{
					throw ex;
				}
			}
			return ex;
		}
	}

	/// <summary>
	/// Runs the ConnectTester probes with stored settings and reports each step through two
	/// delegates invoked on parentForm.
	/// </summary>
	public class ConnectionTestSuite
	{
		private string _baseServicesUrl;
		private string _userName;
		private string _password;
		private string _domain;
		private bool _useDefaultCreds;

		private Control parentForm;
		/// <summary>
		/// Set by any stage that fails, and read in the finally blocks to report the overall
		/// result.
		/// </summary>
		private bool failed;
		private UpdateConnectionTestResultsDelegate DoConnectionUpdateTestResults;
		private ConnectionTestingCompleteDelegate DoConnectionTestingComplete;
		private Exception exceptionCaught;

		public ConnectionTestSuite(Control parent,
			UpdateConnectionTestResultsDelegate updateTestResults, 
			ConnectionTestingCompleteDelegate connectTestComplete,
			string baseServicesUrl, string userName, string password, string domain, bool useDefaultCreds)
		{
			parentForm = parent;
			_baseServicesUrl = baseServicesUrl;
			_userName = userName;
			_password = password;
			_domain = domain;
			_useDefaultCreds = useDefaultCreds;

			DoConnectionUpdateTestResults = updateTestResults;
			DoConnectionTestingComplete = connectTestComplete;
		}

		/// <summary>
		/// Stages run in order; each one sets failed and rethrows on error, so later stages are
		/// skipped. The catch keeps the exception from escaping, and the finally always reports
		/// !failed to the completion delegate.
		/// </summary>
		public void RunTests()
		{
			try
			{
				failed = false;
							
				TestGarbeBexServicesConnection();
				TestSoapHeaders();
				TestGarbeBexCredentials();										
			}
			catch(Exception ex)
			{
				exceptionCaught = ex;
			}
			finally 
			{
				parentForm.Invoke(DoConnectionTestingComplete, new object[] { !failed });
			}
		}

		/// <summary>
		/// Same flow as RunTests without the SOAP header stage.
		/// </summary>
		public void RunNGESTests()
		{
			try
			{
				failed = false;
							
				TestGarbeBexServicesConnection();
				TestGarbeBexCredentials();										
			}
			catch(Exception ex)
			{
				exceptionCaught = ex;
			}
			finally 
			{
				parentForm.Invoke(DoConnectionTestingComplete, new object[] { !failed });
			}
		}

		private void TestGarbeBexServicesConnection()
		{
			string msg;
			try
			{
				// Invoke is synchronous, so each status line is delivered before the probe starts.
				parentForm.Invoke(DoConnectionUpdateTestResults, new object[] { "Attempting to connect to GarbeBex Web Services..." });
				ConnectTester.TestNonCredentialedConnection(_baseServicesUrl);
				parentForm.Invoke(DoConnectionUpdateTestResults, new object[] { "Success\r\n" });
			}
			catch(Exception ex)
			{
				msg = ex.Message;
				parentForm.Invoke(DoConnectionUpdateTestResults, new object[] { "\r\n\r\nCould not connect to GarbeBex Web Services: " + msg + "\r\n\r\n" });
				failed = true;
				throw ex;
			}
		}

		private void TestSoapHeaders()
		{
			try
			{
				parentForm.Invoke(DoConnectionUpdateTestResults, new object[] { "Attempting to send Soap Headers to GarbeBex..." });
				ConnectTester.TestSoapHeaders();
                
				parentForm.Invoke(DoConnectionUpdateTestResults, new object[] { "Success\r\n" } );
			}
			catch(Exception ex)
			{
				parentForm.Invoke(DoConnectionUpdateTestResults, new object[] { "\r\n\r\nSoap header test failed: " + ex.Message + "\r\n\r\n" });
				failed = true;
				throw ex;
			}
		}

		private void TestGarbeBexCredentials()
		{
			string msg;
			try
			{
				parentForm.Invoke(DoConnectionUpdateTestResults, new object[] { "Attempting to use GarbeBex login info..." });
                
				ConnectTester.TestGarbeBexCredentials(_baseServicesUrl, 
					_userName, _password, _domain, _useDefaultCreds);                

				parentForm.Invoke(DoConnectionUpdateTestResults, new object[] { "Success\r\n" } );
			}
			catch(Exception ex)
			{
				msg = ex.Message;

				// An NGConnectionException carrying 401 means the server rejected the supplied
				// login, so a credentials-specific message replaces the raw exception text.
				if(ex is NGConnectionException && ((NGConnectionException)ex).ReturnedHttpStatusCode == System.Net.HttpStatusCode.Unauthorized)
				{
					parentForm.Invoke(DoConnectionUpdateTestResults, new object[] { "\r\n\r\nCould not connect to GarbeBex using the username and password supplied.\r\n\r\n" });
				}
				else
				{
					parentForm.Invoke(DoConnectionUpdateTestResults, new object[] { "\r\n\r\nGarbeBex login attempt failed: " + msg + "\r\n\r\n" } );
				}
				failed = true;
				throw ex;
			}
		}
	}
}
