/*
 * Serves fixed test documents over HTTP on the loopback address. The constructor finds a free port
 * and starts an HttpListener on it, then starts a background thread that answers requests one at a
 * time. Set may be called at any time from the test thread; the documents dictionary is shared
 * with the serving thread under a lock. Dispose closes the listener, which ends the serving loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ElbeVel.Tests
{
	/// <summary>
	/// A local HTTP server on a free 127.0.0.1 port that serves the documents set per path; any other path
	/// answers 404. Used by tests whose feeds are downloaded.
	/// </summary>
	public sealed class FeedHttpServer : IDisposable
	{
		private readonly HttpListener listener;
		private readonly int port;
		/// <summary>
		/// The key is the absolute path with one leading slash; the value pairs a content type with
		/// a body. The dictionary is locked because Set and Serve run on different threads.
		/// </summary>
		private readonly Dictionary<string, KeyValuePair<string, string>> documents = new Dictionary<string, KeyValuePair<string, string>>();

		public FeedHttpServer()
		{
			// Binding port 0 lets the system pick a free port, which the probe then releases.
			// Another process may take that port before HttpListener binds it, so a failed start
			// is retried. The filter catches failures on attempts 0 to 9, and an eleventh failure
			// escapes the constructor.
			for(int attempt = 0; ; attempt++)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint) probe.LocalEndpoint).Port;
				probe.Stop();
				listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
					break;
				}
				catch(HttpListenerException) when (attempt < 10)
				{
					// The listener that failed is closed before the next round makes a new one.
					listener.Close();
				}
			}
			Thread t = new Thread(Serve);
			// A background thread does not keep the test process alive while it waits in
			// GetContext.
			t.IsBackground = true;
			t.Start();
		}

		public string Url(string path)
		{
			// Leading slashes are trimmed, so "feed.xml" and "/feed.xml" give the same URL and
			// match the same key made by Set.
			return "http://127.0.0.1:" + port + "/" + path.TrimStart('/');
		}

		public void Set(string path, string contentType, string body)
		{
			lock(documents)
				documents["/" + path.TrimStart('/')] = new KeyValuePair<string, string>(contentType, body);
		}

		private void Serve()
		{
			while(true)
			{
				HttpListenerContext c;
				try
				{
					// Waits for the next request. Once Dispose closes the listener this throws,
					// and the thread ends.
					c = listener.GetContext();
				}
				catch(Exception)
				{
					return;
				}
				try
				{
					KeyValuePair<string, string> doc;
					bool found;
					lock(documents)
						found = documents.TryGetValue(c.Request.Url.AbsolutePath, out doc);
					// An unknown path gets status 404 with the plain-text body "Not found".
					byte[] body = Encoding.UTF8.GetBytes(found ? doc.Value : "Not found");
					c.Response.StatusCode = found ? 200 : 404;
					c.Response.ContentType = found ? doc.Key : "text/plain";
					c.Response.ContentLength64 = body.Length;
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
				catch(Exception)
				{
				}
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
