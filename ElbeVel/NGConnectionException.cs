/*
 * An exception that records the HTTP status code of a failed connection, plus a longer message and
 * a short title chosen from that code. HandleStatusCode decides which codes count as errors. It
 * lists the same codes the constructor has texts for, and counts 302 only when the caller asks.
 * Codes outside that set leave both texts null.
 */
using System;
using System.Net;

namespace ElbeVel
{
	public class NGConnectionException : System.Exception
	{
		private System.Net.HttpStatusCode httpStatusCode;
		/// <summary>
		/// Sentence for display, ending with the numeric status code in parentheses.
		/// </summary>
		private string friendlyMessage;
		/// <summary>
		/// Brief title; several request and server codes share "Connection Error".
		/// </summary>
		private string shortMessage;

		/// <summary>
		/// Returns true when the code should be treated as a failure. For example, 302 with
		/// redirectCausesError false returns false, so the redirect is not treated as an error. 404
		/// is not listed, so it reaches default and also returns false.
		/// </summary>
		public static bool HandleStatusCode(System.Net.HttpStatusCode statusCode, bool redirectCausesError)
		{
			switch (statusCode)
			{
				case HttpStatusCode.Found:
					return redirectCausesError;
				case HttpStatusCode.UseProxy:
				case HttpStatusCode.BadRequest:
				case HttpStatusCode.Unauthorized:
				case HttpStatusCode.Forbidden:
				case HttpStatusCode.ProxyAuthenticationRequired:
				case HttpStatusCode.RequestTimeout:
				case HttpStatusCode.InternalServerError:
				case HttpStatusCode.BadGateway:
				case HttpStatusCode.ServiceUnavailable:
				case HttpStatusCode.GatewayTimeout:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// statusMessage and innerException become the base Message and InnerException; only hsc
		/// selects the two texts.
		/// </summary>
		public NGConnectionException(System.Net.HttpStatusCode hsc, string statusMessage, Exception innerException) : base(statusMessage, innerException)
		{
			httpStatusCode = hsc;
			// With no default branch, an unlisted code such as 404 leaves friendlyMessage and
			// shortMessage null, so readers of FriendlyMessage and ShortMessage must allow null.
			switch (httpStatusCode)
			{
				case HttpStatusCode.Found:
					friendlyMessage = "Your internet connection is trying to redirect GarbeBex connections (302)";
					shortMessage = "Redirect Requested";
					break;
				case HttpStatusCode.UseProxy:
					friendlyMessage = "Your internet connection requires a proxy to allow GarbeBex Desktop to connect to the internet (305)";
					shortMessage = "Proxy Required";
					break;
				case HttpStatusCode.BadRequest:
					friendlyMessage = "GarbeBex Desktop attempted to make a request that was rejected (400)";
					shortMessage = "Connection Error";
					break;
				case HttpStatusCode.Unauthorized:
					friendlyMessage = "Your GarbeBex username and/or password is incorrect (401)";
					shortMessage = "Username/Password is incorrect";
					break;
				case HttpStatusCode.Forbidden:
					friendlyMessage = "GarbeBex Desktop could not connect to the required GarbeBex service (403)";
					shortMessage = "Connection Error";
					break;
				case HttpStatusCode.ProxyAuthenticationRequired:
					friendlyMessage = "Your internet connection requires proxy authentication to connect to GarbeBex (407)";
					shortMessage = "Proxy Configuration Required";
					break;
				case HttpStatusCode.RequestTimeout:
					friendlyMessage = "GarbeBex Desktop attempted to connect to the internet but failed (408)";
					shortMessage = "Connection Error";
					break;
				case HttpStatusCode.InternalServerError:
					friendlyMessage = "GarbeBex Desktop could not complete the request (500)";
					shortMessage = "Connection Error";
					break;
				case HttpStatusCode.BadGateway:
					friendlyMessage = "GarbeBex Desktop could not connect to GarbeBex Services (502)";
					shortMessage = "Connection Error";
					break;
				case HttpStatusCode.ServiceUnavailable:
					friendlyMessage = "GarbeBex Desktop could not connect to GarbeBex Services (503)";
					shortMessage = "Connection Error";
					break;
				case HttpStatusCode.GatewayTimeout:
					friendlyMessage = "GarbeBex Desktop could not connect to GarbeBex Services (504)";
					shortMessage = "Connection Error";
					break;
			}
		}

		/// <summary>
		/// The code given to the constructor, even one that has no texts.
		/// </summary>
		public System.Net.HttpStatusCode ReturnedHttpStatusCode
		{
			get
			{
				return httpStatusCode;
			}
		}

		public string FriendlyMessage
		{
			get
			{
				return friendlyMessage;
			}
		}

		public string ShortMessage
		{
			get
			{
				return shortMessage;
			}
		}
	}
}
