// Stand-in for the online GarbeBex subscription service (the web server side): hosts the six
// .asmx web services of www/ in-process (ASP.NET's ApplicationHost + an HttpListener loop),
// because Debian's xsp4 does not start under this Mono.
//
// mono SyncService.exe --port <p> --user <u> --password <pw> [--release <v>] [--beta <v>] [--data <file>]
//   port 0 = pick a free port; --release/--beta: newest versions CheckForUpdates offers
//   (default release 1.0.0.0, no beta); --data: the file the account is kept in across starts
//   (default: memory only).
// Prints "SyncService listening on http://127.0.0.1:<port>/" and serves until stdin closes or
// the process is killed (a start in the background must keep stdin open, e.g.
// `tail -f /dev/null | mono SyncService.exe ...`; stdin from /dev/null ends it at once). "/" answers 200 (HEAD and GET). ClientProductInfo.asmx is anonymous;
// every other path needs HTTP Basic auth with the given user and password, else 401 with
// WWW-Authenticate: Basic realm="GarbeBex". The user and password are taken in ISO-8859-1, as the
// framework's web clients send them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace SyncService {
	public static class Program {
		public static int Main(string[] args) {
			int port = 0;
			string user = null, password = null, release = "1.0.0.0", beta = null, data = null;
			for (int i = 0; i + 1 < args.Length; i += 2) {
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				else if (args[i] == "--user") user = args[i + 1];
				else if (args[i] == "--password") password = args[i + 1];
				else if (args[i] == "--release") release = args[i + 1];
				else if (args[i] == "--beta") beta = args[i + 1];
				else if (args[i] == "--data") data = Path.GetFullPath(args[i + 1]);
				else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
			}
			if (user == null || password == null) {
				Console.Error.WriteLine("usage: SyncService.exe --port <p> --user <u> --password <pw> [--release <v>] [--beta <v>] [--data <file>]");
				return 2;
			}
			string root = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "www");
			AspHost host = (AspHost) ApplicationHost.CreateApplicationHost(typeof(AspHost), "/", root);
			int bound = host.Start(port, user, password, release, beta, data);
			Console.WriteLine("SyncService listening on http://127.0.0.1:" + bound + "/");
			Console.Out.Flush();
			// Serves until stdin closes (the starter ends or closes the pipe) or the process is killed.
			while (Console.In.ReadLine() != null) { }
			host.Stop();
			return 0;
		}
	}

	/// <summary>Lives in the ASP.NET AppDomain; runs the listener and hands requests to HttpRuntime.</summary>
	public class AspHost : MarshalByRefObject {
		private HttpListener listener;
		private string authorization;

		public override object InitializeLifetimeService() { return null; }

		public int Start(int port, string user, string password, string release, string beta, string data) {
			Account.Open(data);
			Account.Current.Release = release;
			Account.Current.Beta = beta;
			authorization = "Basic " + Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(user + ":" + password));
			if (port == 0) {
				System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint) probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Thread t = new Thread(Loop);
			t.IsBackground = true;
			t.Start();
			return port;
		}

		public void Stop() {
			listener.Close();
		}

		private void Loop() {
			while (listener.IsListening) {
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(Handle, ctx);
			}
		}

		private void Handle(object state) {
			HttpListenerContext ctx = (HttpListenerContext) state;
			string path = ctx.Request.Url.AbsolutePath;
			if (path == "/") {
				ctx.Response.StatusCode = 200;
				ctx.Response.ContentType = "text/plain";
				byte[] body = Encoding.ASCII.GetBytes("GarbeBex sync service stand-in\n");
				ctx.Response.ContentLength64 = body.Length;
				if (ctx.Request.HttpMethod != "HEAD") ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
				return;
			}
			bool anonymous = string.Equals(path, "/ClientProductInfo.asmx", StringComparison.OrdinalIgnoreCase);
			if (!anonymous && ctx.Request.Headers["Authorization"] != authorization) {
				ctx.Response.StatusCode = 401;
				ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"GarbeBex\"");
				ctx.Response.ContentLength64 = 0;
				ctx.Response.Close();
				return;
			}
			HttpRuntime.ProcessRequest(new ListenerWorkerRequest(ctx));
		}
	}

	/// <summary>One HttpListener request as ASP.NET sees it: body preloaded, response buffered.</summary>
	internal class ListenerWorkerRequest : HttpWorkerRequest {
		private readonly HttpListenerContext ctx;
		private readonly byte[] body;
		private readonly MemoryStream output = new MemoryStream();

		public ListenerWorkerRequest(HttpListenerContext ctx) {
			this.ctx = ctx;
			MemoryStream ms = new MemoryStream();
			ctx.Request.InputStream.CopyTo(ms);
			body = ms.ToArray();
		}

		public override string GetUriPath() { return ctx.Request.Url.AbsolutePath; }
		public override string GetQueryString() { return ctx.Request.Url.Query.TrimStart('?'); }
		public override string GetRawUrl() { return ctx.Request.RawUrl; }
		public override string GetHttpVerbName() { return ctx.Request.HttpMethod; }
		public override string GetHttpVersion() { return "HTTP/" + ctx.Request.ProtocolVersion; }
		public override string GetRemoteAddress() { return ctx.Request.RemoteEndPoint.Address.ToString(); }
		public override int GetRemotePort() { return ctx.Request.RemoteEndPoint.Port; }
		public override string GetLocalAddress() { return ctx.Request.LocalEndPoint.Address.ToString(); }
		public override int GetLocalPort() { return ctx.Request.LocalEndPoint.Port; }
		public override string GetServerName() { return ctx.Request.Url.Host; }
		public override string GetAppPath() { return HttpRuntime.AppDomainAppVirtualPath; }
		public override string GetAppPathTranslated() { return HttpRuntime.AppDomainAppPath; }
		public override string GetFilePath() { return GetUriPath(); }
		public override string GetFilePathTranslated() { return MapPath(GetUriPath()); }
		public override string GetPathInfo() { return ""; }
		public override string MapPath(string virtualPath) {
			return Path.Combine(HttpRuntime.AppDomainAppPath, virtualPath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
		}

		public override string GetKnownRequestHeader(int index) {
			return ctx.Request.Headers[GetKnownRequestHeaderName(index)];
		}
		public override string GetUnknownRequestHeader(string name) { return ctx.Request.Headers[name]; }
		public override string[][] GetUnknownRequestHeaders() {
			List<string[]> list = new List<string[]>();
			foreach (string name in ctx.Request.Headers.AllKeys) {
				if (GetKnownRequestHeaderIndex(name) < 0) list.Add(new string[] { name, ctx.Request.Headers[name] });
			}
			return list.ToArray();
		}
		public override byte[] GetPreloadedEntityBody() { return body; }
		public override int GetPreloadedEntityBodyLength() { return body.Length; }
		public override int GetTotalEntityBodyLength() { return body.Length; }
		public override bool IsEntireEntityBodyIsPreloaded() { return true; }
		public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

		public override void SendStatus(int statusCode, string statusDescription) {
			ctx.Response.StatusCode = statusCode;
			ctx.Response.StatusDescription = statusDescription;
		}
		public override void SendKnownResponseHeader(int index, string value) {
			SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
		}
		public override void SendUnknownResponseHeader(string name, string value) {
			switch (name.ToLowerInvariant()) {
			case "content-type": ctx.Response.ContentType = value; break;
			case "content-length": case "transfer-encoding": case "connection": case "keep-alive": case "date": case "server":
				break;
			default: ctx.Response.AddHeader(name, value); break;
			}
		}
		public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }
		public override void SendResponseFromFile(string filename, long offset, long length) {
			using (FileStream fs = File.OpenRead(filename)) Copy(fs, offset, length);
		}
		public override void SendResponseFromFile(IntPtr handle, long offset, long length) {
			using (FileStream fs = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(handle, false), FileAccess.Read)) Copy(fs, offset, length);
		}
		private void Copy(FileStream fs, long offset, long length) {
			if (length < 0) length = fs.Length - offset;
			fs.Seek(offset, SeekOrigin.Begin);
			byte[] buf = new byte[length];
			int n = fs.Read(buf, 0, buf.Length);
			output.Write(buf, 0, n);
		}
		public override void FlushResponse(bool finalFlush) { }
		public override void EndOfRequest() {
			Account.Current.Save();
			ctx.Response.ContentLength64 = output.Length;
			if (ctx.Request.HttpMethod != "HEAD") output.WriteTo(ctx.Response.OutputStream);
			ctx.Response.Close();
		}
	}
}
