/*
 * Starts SyncService.exe under mono on a port of its choosing with one account and reads its first
 * output line to learn the base URL. Dispose closes its standard input so it exits, killing it if
 * it is still running after 10 seconds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace ElbeVel.Tests
{
	/// <summary>
	/// Runs the sync-service stand-in (stubs/SyncService) in its own mono process on a free
	/// 127.0.0.1 port with one account (user, password). Dispose closes its stdin, which ends it.
	/// </summary>
	public sealed class SyncServiceStandIn : IDisposable
	{
		private Process process;

		/// <summary>The services' base address, e.g. "http://127.0.0.1:40123/" (ends with "/").</summary>
		public string BaseUrl { get; private set; }

		public static SyncServiceStandIn Start(string user, string password)
		{
			// The executable is found below the repository root that RepoRoot locates.
			string exe = Path.Combine(RepoRoot(), "stubs", "SyncService", "bin", "Debug", "net48", "SyncService.exe");
			ProcessStartInfo psi = new ProcessStartInfo("mono",
				"\"" + exe + "\" --port 0 --user \"" + user + "\" --password \"" + password + "\"");
			psi.UseShellExecute = false;
			psi.RedirectStandardInput = true;
			psi.RedirectStandardOutput = true;
			SyncServiceStandIn s = new SyncServiceStandIn();
			s.process = Process.Start(psi);
			// Read asynchronously so the wait for the first line can be limited to 60 seconds.
			Task<string> line = s.process.StandardOutput.ReadLineAsync();
			const string prefix = "SyncService listening on ";
			// A timeout, the end of output, or any other first line counts as a failed start, and
			// the process is stopped before the exception is thrown.
			if (!line.Wait(60000) || line.Result == null || !line.Result.StartsWith(prefix))
			{
				s.Dispose();
				throw new InvalidOperationException("SyncService did not start: " + (line.IsCompleted ? line.Result : "timeout"));
			}
			// Everything after the prefix, trimmed, is the base URL.
			s.BaseUrl = line.Result.Substring(prefix.Length).Trim();
			return s;
		}

		internal static string RepoRoot()
		{
			string dir = Path.GetDirectoryName(typeof(SyncServiceStandIn).Assembly.Location);
			while (dir != null && !Directory.Exists(Path.Combine(dir, "stubs", "SyncService")))
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			if (dir == null)
				throw new DirectoryNotFoundException("stubs/SyncService not found above " + AppDomain.CurrentDomain.BaseDirectory);
			return dir;
		}

		public void Dispose()
		{
			// A second Dispose does nothing.
			if (process == null)
				return;
			try
			{
				// Closing standard input makes the process end on its own.
				process.StandardInput.Close();
				if (!process.WaitForExit(10000))
					process.Kill();
			}
			catch (InvalidOperationException)
			{
			}
			process.Dispose();
			process = null;
		}
	}
}
