using System;
using System.IO;
using System.Reflection;

namespace GarbeBex.Util
{
	/// <summary>
	/// Writes the notifier's log, notifer.log, in the program's application data folder
	/// (%APPDATA%\GarbeBex\&lt;entry assembly name&gt;, as MainForm builds it). When the log grows
	/// past MAX_SIZE it is moved to notifer.log.bak and a new one is started. Logging never throws.
	/// </summary>
	public static class Logger
	{
		private const long MAX_SIZE = 1024 * 1024;
		private static readonly object logLock = new object();

		public static void Error(string msg)
		{
			Write("ERROR", msg);
		}

		public static void Error(string msg, string detail)
		{
			Write("ERROR", msg + detail);
		}

		public static void Error(string msg, Exception ex)
		{
			Write("ERROR", msg + (ex == null ? "" : ex.ToString()));
		}

		public static void Info(string msg)
		{
			Write("INFO", msg);
		}

		private static void Write(string level, string msg)
		{
			lock(logLock)
			{
				try
				{
					Assembly entry = Assembly.GetEntryAssembly();
					string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarbeBex\\" + (entry == null ? "ElbeVel" : entry.GetName().Name));
					if(!Directory.Exists(dir))
					{
						Directory.CreateDirectory(dir);
					}
					string logFile = Path.Combine(dir, "notifer.log");
					if(File.Exists(logFile) && new FileInfo(logFile).Length > MAX_SIZE)
					{
						File.Copy(logFile, logFile + ".bak", true);
						File.Delete(logFile);
					}
					using(StreamWriter sw = File.AppendText(logFile))
					{
						sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + level + " " + msg);
					}
				}
				catch
				{
				}
			}
		}
	}
}
